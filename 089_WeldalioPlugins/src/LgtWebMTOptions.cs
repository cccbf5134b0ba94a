/*
 * Declares the Lgt panel's settings types, with group settings defaulting to no channel and group
 * One. The options object is typed on the AIME general settings for both its general and its
 * secure slot.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class LgtWebMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; } = ChannelIDs.None;
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }

    public class LgtWebMTSecureSettings
    {
    }

    public class LgtWebMTOptions : PluginSettingsObject<AIMEWebMTGeneralSettings, AIMEWebMTGeneralSettings>
    {
        public LgtWebMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public LgtWebMTOptions(AIMEWebMTGeneralSettings generalSettings, AIMEWebMTGeneralSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
