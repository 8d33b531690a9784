/*
 * Checks the order extensions that store a MenuApp coupon or card number as order external data,
 * add the MenuApp discount as an external payment, and map order lines to MenuApp items. It also
 * checks the lookup of the MenuApp discount payment type among the host's types. The tests read
 * the stored values from the order that each setter returns.
 */
using System.Linq;
using Plugin.AlroTra.App;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.StandIn;
using Xunit;

namespace AlroTra.Tests
{
    [Collection(FrontHostCollection.Name)]
    public sealed class MenuAppOrderTests
    {
        [Fact]
        public void CouponWithDiscount_IsStoredOnTheOrderWithAMenuAppDiscountPayment()
        {
            var host = PluginHost.Create();
            var order = host.AddOrder(PluginHost.Order());

            var current = order.SetMenuAppCoupon("PIZZA2024", host).AddMenuAppDiscount(4m, host);

            Assert.Equal("PIZZA2024", current.GetMenuAppCoupon());
            Assert.Null(current.GetMenuAppCardNumber());
            var payment = Assert.Single(current.Payments);
            Assert.Equal(4m, payment.Sum);
            Assert.False(payment.IsProcessed);
            Assert.Same(host.GetMenuAppDiscountPaymentType(), payment.Type);
            Assert.Equal("PIZZA2024", ((ExternalPaymentItemAdditionalData)payment.AdditionalData).CustomData);
        }

        [Fact]
        public void CardNumber_IsStoredOnTheOrder()
        {
            var host = PluginHost.Create();
            var order = host.AddOrder(PluginHost.Order());

            // PluginContext.Operations is the host itself, set there by the FrontHost constructor.
            var current = order.SetMenuAppCardNumber("1234567890", PluginContext.Operations);

            Assert.Equal("1234567890", current.GetMenuAppCardNumber());
            Assert.Null(current.GetMenuAppCoupon());
            Assert.Empty(current.Payments);
        }

        [Fact]
        public void ToMenuAppItems_MapsLiveProductItemsWithLiveModifiers()
        {
            var order = PluginHost.Order();
            var pizza = order.Items[0];
            pizza.AssignedModifiers.Add(new OrderModifierItem { Product = new Product { Name = "Cheese" }, Amount = 1, Price = 1.5m });
            pizza.AssignedModifiers.Add(new OrderModifierItem { Product = new Product { Name = "Bacon" }, Amount = 1, Price = 2m, Deleted = true });
            order.Items[1].Deleted = true;

            // The deleted Lemonade line and the deleted Bacon modifier are dropped, leaving one
            // item with one modifier. The item's price level id is the product id.
            var item = Assert.Single(order.Items.ToMenuAppItems());

            Assert.Equal("Margherita", item.Name);
            Assert.Equal(2m, item.Quantity);
            Assert.Equal(pizza.Product.Id.ToString(), item.PriceLevel.Id);
            Assert.Equal(10m, item.PriceLevel.Price);
            var modifier = Assert.Single(item.Modifiers);
            Assert.Equal(("Cheese", 1m, 1.5m), (modifier.Name, modifier.Quantity, modifier.PriceLevel.Price));
        }

        [Fact]
        public void GetMenuAppDiscountPaymentType_FindsOnlyTheExternalTypeOfTheMenuAppSystem()
        {
            var host = PluginHost.Create();
            var menuApp = host.PaymentTypes.Single();
            // Clearing the list keeps the host's system-key map, so adding the same MenuApp type
            // back finds it again. In between, both the external type of another system and the
            // cash type must be passed over.
            host.PaymentTypes.Clear();
            host.AddPaymentType("Other system", PaymentTypeKind.External, "other_system");
            host.AddPaymentType("Cash", PaymentTypeKind.Cash);

            Assert.Null(host.GetMenuAppDiscountPaymentType());

            host.PaymentTypes.Add(menuApp);
            Assert.Same(menuApp, host.GetMenuAppDiscountPaymentType());
        }
    }
}
