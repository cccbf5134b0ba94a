using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Weldalio.Plugin.Settings
{
    /// <summary>
    /// A plug-in's settings as objects, made from their stored form and turned back into it. A
    /// part that is missing or does not read as its type starts from its defaults.
    /// </summary>
    public abstract class PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : new()
        where TSecureSettings : new()
    {
        protected PluginSettingsObject(PluginSettings serializedSettings)
            : this(Read<TGeneralSettings>(serializedSettings?.GeneralSettings), Read<TSecureSettings>(serializedSettings?.SecureSettings))
        {
        }

        protected PluginSettingsObject(TGeneralSettings generalSettings, TSecureSettings secureSettings)
        {
            GeneralSettings = generalSettings == null ? new TGeneralSettings() : generalSettings;
            SecureSettings = secureSettings == null ? new TSecureSettings() : secureSettings;
        }

        public TGeneralSettings GeneralSettings { get; set; }

        public TSecureSettings SecureSettings { get; set; }

        /// <summary>
        /// The stored form of the current settings; null when they cannot be written as XML.
        /// </summary>
        public PluginSettings GetSerializedSettings()
        {
            var general = Write(GeneralSettings);
            var secure = Write(SecureSettings);
            return general == null || secure == null ? null : new PluginSettings(general, secure);
        }

        private static T Read<T>(string xml) where T : new()
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return new T();
            }
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return new T();
            }
        }

        private static string Write<T>(T settings)
        {
            try
            {
                using (var writer = new StringWriter())
                {
                    using (var xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    {
                        new XmlSerializer(typeof(T)).Serialize(xmlWriter, settings);
                    }
                    return writer.ToString();
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
