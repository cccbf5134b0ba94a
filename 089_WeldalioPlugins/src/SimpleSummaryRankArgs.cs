/*
 * Carries the settings that SimpleSummaryRankPlugin's constructor reads: director, optional GUID,
 * sort field and order, and one extra column.
 */
using Weldalio.Core;
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    internal class SimpleSummaryRankArgs
    {
        public PluginDirectorBase Director { get; set; }
        public string PluginGuid { get; set; }

        public Field SortField { get; set; }
        public SortOrder SortOrder { get; set; }

        public RankDataColumn SpecialColumn { get; set; }
    }
}
