using Weldalio.Plugins;

namespace PrefabComponent.UI
{
    /// <summary>The rise/fall statistics plug-in's content: the chart of its RiseFallStatisticsViewModel (ChartViewModel).</summary>
    public class RiseFallStatisticsView : SimpleBarChartVisual
    {
        public RiseFallStatisticsView() : base("ChartViewModel")
        {
        }
    }
}
