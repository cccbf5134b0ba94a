using Weldalio.Plugins;

namespace MarketTurnover.Views
{
    /// <summary>The market-turnover plug-in's content: the chart of its MarketTurnoverViewModel (ChartViewModel).</summary>
    public class MarketTurnoverView : SimpleBarChartVisual
    {
        public MarketTurnoverView() : base(nameof(MarketTurnoverViewModel.ChartViewModel))
        {
        }
    }
}
