using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Jalsavan.Sdk.AppService;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// K线最高最低价标注: the highest high and the lowest low of the candles shown, each written
    /// beside its candle with an arrow pointing at it, while the chart settings' high and low mark
    /// (MarHighAndLowStatus) is on.
    /// </summary>
    public class CandleMark : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.NormalComponentType_CandleMark;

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
            EventType.CandlePushTypeNotify,
        };

        private readonly FormattedTextVisual textVisual = new FormattedTextVisual();

        private bool isInit;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                textVisual.DataParameter.Clear();
                if (isInit)
                {
                    textVisual.DoPlot();
                }
                return;
            }
            Replot();
        }

        private void Replot()
        {
            if (Containers?.MasterChart == null || DataProvider?.candleDataCollection == null)
            {
                return;
            }
            if (!isInit)
            {
                isInit = true;
                Containers.MasterChart.AdjustVisuals(textVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_ADD);
            }
            textVisual.DataParameter.Clear();
            var candles = DataProvider.candleDataCollection.GetPartialCacheData();
            if (ConfigAccessor.Get<ChartShowConfig>().MarHighAndLowStatus && candles != null)
            {
                // The first candle wins a tie, as the leftmost mark.
                DateTime highTime = DateTime.MinValue, lowTime = DateTime.MinValue;
                double high = double.MinValue, low = double.MaxValue;
                foreach (var candle in candles)
                {
                    if (candle.Value.TryGetValue(QuoteFields.high, out FieldValue h) && h.ValueAsDouble() > high)
                    {
                        high = h.ValueAsDouble();
                        highTime = candle.Key;
                    }
                    if (candle.Value.TryGetValue(QuoteFields.low, out FieldValue l) && l.ValueAsDouble() < low)
                    {
                        low = l.ValueAsDouble();
                        lowTime = candle.Key;
                    }
                }
                AddMark(highTime, high, true);
                AddMark(lowTime, low, false);
            }
            textVisual.DoPlot();
        }

        /// <summary>
        /// The price with an arrow at the candle's centre: right of it, or left of it where the text
        /// would pass the plot area's right edge; above the high's point and below the low's.
        /// </summary>
        private void AddMark(DateTime time, double price, bool isHigh)
        {
            if (time == DateTime.MinValue || double.IsNaN(price) || !DataProvider.candleDataCollection.GetMouseYbyYValue(price, out double mouseY))
            {
                return;
            }
            double mouseX = DataProvider.candleDataCollection.GetMouseXByDatetime(time);
            Rect plot = Containers.MasterChart.GetPlotAreaData().GetPlotArea();
            string priceText = price.ToString(DataProvider.candleDataCollection.GetDigit());
            var text = ChartHelpers.GetFormattedText("←" + priceText, Theme.Brushes[BrushKeys.C3], 12);
            if (mouseX + text.Width > plot.Right)
            {
                text = ChartHelpers.GetFormattedText(priceText + "→", Theme.Brushes[BrushKeys.C3], 12);
                mouseX -= text.Width;
            }
            double top = isHigh ? mouseY - text.Height : mouseY;
            textVisual.DataParameter.points.Add(new FormattedTextPoint(new Point(mouseX, top), text));
        }

        public void RegistComponent()
        {
            RemoveComponent();
        }

        public void RemoveComponent()
        {
            if (isInit)
            {
                Containers.MasterChart.AdjustVisuals(textVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_DELETE);
                isInit = false;
            }
        }
    }
}
