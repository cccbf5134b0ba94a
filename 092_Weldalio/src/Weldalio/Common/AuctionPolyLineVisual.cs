/*
 * Draws time-based price polylines, first filling gaps in the first trading span minute by minute.
 * For each parameter, DoPlot calls GetAuctionMinutesCompleteSortedDic, which adds filler points to
 * the caller's series and yields the minute table stored in _sortedDic and _sortedKeysList.
 * GetTimeRatio reads those fields, so they must be rebuilt before any point of that parameter is
 * mapped. Mapped points inside the plot's horizontal range are joined into one frozen open path
 * and drawn with the series pen.
 */
using System;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.Util;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.Common
{
    public class AuctionPolyLineVisual : DrawingVisual, IPolyLineVisual, IPaintDrawingVisual
    {
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
        private SortedDictionary<DateTime, List<DateTime>> _sortedDic = new SortedDictionary<DateTime, List<DateTime>>(); // 原始数据&补全数据时间的字典表
        private List<DateTime> _sortedKeysList;
        /// <summary>
        /// Groups points by time with the seconds field removed, then walks each minute of the
        /// first span only, from start to stop inclusive. A missing start minute gets a point at
        /// baseValue; a later missing minute copies the latest earlier value once server time has
        /// passed it. Example: with span 9:15–9:25, data only at 9:17:20 and server time 9:20:30,
        /// 9:15 gets baseValue, 9:16 copies it, 9:18 to 9:20 copy the 9:17 value, and 9:21 onward
        /// stay empty.
        /// </summary>
        private SortedDictionary<DateTime, List<DateTime>> GetAuctionMinutesCompleteSortedDic(PolyLineDataSet polyLineDataSet, TradeTimeSpanCollection tradeTimeSpans, double baseValue)
        {
            Dictionary<DateTime, List<DateTime>> dic = polyLineDataSet.points.GroupBy(k => k.date_time.AddSeconds(-k.date_time.Second)).ToDictionary(k => k.Key, k => k.Select(f => f.date_time).ToList());
            if (tradeTimeSpans.Count > 0)
            {
                var ts = tradeTimeSpans[0];
                for (var time = ts.start; time <= ts.stop; time = time.AddMinutes(1))
                {
                    if (!dic.ContainsKey(time))
                    {
                        dic.Add(time, new List<DateTime>());
                        if (time == ts.start)
                        {
                            polyLineDataSet.points.Add(new PolyLinePoint(baseValue, time)); // 集合竞价时间段添加起始位置的时间点
                            dic[time].Add(time);
                        }
                        else
                        {
                            // Points are unsorted at this stage, so the earlier points are ordered
                            // by time to take the latest one.
                            var point = polyLineDataSet.points.Where(f => f.date_time < time).OrderBy(f => f.date_time).LastOrDefault();
                            // A minute that is not filled still keeps an empty list, so it takes
                            // an x slot without a point.
                            if (point != null && DataCenter.ServerTimeV2 > time)
                            {
                                PolyLinePoint copyPoint = new PolyLinePoint(point.value, time);
                                polyLineDataSet.points.Add(copyPoint); // 添加补全分时数据的时间点
                                dic[time].Add(time);
                            }
                        }
                    }
                }
            }
            // Filler points were appended at the end of the list, so it is re-sorted; DoPlot's
            // running index follows this order.
            polyLineDataSet.points = polyLineDataSet.points.OrderBy(f => f.date_time).ToList(); // 重新按照时间排序
            return new SortedDictionary<DateTime, List<DateTime>>(dic);
        }

        public void DoPlot()
        {
            DrawingContext cxt = RenderOpen();
            try
            {
                foreach (var paramter in listParameter)
                {
                    var boundRect = paramter.plot_area;

                    Point leftTopOffset = boundRect.TopLeft;

                    double width = boundRect.Width, height = boundRect.Height;

                    var polyLineDataSet = paramter.series_data;

                    var _baseValue = paramter.axis_y.ConvertRatioToPrice(0.5); // 补全起始分时数据时取涨跌幅中间的值

                    _sortedDic = GetAuctionMinutesCompleteSortedDic(polyLineDataSet, paramter.axis_x.TradeTimeline, _baseValue);

                    _sortedKeysList = _sortedDic.Keys.ToList();

                    // One axis slot as a fraction of the width: with axis_x.count 16, each slot is
                    // 1/15.
                    double allCountRatio = 1.0 / (paramter.axis_x.count - 1);

                    PointCollection logicalPoints = new PointCollection();

                    PolyLineSegment lineSegment = new PolyLineSegment();

                    PathFigure fig = new PathFigure()
                    {
                        IsClosed = false,
                        IsFilled = false
                    };

                    // Advances for every point, including null or NaN ones, so candle-mode slots
                    // stay aligned with list positions.
                    var index = -1;

                    foreach (var ppt in polyLineDataSet.points)
                    {
                        index++;
                        if (ppt != null && !double.IsNaN(ppt.value))
                        {
                            var drawingPoint = GetPolylinePointToDrawingPoint(index, ppt, leftTopOffset, width, height, paramter, allCountRatio);
                            // Points beyond the left or right edge are dropped, whereas y has
                            // already been clamped into the plot.
                            if (drawingPoint.X <= leftTopOffset.X+width && drawingPoint.X>=leftTopOffset.X)
                            {
                                // Only the first visible point is kept here, as the figure's
                                // start.
                                if (logicalPoints.Count == 0)
                                {
                                    logicalPoints.Add(drawingPoint);
                                }

                                lineSegment.Points.Add(drawingPoint);
                            }
                        }
                    }
                    // Skips a parameter with no visible points and goes on with the later ones.
                    if (logicalPoints.Count == 0)
                    {
                        continue;
                    }

                    fig.StartPoint = logicalPoints[0];

                    PathSegmentCollection segments = new PathSegmentCollection();

                    segments.Add(lineSegment);

                    fig.Segments = segments;

                    PathFigureCollection figures = new PathFigureCollection();

                    figures.Add(fig);

                    PathGeometry pathGeommetry = new PathGeometry()
                    {
                        Figures = figures
                    };
                    pathGeommetry.Freeze();

                    cxt.DrawGeometry(paramter.series_pen.Brush, paramter.series_pen, pathGeommetry);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and the context is still closed, so lines already drawn
                // for earlier parameters stay on screen.
                LogHelper.Quote.LogError(ex.ToString());
                cxt.Close();
                return;
            }
            cxt.Close();
        }

        /// <summary>
        /// Candle mode centers x in the index-th stick slot: stickWidth 5, stickInterval 3,
        /// leftDefaultMargin 2, offset 0 and index 4 give 4·8+2+2 = 36. Otherwise x comes from
        /// GetTimeRatio. y inverts the axis ratio, so ratio 0.25 on height 200 with top 10 gives
        /// 160, and the result is then clamped into plot_area.
        /// </summary>
        private Point GetPolylinePointToDrawingPoint(int index, PolyLinePoint ppt, Point offset_point, double width, double height, PolylineParameter paramter, double allCountRatio)
        {
            double XValue;

            if (paramter.isCandle)
            {
                XValue = index * (paramter.stickWidth + paramter.stickInterval) + paramter.leftDefaultMargin + offset_point.X + (paramter.stickWidth - 1) / 2;
            }
            else
            {
                XValue = width * GetTimeRatio(ppt, allCountRatio) + offset_point.X; 
            }
            
            double YValue = height * (1 - paramter.axis_y.ConvertValueToRatio(ppt.value,double.NaN, false)) + offset_point.Y;

            if (YValue < paramter.plot_area.Top)
            {
                YValue = paramter.plot_area.Top;
            }
            else if (YValue > paramter.plot_area.Bottom)
            {
                YValue = paramter.plot_area.Bottom;
            }

            return new Point(XValue, YValue);
        }
        /// <summary>
        /// 计算时间点在X轴上的位置
        /// </summary>
        private double GetTimeRatio(PolyLinePoint ppt, double allCountRatio)
        {
            DateTime dt = ppt.date_time.AddSeconds(-ppt.date_time.Second);
            // The minute's position among all minutes of the table, including empty filler
            // minutes.
            int index = _sortedKeysList.BinarySearch(dt); // 二分找出对应的 时间point 位置
            double rIndex = 1.0;
            double rCount = 1.0;
            _sortedDic.TryGetValue(dt, out var dics);
            if (dics != null)
            {
                // Spreads the points inside one minute. The k-th of n in the minute's list
                // (zero-based) sits (k+1)/n of a slot later, so three points land at index+1/3,
                // +2/3 and +1. A lone point sits on the minute itself.
                rIndex = dics.IndexOf(ppt.date_time);
                rIndex++;
                if (dics.Count == 1)
                {
                    rIndex = 0;
                }
                if (dics.Count != 0)
                {
                    rCount = dics.Count;
                }
            }
            return allCountRatio * (index + rIndex / rCount);// allCountRatio = 1.0 / (axis_x.count - 1)
        }
        /// <summary>
        /// Each entry is drawn into this same visual.
        /// </summary>
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();
    }
}
