using Weldalio.Plugin.Settings;
using Weldalio.UI;

namespace Weldalio.Plugins
{

    /// <summary>
    /// 竞价数据参数
    /// </summary>
    public class AuctionDataMTOptions : PluginSettingsObject<AuctionDataMTGeneralSettings, AuctionDataMTSecureSettings>
    {
        /// <summary>
        /// 竞价数据构造函数
        /// </summary>
        /// <param name="serializedSettings"></param>
        public AuctionDataMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        /// <summary>
        /// 竞价数据构造函数
        /// </summary>
        /// <param name="generalSettings"></param>
        /// <param name="secureSettings"></param>
        public AuctionDataMTOptions(AuctionDataMTGeneralSettings generalSettings, AuctionDataMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
