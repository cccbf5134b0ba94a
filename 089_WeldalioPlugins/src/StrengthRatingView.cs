using System.Windows.Data;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The strength-rating plug-in's view: the line chart of its DataContext's ChartViewModel
    /// (StrengthRatingViewModel) in the theme's colours.
    /// </summary>
    public class StrengthRatingView : MarketAuctionChartVisual
    {
        public StrengthRatingView()
        {
            SetBinding(ChartProperty, new Binding("ChartViewModel"));
        }
    }
}
