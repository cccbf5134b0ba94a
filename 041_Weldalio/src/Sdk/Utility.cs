using System;
using System.IO;
using System.Xml.Serialization;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The XML files in which the trend windows and the indicator combinations keep their state
    /// (XmlSerializer, UTF-8).
    /// </summary>
    internal static class Utility
    {
        /// <summary>Writes the object to the file (its folder made); a failure is logged.</summary>
        public static void SerializeWithXML(Type type, object value, string path)
        {
            try
            {
                var directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                using (var stream = File.Create(path))
                {
                    new XmlSerializer(type).Serialize(stream, value);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"Utility.SerializeWithXML {path}: {ex.Message}");
            }
        }

        /// <summary>The object read from the file; null when the file is missing or unreadable.</summary>
        public static object DeserializeWithXML(Type type, string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return new XmlSerializer(type).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"Utility.DeserializeWithXML {path}: {ex.Message}");
                return null;
            }
        }
    }
}
