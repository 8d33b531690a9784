/*
 * Runs one MenuApp loyalty round against a server named on the command line. It builds the client
 * settings from up to three positional arguments, then creates an authentication client and a POS
 * loyalty client that share one cache and the Serilog logger. It sends one two-item delivery
 * ticket three times: first to calculate the discount for a redemption code, then to confirm the
 * ticket with that code, then to confirm it with a loyalty card code instead. For each call it
 * prints the HTTP status and the parsed fields. Null-conditional access prints blanks instead of
 * throwing when a response has no parsed data.
 */
using System;
using Clients.MenuApp.Clients;
using Clients.MenuApp.Enums;
using Clients.MenuApp.Models;
using LazyCache;
using Newtonsoft.Json;
using Plugin.Extension;
using Resto.Front.Api.StandIn;
using Serilog;

namespace MenuAppExample
{
    /// <summary>
    ///     Joins the MenuApp client and the iiko log sink as the plug-in does, against a MenuApp server given on the command line.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new FrontHost(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "menuapp-example-configs"));
            // This must be set before the clients are built, because each client receives the
            // current value of Log.Logger when it is constructed, and a later assignment would not
            // reach it.
            Log.Logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();

            // The arguments are positional: server, client id, secret, and then the redemption
            // code used below. A non-numeric second argument makes int.Parse throw a
            // FormatException before any request is sent.
            var config = new MenuAppConfig
            {
                Server = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/",
                ClientId = args.Length > 1 ? int.Parse(args[1]) : 1001,
                ClientSecret = args.Length > 2 ? args[2] : "alrotra-secret"
            };
            IAppCache cache = new CachingService();
            var authClient = new AuthenticationClient(cache, Log.Logger, config);
            var loyaltyClient = new PosLoyaltyClient(authClient, Log.Logger, cache, config);

            // The id is a new GUID, so each run sends a ticket id the server has not seen from an
            // earlier run.
            var ticket = new Ticket
            {
                Id = Guid.NewGuid().ToString(),
                OrderType = OrderType.Delivery,
                Items = new[]
                {
                    new OrderItem { Name = "Margherita", Quantity = 2, PriceLevel = new PriceLevel { Id = "margherita", Price = 10m } },
                    new OrderItem { Name = "Lemonade", Quantity = 1, PriceLevel = new PriceLevel { Id = "lemonade", Price = 3m } }
                }
            };
            var coupon = new[] { new Discount { RedemptionCode = args.Length > 3 ? args[3] : "PIZZA2024" } };

            var calculated = loyaltyClient.CalculateDiscount(new CalculateBody { Discounts = coupon, Ticket = ticket });
            Console.WriteLine($"Discount: {(int)calculated.StatusCode} {JsonConvert.SerializeObject(calculated.Data?.Data?.Ticket)}");

            var confirmed = loyaltyClient.ConfirmTicket(new ConfirmBody { Discounts = coupon, Ticket = ticket });
            Console.WriteLine($"Coupon confirmation: {(int)confirmed.StatusCode} {confirmed.Data?.Status}, discount {confirmed.Data?.Data?.Ticket?.Discount}");

            // This call reuses the same ticket, id included, but sends a loyalty card code and
            // sets no Discounts.
            var accrued = loyaltyClient.ConfirmTicket(new ConfirmBody { LoyaltyCode = "1234567890", Ticket = ticket });
            Console.WriteLine($"Card confirmation: {(int)accrued.StatusCode} {accrued.Data?.Status}, points accrued {accrued.Data?.Data?.PointsAccrued}");
            Console.WriteLine($"iikoFront log entries written: {host.Log.Entries.Count}");
        }
    }
}
