/*
 * Group settings for the balance plug-in: a channel and a plug-in group that defaults to One.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class BalanceDataAnalysisMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }
}
