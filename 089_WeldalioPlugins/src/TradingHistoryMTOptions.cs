/*
 * Binds the plugin's general settings to an empty secure-settings type. An options object is built
 * either from serialized PluginSettings or from explicit settings objects, and both paths go
 * straight to the base class.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class TradingHistoryMTSecureSettings
    {
    }

    public class TradingHistoryMTOptions : PluginSettingsObject<TradingHistoryMTGeneralSettings,TradingHistoryMTSecureSettings>
    {
        public TradingHistoryMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }
        public TradingHistoryMTOptions(TradingHistoryMTGeneralSettings generalSettings, TradingHistoryMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {

        }
    }
}
