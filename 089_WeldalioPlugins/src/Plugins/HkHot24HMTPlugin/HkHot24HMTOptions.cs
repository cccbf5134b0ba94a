/*
 * Options object pairing this plugin's general and secure settings types. It is built either from
 * serialized plugin settings or from the two settings objects directly.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins.Plugins.HkHot24HMTPlugin

{
    public class HkHot24HMTOptions : PluginSettingsObject<HkHot24HMTGeneralSettings, HkHot24HMTSecureSettings>
    {
        public HkHot24HMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public HkHot24HMTOptions(
            HkHot24HMTGeneralSettings generalSettings, HkHot24HMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
