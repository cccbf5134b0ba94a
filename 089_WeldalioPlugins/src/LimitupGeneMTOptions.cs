/*
 * Typed settings object pairing the general and secure settings, built either from serialized
 * settings or from two existing instances.
 */
using Newtonsoft.Json;
using Weldalio.Plugin.Settings;


namespace Weldalio.Plugins
{
    public class LimitupGeneMTOptions : PluginSettingsObject<LimitupGeneMTGeneralSettings, LimitupGeneMTSecureSettings>
    {
        public LimitupGeneMTOptions(PluginSettings serializedSettings)
  : base(serializedSettings) { }
        public LimitupGeneMTOptions(LimitupGeneMTGeneralSettings generalSettings, LimitupGeneMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        { }
    }
}
