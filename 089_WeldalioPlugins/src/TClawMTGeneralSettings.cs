/*
 * General settings for the plugin; its group defaults to One and its channel to the enum's default
 * value.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class TClawMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }
}
