/*
 * Wraps the balance plug-in's settings, built either from a serialized PluginSettings or from two
 * settings objects; the general part and the secure part both use the general settings type.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class BalanceDataAnalysisMTOptions : PluginSettingsObject<BalanceDataAnalysisMTGeneralSettings, BalanceDataAnalysisMTGeneralSettings>
    {
        public BalanceDataAnalysisMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }
        public BalanceDataAnalysisMTOptions(BalanceDataAnalysisMTGeneralSettings generalSettings, BalanceDataAnalysisMTGeneralSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
