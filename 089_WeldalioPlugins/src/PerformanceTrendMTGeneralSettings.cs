using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Saved performance-trend choices: the set the pane names and the figure it draws (076's finance layout sets
    /// both on each pane it lays out).
    /// </summary>
    public class PerformanceTrendMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public PerformanceTrendCategory Category { get; set; } = PerformanceTrendCategory.ALLA;

        public PerformanceTrendMetric Metric { get; set; } = PerformanceTrendMetric.SYL;
    }
}
