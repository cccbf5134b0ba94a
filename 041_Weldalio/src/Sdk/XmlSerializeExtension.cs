using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// XML form of the settings objects kept inside a larger document: Serialize gives the object's
    /// element alone (no declaration, no namespace attributes), which callers set as a node's inner
    /// XML; Deserialize reads that element back from the node (a missing node gives default).
    /// </summary>
    public static class XmlSerializeExtension
    {
        public static string Serialize<T>(this T model)
        {
            var serializer = new XmlSerializer(model.GetType());
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, settings))
                {
                    serializer.Serialize(writer, model, namespaces);
                }
                return text.ToString();
            }
        }

        public static T Deserialize<T>(this XmlNode node)
        {
            if (node == null)
                return default;
            using (var reader = new StringReader(node.InnerXml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
