/*
 * The coupon and the card number are stored on the order as iikoFront external data, each wrapped
 * as JSON in OrderExternalData under its own key, and read back through PluginContext.Operations.
 * Writing data or adding the discount payment opens an edit session, submits it and returns the
 * order's current version, so callers should go on with the returned order rather than the one
 * passed in. The discount payment carries the stored coupon as its custom data and uses the first
 * external payment type whose payment-system key matches the MenuApp discount processor.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.MenuApp.Models;
using Newtonsoft.Json;
using Plugin.AlroTra.App.Extensions.Order;
using Plugin.AlroTra.App.Models;
using Plugin.AlroTra.App.Processors;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Plugin.AlroTra.App.Extensions.MenuApp
{
    /// <summary>
    ///     What the plug-in keeps of MenuApp on an iikoFront order, and how the order is sent to MenuApp.
    /// </summary>
    public static class MenuAppExtensions
    {
        /// <summary>
        /// Readers and writers must use these same strings; each key holds one value per order.
        /// </summary>
        private const string CouponKey = "menuapp_coupon";
        private const string CardNumberKey = "menuapp_card_number";

        public static string GetMenuAppCoupon(this IOrder order) => order.GetExternalData(CouponKey);

        public static string GetMenuAppCardNumber(this IOrder order) => order.GetExternalData(CardNumberKey);

        public static IOrder SetMenuAppCoupon(this IOrder order, string coupon, IOperationService operationService) =>
            order.SetExternalData(CouponKey, coupon, operationService);

        public static IOrder SetMenuAppCardNumber(this IOrder order, string cardNumber, IOperationService operationService) =>
            order.SetExternalData(CardNumberKey, cardNumber, operationService);

        /// <summary>
        /// The coupon is read from the order while the item is built, so it must already be set for
        /// the payment to carry it; the item is added with isProcessed false. If no matching
        /// payment type exists, null is passed as the type.
        /// </summary>
        public static IOrder AddMenuAppDiscount(this IOrder order, decimal discount, IOperationService operationService)
        {
            var editSession = operationService.CreateEditSession();
            editSession.AddExternalPaymentItem(discount, false,
                new ExternalPaymentItemAdditionalData { CustomData = order.GetMenuAppCoupon() },
                operationService.GetMenuAppDiscountPaymentType(), order);
            editSession.SubmitChanges(operationService);

            return order.GetCurrentVersion();
        }

        /// <summary>
        /// Only undeleted product items and their undeleted modifiers are sent; other root item
        /// kinds are dropped by OfType. Each product id doubles as its price-level id. For example,
        /// two coffees at 3.50 with one syrup give Quantity 2, Price 3.50 and one Modifier.
        /// </summary>
        public static OrderItem[] ToMenuAppItems(this IEnumerable<IOrderRootItem> items) =>
            items.OfType<IOrderProductItem>()
                .Where(item => !item.Deleted)
                .Select(item => new OrderItem
                {
                    Name = item.Product.Name,
                    Quantity = item.Amount,
                    PriceLevel = new PriceLevel { Id = item.Product.Id.ToString(), Price = item.Price },
                    Modifiers = item.AssignedModifiers
                        .Where(modifier => !modifier.Deleted)
                        .Select(modifier => new Modifier
                        {
                            Id = modifier.Product.Id.ToString(),
                            Name = modifier.Product.Name,
                            Quantity = modifier.Amount,
                            PriceLevel = new PriceLevel { Id = modifier.Product.Id.ToString(), Price = modifier.Price }
                        })
                        .ToArray()
                })
                .ToArray();

        /// <summary>
        /// Null when no external payment type is bound to the MenuApp discount processor's key.
        /// </summary>
        public static IPaymentType GetMenuAppDiscountPaymentType(this IOperationService operationService) =>
            operationService.GetPaymentTypes().FirstOrDefault(paymentType =>
                paymentType.Kind == PaymentTypeKind.External &&
                operationService.GetPaymentSystemKey(paymentType) == MenuAppDiscountPaymentProcessor.SystemKey);

        /// <summary>
        /// When TryGetOrderExternalDataByKey gives null, the ?. chain returns null instead of
        /// parsing.
        /// </summary>
        private static string GetExternalData(this IOrder order, string key) =>
            PluginContext.Operations.TryGetOrderExternalDataByKey(order, key)?.FromJson<OrderExternalData<string>>()?.Data;

        private static IOrder SetExternalData(this IOrder order, string key, string value, IOperationService operationService)
        {
            var editSession = operationService.CreateEditSession();
            // Written as compact JSON and not public.
            editSession.AddOrderExternalData(key, new OrderExternalData<string> { Data = value }.ToJson(Formatting.None), false, order);
            editSession.SubmitChanges(operationService);

            return order.GetCurrentVersion();
        }
    }
}
