/*
 * General plugin-group settings: a channel ID and a group ID that defaults to One.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class LimitupGeneMTGeneralSettings: IPluginGroupSettings
    {
        /// <summary>
        /// 通道ID
        /// </summary>
        public ChannelIDs ChannelID { get; set; }
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }
}
