using Clients.MenuApp.Models;

namespace Plugin.AlroTra.App.Models
{
    /// <summary>
    /// Позиция заказа лояльности
    /// </summary>
    public class LoyaltyOrderItem
    {
        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Цена без скидки
        /// </summary>
        public decimal OldPrice { get; set; }

        /// <summary>
        /// Цена со скидкой
        /// </summary>
        public decimal NewPrice { get; set; }

        /// <summary>
        /// NewPrice is the price-level price minus Discount; for example, 500 with a discount of
        /// 120 gives 380. There is no lower bound, so a discount above the price gives a negative
        /// value.
        /// </summary>
        public static LoyaltyOrderItem FromOrderItem(OrderItem orderItem) =>
            new LoyaltyOrderItem
            {
                Name = orderItem.Name,
                OldPrice = orderItem.PriceLevel.Price,
                NewPrice = orderItem.PriceLevel.Price - orderItem.Discount
            };
    }
}
