using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Price level data.
    /// </summary>
    public class PriceLevel
    {
        /// <summary>
        ///     Gets or sets price level's ID.
        /// </summary>
        [JsonProperty("id",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
        
        /// <summary>
        ///     Gets or sets price level's price.
        /// </summary>
        [JsonProperty("price")]
        public decimal Price { get; set; }
    }
}
