/*
 * Holds the plugin's general settings, with the group set to General and the channel left unset
 * until assigned.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;

namespace Product.B2B
{
    public class ClearanceStockReviewMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.General;
    }
}
