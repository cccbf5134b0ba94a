/*
 * Pairs the general and secure settings through PluginSettingsObject, built from serialized
 * settings or from two ready objects, with both constructors only forwarding to the base.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class MiniChartGroupMTOptions : PluginSettingsObject<MiniChartGroupMTGeneralSettings, MiniChartGroupMTSecureSettings>
    {
        public MiniChartGroupMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        { }

        public MiniChartGroupMTOptions(MiniChartGroupMTGeneralSettings generalSettings, MiniChartGroupMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        { }
    }
}
