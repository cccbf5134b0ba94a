/*
 * Pairs this plugin's general and secure settings into one settings object, built either from
 * serialized plugin settings or from the two parts directly.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// 港股交易状态插件配置
    /// </summary>
    public class TradingStatusMTOptions : PluginSettingsObject<TradingStatusMTGeneralSettings, TradingStatusMTSecureSettings>
    {
        public TradingStatusMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public TradingStatusMTOptions(TradingStatusMTGeneralSettings generalSettings, TradingStatusMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
