using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using static Jalsavan.Sdk.AppService;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// K线倒计时: the time left until the last candle closes, written under the latest price at the
    /// right of the main chart while the chart settings' count-down (CountDown) is on. Intraday
    /// candles are stamped with their close, so the last candle closes at its own time.
    /// </summary>
    public class CountDown : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.NormalComponentType_CountDown;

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

        // Refreshes the text each second between data events.
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        private bool isInit;

        public CountDown()
        {
            timer.Tick += (s, e) => Replot();
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                // The old security's count-down goes at once; the new one starts with its data.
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
            var config = ConfigAccessor.Get<ChartShowConfig>().CountDown;
            var candles = DataProvider.candleDataCollection.GetAllCandleCacheData();
            if (config != null && config.CountDownStatus && candles != null && candles.Count > 0)
            {
                var last = candles.Last();
                TimeSpan? remaining = CountDownTime.GetRemaining(last.Key, DataProvider.candleDataCollection.KlinePeriod, DateTimeService.ServerTime);
                if (remaining != null && last.Value.TryGetValue(QuoteFields.close, out FieldValue close)
                    && DataProvider.candleDataCollection.GetMouseYbyYValue(close.ValueAsDouble(), out double mouseY))
                {
                    Rect plot = Containers.MasterChart.GetPlotAreaData().GetPlotArea();
                    var text = ChartHelpers.GetFormattedText(CountDownTime.FormatRemaining(remaining.Value), Theme.Brushes[config.BrushKey ?? BrushKeys.Orange4], GetFontSize(config.CountDownStyle));
                    textVisual.DataParameter.points.Add(new FormattedTextPoint(new Point(plot.Right - text.Width - 2, mouseY + 2), text));
                }
            }
            textVisual.DoPlot();
            // The timer runs only while a count-down is shown.
            timer.IsEnabled = textVisual.DataParameter.points.Count > 0;
        }

        /// <summary>
        /// The text size of the settings' style (CountDownType): small 12, middle 14, big 16.
        /// </summary>
        private static double GetFontSize(int style)
        {
            switch (style)
            {
                case CountDownType.Small: return 12;
                case CountDownType.Middle: return 14;
                default: return 16;
            }
        }

        public void RegistComponent()
        {
            RemoveComponent();
        }

        public void RemoveComponent()
        {
            timer.Stop();
            if (isInit)
            {
                Containers.MasterChart.AdjustVisuals(textVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_DELETE);
                isInit = false;
            }
        }
    }

    /// <summary>
    /// CountDown's rules (no WPF): the bar's length for a period, the time left until a bar closes, its text.
    /// </summary>
    public static class CountDownTime
    {
        /// <summary>
        /// The length of one bar of a seconds or minutes period; null for the others (day and longer,
        /// trend, tick), which get no count-down.
        /// </summary>
        public static TimeSpan? GetBarLength(Period period)
        {
            if (period == null)
            {
                return null;
            }
            if (period.IsSecond)
            {
                // five_sec .. thirty_sec
                if (period.Equals(Periods.five_sec)) return TimeSpan.FromSeconds(5);
                if (period.Equals(Periods.ten_sec)) return TimeSpan.FromSeconds(10);
                if (period.Equals(Periods.fifteen_sec)) return TimeSpan.FromSeconds(15);
                return TimeSpan.FromSeconds(30);
            }
            if (period.IsMinute)
            {
                return TimeSpan.FromMinutes(period.GetCount());
            }
            return null;
        }

        /// <summary>
        /// The time left until the bar stamped barTime closes, at now; null when the period has no
        /// count-down or the bar is not open at now (already closed, as in a break, or more than one
        /// bar ahead).
        /// </summary>
        public static TimeSpan? GetRemaining(DateTime barTime, Period period, DateTime now)
        {
            TimeSpan? length = GetBarLength(period);
            if (length == null)
            {
                return null;
            }
            TimeSpan remaining = barTime - now;
            if (remaining <= TimeSpan.Zero || remaining > length.Value)
            {
                return null;
            }
            return remaining;
        }

        /// <summary>
        /// mm:ss, the minutes counted whole (a sixty-minute bar shows 60:00 at its start).
        /// </summary>
        public static string FormatRemaining(TimeSpan remaining)
        {
            // A part second left counts as a whole one, so the text reaches 00:01 and not 00:00 before the close.
            int seconds = (int)Math.Ceiling(remaining.TotalSeconds);
            return $"{seconds / 60:D2}:{seconds % 60:D2}";
        }
    }
}
