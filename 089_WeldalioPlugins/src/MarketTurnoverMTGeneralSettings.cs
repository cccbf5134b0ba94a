/*
 * Bindable general settings for the market turnover plugin: the sync group, which starts at One,
 * and the component channel, which starts at its enum default.
 */
using Weldalio.Core;
using Weldalio.Sdk;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    /// <summary>
    /// 环境设置
    /// </summary>
    public class MarketTurnoverMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        private PluginGroupIDs pluginGroupID=PluginGroupIDs.One;

        /// <summary>
        /// 同步组
        /// </summary>
        public PluginGroupIDs PluginGroupID
        {
            get { return pluginGroupID; }
            set
            {
                // Returning early on an equal value means PropertyChanged fires only on a real
                // change. The ChannelID setter below keeps the same rule.
                if (pluginGroupID == value) return;
                pluginGroupID = value;
                OnPropertyChanged(nameof(PluginGroupID));
            }
        }

        private ChannelIDs channelID;

        /// <summary>
        /// 组件通道
        /// </summary>
        public ChannelIDs ChannelID
        {
            get { return channelID; }
            set
            {
                if (channelID == value) return;
                channelID = value;
                OnPropertyChanged(nameof(ChannelID));
            }
        }
    }
}
