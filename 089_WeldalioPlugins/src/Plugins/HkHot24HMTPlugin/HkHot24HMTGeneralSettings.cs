/*
 * Group settings kept for this plugin: a channel ID, and a plugin group that is One by default.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins.Plugins.HkHot24HMTPlugin
{
    public class HkHot24HMTGeneralSettings: IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }
}
