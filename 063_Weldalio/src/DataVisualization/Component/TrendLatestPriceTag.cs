using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Extension;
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
    public class TrendLatestPriceTag : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.NormalComponentType_TrendLatestPriceTag;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.SecurityChanged,
            EventType.YRangeChanged,
            EventType.MasterChartSizeChanged,
            EventType.TrendReplotNotify,
            EventType.TrendPushTypeNotify,
        };

        private readonly StraightLineVisual lineVisual = new StraightLineVisual();

        private readonly LineParameter lineParam = new LineParameter();

        private bool isInit;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // The latest price is pushed, so it is asked for the subscription too.
            return new List<QuoteField>() { QuoteFields.latest };
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                // The old security's line goes at once; the new one is drawn with its data.
                lineParam.Lines.Clear();
                if (isInit)
                {
                    lineVisual.DoPlot();
                }
                return;
            }
            Replot();
        }

        /// <summary>
        /// The latest price: the quote's latest field when the chart holds it, else the last trend point's price.
        /// </summary>
        private double GetLatestPrice()
        {
            var extFields = DataProvider.CurDataCollection?.GetComponentExtFieldData();
            if (extFields != null && extFields.TryGetValue(QuoteFields.latest, out object latest))
            {
                double price = latest.ValueAsDouble();
                if (!double.IsNaN(price) && price > 0)
                {
                    return price;
                }
            }
            var times = DataProvider.trendDataCollection?.GetAllTrendCacheData();
            if (times != null && times.Count > 0)
            {
                return DataProvider.trendDataCollection.GetPriceByIndex(times.Last());
            }
            return double.NaN;
        }

        private void Replot()
        {
            if (Containers?.MasterChart == null || DataProvider?.trendDataCollection == null)
            {
                return;
            }
            if (!isInit)
            {
                isInit = true;
                Containers.MasterChart.AdjustVisuals(lineVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_ADD);
                lineVisual.ListLineParameter.Add(lineParam);
            }
            lineParam.Lines.Clear();
            var config = ConfigAccessor.Get<ChartShowConfig>().TrendLatestPriceLineSetting;
            double price = GetLatestPrice();
            if (config != null && config.TrendPriceLineStatus && !double.IsNaN(price) && DataProvider.trendDataCollection.GetMouseYbyYValue(price, out double mouseY))
            {
                Rect plot = Containers.MasterChart.GetPlotAreaData().GetPlotArea();
                lineVisual.Clip = new RectangleGeometry(plot);
                lineParam.LinePen = Pens.MakePen(SolidColorBrushes.MakeOpacityBrushKey(config.BrushKey, config.Opacity), config.LineThickness, ChartConfigManager.GetDashStyle(config.LineType));
                lineParam.Lines.Add(new LinePoint(new Point(plot.Left, mouseY), new Point(plot.Right, mouseY)));
            }
            lineVisual.DoPlot();
        }

        public void RegistComponent()
        {
            RemoveComponent();
        }

        public void RemoveComponent()
        {
            if (isInit)
            {
                Containers.MasterChart.AdjustVisuals(lineVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_DELETE);
                lineVisual.ListLineParameter.Remove(lineParam);
                isInit = false;
            }
        }
    }
}
