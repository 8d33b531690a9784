/*
 * Parses JSON or XML text into typed objects and wraps a string in a qrcode XML element.
 */
using Newtonsoft.Json;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Plugin.AlroTra.App.Extensions
{
    public static class StringExtensions
    {
        public static T FromJson<T>(this string source)
            where T : class
        {
            return JsonConvert.DeserializeObject<T>(source);
        }

        public static T FromXml<T>(this string value)
        {
            using (TextReader reader = new StringReader(value))
            {
                var serializer = new XmlSerializer(typeof(T));

                var xmlReaderSettings = new XmlReaderSettings()
                {
                    XmlResolver = null
                };

                // With XmlResolver set to null, the reader does not fetch external DTDs or
                // entities that the text refers to.
                var xmlReader = XmlReader.Create(reader, xmlReaderSettings);

                return (T)serializer.Deserialize(xmlReader);
            }
        }

        public static XElement GetQrCode(this string source)
        {
            // Yields a qrcode element whose size and correction attributes are both medium and
            // whose text content is the source string.
            return new XElement("qrcode",
                new XAttribute("size", "medium"),
                new XAttribute("correction", "medium"),
                source
            );
        }
    }
}
