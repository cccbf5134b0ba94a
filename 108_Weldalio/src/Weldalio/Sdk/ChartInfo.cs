using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The chart grid's selected tab as it is saved and restored (ChartGridWidget.get_chart_info/set_chart_info):
    /// the tab's name and the period it shows.
    /// </summary>
    public class ChartInfo
    {
        public string SelectItemName { get; set; } = string.Empty;

        public Period period { get; set; }
    }
}
