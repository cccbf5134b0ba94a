/*
 * Builds the vertical grid lines and time labels of an intraday trend chart's discrete time axis,
 * and fills that axis's per-minute and per-auction-tick time lists. CaculateGridLines picks grid
 * times from the trade sessions and the axis scales into _gridLineTimes. GetVerticalParameter
 * recomputes that dictionary and draws it as line segments. GetAxisPlotParamer labels whatever
 * entries the last calculation left. In multiple-trend mode, FuturesMultipleTrendTimeIndex adds
 * bold separators with MM/dd labels. Point, index and time conversions go straight to the
 * TrendDiscreteDateTimeAxis created in the constructor.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    public class TrendXAxisHandler : XAxisHandler
    {
        //对时间轴数据进行初始化
        private const string MultipleTrendFormat = "MM/dd";
        private const string TrendFormat = "HH:mm";
        private const int AuctionIntervalSeconds = 3;
        /// <summary>
        /// The default is 30 minutes (1,800,000 ms). It is the unit that the rounded ratio in
        /// CaculateGridLines multiplies into a grid step, and also the length below which a session
        /// counts as short.
        /// </summary>
        public double MinUnitMillisecond { get; set; } = 30 * 60 * 1000;
        /// <summary>
        /// Keys are sorted, so the label and line loops run in time order. Each value is a line
        /// thickness, and the bold thickness marks inner session ends and multiple-trend
        /// separators.
        /// </summary>
        protected SortedDictionary<DateTime, double> _gridLineTimes = new();

        #region appending future m trend info
        /// <summary>
        /// Keys are axis times that get a bold separator in multiple-trend mode. Values supply the
        /// MM/dd text drawn at those keys instead of HH:mm.
        /// </summary>
        public SortedDictionary<DateTime, DateTime> FuturesMultipleTrendTimeIndex = new();
        /// <summary>
        /// Remembers which separator keys SetMultipleTrendTimesText has already placed; it is
        /// cleared at the start of each pass.
        /// </summary>
        private readonly HashSet<DateTime> _multipleTrendShowDayTimes = new();
        /// <summary>
        /// Divides the plot width when the step is sized. Values above 5 also stop session end
        /// times from being added as grid candidates.
        /// </summary>
        public int MultipleTrendCount { get; set; } = 1;
        #endregion
        public TrendXAxisHandler()
        {
            axis_x = new TrendDiscreteDateTimeAxis();
        }
        //NOTE: trade trim the leading(early) time slice, it is different from HK(lead to generate more grid lines in trim futures trend chart)
        private bool IsHongKong(List<TradeTimeSpan> tradeTimeSpans)
        {
            // True only for exactly two spans, 9:30–12:00 and 13:00–16:10. Dates and seconds are
            // ignored.
            return tradeTimeSpans.Count == 2 && (tradeTimeSpans[0].start.Hour == 9 && tradeTimeSpans[0].start.Minute == 30
                                                                                  && tradeTimeSpans[0].stop.Hour == 12 && tradeTimeSpans[0].stop.Minute == 0
                                                                                  && tradeTimeSpans[1].start.Hour == 13 && tradeTimeSpans[1].start.Minute == 0
                                                                                  && tradeTimeSpans[1].stop.Hour == 16 && tradeTimeSpans[1].stop.Minute == 10);
        }
        public override void CaculateGridLines(Rect plot_area, List<DateTime> scales)
        {
            var tradeTimeSpans = axis_x?.TradeTimeline?.ToList();
            _gridLineTimes.Clear();
            // Clearing comes before the early returns, so a missing timeline or a single scale
            // leaves no grid lines and no labels.
            if (tradeTimeSpans == null || scales.Count <= 1)
            {
                return;
            }

            var scaleShowTime = new List<DateTime> { scales[0], scales[^1] };
            // The step is session minutes per pixel, rounded and doubled, times
            // MinUnitMillisecond. For example, 150+180=330 minutes on 800 px gives 0.41, which
            // rounds to 0, then becomes 1, so the step is 30 min. At 200 px, 1.65 rounds to 2 and
            // doubles to 4, giving 2 h. Math.Round rounds halves to even.
            var scaleCount = plot_area.Width / MultipleTrendCount;
            var millisecondAfterRatio = (Math.Round((tradeTimeSpans)
                                                        .Sum(it => (it.stop - it.start).TotalMinutes) / scaleCount) * 2);
            // A zero plot width makes the division infinite, or NaN when the sessions also total
            // zero minutes, so no grid is built.
            if (double.IsNaN(millisecondAfterRatio) || double.IsInfinity(millisecondAfterRatio))
            {
                return;
            }
            millisecondAfterRatio = millisecondAfterRatio == 0 ? 1 : millisecondAfterRatio;
            millisecondAfterRatio *= MinUnitMillisecond;
            // Session stops are added as candidates. A span shorter than MinUnitMillisecond, when
            // there are more than two spans, adds the second span's start instead of its own stop.
            if (MultipleTrendCount <= 5)
            {
                foreach (var time in tradeTimeSpans)
                {
                    if ((time.stop - time.start).TotalMilliseconds < MinUnitMillisecond && tradeTimeSpans.Count > 2)
                    {
                        scaleShowTime.Add(tradeTimeSpans[1].start);
                        continue;
                    }
                    scaleShowTime.Add(time.stop);
                }
            }

            var tradeEndTimes = tradeTimeSpans.Select(it => it.stop);

            foreach (var t in tradeTimeSpans)
            {
                //NOTE: add ratio grid time, default minisecond after ratio -> grid line count
                var startTimeWithoutMinutes = new DateTime(t.start.Year, t.start.Month,
                                                t.start.Day, t.start.Hour, t.start.Minute, 0);
                // Starts at the span start with seconds dropped and adds one step per pass. A
                // candidate is kept while it lies inside the span and is more than half a step
                // from every session end. The first candidate that fails ends the span. For
                // 9:30–11:30 at 30 min, it keeps 10:00, 10:30 and 11:00, then stops at 11:30.
                while (true)
                {
                    // Only a start with seconds lands here. If the truncated time is more than
                    // half a step early, it is advanced once without being added.
                    if (startTimeWithoutMinutes < t.start)
                    {
                        if ((t.start - startTimeWithoutMinutes).TotalMilliseconds
                            > millisecondAfterRatio / 2)
                        {
                            startTimeWithoutMinutes = startTimeWithoutMinutes
                                        .AddMilliseconds(millisecondAfterRatio);
                            continue;
                        }
                    }
                    //NOTE: time ratio calculate
                    startTimeWithoutMinutes = startTimeWithoutMinutes.AddMilliseconds(millisecondAfterRatio);
                    if (t.start <= startTimeWithoutMinutes
                    && t.stop >= startTimeWithoutMinutes &&
                    tradeEndTimes.All(it => Math.Abs((it - startTimeWithoutMinutes).TotalMilliseconds) > millisecondAfterRatio / 2))
                    {
                        scaleShowTime.Add(startTimeWithoutMinutes);
                        continue;
                    }
                    break;
                }

            }

            // For that two-session layout outside multiple-trend mode, 16:00 on the first scale's
            // date becomes a candidate. It is kept only if it exists in scales.
            if (IsHongKong(tradeTimeSpans) && !IsMultipleTrend)
            {
                //NOTE: futrue start time is [9:00] which will lead to auction trend start with(*cut) wrong spliter line
                scaleShowTime.Add(new DateTime(scales[0].Year, scales[0].Month, scales[0].Day, 16, 0, 0));
            }

            // Every session end except the last gets the bold thickness below. The final end, like
            // all other candidates, gets the normal thickness.
            var subList = tradeEndTimes.Take(tradeEndTimes.Count() - 1).ToList();
            // Candidates missing from scales are dropped. Keys are snapped before storing, so two
            // candidates snapping to the same time overwrite each other and the later one's
            // thickness wins.
            foreach (var key in scaleShowTime.Distinct().OrderBy(it => it))
            {
                if (scales.IndexOf(key) >= 0)
                {
                    _gridLineTimes[FindSpliterTimeIndex(key)] =
                        subList.Contains(key) ? ChartHelpers.GridLineBoldLineThickness : ChartHelpers.GridLineNormalLineThickness;
                }
            }

            if (IsMultipleTrend)
            {
                SetMultipleTrendTimesText();
            }
        }

        private void SetMultipleTrendTimesText()
        {
            //NOTE: N..M trend spliter's text corresponding scale
            var scales = axis_x.scales;
            _multipleTrendShowDayTimes.Clear();
            foreach (var keyValuePair in FuturesMultipleTrendTimeIndex)
            {
                var key = keyValuePair.Key;
                // Separators are added only when they exist in scales. A time already in the grid
                // keeps its thickness.
                if (!_multipleTrendShowDayTimes.Contains(keyValuePair.Key) && scales.IndexOf(keyValuePair.Key) >= 0)
                {
                    _multipleTrendShowDayTimes.Add(key);
                    if (!_gridLineTimes.ContainsKey(key))
                    {
                        _gridLineTimes.Add(key, ChartHelpers.GridLineBoldLineThickness);
                    }
                }
            }
        }
        /// <summary>
        /// A minute ending in 1 moves back one minute and a minute ending in 9 moves forward one,
        /// so 11:31 becomes 11:30 and 12:59 becomes 13:00. Other minutes, and all seconds, are
        /// unchanged.
        /// </summary>
        private static DateTime FindSpliterTimeIndex(DateTime dateTime)
        {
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
        public override FormattedTextDataSet GetAxisPlotParamer()
        {
            FormattedTextDataSet result = new FormattedTextDataSet();
            if (_gridLineTimes.Count == 0)
            {
                return result;
            }

            var areaX = this.PlotAreaData.GetXAxisArea();
            var index = 0;
            foreach (var keyValuePair in _gridLineTimes)
            {
                var time = keyValuePair.Key;
                // Labels sit 4 units below the top of the x-axis area, at the same x as the grid
                // line for that time.
                var point = new Point { X = axis_x.DateTimeToPointX(time), Y = areaX.Top + 4 };

                var showData = time.ToString(TrendFormat);
                if (FuturesMultipleTrendTimeIndex.ContainsKey(time) && IsMultipleTrend)
                {
                    showData = FuturesMultipleTrendTimeIndex[time].ToString(MultipleTrendFormat);
                }
                var formattedText = ChartHelpers.GetFormattedText(showData, Theme.Brushes[BrushKeys.Gray8], ChartHelpers.LabelFontSize);
                Point drawPoint;
                // The mini axis shows three labels. The first is left-aligned at its line, the
                // last ends at its line, and one middle label is centred. With 5 entries the
                // middle index is 2, and with 4 entries it is 1+1=2. Skipped entries still advance
                // index.
                if (isMiniAxis)
                {
                    if (index == 0)
                    {
                        drawPoint = new Point(point.X, point.Y);
                    }
                    else if (index == this._gridLineTimes.Count - 1)
                    {
                        drawPoint = new Point(point.X - formattedText.Width, point.Y);
                    }
                    else if (index == ((this._gridLineTimes.Count - 1) / 2) + ((this._gridLineTimes.Count % 2 == 0) ? 1 : 0))
                    {
                        drawPoint = new Point(point.X - formattedText.Width / 2.0, point.Y);
                    }
                    else
                    {
                        index++;
                        continue;
                    }
                }
                else
                {
                    drawPoint = new Point(point.X - formattedText.Width / 2.0, point.Y);
                }

                FormattedTextPoint formattedTextPoint = new FormattedTextPoint { drawPoint = drawPoint, formattedText = formattedText };
                result.points.Add(formattedTextPoint);
                index++;
            }

            // For that two-session layout, the last label keeps its position but gets empty text.
            if (IsHongKong(this.axis_x.TradeTimeline))
            {
                result.points.Last().formattedText = ChartHelpers.GetFormattedText("", Theme.Brushes[BrushKeys.Gray8], ChartHelpers.LabelFontSize);
            }

            return result;
        }

        public override List<LineParameter> GetVerticalParameter()
        {
            // The same list is reused and refilled on every call.
            XGridLineParameter.Clear();
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return XGridLineParameter;
            }

            var normalPen = Theme.Pens.MakePen(BrushKeys.L2, ChartHelpers.GridLineNormalLineThickness, DashStyles.Solid);
            var boldPen = Theme.Pens.MakePen(BrushKeys.L2, ChartHelpers.GridLineBoldLineThickness, DashStyles.Solid);
            var dash = Theme.Pens.MakePen(BrushKeys.L2, ChartHelpers.GridLineNormalLineThickness, DashStyles.Dash);

            // Recalculating here keeps the lines, and any later labels, in step with the current
            // plot size and scales.
            CaculateGridLines(PlotAreaData.GetPlotArea(), axis_x.scales);
            var index = 0;
            foreach (var gridLine in _gridLineTimes)
            {
                var points = GetPointsByTime(gridLine.Key);
                var pen = dash;
                // The first and last lines and every bold entry are solid, drawn bold or normal by
                // their stored thickness; the other lines are dashed.
                if (index == 0 || index == _gridLineTimes.Count - 1 || gridLine.Value == ChartHelpers.GridLineBoldLineThickness)
                {
                    pen = gridLine.Value == ChartHelpers.GridLineBoldLineThickness ? boldPen : normalPen;
                }

                LineParameter verticalLinePoint = new LineParameter()
                {
                    LinePen = pen,
                    Point1 = points.Item1,
                    Point2 = points.Item2
                };
                XGridLineParameter.Add(verticalLinePoint);
                index++;
            }

            // The line for the latest grid time is replaced by the segment GetLastPoints returns,
            // drawn with ChartHelpers.NormalPen.
            if (XGridLineParameter.Count > 0)
            {
                XGridLineParameter.RemoveAt(XGridLineParameter.Count - 1);
                var lastPoint = GetLastPoints();
                LineParameter p = new LineParameter()
                {
                    LinePen = ChartHelpers.NormalPen,
                    Point1 = lastPoint.Item1,
                    Point2 = lastPoint.Item2
                };
                XGridLineParameter.Add(p);
            }

            return XGridLineParameter;
        }
        /// <summary>
        /// Returns a vertical segment at the time's x, from the plot area top down by
        /// PlotAreaHeight.
        /// </summary>
        protected Tuple<Point, Point> GetPointsByTime(DateTime time)
        {
            var height = this.PlotAreaData.PlotAreaHeight;
            var p1 = PlotAreaData.GetPlotArea();
            var xValue = GetMouseXByDatetime(time);
            var upY = p1.Top;
            var downX = xValue;
            var downY = height + p1.Top;

            Point upPoint = new Point(xValue, upY);
            Point downPoint = new Point(downX, downY);
            return new Tuple<Point, Point>(upPoint, downPoint);
        }
        private bool isMiniAxis
        {
            get
            {
                // The axis counts as mini only when the left axis width equals
                // ChartHelpers.MiniLeftAxisWidth exactly.
                return this.PlotAreaData.LeftAxisWidth == ChartHelpers.MiniLeftAxisWidth;
            }
        }
        public bool IsMultipleTrend { get; set; }

        /// <summary>
        /// A null xData leaves everything unchanged. Otherwise every span is expanded per minute
        /// including its stop. Distinct removes times that appear in more than one span, and Sort
        /// restores order; 9:30–11:30 plus 13:00–15:00 gives 121+121 points.
        /// </summary>
        public void InitTrendDiscreteXAxisData(TradeTimeSpanCollection tsc, TrendDiscreteXAxisData xData)
        {
            if (xData == null)
            {
                return;
            }
            xData.ListDateTime.Clear();
            foreach (var it in (List<TradeTimeSpan>)tsc)
            {
                AddContinousRangeByMinute(it.start, it.stop, xData.ListDateTime, it.stop);
            }
            xData.ListDateTime = xData.ListDateTime.Distinct().ToList();
            xData.ListDateTime.Sort();
        }
        /// <summary>
        /// The conversions below forward to the axis without adjustment.
        /// </summary>
        public override DateTime GetDatetimeByMouseX(double mouseX)
        {
            var date = axis_x.PointXToDate(mouseX);
            return date;
        }

        public override int GetIndexByMouseX(double mouseX)
        {
            return axis_x.PointXToIndex(mouseX);
        }

        public override double GetMouseXByDatetime(DateTime dateTime)
        {
            return axis_x.DateTimeToPointX(dateTime);
        }

        public override int GetIndexByDatetime(DateTime dateTime)
        {
            return axis_x.DateTimeToIndex(dateTime);
        }

        public override DateTime GetDatetimeByIndex(int index)
        {
            return axis_x.IndexToDateTime(index);
        }

        public override double GetMouseXByIndex(int index)
        {
            return axis_x.IndexToPointX(index);
        }

        /// <summary>
        /// The opening auction span is inserted at the front of the caller's tsc, so that
        /// collection is changed. That span becomes 3-second ticks that stop before its end. The
        /// other spans become minutes, capped at the closing auction's start in ListDateTime but
        /// not in ListTimeWithoutAuction. The lists are appended to without clearing, and the
        /// session setup at the end runs even when tsc or axisData is null.
        /// </summary>
        public void SetAuctionTimes(TradeTimeSpanCollection tsc, TradeTimeSpan auctionTimeSpan, TradeTimeSpan auctionCloseTimeSpan, TrendDiscreteXAxisData axisData)
        {
            if (axisData != null && tsc != null)
            {
                if (auctionTimeSpan != null)
                {
                    tsc.Insert(0, auctionTimeSpan);
                }

                var index = 0;
                foreach (var span in tsc.ToList())
                {
                    if (index == 0 && auctionTimeSpan != null)
                    {
                        AddContinousRangeBySeconds(span.start, span.stop, AuctionIntervalSeconds, axisData.ListAuctionDateTime, false);
                    }
                    else
                    {
                        AddContinousRangeByMinute(span.start, span.stop,
                            axisData.ListDateTime,
                            auctionCloseTimeSpan != null ? auctionCloseTimeSpan.start : span.stop);
                        AddContinousRangeByMinute(span.start, span.stop, axisData.ListTimeWithoutAuction, span.stop);
                    }

                    index++;
                }

                if (auctionCloseTimeSpan != null)
                {
                    AddContinousRangeBySeconds(auctionCloseTimeSpan.start, auctionCloseTimeSpan.stop, AuctionIntervalSeconds, axisData.ListCloseAuctionDateTime, true);
                }

                // The total list is the three lists joined in order, without removing duplicates.
                axisData.ListTotalDateTime = axisData.ListAuctionDateTime
                    .Concat(axisData.ListDateTime)
                    .Concat(axisData.ListCloseAuctionDateTime)
                    .ToList();
            }

            SetTradeSessionCollectionWithAuction(tsc, auctionTimeSpan, auctionCloseTimeSpan);
        }

        /// <summary>
        /// Adds whole minutes from begin_date up to end_date, skipping any after the cutoff start.
        /// For 9:30–9:33 with cutoff 9:32 it adds 9:30, 9:31 and 9:32. A fractional final minute is
        /// dropped.
        /// </summary>
        protected static void AddContinousRangeByMinute(DateTime begin_date, DateTime end_date, List<DateTime> listTime, DateTime start)
        {
            var ticks = (end_date - begin_date).TotalMinutes;
            for (int i = 0; i <= ticks; i++)
            {
                var date = begin_date.AddMinutes(i);
                if (date > start)
                {
                    continue;
                }

                listTime.Add(date);
            }
        }

        /// <summary>
        /// The tick count is stretched by one extra minute past end_date. For 9:15–9:25 at 3 s it
        /// is 200+20=220. Excluding the end gives 9:15:00 through 9:25:57; including it reaches
        /// 9:26:00. A time equal to the list's last entry is not added again.
        /// </summary>
        private static void AddContinousRangeBySeconds(DateTime begin_date, DateTime end_date, double delta, List<DateTime> listTime, bool includeEnd)
        {
            double ticks = (end_date - begin_date).TotalSeconds / delta;
            ticks = ticks + 60 / delta;
            for (int i = 0; i <= (includeEnd ? ticks : ticks - 1); i++)
            {
                var date = begin_date.AddSeconds(i * delta);
                if (!listTime.Any() || listTime.Last() != date)
                {
                    listTime.Add(date);
                }
            }
        }

        public List<DateTime> GetListTimeWithoutAuction()
        {
            return (axis_x as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData.ListTimeWithoutAuction;
        }

    }
}
