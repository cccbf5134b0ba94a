/*
 * Group settings for this plugin: a channel ID and a plugin group that starts as One.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class CapitalFlowMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public CapitalFlowMTGeneralSettings()
        {

        }
    }
}
