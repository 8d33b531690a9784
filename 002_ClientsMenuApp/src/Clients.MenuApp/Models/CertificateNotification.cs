using System;
using Clients.MenuApp.Enums;
using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Certificate's promocode notification.
    /// </summary>
    public class CertificateNotification
    {
        /// <summary>
        ///     Gets or sets partner ID.
        /// </summary>
        [JsonProperty("partnerId")]
        public string PartnerId { get; set; }

        /// <summary>
        ///     Gets or sets promocode's value.
        /// </summary>
        [JsonProperty("promocode")]
        public string Promocode { get; set; }
        
        /// <summary>
        ///     Gets or sets promocode's status.
        /// </summary>
        [JsonProperty("promocodeStatus")]
        public PromocodeStatus PromocodeStatus { get; set; }   
        
        /// <summary>
        ///     Gets or sets notification's time.
        /// </summary>
        [JsonProperty("time")]
        public DateTime Time { get; set; }    
    }
}
