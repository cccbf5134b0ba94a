/*
 * Settings object for this plugin, built either from serialized settings or from two setting
 * instances; the general settings type fills both type slots.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class CapitalFlowMTOptions : PluginSettingsObject<CapitalFlowMTGeneralSettings, CapitalFlowMTGeneralSettings>
    {
        public CapitalFlowMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public CapitalFlowMTOptions(CapitalFlowMTGeneralSettings generalSettings, CapitalFlowMTGeneralSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
