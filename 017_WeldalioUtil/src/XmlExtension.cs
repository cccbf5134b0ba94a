using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Weldalio.Util
{
    /// <summary>
    /// XmlSerializer to and from text and loaded nodes.
    /// </summary>
    public static class XmlExtension
    {
        public static string Serialize<T>(T value) where T : class
        {
            if (value == null)
            {
                return string.Empty;
            }
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Null for a null node.
        /// </summary>
        public static T Deserialize<T>(XmlNode node) where T : class
        {
            if (node == null)
            {
                return null;
            }
            using (var reader = new XmlNodeReader(node))
            {
                return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
            }
        }
    }
}
