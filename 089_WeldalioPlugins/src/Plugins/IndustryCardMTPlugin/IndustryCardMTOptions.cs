/*
 * Options object pairing this plugin's general and secure settings types. It is built either from
 * serialized plugin settings or from the two settings objects passed in directly.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins.Plugins.IndustryCardMTPlugin
{
    public class IndustryCardMTOptions : PluginSettingsObject<IndustryCardMTGeneralSettings, IndustryCardMTSecureSettings>
    {
        public IndustryCardMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public IndustryCardMTOptions(
            IndustryCardMTGeneralSettings generalSettings, IndustryCardMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
