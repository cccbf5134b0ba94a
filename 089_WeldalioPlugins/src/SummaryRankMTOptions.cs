using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class SummaryRankMTOptions : PluginSettingsObject<SummaryRankMTGeneralSettings, SummaryRankMTSecureSettings>
    {
        public SummaryRankMTOptions(PluginSettings serializedSettings) : base(serializedSettings) { }

        public SummaryRankMTOptions(SummaryRankMTGeneralSettings generalSettings, SummaryRankMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings) { }
    }
}
