/*
 * Converts JSON text into XML using the JSON reader in System.Runtime.Serialization. That reader
 * maps the JSON onto XML elements carrying type attributes, and JsonToXml returns the resulting
 * element as a string.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Weldalio.Core.Internals;
using Newtonsoft.Json;

namespace Weldalio.Core.Data
{
    public static class DataHelpers
    {
        public static XElement JsonToXElement(this string json_string)
        {
            // The string is passed as UTF-8 bytes, and Max quotas lift the reader's size limits.
            // Malformed JSON makes XElement.Load throw.
            using (XmlDictionaryReader reader = global::System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json_string), XmlDictionaryReaderQuotas.Max))
            {
                XElement xml = XElement.Load(reader);
                return xml;
            }
        }

        public static string JsonToXml(string json_string)
        {
            // OmitDuplicateNamespaces removes namespace declarations that repeat one already in
            // scope on an ancestor.
            return JsonToXElement(json_string).ToString(SaveOptions.OmitDuplicateNamespaces);
        }
    }
}
