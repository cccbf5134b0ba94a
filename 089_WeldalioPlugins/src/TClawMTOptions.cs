/*
 * Typed settings wrapper that pairs the general and secure settings, built from either serialized
 * settings or the two objects.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class TClawMTOptions : PluginSettingsObject<TClawMTGeneralSettings, TClawMTSecureSettings>
    {
        public TClawMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public TClawMTOptions(TClawMTGeneralSettings generalSettings, TClawMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
