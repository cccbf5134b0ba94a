/*
 * Options object pairing this plugin's general and secure settings types. It is built either from
 * serialized plugin settings or from the two settings objects directly.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins.Plugins.HKWoLunMTPlugin
{
    public class HKWoLunMTOptions : PluginSettingsObject<HKWoLunMTGeneralSettings, HKWoLunMTSecureSettings>
    {
        public HKWoLunMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public HKWoLunMTOptions(
            HKWoLunMTGeneralSettings generalSettings, HKWoLunMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
