using Weldalio.Core;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    /// <summary>
    /// 环境设置
    /// </summary>
    public class MarketVolatilityMTGeneralSettings : IPluginGroupSettings
    {
        /// <summary>
        /// 同步组
        /// </summary>
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        /// <summary>
        /// 组件通道
        /// </summary>
        public ChannelIDs ChannelID { get; set; }

    }
}
