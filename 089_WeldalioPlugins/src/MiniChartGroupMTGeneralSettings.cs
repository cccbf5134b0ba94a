/*
 * General per-instance settings carried by MiniChartGroupMTOptions, using plain auto-properties
 * with no validation.
 */
using Weldalio.DataModel.Business.Foundation;
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class MiniChartGroupMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public AnalysisChartType ChartType { get; set; }

        public string FixSecurity { get; set; }

        public int ZoomIndex { get; set; }

        public bool IsLock { get; set; }

        /// <summary>
        /// Defaults to group One; the other properties keep their type defaults (null, 0, false).
        /// </summary>
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }
}
