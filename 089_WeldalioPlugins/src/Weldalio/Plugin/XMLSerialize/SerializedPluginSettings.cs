using Weldalio.Plugin.Settings;

namespace Weldalio.Plugin.XMLSerialize
{
    /// <summary>
    /// The settings file of a plug-in (Settings.{PluginID}[.{guid}].xml): its general and secure
    /// settings as text.
    /// </summary>
    public class SerializedPluginSettings
    {
        public SerializedPluginSettings()
        {
        }

        public SerializedPluginSettings(PluginSettings settings)
        {
            GeneralSettings = settings.GeneralSettings;
            SecureSettings = settings.SecureSettings;
        }

        public string GeneralSettings { get; set; }

        public string SecureSettings { get; set; }

        public PluginSettings ToSetting()
        {
            return new PluginSettings(GeneralSettings, SecureSettings);
        }
    }
}
