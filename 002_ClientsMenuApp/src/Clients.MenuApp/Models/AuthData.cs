using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     Response to authentication request.
    /// </summary>
    public class AuthData
    {
        /// <summary>
        ///     Get or sets access token.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
