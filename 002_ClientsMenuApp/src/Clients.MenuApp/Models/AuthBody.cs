using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Body to authentication request.
    /// </summary>
    public class AuthBody
    {
        /// <summary>
        ///     Get or sets client ID.
        /// </summary>
        [JsonProperty("client_id")]
        public int ClientId { get; set; }

        /// <summary>
        ///     Get or sets client secret.
        /// </summary>
        [JsonProperty("client_secret")]
        public string ClientSecret { get; set; }
    }
}
