using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Either rebuilds from serialized settings or wraps existing general and secure settings instances.
    /// </summary>
    public class PerformanceTrendMTOptions : PluginSettingsObject<PerformanceTrendMTGeneralSettings, PerformanceTrendMTSecureSettings>
    {
        public PerformanceTrendMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public PerformanceTrendMTOptions(PerformanceTrendMTGeneralSettings generalSettings, PerformanceTrendMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
