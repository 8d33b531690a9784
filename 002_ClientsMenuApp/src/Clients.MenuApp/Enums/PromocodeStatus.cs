/*
 * StringEnumConverter writes each status as its EnumMember string, "used" or "active", not as a
 * number.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Clients.MenuApp.Enums
{
    /// <summary>
    ///     POS's promocode status enum.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PromocodeStatus
    {
        [EnumMember(Value = "used")]
        Used,
        
        [EnumMember(Value = "active")]
        Active
    }
}
