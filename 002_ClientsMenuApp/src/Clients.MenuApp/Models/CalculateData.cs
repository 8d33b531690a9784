using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Response's data to calculate discount request.
    /// </summary>
    public class CalculateData
    {
        /// <summary>
        ///     Gets or sets ticket object.
        /// </summary>
        [JsonProperty("ticket")]
        public Ticket Ticket { get; set; }

        /// <summary>
        ///     Gets or sets discounts object.
        /// </summary>
        [JsonProperty("discounts")]
        public Discount[] Discounts { get; set; }
    }
}
