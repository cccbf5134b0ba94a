namespace Weldalio.Plugin.Settings
{
    /// <summary>
    /// A plug-in's settings in their stored form: the general and the secure settings, each as the
    /// XML of its settings object.
    /// </summary>
    public class PluginSettings
    {
        public PluginSettings(string generalSettings, string secureSettings)
        {
            GeneralSettings = generalSettings;
            SecureSettings = secureSettings;
        }

        public string GeneralSettings { get; }

        public string SecureSettings { get; }
    }
}
