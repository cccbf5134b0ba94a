using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Weldalio.Util
{
    /// <summary>
    /// XmlSerializer reads and writes of whole files or embedded resources. A missing or unreadable
    /// source gives null; a failed write is logged.
    /// </summary>
    public static class XmlSerializeMethods
    {
        public static T Desrialize<T>(string filePath) where T : class
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }
            try
            {
                using (XmlReader reader = XmlReader.Create(filePath))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(nameof(Desrialize) + " Error " + e);
                return null;
            }
        }

        /// <summary>
        /// filePath is the manifest resource name in this_assembly.
        /// </summary>
        public static T EmbressedDesrialize<T>(Assembly this_assembly, string filePath) where T : class
        {
            try
            {
                using (Stream stream = this_assembly.GetManifestResourceStream(filePath))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    using (XmlReader reader = XmlReader.Create(stream))
                    {
                        return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(nameof(EmbressedDesrialize) + " Error " + e);
                return null;
            }
        }

        /// <summary>
        /// Writes obj to filePath, creating its folder.
        /// </summary>
        public static void Serializer<T>(T obj, string filePath)
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(dir);
                using (var writer = new StreamWriter(filePath))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, obj);
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(nameof(Serializer) + " Error " + e);
            }
        }
    }
}
