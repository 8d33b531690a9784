using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Clients.MenuApp.Models;
using Newtonsoft.Json.Linq;
using Plugin.Extension;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.AlroTra.App.Handlers;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.StandIn;
using Serilog;
using Xunit;

namespace AlroTra.Tests
{
    [Collection(FrontHostCollection.Name)]
    public sealed class MenuAppOrderSendedHandlerTests : IDisposable
    {
        private readonly MenuAppServerFixture _server = new MenuAppServerFixture();
        private readonly FrontHost _host;

        public MenuAppOrderSendedHandlerTests() => _host = PluginHost.Create(_server.Server.Prefix);

        public void Dispose() => _server.Dispose();

        private void Close(Order order)
        {
            order.Status = OrderStatus.Closed;
            _host.OrderChanges.OnNext(new EntityChangedEventArgs<IOrder>(order, EntityEventType.Updated));
        }

        /// <summary>
        /// A calculation on an empty ticket is enough to probe a coupon: it gives OK while the
        /// coupon is unused and NotFound once a sent order has redeemed it.
        /// </summary>
        private HttpStatusCode CouponState(string coupon) =>
            _server.Clients(_server.Config()).Loyalty.CalculateDiscount(new CalculateBody
                { Discounts = new[] { new Discount { RedemptionCode = coupon } }, Ticket = new Ticket() }).StatusCode;

        /// <summary>
        /// Reads the card's balance from the data.balance field of the raw JSON reply to a
        /// confirmation with an empty ticket.
        /// </summary>
        private decimal CardBalance() =>
            (decimal)JObject.Parse(_server.Clients(_server.Config()).Loyalty
                .ConfirmTicket(new ConfirmBody { LoyaltyCode = "1234567890", Ticket = new Ticket() }).Content)["data"]["balance"];

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(15), "MenuApp was not sent the order in time.");
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void ClosedOrderWithCoupon_RedeemsTheCoupon()
        {
            using (new MenuAppOrderSendedHandler())
            {
                var order = _host.AddOrder(PluginHost.Order());
                order.SetMenuAppCoupon("PIZZA2024", _host);

                Close(order);

                WaitFor(() => CouponState("PIZZA2024") == HttpStatusCode.NotFound);
            }
        }

        [Fact]
        public void ClosedOrderWithCardNumber_AccruesPointsOnce()
        {
            using (new MenuAppOrderSendedHandler())
            {
                var order = _host.AddOrder(PluginHost.Order());
                order.SetMenuAppCardNumber("1234567890", _host);

                Close(order);
                // The second close of the same order must not send it again. After the first
                // accrual shows, 500 ms more lets any duplicate arrive before the balance is
                // checked against the single accrual of 1.15.
                Close(order);

                WaitFor(() => CardBalance() > 0m);
                Thread.Sleep(500);
                Assert.Equal(1.15m, CardBalance());
            }
        }

        [Fact]
        public void ClosedOrderRefusedByMenuApp_IsLoggedAsAnError()
        {
            // Routing Serilog into the host log lets the test find the handler's error entry. The
            // lock below matches the one FrontLog.Write takes.
            Log.Logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();
            using (new MenuAppOrderSendedHandler())
            {
                var order = _host.AddOrder(PluginHost.Order());
                order.SetMenuAppCardNumber("0000000000", _host);

                Close(order);

                WaitFor(() =>
                {
                    lock (_host.Log.Entries)
                        return _host.Log.Entries.Any(entry => entry.Level == "ERROR" && entry.Message.Contains(order.Id.ToString()));
                });
            }
        }

        [Fact]
        public void DeliveryOpenAndAlreadyKnownOrders_AreNotSent()
        {
            // This order is already closed before the handler is created, so closing it again must
            // not send it.
            var known = _host.AddOrder(PluginHost.Order(OrderStatus.Closed));
            known.SetMenuAppCoupon("PIZZA2024", _host);
            using (new MenuAppOrderSendedHandler())
            {
                var delivery = _host.AddOrder(PluginHost.Order(order: new DeliveryOrder()));
                delivery.SetMenuAppCoupon("PIZZA2024", _host);
                var open = _host.AddOrder(PluginHost.Order());
                open.SetMenuAppCoupon("PIZZA2024", _host);
                var sent = _host.AddOrder(PluginHost.Order());
                sent.SetMenuAppCoupon("DRINK0001", _host);

                Close(known);
                Close(delivery);
                _host.OrderChanges.OnNext(new EntityChangedEventArgs<IOrder>(open, EntityEventType.Updated));
                Close(sent);

                // Every order that should be skipped carries PIZZA2024, so sending any of them
                // would redeem it. Once DRINK0001, from the one order that should go, is redeemed,
                // PIZZA2024 must still give OK.
                WaitFor(() => CouponState("DRINK0001") == HttpStatusCode.NotFound);
                Thread.Sleep(500);
                Assert.Equal(HttpStatusCode.OK, CouponState("PIZZA2024"));
            }
        }
    }
}
