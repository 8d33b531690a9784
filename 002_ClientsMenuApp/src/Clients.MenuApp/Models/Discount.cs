using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Discount in ticket object.
    /// </summary>
    public class Discount
    {
        /// <summary>
        ///     Gets or sets discount's name.
        /// </summary>
        [JsonProperty("discount_name",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets discount's type. **percentage** or **order**.
        /// </summary>
        [JsonProperty("discount_type",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        ///     Gets or sets discount's redemption number.
        /// </summary>
        [JsonProperty("redemption_code",
            NullValueHandling = NullValueHandling.Ignore)]
        public string RedemptionCode { get; set; }

        /// <summary>
        ///     Get or sets all menu items involved in the discount.
        /// </summary>
        [JsonProperty("items",
            NullValueHandling = NullValueHandling.Ignore)]
        public OrderItem[] Items { get; set; }
    }
}
