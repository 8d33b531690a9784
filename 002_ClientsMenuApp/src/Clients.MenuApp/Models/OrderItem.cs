using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     POS item in ticket object.
    /// </summary>
    public class OrderItem
    {
        /// <summary>
        ///     Gets or sets item's name.
        /// </summary>
        [JsonProperty("name",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets item's quantity.
        /// </summary>
        [JsonProperty("quantity")]
        public decimal Quantity { get; set; }

        /// <summary>
        ///     Gets or sets item's discount.
        /// </summary>
        [JsonProperty("discount")]
        public decimal Discount { get; set; }
        
        /// <summary>
        ///     Gets or sets price level data.
        /// </summary>
        [JsonProperty("price_level",
            NullValueHandling = NullValueHandling.Ignore)]
        public PriceLevel PriceLevel { get; set; }
        
        /// <summary>
        ///     Gets or sets modifiers.
        /// </summary>
        [JsonProperty("modifiers",
            NullValueHandling = NullValueHandling.Ignore)]
        public Modifier[] Modifiers { get; set; }
    }
}
