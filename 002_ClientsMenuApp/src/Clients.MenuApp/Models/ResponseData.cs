using Newtonsoft.Json;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///  MenuApp's client response.
    /// </summary>
    /// <typeparam name="T">Response data object.</typeparam>
    public class ResponseData<T> where T : class
    {
        /// <summary>
        ///     Gets or sets response status.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        ///     Gets or sets response status code.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        ///     Gets or sets Response data object.
        /// </summary>
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
