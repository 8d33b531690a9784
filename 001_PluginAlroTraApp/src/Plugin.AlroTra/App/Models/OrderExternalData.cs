/*
 * Wraps a payload of type T under a JSON property named "data".
 */
using Newtonsoft.Json;

namespace Plugin.AlroTra.App.Models
{
    public class OrderExternalData<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
