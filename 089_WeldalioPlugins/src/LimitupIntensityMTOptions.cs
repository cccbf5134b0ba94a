/*
 * Pairs the limit-up general and secure settings through the base settings object, which is built
 * either from serialized plugin settings or from two ready settings instances.
 */
using Weldalio.Plugin.Settings;
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    public class LimitupIntensityMTOptions : PluginSettingsObject<LimitupIntensityMTGeneralSettings, LimitupIntensityMTSecureSettings>
    {
        public LimitupIntensityMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public LimitupIntensityMTOptions(LimitupIntensityMTGeneralSettings generalSettings, LimitupIntensityMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
