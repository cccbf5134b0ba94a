using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.Sdk.ModuleModel;
using RangeStatisticWidget = Weldalio.Widgets.RangeStatisticWidget;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 区间统计 on the candle chart: a right-drag (IntervalRectangleTool) or the chart group's range
    /// (IntervalStatisticNotify) marks candles with a rectangle; the pointer tool (IntervalPointerTool)
    /// moves and resizes it; the range's statistics (start and end price, high, low, rise, amplitude,
    /// volume, amount, rising and falling candles) show in the range statistics window beside it. Esc or
    /// the group's clear message (ClearIntervalStatisticNotify) takes the range away.
    /// </summary>
    public class IntervalStatisticsFunction : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// The chart group looks its interval statistics up under this type (Esc and Back go to it first).
        /// </summary>
        public ComponentType componentType => ComponentType.IntervalStatistic;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.MouseDown,
            EventType.MouseMove,
            EventType.MouseUp,
            EventType.IntervalStatisticNotify,
            EventType.ClearIntervalStatisticNotify,
            EventType.ShortcutNotify,
            EventType.SecurityChanged,
        };

        /// <summary>
        /// The range rectangles drawn (one at most: the rectangle tool makes one while the list is empty).
        /// </summary>
        public List<IntervalGraphicsBase> GraphicsList { get; } = new List<IntervalGraphicsBase>();

        public DrawLineState CurrentState { get; set; } = DrawLineState.StartOneCreate;

        /// <summary>
        /// The tool the mouse works with: the pointer once a range is drawn, else the rectangle tool.
        /// </summary>
        public ToolType ToolType { get; set; } = ToolType.Rectangle;

        private readonly IntervalRectangleTool rectangleTool = new IntervalRectangleTool();

        private readonly IntervalPointerTool pointerTool = new IntervalPointerTool();

        private RangeStatisticWidget statisticWindow;

        private Security security = Security.BadSecurity;

        private string securityName = string.Empty;

        public IntervalStatisticsFunction()
        {
            rectangleTool.ChartFunction = this;
            pointerTool.ChartFunction = this;
        }

        private IntervalTool CurrentTool => ToolType == ToolType.Rectangle ? (IntervalTool)rectangleTool : pointerTool;

        public IPlotArea PlotAreaData()
        {
            return Containers.GetPlotAreaData();
        }

        public void SetCursor(Cursor cursor)
        {
            NotifyHostEvent?.Invoke(EventType.ChartCursor, this, new CursorArgs(cursor));
        }

        /// <summary>
        /// The statistics window, null until a range was counted.
        /// </summary>
        public FrameworkElement GetStatisticWindow()
        {
            return statisticWindow;
        }

        /// <summary>
        /// A mouse x snapped to the middle of its candle.
        /// </summary>
        public double FixPointX(double x)
        {
            return DataProvider?.candleDataCollection != null ? DataProvider.candleDataCollection.FixPointToKLineCenter(x) : x;
        }

        /// <summary>
        /// The range moved or resized to the candles between the two x positions: counted again.
        /// </summary>
        public void ResizeRectPositon(double left, double right)
        {
            var candleData = DataProvider?.candleDataCollection;
            if (candleData == null)
            {
                return;
            }
            var cache = candleData.GetAllCandleCacheData();
            int start = cache.Keys.ToList().IndexOf(candleData.GetDatetimeByMouseX(Math.Min(left, right)));
            int end = cache.Keys.ToList().IndexOf(candleData.GetDatetimeByMouseX(Math.Max(left, right)));
            if (start < 0 || end < start)
            {
                return;
            }
            var data = CandleRangeStatistics.Count(cache, start, end);
            data.code = security;
            data.name = securityName;
            data.period = candleData.KlinePeriod;
            data.right_opt = candleData.GetRightArgs();
            if (statisticWindow == null)
            {
                statisticWindow = new RangeStatisticWidget() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                statisticWindow.bar.MouseLeftButtonUp += (s, e) => ClearRange();
                Containers.GetElementMask().AsCanvas().Children.Add(statisticWindow);
            }
            statisticWindow.set_data(data);
        }

        /// <summary>
        /// The statistics window put beside the range (right of it, or left where the plot ends).
        /// </summary>
        public void ResizeStatisticWindow(double x, double y, Rect rect)
        {
            if (statisticWindow == null)
            {
                return;
            }
            statisticWindow.Visibility = Visibility.Visible;
            statisticWindow.UpdateLayout();
            var plotArea = PlotAreaData().GetPlotArea();
            double left = x + statisticWindow.ActualWidth > plotArea.Right ? Math.Max(plotArea.Left, rect.Left - statisticWindow.ActualWidth) : x;
            Canvas.SetLeft(statisticWindow, left);
            Canvas.SetTop(statisticWindow, Math.Max(plotArea.Top, Math.Min(y, plotArea.Bottom - statisticWindow.ActualHeight)));
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.MouseDown:
                    if (Unwrap(e) is MouseButtonEventArgs down)
                    {
                        CurrentTool.OnMouseDown(down);
                    }
                    break;
                case EventType.MouseMove:
                    if (DataProvider?.candleDataCollection != null)
                    {
                        var chartArgs = e as ChartEventArgs ?? new ChartEventArgs() { RealEventArgs = e };
                        if (chartArgs.RealEventArgs is MouseEventArgs)
                        {
                            var (first, last) = CandleXRange();
                            CurrentTool.OnMouseMove(chartArgs, first, last);
                        }
                    }
                    break;
                case EventType.MouseUp:
                    if (Unwrap(e) is MouseButtonEventArgs up)
                    {
                        CurrentTool.OnMouseUp(up);
                        if (ToolType == ToolType.Rectangle && GraphicsList.FirstOrDefault() is IntervalGraphicsRectangle drawn)
                        {
                            // The drawn range is counted, and the pointer takes over to move or resize it.
                            ToolType = ToolType.Pointer;
                            CurrentState = DrawLineState.AfterOneCreated;
                            ResizeRectPositon(drawn.CurrentRect.Left, drawn.CurrentRect.Right);
                            ResizeStatisticWindow(drawn.CurrentRect.Right, drawn.CurrentRect.Bottom / 2, drawn.CurrentRect);
                        }
                    }
                    break;
                case EventType.IntervalStatisticNotify:
                    if (e is IntervalStatisticEventArgs range)
                    {
                        ShowRange(range);
                    }
                    break;
                case EventType.ShortcutNotify:
                    if (e is KeyResultArgs key && key.ComponentType == ComponentType.IntervalStatistic)
                    {
                        // Esc or Back takes a shown range away and is used up by it.
                        key.Result = GraphicsList.Count > 0;
                        key.IsDone = key.Result;
                        ClearRange();
                    }
                    break;
                case EventType.SecurityChanged:
                    if (e is SecurityChangedArgs changed)
                    {
                        security = changed.NewSecurity;
                        securityName = changed.NewSecurity?.Code.ToString() ?? string.Empty;
                    }
                    ClearRange();
                    break;
                default:
                    ClearRange();
                    break;
            }
        }

        private static EventArgs Unwrap(EventArgs e)
        {
            return e is ChartEventArgs chartArgs && chartArgs.RealEventArgs != null ? chartArgs.RealEventArgs : e;
        }

        /// <summary>
        /// The x of the first and the last candle's middle: a range is not moved past them.
        /// </summary>
        private (double first, double last) CandleXRange()
        {
            var candleData = DataProvider.candleDataCollection;
            var cache = candleData.GetAllCandleCacheData();
            if (cache.Count == 0)
            {
                return (double.NaN, PlotAreaData().GetPlotArea().Right);
            }
            return (candleData.GetMouseXByDatetime(cache.Keys.First()), candleData.GetMouseXByDatetime(cache.Keys.Last()) + candleData.stickWidth);
        }

        private void ShowRange(IntervalStatisticEventArgs range)
        {
            ClearRange();
            if (!string.IsNullOrEmpty(range.SecurityName))
            {
                securityName = range.SecurityName;
            }
            var start = range.StartPoint;
            var end = range.EndPoint;
            if (start.X > end.X)
            {
                (start, end) = (end, start);
            }
            ToolType = ToolType.Rectangle;
            CurrentState = DrawLineState.StartOneCreate;
            var plotArea = PlotAreaData().GetPlotArea();
            var rect = (IntervalGraphicsRectangle)rectangleTool.CreateGraphics(new Point(FixPointX(start.X), plotArea.Top));
            rect.chartFunction = this;
            rect.IsSelected = true;
            Containers.AdjustVisuals(rect, VisualType.IntervalStatitistic);
            GraphicsList.Add(rect);
            rectangleTool.ResizeSelectedArea(new Point(FixPointX(start.X), plotArea.Top), new Point(FixPointX(end.X), plotArea.Bottom));
            ToolType = ToolType.Pointer;
            CurrentState = DrawLineState.AfterOneCreated;
            ResizeRectPositon(rect.CurrentRect.Left, rect.CurrentRect.Right);
            ResizeStatisticWindow(rect.CurrentRect.Right, rect.CurrentRect.Bottom / 2, rect.CurrentRect);
        }

        private void ClearRange()
        {
            foreach (var graphics in GraphicsList)
            {
                Containers?.AdjustVisuals(graphics, VisualType.IntervalStatitistic, CurdType.Remove);
            }
            GraphicsList.Clear();
            if (statisticWindow != null)
            {
                statisticWindow.Visibility = Visibility.Collapsed;
            }
            ToolType = ToolType.Rectangle;
            CurrentState = DrawLineState.StartOneCreate;
        }

        public void RegistComponent()
        {
            ClearRange();
        }

        public void RemoveComponent()
        {
            ClearRange();
            if (statisticWindow != null)
            {
                Containers?.GetElementMask().AsCanvas().Children.Remove(statisticWindow);
                statisticWindow = null;
            }
        }
    }

    /// <summary>
    /// A candle range's statistics: its base price is the close of the candle before the range (the
    /// first candle's previous close, else its open, when the range starts the data), its end price the
    /// last close; rise and amplitude are taken on the base price.
    /// </summary>
    public static class CandleRangeStatistics
    {
        public static stock_candle_statisticdata Count(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candles, int startIndex, int endIndex)
        {
            var data = new stock_candle_statisticdata() { type = statistic_type.stock_candle, hight = double.NaN, low = double.NaN };
            var times = candles.Keys.ToList();
            startIndex = Math.Max(0, startIndex);
            endIndex = Math.Min(times.Count - 1, endIndex);
            if (startIndex > endIndex)
            {
                return data;
            }
            data.count = endIndex - startIndex + 1;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var candle = candles[times[i]];
                double open = Value(candle, QuoteFields.open), close = Value(candle, QuoteFields.close);
                double high = Value(candle, QuoteFields.high), low = Value(candle, QuoteFields.low);
                if (!double.IsNaN(high) && !double.IsNaN(low))
                {
                    data.hight = double.IsNaN(data.hight) ? high : Math.Max(data.hight, high);
                    data.low = double.IsNaN(data.low) ? low : Math.Min(data.low, low);
                }
                if (close > open)
                {
                    data.rise_count++;
                }
                else if (close < open)
                {
                    data.fall_count++;
                }
                else
                {
                    data.no_change_count++;
                }
                data.volume += Value(candle, QuoteFields.transaction_volume, 0);
                data.money += Value(candle, QuoteFields.transaction_amount, 0);
                data.change_rate += Value(candle, QuoteFields.turnover_rate, 0);
            }
            var first = candles[times[startIndex]];
            data.start_timer = times[startIndex];
            data.pre_timer = startIndex > 0 ? times[startIndex - 1] : times[startIndex];
            data.start_price = startIndex > 0 ? Value(candles[times[startIndex - 1]], QuoteFields.close)
                : (first.ContainsKey(QuoteFields.prev_close) ? Value(first, QuoteFields.prev_close) : Value(first, QuoteFields.open));
            data.end_timer = times[endIndex];
            data.end_price = Value(candles[times[endIndex]], QuoteFields.close);
            data.average = data.volume > 0 ? data.money / data.volume : double.NaN;
            data.rise_amount = data.end_price - data.start_price;
            data.rise_percentage = data.start_price > 0 ? data.rise_amount / data.start_price * 100 : double.NaN;
            data.amplitude = data.start_price > 0 ? (data.hight - data.low) / data.start_price * 100 : double.NaN;
            return data;
        }

        private static double Value(Dictionary<Field, FieldValue> candle, QuoteField field, double missing = double.NaN)
        {
            if (!candle.TryGetValue(field, out FieldValue value) || value.IsBad)
            {
                return missing;
            }
            double result = value.ValueAsDouble();
            return double.IsNaN(result) ? missing : result;
        }
    }
}
