/*
 * Serializes any object to indented JSON with Json.NET, or a reference type to XML with
 * XmlSerializer, and returns the text as a string.
 */
using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;

namespace Plugin.AlroTra.App.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            var serializerSettings = new JsonSerializerSettings
            {
                Formatting = formatting,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            // A null source gives an empty string rather than the JSON literal null, and
            // properties that would loop back to an object already being written are skipped
            // rather than thrown on.
            return source != null ? JsonConvert.SerializeObject(source, serializerSettings) : string.Empty;
        }

        public static string ToXml<T>(this T source)
            where T : class
        {
            // The serializer is built for the compile-time type T, not the runtime type of source.
            var serializer = new XmlSerializer(typeof(T));

            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, source);

                return stringWriter.ToString();
            }
        }
    }
}
