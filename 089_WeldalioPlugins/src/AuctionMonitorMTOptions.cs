using Weldalio.Plugin.Settings;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 竞价监测器插件设置
    /// </summary>
    public class AuctionMonitorMTOptions : PluginSettingsObject<AuctionMonitorMTGeneralSettings, AuctionMonitorMTSecureSettings>
    {
        /// <summary>
        /// 竞价监测器插件构造函数
        /// </summary>
        /// <param name="serializedSettings"></param>
        public AuctionMonitorMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        /// <summary>
        /// 竞价监测器插件构造函数
        /// </summary>
        /// <param name="generalSettings"></param>
        /// <param name="secureSettings"></param>
        public AuctionMonitorMTOptions(AuctionMonitorMTGeneralSettings generalSettings, AuctionMonitorMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
