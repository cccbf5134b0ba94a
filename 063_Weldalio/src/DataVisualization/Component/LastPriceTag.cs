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
    /// 最新价线: a line across the main chart at the latest price (the last candle's close, or the
    /// latest quote), drawn as the chart settings' latest-price line (LatestMarkedPrice) says.
    /// </summary>
    public class LastPriceTag : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public virtual ComponentType componentType => ComponentType.LastPriceTag;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.SecurityChanged,
            EventType.YRangeChanged,
            EventType.MasterChartSizeChanged,
            EventType.CandleReplotNotify,
            EventType.TrendReplotNotify,
            EventType.CandlePushTypeNotify,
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
        /// The latest price: the quote's latest field when the chart holds it, else the last candle's close.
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
            return GetLastDataPrice();
        }

        /// <summary>
        /// The last candle's close, NaN without candles.
        /// </summary>
        protected virtual double GetLastDataPrice()
        {
            var candles = DataProvider.candleDataCollection?.GetAllCandleCacheData();
            if (candles != null && candles.Count > 0 && candles.Last().Value.TryGetValue(QuoteFields.close, out FieldValue close))
            {
                return close.ValueAsDouble();
            }
            return double.NaN;
        }

        /// <summary>
        /// The pen of the chart settings' latest-price line (LatestMarkedPrice), null while it is off.
        /// </summary>
        protected virtual Pen GetLinePen()
        {
            var config = ConfigAccessor.Get<ChartShowConfig>().LatestMarkedPrice;
            return config.LatestMarkedPriceStatus
                ? Pens.MakePen(SolidColorBrushes.MakeOpacityBrushKey(config.BrushKey, config.Opacity), config.LineThickness, ChartConfigManager.GetDashStyle(config.LineType))
                : null;
        }

        private void Replot()
        {
            if (Containers?.MasterChart == null || DataProvider == null)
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
            Pen pen = GetLinePen();
            double price = GetLatestPrice();
            if (pen != null && !double.IsNaN(price) && GetMouseYByYValue(price, out double mouseY))
            {
                Rect plot = Containers.MasterChart.GetPlotAreaData().GetPlotArea();
                lineVisual.Clip = new RectangleGeometry(plot);
                lineParam.LinePen = pen;
                lineParam.Lines.Add(new LinePoint(new Point(plot.Left, mouseY), new Point(plot.Right, mouseY)));
            }
            lineVisual.DoPlot();
        }

        private bool GetMouseYByYValue(double yValue, out double mouseY)
        {
            mouseY = 0;
            if (DataProvider.candleDataCollection != null)
            {
                return DataProvider.candleDataCollection.GetMouseYbyYValue(yValue, out mouseY);
            }
            return DataProvider.trendDataCollection != null && DataProvider.trendDataCollection.GetMouseYbyYValue(yValue, out mouseY);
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
