/*
 * Declares the AIME panel's settings types. Group settings default to no channel and group One,
 * and the secure settings type has no members. The options object can be built either from
 * serialized settings or from live settings objects.
 */
using System.Xml.XPath;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class AIMEWebMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; } = ChannelIDs.None;
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }

    public class AIMEWebMTSecureSettings
    {
    }

    public class AIMEWebMTOptions : PluginSettingsObject<AIMEWebMTGeneralSettings, AIMEWebMTGeneralSettings>
    {
        public AIMEWebMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public AIMEWebMTOptions(AIMEWebMTGeneralSettings generalSettings, AIMEWebMTGeneralSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
