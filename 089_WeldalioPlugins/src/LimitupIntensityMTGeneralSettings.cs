/*
 * Saved options for the limit-up plugin: the channel, the plugin group (One by default), and two
 * statistics filter switches that both start on.
 */
using Weldalio.Context.Interface;
using Weldalio.Core.DataModel;

using Weldalio.Plugin.Interface;namespace Weldalio.Plugins
{
    public class LimitupIntensityMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public bool StatisticsGme2Str { get; set; } = true;

        public bool StatisticsST { get; set; } = true;
    }
}
