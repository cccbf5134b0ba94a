/*
 * Maps trading times to horizontal positions on an intraday chart that can hold opening and
 * closing call-auction segments and several trading days. SetAuctionTimes builds the discrete tick
 * lists and hands them to the TrendDiscreteDateTimeAxis created in the constructor: 3-second
 * auction ticks, per-minute session ticks, and 10-second fill-in after the last data point.
 * GetVerticalParameter recomputes _gridLineTimes through CaculateGridLines and turns them into
 * line segments. GetAxisPlotParamer labels those same times, so it shows the grid from the latest
 * calculation. Conversions between mouse position, index and time are delegated to the axis.
 */
using Weldalio.Util;
using System;
using System.CodeDom;
using System.Runtime;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using Weldalio.DataVisualization.Component;
using Weldalio.DataModel;
using Weldalio.DataVisualization.Interface;
using System.Windows.Media;
using Weldalio.Context;
using System.Collections.Concurrent;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.DrawLineLib;
using Weldalio.UI;
using Weldalio.LayoutManager;
using Weldalio.Common;
using Weldalio.Indicator;
using HtmlAgilityPack;
namespace Weldalio.DataVisualization
{
    public class SuperTradeXAxisHandler : XAxisHandler
    {
        /// <summary>
        /// Grid line times mapped to line thickness. The sorted order lets drawing and labelling
        /// walk lines from left to right and treat the first and last entries as edges.
        /// </summary>
        protected SortedDictionary<DateTime, double> _gridLineTimes = new SortedDictionary<DateTime, double>();
        private const string MultipleTrendFormat = "MM/dd";
        private const string TrendFormat = "HH:mm";
        private const int AuctionIntervalSeconds = 3;

        /// <summary>
        /// Base grid spacing, 30 minutes by default. CaculateGridLines multiplies it by a factor
        /// that depends on plot width, and treats sessions shorter than it specially when
        /// collecting boundaries.
        /// </summary>
        public double MinUnitMillisecond { get; set; } = 30 * 60 * 1000;
        /// <summary>
        /// 包括:开盘竞价刻度、连续竞价刻度
        /// </summary>
        internal readonly PolyLineDataSet AuctionSeriesData = new PolyLineDataSet();
        public SuperTradeXAxisHandler()
        {
            // SetAuctionTimes casts axis_x back to this type, so it must stay a
            // TrendDiscreteDateTimeAxis.
            this.axis_x = new TrendDiscreteDateTimeAxis();
        }
        //分时图的分割线算法，核心是：
        //声明一个时间和宽度的字典，遍历比较90个刻度，在时间前后浮动，记录距离最大的刻度得出最大的分割线列表
        //当时间在每个范围内时，向左或者向右浮动，记录到宽度的字典中，在最大刻度浮动时修改为粗线
        #region GridLines
        public override void CaculateGridLines(Rect plot_area, List<DateTime> scales)
        {
            TradeTimeSpanCollection tsc = axis_x.TradeTimeline;
            _gridLineTimes.Clear();
            // With no session list or fewer than two scales the grid stays empty, so
            // GetAxisPlotParamer also returns no labels.
            if (tsc != null && scales.Count > 1)
            {
                List<DateTime> dayboundaryTime = new List<DateTime>();
                dayboundaryTime.Add(scales[0]);
                dayboundaryTime.Add(scales[scales.Count - 1]);
                var oneunitWidth = plot_area.Width / MultipleTrendCount;
                // Spacing factor: total session minutes divided by the width of one trend unit,
                // rounded and doubled. E.g. 240 minutes on a 100-px single-day plot gives 2.4,
                // which rounds to 2 and doubles to 4, so lines are 4 × 30 = 120 minutes apart. On
                // an 800-px plot 0.3 rounds to 0, which is lifted to 1 below, giving 30-minute
                // spacing.
                double minute_after_ratio =
                    Math.Round(
                        tsc.Sum(it => (it.stop - it.start).TotalMinutes) / oneunitWidth) * 2;
                // A zero-width plot makes the division infinite, or NaN when there are no session
                // minutes, so no grid is produced.
                if ((double.IsNaN(minute_after_ratio)) || (double.IsInfinity(minute_after_ratio)))
                {
                    return;
                }

                minute_after_ratio = minute_after_ratio == 0 ? 1 : minute_after_ratio;
                double millisecondAfterRatio = minute_after_ratio * MinUnitMillisecond;
                // Up to five trend units, each session's end becomes a boundary candidate. For a
                // session shorter than the base unit, the second session's start is used instead,
                // but only when there are more than two sessions.
                if (MultipleTrendCount <= 5)
                    foreach (var index_and_time in tsc)
                    {
                        if ((index_and_time.stop - index_and_time.start).TotalMilliseconds < MinUnitMillisecond && tsc.Count > 2)
                        {
                            dayboundaryTime.Add(tsc[1].start);
                        }
                        else
                        {
                            dayboundaryTime.Add(index_and_time.stop);
                        }

                    }
                // Session end times. The query is lazy and is re-read by every All check and by
                // the bold list below.
                var tscList = tsc.Select(it => it.stop);
                foreach (var index_and_time in tsc)
                {
                    var startTime = index_and_time.start;
                    // Seconds are dropped so stepping starts from a whole minute.
                    var startTimeWithoutMinutes =
                        new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, 0);
                    while (true)
                    {
                        if ((startTimeWithoutMinutes < startTime) && (startTime - startTimeWithoutMinutes).TotalMilliseconds >
                                                millisecondAfterRatio / 2)
                        {
                            startTimeWithoutMinutes = startTimeWithoutMinutes.AddMilliseconds(millisecondAfterRatio);
                            continue;
                        }
                        startTimeWithoutMinutes = startTimeWithoutMinutes.AddMilliseconds(millisecondAfterRatio);
                        // Stops at the first stepped time that falls outside the session or lies
                        // within half a step of any session end, so regular lines never crowd a
                        // boundary. With a 30-minute step in 09:30–11:30, this adds 10:00, 10:30
                        // and 11:00; 11:30 lies 0 from an end and ends the loop.
                        if (!(index_and_time.start <= startTimeWithoutMinutes
                            && index_and_time.stop >= startTimeWithoutMinutes
                            && tscList.All(it => Math.Abs((it - startTimeWithoutMinutes).TotalMilliseconds) > millisecondAfterRatio / 2)))
                        {
                            break;
                        }
                        dayboundaryTime.Add(startTimeWithoutMinutes);
                    }
                }
                // Every session end except the last marks a break between sessions, and these
                // break times get the bold thickness.
                var gridlineList = tscList.Take(tscList.Count() - 1).ToList();
                foreach (DateTime itKey in dayboundaryTime.Distinct().OrderBy(it => it))
                {
                    // Only times found exactly in the scales get a line. The key is snapped when
                    // its minute ends in 1 or 9 (11:29 becomes 11:30, 13:01 becomes 13:00), while
                    // boldness is judged on the unsnapped time. If two times snap to one key, the
                    // later one's thickness wins.
                    if (scales.IndexOf(itKey) >= 0)
                        _gridLineTimes[FindSpliterTimeIndex(itKey)] = gridlineList.Contains(itKey) ?
                            ChartHelpers.GridLineBoldLineThickness : ChartHelpers.GridLineNormalLineThickness;
                }

                // Day markers are added last, so they only fill times that have no line yet.
                if (IsMultipleTrend)
                {
                    SetMultipleTrendTimesText();
                }
            }

        }

        private readonly HashSet<DateTime> _multipleTrendShowDayTimes = new HashSet<DateTime>();

        /// <summary>
        /// Number of trend units sharing the plot width. It scales grid spacing, and above five the
        /// session-end candidates are skipped.
        /// </summary>
        public int MultipleTrendCount { get; set; } = 1;

        private void SetMultipleTrendTimesText()
        {
            List<DateTime> scales = axis_x.scales;
            _multipleTrendShowDayTimes.Clear();
            foreach (var keyValuePair in FuturesMultipleTrendTimeIndex)
            {
                var keyValuePairKey = keyValuePair.Key;
                // Keys missing from the scales have no axis position, so they are skipped.
                if (_multipleTrendShowDayTimes.Contains(keyValuePair.Key) || scales.IndexOf(keyValuePair.Key) < 0)
                    continue;
                _multipleTrendShowDayTimes.Add(keyValuePairKey);
                // An existing line at that time keeps its thickness.
                if (!_gridLineTimes.ContainsKey(keyValuePairKey))
                {
                    _gridLineTimes.Add(keyValuePairKey, ChartHelpers.GridLineBoldLineThickness);
                }
            }
        }

        public override List<LineParameter> GetVerticalParameter()
        {
            XGridLineParameter.Clear();
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return XGridLineParameter;
            }
            Pen normalPen = Theme.Pens.MakePen(BrushKeys.L2, ChartHelpers.GridLineNormalLineThickness, DashStyles.Solid);

            Pen boldPen = Theme.Pens.MakePen(BrushKeys.L2, ChartHelpers.GridLineBoldLineThickness, DashStyles.Solid);
            Pen dashPen = Theme.Pens.MakePen(BrushKeys.L2, ChartHelpers.GridLineNormalLineThickness, DashStyles.Dash);
            // Grid times are recomputed on every call, which also refreshes what
            // GetAxisPlotParamer labels.
            CaculateGridLines(PlotAreaData.GetPlotArea(), axis_x.scales);
            int tempPenIndex = 0;
            foreach (var itKey in _gridLineTimes)
            {
                Tuple<Point, Point> points = GetPointsByTime(itKey.Key);
                Pen tempPen = dashPen;
                // The first, last and bold entries are drawn solid, with bold ones using the thick
                // pen; every other line is dashed.
                if (tempPenIndex == 0 || tempPenIndex == _gridLineTimes.Count - 1 || itKey.Value == ChartHelpers.GridLineBoldLineThickness)
                {
                    tempPen = itKey.Value == ChartHelpers.GridLineBoldLineThickness ? boldPen : normalPen;
                }
                //边缘设定为Normal
                LineParameter lineParameter = new LineParameter() { LinePen = tempPen, Point1 = points.Item1, Point2 = points.Item2 };
                XGridLineParameter.Add(lineParameter);
                tempPenIndex++;
            }
            if (XGridLineParameter.Count > 0)
            {
                // The last line is replaced by one at GetLastPoints drawn with the shared normal
                // pen, so the right edge comes from GetLastPoints rather than from the last grid
                // time.
                XGridLineParameter.RemoveAt(XGridLineParameter.Count - 1);
                Tuple<Point, Point> dashlinePoints = GetLastPoints();
                var normalLineParameter = new LineParameter { LinePen = ChartHelpers.NormalPen, Point1 = dashlinePoints.Item1, Point2 = dashlinePoints.Item2 };
                XGridLineParameter.Add(normalLineParameter);
            }
            return XGridLineParameter;
        }


        protected Tuple<Point, Point> GetPointsByTime(DateTime time)
        {
            double plotAreaHeight = PlotAreaData.PlotAreaHeight;
            Rect plotArea = PlotAreaData.GetPlotArea();
            //分隔线X坐标
            double quoteViewPointX = GetMouseXByDatetime(time);
            Point p1 = new Point { X = quoteViewPointX, Y = plotArea.Top };
            // A vertical segment spanning the full plot height at the time's X position.
            Point p2 = new Point { X = quoteViewPointX, Y = plotAreaHeight + plotArea.Top };
            return new Tuple<Point, Point>(p1, p2);
        }

        /// <summary>
        /// Index counterpart of the DateTime overload below. It moves one back for minutes ending
        /// in 1 and one forward for minutes ending in 9, except when already at the last tick.
        /// </summary>
        private int FindSpliterTimeIndex(DateTime dateTime, int index)
        {
            //IndexOf会报错, 搜索精度问题
            if (dateTime.Minute % 10 == 1)
            {
                index -= 1;
            }
            else if (dateTime.Minute % 10 == 9)
            {
                index = index == (axis_x.get_count() - 1) ? index : index + 1;
            }
            return index;
        }

        /// <summary>
        /// Snaps times lying one minute off a ten-minute mark onto that mark, e.g. 10:59 to 11:00
        /// and 14:01 to 14:00; other times are returned unchanged.
        /// </summary>
        private static DateTime FindSpliterTimeIndex(DateTime dateTime)
        {
            //IndexOf会报错, 搜索精度问题
            if (dateTime.Minute % 10 == 1)
            {
                dateTime = dateTime.AddMinutes(-1);
            }
            else if (dateTime.Minute % 10 == 9)
            {
                dateTime = dateTime.AddMinutes(1);
            }
            return dateTime;
        }
        #endregion

        #region Axis
        public override FormattedTextDataSet GetAxisPlotParamer()
        {
            FormattedTextDataSet ret = new FormattedTextDataSet();
            // Reads the grid left by the latest CaculateGridLines call; before any call there are
            // no labels.
            if (_gridLineTimes.Count == 0)
            {
                return ret;
            }
            Rect x_axis_rect = PlotAreaData.GetXAxisArea();
            int axisPlotIndex = 0;
            foreach (var itKey in _gridLineTimes)
            {
                DateTime time = itKey.Key;
                Point p = new Point()
                {
                    X = axis_x.DateTimeToPointX(time),
                    Y = x_axis_rect.Top + 4
                };
                // Labels are centred on their line, 4 px below the axis top, and formatted as
                // HH:mm. In multi-day mode, a time found in FuturesMultipleTrendTimeIndex shows
                // its mapped date as MM/dd instead.
                string formatStr = time.ToString(TrendFormat);
                if (IsMultipleTrend)
                {
                    if (FuturesMultipleTrendTimeIndex.TryGetValue(time, out DateTime originalTime))
                    {
                        //第一个的origin会是序列化原始值
                        formatStr = originalTime.ToString(MultipleTrendFormat);
                    }
                }

                var formatText = ChartHelpers.GetFormattedText(formatStr,
                    Theme.Brushes[BrushKeys.Gray8], ChartHelpers.LabelFontSize);
                Point drawPoint =
                    new Point
                    {
                        X = p.X - formatText.Width / 2,
                        Y = p.Y
                    };
                FormattedTextPoint formattedTextPoint = new FormattedTextPoint()
                {
                    drawPoint = drawPoint,
                    formattedText = formatText
                };
                ret.points.Add(formattedTextPoint);
                axisPlotIndex++;
            }
            return ret;
        }
        #endregion

        #region DataPoint
        public override int GetIndexByMouseX(double MouseX)
        {
            var tick_count = axis_x.get_count();
            // Proportional mapping, truncated toward zero. E.g. with 240 ticks, a 50-px left axis
            // and a 480-px width, MouseX 290 gives 240 × 240 / 480 = 120. The right edge yields
            // the tick count and is pulled back to the last index. Other out-of-range results
            // become -1, and with no ticks the result is -2.
            int index = (int)(((MouseX - PlotAreaData.LeftAxisWidth) * tick_count) / (PlotAreaData.PlotAreaWidth));
            if (0 <= index && index <= tick_count)
            {
                if (index == tick_count)
                {
                    if (tick_count == 0) index = -1;
                    index--;
                }
            }
            else
            {
                index = -1;
            }
            return index;
        }

        public override DateTime GetDatetimeByMouseX(double mouseX)
        {
            return axis_x.PointXToDate(mouseX);
        }

        public override double GetMouseXByIndex(int index)
        {
            return axis_x.IndexToPointX(index);
        }
        public bool IsMultipleTrend { get; set; }
        /// <summary>
        /// With a session list present, the data times are extended through the end of each
        /// session. The axis data is then filled in the order opening auction, continuous trading,
        /// closing auction. Without sessions the axis gets empty lists and the trading sessions are
        /// set from the raw times.
        /// </summary>
        public void SetAuctionTimes(List<DateTime> times, TradeTimeSpanCollection tsc, TradeTimeSpan auctionTimeSpan,
            TradeTimeSpan auctionCloseTimeSpan)
        {
            TrendDiscreteXAxisData trendDiscreteAxisData = new TrendDiscreteXAxisData();
            List<DateTime> lstTime = times;
            if (trendDiscreteAxisData != null && tsc != null)
            {
                lstTime = GetSuperTradeListDatetime(times, tsc);
                if (auctionTimeSpan != null)
                {
                    // The opening auction is inserted into tsc itself, so the caller's collection
                    // now begins with it and the loop below treats index 0 as the auction.
                    tsc.Insert(0, auctionTimeSpan);
                }
                var iIndex = 0;
                foreach (var aTradeTimeSpan in tsc.ToList())
                {
                    if (iIndex == 0 && auctionTimeSpan != null)
                    {
                        AddContinousRangeBySeconds(aTradeTimeSpan.start, aTradeTimeSpan.stop, AuctionIntervalSeconds,
                            trendDiscreteAxisData.ListAuctionDateTime);
                    }
                    else
                    {
                        // Passing the span's own stop as the cutoff keeps every minute from start
                        // to stop, e.g. 121 ticks for 09:30–11:30.
                        AddContinousRangeByMinute(aTradeTimeSpan.start, aTradeTimeSpan.stop, trendDiscreteAxisData.ListTimeWithoutAuction, aTradeTimeSpan.stop);
                    }
                    iIndex++;
                }

                if (auctionCloseTimeSpan != null)
                {
                    // Continuous times after the closing auction starts are dropped, so they are
                    // not repeated by the 3-second close ticks.
                    lstTime.RemoveAll(it => it > auctionCloseTimeSpan.start);
                    AddContinousRangeBySeconds(auctionCloseTimeSpan.start, auctionCloseTimeSpan.stop, AuctionIntervalSeconds,
                        trendDiscreteAxisData.ListCloseAuctionDateTime, includeEnd: true);
                }
                trendDiscreteAxisData.ListDateTime.AddRange(lstTime);
                trendDiscreteAxisData.ListTotalDateTime = trendDiscreteAxisData.ListAuctionDateTime
                    .Concat(trendDiscreteAxisData.ListDateTime).Concat(trendDiscreteAxisData.ListCloseAuctionDateTime).ToList();
            }
            (this.axis_x as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData = trendDiscreteAxisData;

            SetTradingSessionCollectionByDateListInSupertrade(lstTime, tsc, auctionTimeSpan, auctionCloseTimeSpan);
        }
        /// <summary>
        /// 返回三级分时应有的横坐标
        /// </summary>
        /// <param name="tsc"></param>
        /// <param name="trade_time_spans"></param>
        /// <returns></returns>
        public static List<DateTime> GetSuperTradeListDatetime(List<DateTime> tsc, TradeTimeSpanCollection trade_time_spans)
        {
            // Input is assumed to be ascending, since its last element is taken as the latest data
            // time. An empty list gives DateTime.MinValue, so every session is filled.
            List<DateTime> retlist = tsc.ToList();
            var timeToData = retlist.LastOrDefault();
            foreach (var tradeSpan in trade_time_spans)
            {
                // Sessions not yet finished by the data are filled with 10-second ticks after the
                // latest time, up to and including the stop. E.g. with last data at 10:00:05 in
                // 09:30–11:30, this adds 10:00:10, 10:00:20 … 11:30:00.
                if (timeToData < tradeSpan.stop)
                {
                    var seconds = (tradeSpan.stop - tradeSpan.start).TotalSeconds;
                    for (int i = 0; i <= seconds; i += 10)
                    {
                        DateTime time = tradeSpan.start.AddSeconds(i);
                        if (time > timeToData)
                            retlist.Add(time);
                    }
                }
            }
            // Half-hour marks from each session start are always added, so grid candidates can
            // find exact matches in the scales. Duplicates are then removed and the list sorted.
            foreach (var tradeSpan in trade_time_spans)
            {
                double secondsGrid = (tradeSpan.stop - tradeSpan.start).TotalSeconds;
                for (int i = 0; i <= secondsGrid; i += 1800)
                {
                    DateTime time = tradeSpan.start.AddSeconds(i);
                    retlist.Add(time);
                }
            }
            retlist = retlist.Distinct().ToList();
            retlist.Sort();
            return retlist;
        }

        /// <summary>
        /// Adds each whole minute from begin_date to end_date inclusive, skipping any time later
        /// than the cutoff passed as start.
        /// </summary>
        protected static void AddContinousRangeByMinute(DateTime begin_date, DateTime end_date, List<DateTime> listTime, DateTime start)
        {
            Double minutes = (end_date - begin_date).TotalMinutes;
            for (int i = 0; i <= minutes; i++)
            {
                DateTime time = begin_date.AddMinutes(i);
                if (time > start)
                    continue;
                listTime.Add(time);
            }
        }

        /// <summary>
        /// 按秒遍历
        /// </summary>
        /// <param name="begin_date"></param>
        /// <param name="end_date"></param>
        /// <param name="delta"></param>
        /// <param name="listTime"></param>
        private static void AddContinousRangeBySeconds(DateTime begin_date, DateTime end_date, double delta,
            List<DateTime> listTime, bool includeEnd = false)
        {
            double length;
            TimeSpan totalSeconds = end_date - begin_date;
            // Step count plus one extra minute's worth of steps. With delta 3 over 09:15–09:25
            // (600 s), length is 200 + 20 = 220: without includeEnd, ticks run 09:15:00–09:25:57;
            // with it, they run up to 09:26:00.
            length = totalSeconds.TotalSeconds / delta + 60 / delta;
            for (int i = 0; i <= (includeEnd ? length : (length - 1)); i++)
            {
                DateTime time = begin_date.AddSeconds(i * delta);
                // A time equal to the list's last element is skipped, so consecutive calls on one
                // list don't repeat the joining tick.
                if (listTime.Count == 0 || listTime.Last() != time)
                {
                    listTime.Add(time);
                }
            }
        }
        #endregion

        public override double GetMouseXByDatetime(DateTime dateTime)
        {
            return axis_x.DateTimeToPointX(dateTime);
        }

        /// <summary>
        /// Maps axis times to the original times whose dates label each day in multi-day mode. Its
        /// keys also receive bold grid lines.
        /// </summary>
        public SortedDictionary<DateTime, DateTime> FuturesMultipleTrendTimeIndex = new SortedDictionary<DateTime, DateTime>();
    }
}
