using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 缺口: the candle chart's price gaps that later candles have not filled, the latest ones as many
    /// as the gap menu (ShowCapMenuItem, CandleConfig.CandleGapType) asks, each shaded from its candle
    /// to the right of the plot area between the two prices of the gap.
    /// </summary>
    public class CapControl : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.ShowCap;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.YRangeChanged,
            EventType.MasterChartSizeChanged,
            EventType.CandleReplotNotify,
            EventType.CandlePushTypeNotify,
        };

        private readonly RectVisual rectVisual = new RectVisual();

        private bool isInit;

        public CapControl()
        {
            // The gap menu publishes the chosen count after saving it.
            AggregatorInstance.EventAggregator.Subscribe<GapType>(GapTypeChanged);
        }

        private void GapTypeChanged(GapType gapType)
        {
            Replot();
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            Replot();
        }

        private void Replot()
        {
            var candleData = DataProvider?.candleDataCollection;
            if (Containers?.MasterChart == null || candleData == null)
            {
                return;
            }
            if (!isInit)
            {
                isInit = true;
                Containers.MasterChart.AdjustVisuals(rectVisual, VisualType.Rectangle, VisualLevelType.FunctionComponentsMiddleRectangle, CurdType.Add);
            }
            rectVisual.rectParamter.Clear();
            var bars = candleData.GetAllCandleCacheData()
                .Where(p => p.Value.ContainsKey(QuoteFields.high) && p.Value.ContainsKey(QuoteFields.low))
                .Select(p => (p.Key, p.Value[QuoteFields.high].ValueAsDouble(), p.Value[QuoteFields.low].ValueAsDouble()));
            var plotArea = Containers.MasterChart.GetPlotAreaData().GetPlotArea();
            foreach (var gap in CandleGaps.OpenGaps(bars, (int)CandleConfig.CandleGapType))
            {
                if (!candleData.GetMouseYbyYValue(gap.Top, out double top) || !candleData.GetMouseYbyYValue(gap.Bottom, out double bottom))
                {
                    continue;
                }
                double left = Math.Max(plotArea.Left, candleData.GetMouseXByDatetime(gap.Time));
                if (left >= plotArea.Right)
                {
                    continue;
                }
                rectVisual.rectParamter.Add(new RectParameter()
                {
                    rect = new Rect(new Point(left, top), new Point(plotArea.Right, bottom)),
                    brush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray4, 0.6),
                });
            }
            rectVisual.DoPlot();
        }

        public void RegistComponent()
        {
            RemoveComponent();
        }

        public void RemoveComponent()
        {
            if (isInit)
            {
                Containers.MasterChart.AdjustVisuals(rectVisual, VisualType.Rectangle, VisualLevelType.FunctionComponentsMiddleRectangle, CurdType.Remove);
                isInit = false;
            }
        }
    }

    /// <summary>
    /// A price gap: between two neighbouring candles' ranges, opened at Time's candle.
    /// </summary>
    public class CandleGap
    {
        public DateTime Time { get; set; }

        public double Top { get; set; }

        public double Bottom { get; set; }

        /// <summary>
        /// The gap was opened upwards (its candle's low above the candle before's high).
        /// </summary>
        public bool IsUp { get; set; }
    }

    /// <summary>
    /// The gap rule: a gap opens where a candle's low is above the previous candle's high (up) or its
    /// high below the previous low (down); it is filled once a later candle reaches back across it (an up
    /// gap's bottom by its low, a down gap's top by its high).
    /// </summary>
    public static class CandleGaps
    {
        /// <summary>
        /// The latest <paramref name="count"/> gaps not filled, oldest first; none for a count of 0 or less.
        /// </summary>
        public static List<CandleGap> OpenGaps(IEnumerable<(DateTime time, double high, double low)> bars, int count)
        {
            var open = new List<CandleGap>();
            if (count <= 0)
            {
                return open;
            }
            bool hasPrevious = false;
            double previousHigh = 0, previousLow = 0;
            foreach (var (time, high, low) in bars)
            {
                if (double.IsNaN(high) || double.IsNaN(low))
                {
                    continue;
                }
                open.RemoveAll(g => g.IsUp ? low <= g.Bottom : high >= g.Top);
                if (hasPrevious && low > previousHigh)
                {
                    open.Add(new CandleGap() { Time = time, Top = low, Bottom = previousHigh, IsUp = true });
                }
                else if (hasPrevious && high < previousLow)
                {
                    open.Add(new CandleGap() { Time = time, Top = previousLow, Bottom = high, IsUp = false });
                }
                hasPrevious = true;
                previousHigh = high;
                previousLow = low;
            }
            return open.Skip(Math.Max(0, open.Count - count)).ToList();
        }
    }
}
