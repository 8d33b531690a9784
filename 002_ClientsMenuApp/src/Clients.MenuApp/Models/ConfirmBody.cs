using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Body to confirm ticket request.
    /// </summary>
    public class ConfirmBody
    {
        /// <summary>
        ///     Gets or sets loyalty barcode.
        /// </summary>
        [JsonProperty("loyalty_code",
            NullValueHandling = NullValueHandling.Ignore)]
        public string LoyaltyCode { get; set; }

        /// <summary>
        ///     Gets or sets guest's phone number.
        /// </summary>
        [JsonProperty("sms_number",
            NullValueHandling = NullValueHandling.Ignore)]
        public string SmsNumber { get; set; }

        /// <summary>
        ///     Gets or sets discounts object.
        /// </summary>
        [JsonProperty("discounts",
            NullValueHandling = NullValueHandling.Ignore)]
        public Discount[] Discounts { get; set; }

        /// <summary>
        ///     Gets or sets ticket object.
        /// </summary>
        [JsonProperty("ticket",
            NullValueHandling = NullValueHandling.Ignore)]
        public Ticket Ticket { get; set; }
    }
}
