/*
 * Settings types for the limit-up strength plugin. The general settings hold a channel, a plugin
 * group defaulting to One, and two flags, StatisticsGme2Str and StatisticsST, both defaulting to
 * true. The secure settings hold no values. The options object is built from serialized settings
 * or from an existing pair of settings.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class LimitUpStrengthMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        /// <summary>
        /// Both flags default to true, and these defaults apply only to settings created new.
        /// </summary>
        public bool StatisticsGme2Str { get; set; } = true;

        public bool StatisticsST { get; set; } = true;

        public LimitUpStrengthMTGeneralSettings()
        {
        }
    }

    public class LimitUpStrengthMTSecureSettings
    {
        public LimitUpStrengthMTSecureSettings()
        { }
    }

    public class LimitUpStrengthMTOptions : PluginSettingsObject<LimitUpStrengthMTGeneralSettings, LimitUpStrengthMTSecureSettings>
    {
        public LimitUpStrengthMTOptions(PluginSettings serializedSettings)
         : base(serializedSettings)
        { }

        public LimitUpStrengthMTOptions(LimitUpStrengthMTGeneralSettings generalSettings, LimitUpStrengthMTSecureSettings secureSettings)
         : base(generalSettings, secureSettings)
        { }

    }
}
