using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Body to calculate discount request.
    /// </summary>
    public class CalculateBody
    {
        /// <summary>
        ///     Gets or sets discounts object.
        /// </summary>
        [JsonProperty("discounts")]
        public Discount[] Discounts { get; set; }

        /// <summary>
        ///     Gets or sets ticket object.
        /// </summary>
        [JsonProperty("ticket")]
        public Ticket Ticket { get; set; }
    }
}
