/*
 * Converts a JSON string to XML by reading its UTF-8 bytes with the
 * System.Runtime.Serialization.Json reader, which maps JSON onto an XML tree under a root element,
 * and loading that tree into an XElement.
 */
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Weldalio.Core.Data
{
    public static class DataHelpers
    {

        public static XElement JsonToXElement(string json_string)
        {
            XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(
                Encoding.UTF8.GetBytes(json_string),
                XmlDictionaryReaderQuotas.Max);

            // The using block disposes the reader once Load has read it; malformed JSON makes Load
            // throw.
            using (reader)
            {
                return XElement.Load(reader);
            }
        }

        public static string JsonToXml(string json_string)
        {
            XElement xml_element = JsonToXElement(json_string);
            string xml_string = xml_element.ToString(SaveOptions.OmitDuplicateNamespaces);

            return xml_string;
        }
    }
}
