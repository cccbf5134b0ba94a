/*
 * Holds the AllASharesMT settings: a general part with channel and group IDs, an empty secure
 * part, and an options wrapper built either from serialized settings or from the two parts.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class AllASharesMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }
        /// <summary>
        /// New settings start in group One.
        /// </summary>
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }

    public class AllASharesMTSecureSettings
    {
    }

    public class AllASharesMTOptions : PluginSettingsObject<AllASharesMTGeneralSettings, AllASharesMTSecureSettings>
    {
        public AllASharesMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }
        public AllASharesMTOptions(AllASharesMTGeneralSettings generalSettings, AllASharesMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
