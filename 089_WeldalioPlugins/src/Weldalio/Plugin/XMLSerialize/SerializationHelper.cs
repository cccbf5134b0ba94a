using System.IO;
using System.Xml.Serialization;

namespace Weldalio.Plugin.XMLSerialize
{
    /// <summary>
    /// Reads and writes an object as an XML file.
    /// </summary>
    public static class SerializationHelper
    {
        public static T DeserializeXML<T>(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void SerializeXML<T>(T value, string filePath)
        {
            using (var stream = File.Create(filePath))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }
    }
}
