using System;
using System.IO;
using Plugin.AlroTra.App;
using Plugin.AlroTra.App.Helpers.Config;
using Plugin.AlroTra.App.Processors;
using Plugin.Extension;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.StandIn;
using Xunit;

namespace AlroTra.Tests
{
    /// <summary>Tests that set iikoFront's (static) plug-in context run one at a time.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class FrontHostCollection
    {
        public const string Name = "iikoFront host";
    }

    /// <summary>
    ///     The stand-in iikoFront host set up as a terminal running the plug-in: its user, the MenuApp discount payment
    ///     type, and the MenuApp config pointing at <paramref name="menuAppServer" />.
    /// </summary>
    public static class PluginHost
    {
        public static FrontHost Create(string menuAppServer = null)
        {
            // Every host gets its own temp folder, so config files never carry over between tests.
            var host = new FrontHost(Path.Combine(Path.GetTempPath(), "alrotra-tests", Guid.NewGuid().ToString("N")));
            // This is the user the plug-in signs in with by its PIN.
            host.AddUser(Consts.IikoUserPin, "Plug-in user");
            host.AddPaymentType("MenuApp discount", PaymentTypeKind.External, MenuAppDiscountPaymentProcessor.SystemKey);
            // The config is cached in the static AppCache. Dropping it makes Load read this host's
            // file rather than an earlier test's.
            PluginContext.AppCache.Remove("MenuAppConfig");
            // With no server nothing is saved, so the loaders fall back to the base file or the
            // defaults.
            if (menuAppServer != null)
                new MenuAppConfigLoader().Save(new Clients.MenuApp.Models.MenuAppConfig
                    { Server = menuAppServer, ClientId = MenuAppServerFixture.ClientId, ClientSecret = MenuAppServerFixture.ClientSecret });
            return host;
        }

        public static Order Order(OrderStatus status = OrderStatus.New, Order order = null)
        {
            // A caller can pass a DeliveryOrder to get the same items on that order type.
            order ??= new Order();
            order.Status = status;
            // These two items add up to 2 × 10 + 1 × 3 = 23.
            order.Items.Add(new OrderProductItem { Product = new Product { Name = "Margherita" }, Amount = 2, Price = 10m });
            order.Items.Add(new OrderProductItem { Product = new Product { Name = "Lemonade" }, Amount = 1, Price = 3m });
            return order;
        }
    }
}
