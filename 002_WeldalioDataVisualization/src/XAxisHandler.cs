/*
 * Wraps a DateTimeDiscreteAxis of trade-time scales and turns it into vertical grid lines and
 * index/time lookups. Session, auction and date-list setters forward to axis_x.
 * GetVerticalParameter calls the overridable CaculateGridLines and then maps each key of
 * gridLineIndexs (scale index → thickness) to an x position spread evenly across the plot width.
 * In this class, mouse-to-index mapping, grid calculation and label output are empty defaults that
 * return 0 or nothing. The date search helpers scan axis_x.scales in order and return -1 or
 * default(DateTime) when nothing matches.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Core;
using System.Linq;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{

    public class XAxisHandler : IXAxisHandler
    {
        /// <summary>
        /// Must be set before drawing; GetPointsByIndex, GetLastPoints and OffestPoint callers read
        /// it directly.
        /// </summary>
        public IPlotArea PlotAreaData { get; set; }

        public List<DateTime> GetScales()
        {
            return axis_x.scales;
        }

        public void SetScales(List<DateTime> dateTimes)
        {
            axis_x.SetTradeSessionCollectionByDateList(dateTimes);
        }

        public void SetTradeSessionNoClear(TradeTimeSpanCollection tradeTimeSpans)
        {
            axis_x.SetTradeSessionCollectionNoClear(tradeTimeSpans);
        }

        /// <summary>
        /// Rebuilds XGridLineParameter. The first and last indexes, and any index whose value
        /// equals the bold thickness, get solid pens (bold or normal); the others are dashed. The
        /// last line is then swapped for a solid border at the far right.
        /// </summary>
        public virtual List<LineParameter> GetVerticalParameter()
        {
            XGridLineParameter.Clear();
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return XGridLineParameter;
            }
            var lineNormal = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.L2, ChartHelpers.GridLineNormalLineThickness, DashStyles.Solid);
            var lineBold = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.L2, ChartHelpers.GridLineBoldLineThickness, DashStyles.Solid);
            var lineAfternoon = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.L2, ChartHelpers.GridLineNormalLineThickness, DashStyles.Dash);
            // Subclasses compute gridLineIndexs here. The base version leaves it untouched, and it
            // is not cleared, so earlier contents carry over.
            CaculateGridLines(PlotAreaData.GetPlotArea(), axis_x.scales);
            int i = 0;
            foreach (KeyValuePair<int, double> keyValuePair in gridLineIndexs)
            {
                var points = GetPointsByIndex(keyValuePair.Key);
                Pen pen = lineAfternoon;
                bool isFirst = i == 0;
                bool isEnd = i == gridLineIndexs.Count - 1;
                // Exact equality with GridLineBoldLineThickness marks a line that must be drawn
                // solid and bold wherever it falls.
                bool isRedefine = keyValuePair.Value == ChartHelpers.GridLineBoldLineThickness;
                if (isFirst || isEnd || isRedefine)
                {
                    pen = keyValuePair.Value == ChartHelpers.GridLineBoldLineThickness ? lineBold : lineNormal;
                }
                LineParameter xline = new LineParameter();
                xline.LinePen = pen;
                xline.Point1 = points.Item1;
                xline.Point2 = points.Item2;
                XGridLineParameter.Add(xline);
                i++;
            }

            //在画布最右边画一条右框线
            if (XGridLineParameter.Count > 0)
            {
                // The last grid line is replaced by a border at width + RightTagWidth, so the
                // frame closes past the right tag area rather than at the plot edge.
                XGridLineParameter.RemoveAt(XGridLineParameter.Count - 1);
                var points = GetLastPoints();
                LineParameter xline = new LineParameter();
                xline.LinePen = ChartHelpers.NormalPen;
                xline.Point1 = points.Item1;
                xline.Point2 = points.Item2;
                XGridLineParameter.Add(xline);
            }
            return XGridLineParameter;
        }

        /// <summary>
        /// Spreads indexes evenly over the width: index 0 sits at the left edge and index count−1
        /// at the right edge. Width 600 with 7 scales puts index 3 at 600 × 3 / 6 = 300. With a
        /// single scale the divisor is 1, so index 0 lands at x 0.
        /// </summary>
        protected Tuple<System.Windows.Point, System.Windows.Point> GetPointsByIndex(int index)
        {
            var width = PlotAreaData.PlotAreaWidth;
            var height = PlotAreaData.PlotAreaHeight;
            var increament = GetScalesCount() == 1 ? width * index / 1 : width * index / (GetScalesCount() - 1);
            var topY = 0d;
            // Point is built as (topX, topY), so the line runs from the top to the bottom of the
            // plot area at x = increament.
            var topX = increament;
            var bottomY = height;
            var bottomX = increament;
            var point1 = OffestPoint(new Point(topX, topY), PlotAreaData.GetPlotArea());
            var point2 = OffestPoint(new Point(bottomX, bottomY), PlotAreaData.GetPlotArea());
            return new Tuple<System.Windows.Point, System.Windows.Point>(point1, point2);
        }

        /// <summary>
        /// Full-height vertical line at the outer edge of the right tag area, in canvas
        /// coordinates.
        /// </summary>
        protected Tuple<System.Windows.Point, System.Windows.Point> GetLastPoints()
        {
            var width = PlotAreaData.PlotAreaWidth;
            var height = PlotAreaData.PlotAreaHeight;
            var increament = width + PlotAreaData.RightTagWidth;
            var topY = 0d;
            var topX = increament;
            var bottomY = height;
            var bottomX = increament;
            var point1 = OffestPoint(new Point(topX, topY), PlotAreaData.GetPlotArea());
            var point2 = OffestPoint(new Point(bottomX, bottomY), PlotAreaData.GetPlotArea());
            return new Tuple<Point, Point>(point1, point2);
        }

        /// <summary>
        /// Source of every scale and of all index/time conversions; SetAxis can replace it.
        /// </summary>
        protected DateTimeDiscreteAxis axis_x = new DateTimeDiscreteAxis();


        /// <summary>
        /// Cleared at the start of each GetVerticalParameter call and returned directly, so a list
        /// obtained earlier changes on the next call.
        /// </summary>
        protected List<LineParameter> XGridLineParameter = new();

        /// <summary>
        /// Maps scale index to line thickness. SortedDictionary iterates in ascending index order,
        /// which decides which keys count as first and last.
        /// </summary>
        protected SortedDictionary<int, double> gridLineIndexs = new();
        /// <summary>
        /// Shifts a plot-relative point by the plot's left and top. Point is a value type, so the
        /// caller's variable is unchanged.
        /// </summary>
        public Point OffestPoint(Point series_point,Rect plot_area)
        {
            series_point.Offset(plot_area.Left, plot_area.Top);
            return series_point;
        }

        public void SetTradeSessionCollectionWithAuction(Weldalio.Core.TradeTimeSpanCollection tsc, Weldalio.Core.TradeTimeSpan auctionTsc = null)
        {
            axis_x.SetTradeSessionCollection(tsc, auctionTsc);
        }

        public void SetTradeSessionCollectionWithAuction(Weldalio.Core.TradeTimeSpanCollection tsc, Weldalio.Core.TradeTimeSpan auctionTsc, Weldalio.Core.TradeTimeSpan auctionCloseTsc)
        {
            axis_x.SetTradeSessionCollection(tsc, auctionTsc, auctionCloseTsc);
        }

        public void SetTradeTimeSpan(TradeTimeSpanCollection tsc)
        {
            axis_x.SetTimeSpan(tsc);
        }

        public void SetAuctionSessions(TradeTimeSpanCollection tsc, TradeTimeSpan auctions, List<DateTime> dateTimes)
        {
            axis_x.SetAuctionSession(tsc, auctions, dateTimes);
        }

        public void SetTradeSessionCollection(List<DateTime> tsc)
        {
            this.axis_x.SetTradeSessionCollectionByDateList(tsc);
        }

        public void SetTradingSessionCollectionByDateListInSupertrade(List<DateTime> tsc, TradeTimeSpanCollection trade_time_spans, TradeTimeSpan auctionTscs = null, TradeTimeSpan auctionCloseTscs = null)
        {
            this.axis_x.SetTradingSessionCollectionByDateListInSupertrade(tsc, trade_time_spans, auctionTscs, auctionCloseTscs);
        }
        public int getScalesCount()
        {
            return this.axis_x.get_count();
        }
        public void ClearAxis()
        {
            axis_x.clear();
        }
        public void AddItem(DateTime time)
        {
            this.axis_x.Add(time);
        }
        public DateTimeDiscreteAxis GetXAxis()
        {
            return axis_x;
        }
        public void SetAxis(DateTimeDiscreteAxis value)
        {
            axis_x=value;
        }


        /// <summary>
        /// Empty in the base class; overrides receive the plot rectangle and scales and decide
        /// gridLineIndexs.
        /// </summary>
        public virtual void CaculateGridLines(Rect plot_area, List<DateTime> scales)
        {

        }

        public virtual FormattedTextDataSet GetAxisPlotParamer()
        {
            FormattedTextDataSet formattedTextDataSet = new FormattedTextDataSet();
            return formattedTextDataSet;
        }

        /// <summary>
        /// In the base class GetIndexByMouseX returns 0, so the result is whatever index_to_value
        /// gives for index 0.
        /// </summary>
        public virtual DateTime GetDatetimeByMouseX(double mouseX)
        {
            int index = GetIndexByMouseX(mouseX);
            return axis_x.index_to_value(index);
        }

        public virtual int GetIndexByMouseX(double mouseX)
        {
            return 0;
        }

        /// <summary>
        /// Combines GetIndexByDatetime with GetMouseXByIndex; in the base class the result is
        /// always 0.
        /// </summary>
        public virtual double GetMouseXByDatetime(DateTime dateTime)
        {
            int index = GetIndexByDatetime(dateTime);
            return GetMouseXByIndex(index);
        }

        public virtual int GetIndexByDatetime(DateTime dateTime)
        {
            return axis_x.value_to_index(dateTime, false);
        }

        public virtual DateTime GetDatetimeByIndex(int index)
        {
            return axis_x.index_to_value(index);
        }

        public virtual double GetMouseXByIndex(int index)
        {
            double mouseX = 0;
            return mouseX;
        }

        public int GetScalesCount()
        {
            return axis_x.get_count();
        }

        /// <summary>
        /// Walks the scales in order. With isCanEqual it returns the first index whose time is at
        /// or after dateTime; without it, the first index strictly after. Times before the first
        /// scale give -1. With scales 9:30, 9:31, 9:32 and dateTime 9:31, the result is 1 with
        /// isCanEqual and 2 without.
        /// </summary>
        public int GetFirstBigerTimeIndex(DateTime dateTime, bool isCanEqual)
        {
            var scales = axis_x.scales;
            if (scales.Count < 1)
            {
                return -1;
            }
            if (dateTime.CompareTo(scales[0]) < 0)
            {
                return -1;
            }
            int index = 0;
            foreach (var scale_time in scales)
            {
                
                if (isCanEqual)
                {
                    if (dateTime.CompareTo(scale_time) > 0)
                    {
                        index++;
                        continue;
                    }
                    else
                    {
                        return index;
                    }
                }
                if (dateTime.CompareTo(scale_time) < 0)
                {
                    return index;
                }
                index++;
            }

            //超大月
            var date_end = scales[scales.Count - 1];
            // Reached only when dateTime is at or past every scale. Only month and day are
            // compared, not year, and dateTime must be later than the last scale to get the last
            // index.
            if (date_end.Month == dateTime.Month)
            {
                if (date_end.Day == dateTime.Day)
                {
                    if (dateTime > date_end)
                    {
                        return scales.Count - 1;
                    }
                }
            }
            return -1;
        }

        // dateTime换成index,scales的大小为K
        public int GetPreTradeDateIndex(DateTime dateTime)
        {
            // Returns the index just before the first scale at or after dateTime, clamped to 0.
            // With scales on the 1st, 2nd and 5th, the 4th gives 1 and the 2nd gives 0. Times at
            // or before the first scale, or after the last, give -1.
            var scales = axis_x.scales;
            if (scales.Count < 1)
            {
                return -1;
            }
            if (dateTime.CompareTo(scales[0]) <= 0)
            {
                return -1;
            }
            if (dateTime.CompareTo(scales[scales.Count - 1]) > 0)
            {
                return -1;
            }
            int index = 0;
            foreach (var scale_time in scales)
            {
                if (dateTime.CompareTo(scale_time) <= 0)
                {
                    return index - 1 > 0 ? index - 1 : 0;
                }
                index++;
            }
            return scales.Count - 1;
        }

        /// <summary>
        /// 返回日期
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public DateTime GetPreTradeDateTime(DateTime dateTime)
        {
            // Same search as GetPreTradeDateIndex, but returns the scale itself, and
            // default(DateTime) wherever that method returns -1.
            var scales = axis_x.scales;
            if (scales.Count < 1)
            {
                return default(DateTime);
            }
            if (dateTime.CompareTo(scales[0]) <= 0)
            {
                return default(DateTime);
            }
            if (dateTime.CompareTo(scales[scales.Count - 1]) > 0)
            {
                return default(DateTime);
            }
            int index = 0;
            foreach (var scale_time in scales)
            {
                if (dateTime.CompareTo(scale_time) <= 0)
                {
                    index = index - 1 > 0 ? index - 1 : 0;
                    return scales[index];
                }
                index++;
            }
            return scales[scales.Count - 1];
        }

        /// <summary>
        /// 获求期货相同日期结束的量
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public int GetFuturesSameDataEnd(DateTime dateTime)
        {
            // Returns the last index whose scale equals dateTime exactly, else -1. Two earlier
            // checks compare only the last scale's month and day: a dateTime before the first
            // scale that matches them gives 0, and one after the last scale that matches them
            // gives the last index.
            var scales = axis_x.scales;
            if (scales.Count < 1)
            {
                return -1;
            }
            int index = 0;
            int ret = -1;// 默认为-1
            if (scales[0] > dateTime)
            {
                if (scales[scales.Count - 1].Month == dateTime.Month)
                {
                    if (scales[scales.Count - 1].Day == dateTime.Day)
                    {
                        return 0;
                    }
                }
            }
            if (scales[scales.Count - 1] < dateTime)
            {
                if (scales[scales.Count - 1].Month == dateTime.Month)
                {
                    if (scales[scales.Count - 1].Day == dateTime.Day)
                    {
                        return scales.Count - 1;
                    }
                }
            }
            foreach (var dt in scales)
            {
                if (dateTime == dt)
                {
                    ret = index;
                }
                index += 1;
            }
            return ret;
        }

        /// <summary>
        /// Returns the last index on the same calendar day as date_time, ignoring time of day.
        /// Every scale is visited, so the latest match wins, and -1 means no scale falls on that
        /// day.
        /// </summary>
        public int GetSameDateEnd(DateTime date_time)
        {
            var scales = axis_x.scales;
            if (scales.Count < 1)
            {
                return -1;
            }
            int index = 0;
            int ret = -1;// 默认为-1
            foreach (var dt in scales)
            {
                if (date_time.Year == dt.Year &&
                    date_time.Month == dt.Month &&
                    date_time.Day == dt.Day)
                {
                    ret = index;
                }
                index += 1;
            }
            return ret;
        }

        /// <summary>
        /// Relies on GetIndexByMouseXMutilPeriod, which returns 0 in the base class.
        /// </summary>
        public DateTime GetDatetimeByMouseRenteTiaMutilPeriod(double mouseX)
        {
            int index = GetIndexByMouseXMutilPeriod(mouseX);
            return axis_x.index_to_value(index);
        }

        public virtual int GetIndexByMouseXMutilPeriod(double MouseX)
        {
            return 0;
        }
    }
}
