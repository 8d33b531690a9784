using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     POS item's modifier.
    /// </summary>
    public class Modifier
    {
        /// <summary>
        ///     Gets or sets modifier's ID.
        /// </summary>
        [JsonProperty("id",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets modifier's name.
        /// </summary>
        [JsonProperty("name",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets modifier's quantity.
        /// </summary>
        [JsonProperty("quantity")]
        public decimal Quantity { get; set; }
        
        /// <summary>
        ///     Gets or sets price level data.
        /// </summary>
        [JsonProperty("price_level",
            NullValueHandling = NullValueHandling.Ignore)]
        public PriceLevel PriceLevel { get; set; }
    }
}
