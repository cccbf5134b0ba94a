/*
 * Group settings for a sub-title bar; new instances start in group One.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class PluginSubTitleBarSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }
}
