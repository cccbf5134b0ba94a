using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using static Jalsavan.Sdk.AppService;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 分时最新价线: a line across the trend chart at the latest price (the latest quote, or the
    /// last trend point's price), drawn as the chart settings' trend latest-price line
    /// (TrendLatestPriceLineSetting) says.
    /// </summary>
    public class TrendLatestPriceTag : LastPriceTag
    {
        public TrendLatestPriceTag()
        {
            NeededEvents = new List<EventType>()
            {
                EventType.SecurityChanged,
                EventType.YRangeChanged,
                EventType.MasterChartSizeChanged,
                EventType.TrendReplotNotify,
                EventType.TrendPushTypeNotify,
            };
        }

        public override ComponentType componentType => ComponentType.NormalComponentType_TrendLatestPriceTag;

        /// <summary>
        /// The last trend point's price, NaN without trend data.
        /// </summary>
        protected override double GetLastDataPrice()
        {
            var times = DataProvider.trendDataCollection?.GetAllTrendCacheData();
            if (times != null && times.Count > 0)
            {
                return DataProvider.trendDataCollection.GetPriceByIndex(times.Last());
            }
            return double.NaN;
        }

        protected override Pen GetLinePen()
        {
            var config = ConfigAccessor.Get<ChartShowConfig>().TrendLatestPriceLineSetting;
            return config != null && config.TrendPriceLineStatus
                ? Pens.MakePen(SolidColorBrushes.MakeOpacityBrushKey(config.BrushKey, config.Opacity), config.LineThickness, ChartConfigManager.GetDashStyle(config.LineType))
                : null;
        }
    }
}
