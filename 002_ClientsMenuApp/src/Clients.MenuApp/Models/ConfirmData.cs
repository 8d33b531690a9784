using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Response's data to confirm ticket request.
    /// </summary>
    public class ConfirmData
    {
        /// <summary>
        ///     Gets or sets points accrued in this request.
        /// </summary>
        [JsonProperty("points_accrued")]
        public decimal PointsAccrued { get; set; }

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
