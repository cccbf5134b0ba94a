/*
 * Converts JSON text to XML with the JSON reader from System.Runtime.Serialization, which maps the
 * JSON onto an XML element tree. JsonToXml returns that tree as a string.
 */
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Weldalio.Core.Data
{
    public static class DataHelpers
    {
        public static XElement JsonToXElement(string json_string)
        {
            // The text is encoded as UTF-8 before reading. Max quotas lift the reader's default
            // size and depth limits for large payloads.
            using (XmlReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json_string), XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }
        public static string JsonToXml(string json_string)
        {
            return JsonToXElement(json_string).ToString(SaveOptions.OmitDuplicateNamespaces);
        }
    }
}
