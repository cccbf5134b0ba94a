/*
 * A typed settings container for the MassiveGainOrLossMT plugin. One constructor restores it from
 * serialized plugin settings and the other wraps existing general and secure settings; both pass
 * straight to the base.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class MassiveGainOrLossMTOptions : PluginSettingsObject<MassiveGainOrLossMTGeneralSettings, MassiveGainOrLossMTSecureSettings>
    {
        public MassiveGainOrLossMTOptions(PluginSettings serializedSettings)
            :base(serializedSettings)
        {
        }

        public MassiveGainOrLossMTOptions(MassiveGainOrLossMTGeneralSettings generalSettings, MassiveGainOrLossMTSecureSettings secureSettings)
            :base(generalSettings, secureSettings)
        {

        }
    }
}
