using Clients.MenuApp.Enums;
using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     POS ticket object.
    /// </summary>
    public class Ticket
    {
        /// <summary>
        ///     Gets or sets subtotal ticket value.
        /// </summary>
        [JsonProperty("subtotal")]
        public decimal Subtotal { get; set; }
        
        /// <summary>
        ///     Gets or sets ticket discount's value.
        /// </summary>
        [JsonProperty("discount")]
        public decimal Discount { get; set; }
        
        /// <summary>
        ///     Gets or sets ticket's tax value.
        /// </summary>
        [JsonProperty("tax")]
        public decimal Tax { get; set; }
        
        /// <summary>
        ///     Gets or sets ticket's total value.
        /// </summary>
        [JsonProperty("total")]
        public decimal Total { get; set; }
        
        /// <summary>
        ///     Gets or sets order type.
        /// </summary>
        [JsonProperty("order_type_id")]
        public OrderType OrderType { get; set; }
        
        /// <summary>
        ///     Gets or sets ticket's ID.
        /// </summary>
        [JsonProperty("id",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
        
        /// <summary>
        ///     Gets or sets ticket's menu items.
        /// </summary>
        [JsonProperty("items",
            NullValueHandling = NullValueHandling.Ignore)]
        public OrderItem[] Items { get; set; }
    }
}
