/*
 * Maps a discrete list of candle timestamps onto the horizontal pixel range of the plot area and
 * builds the x-axis drawing data. SetScales loads the dates into the DateTimeDiscreteAxis. The
 * index and pixel methods then spread those scales evenly across PlotAreaData.Width.
 * GetAxisPlotParamer walks the same scales to place date labels and dashed vertical grid lines
 * inside a solid frame, reading PlotAreaData, period and StartPoint at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    public class CandleTimeBeltXAxisHandler
    {
        /// <summary>
        /// Pixel x below which no label or grid line is produced; scales left of it are skipped but
        /// still counted in the index.
        /// </summary>
        public double StartPoint;
        /// <summary>
        /// Sets the label granularity: over-day periods label each new year, second periods each
        /// new day, and all others each new month.
        /// </summary>
        public Period period = Periods.day;
        protected DateTimeDiscreteAxis axis_x = new DateTimeDiscreteAxis();
        protected SortedDictionary<int, double> gridLineIndexs = new SortedDictionary<int, double>();

        public Rect PlotAreaData { get; set; }
 
        public void SetScales(List<DateTime> dateTimes)
        {
            axis_x.SetTradeSessionCollectionByDateList(dateTimes);
        }

        /// <summary>
        /// Returns the labels and two pen groups: the first list item holds the dashed grid lines,
        /// the second the solid frame of the plot rectangle.
        /// </summary>
        public Tuple<FormattedTextDataSet, List<LineParameter>> GetAxisPlotParamer()
        {
            Rect realRect = PlotAreaData;
            Rect rect = realRect;
            FormattedTextDataSet points = new FormattedTextDataSet();
            List<LineParameter> lines = new List<LineParameter>();

            //画网格虚线
            DashStyle dashStyle = new DashStyle();
            dashStyle.Offset = 0;
            dashStyle.Dashes = new DoubleCollection();           
            dashStyle.Dashes.Add(2);
            dashStyle.Dashes.Add(2);

            LineParameter dotedLine = new LineParameter();
            dotedLine.LinePen = Theme.Pens.MakePen(BrushKeys.Gray4, 1, dashStyle);
            lines.Add(dotedLine);

            //画轴体的线（实线）
            LineParameter axisLines = new LineParameter();
            axisLines.LinePen = Theme.Pens.MakePen(BrushKeys.Gray4, 1);
            lines.Add(axisLines);
            // The frame is drawn from the origin using only the rectangle's size, while the labels
            // and grid lines below use its absolute Left, Top and Bottom.
            axisLines.Lines.Add(new LinePoint
            {
                Start = new Point(0, 0),
                End = new Point(0, rect.Height)
            });//左边界
            axisLines.Lines.Add(new LinePoint
            {
                Start = new Point(0, 0),
                End = new Point(rect.Width, 0)
            });//上边界
            axisLines.Lines.Add(new LinePoint
            {
                Start = new Point(0, rect.Height),
                End = new Point(rect.Width, rect.Height)
            });//下边界
            axisLines.Lines.Add(new LinePoint
            {
                Start = new Point(rect.Width, 0),
                End = new Point(rect.Width, rect.Height)
            });//右边界

            //遍历所有的日期，将每个日期换算出在x轴的位置，同时计算应该保留的日期

            bool isFirst = true;
            int lastMonth = 0;
            double lastDate = 0;

            bool showYearOnly = false;
            bool showTimeOnly = false;
            if (period.IsOverDay)
            {
                showYearOnly = true;
            }
            if (period.IsSecond)
            {
                showTimeOnly = true;
            }

            List<DateTime> dateTimes = axis_x.scales;

            if (dateTimes.Count() == 0)
            {
                // With no scales only the frame is returned, with no labels or grid lines.
                return Tuple.Create(points, lines);
            }

            int lastYear = 0;
            int lastDay = 0;
            int index = 0;
            foreach (DateTime time in dateTimes)
            {
                // index advances for every scale, including skipped ones, so x always matches the
                // scale's own position.
                double currentMouseX = GetMouseXByIndex(index++);
                double pointOverlapCheckWidth = 60;
                if (currentMouseX < this.StartPoint) continue;
                // A scale is tried only when it lies more than 60 pixels right of the last label,
                // is the first one, or sits at the left edge; e.g. after a label at x 100, x 150
                // is passed over and x 170 is tried.
                if (currentMouseX <= realRect.Left || currentMouseX - lastDate > pointOverlapCheckWidth || isFirst)
                {
                    // A tried scale is kept only if its year, month or day differs from the last
                    // kept label; the trackers start at 0, which no real date part equals, so the
                    // first tried scale always passes.
                    if (!showTimeOnly)
                    {
                        if (showYearOnly)
                        {
                            if (time.Year == lastYear) continue;
                            lastYear = time.Year;
                        }
                        else
                        {
                            if (time.Month == lastMonth) continue;
                            lastMonth = time.Month;
                        }
                    }
                    else
                    {
                        if (time.Day == lastDay) continue;
                        lastDay = time.Day;
                    }                   

                    if (isFirst) isFirst = false;
                    string str;
                    if (showYearOnly)
                    {
                        str = time.ToString("yyyy");
                    }
                    else if (showTimeOnly)
                    {
                        str = time.ToString("MM/dd");
                    }
                    else
                    {
                        str = time.ToString("yyyy/MM");
                    }
                    FormattedText text = ChartHelpers.GetFormattedText(str, Theme.Brushes[BrushKeys.Gray8], Theme.Fonts[FontKeys.Smaller]);
                    lastDate = currentMouseX;
                    // The text sits on the bottom edge of the plot area, with its left side at the
                    // scale's x.
                    double originY = realRect.Bottom - text.Height;
                    Point drawPoint = new Point(currentMouseX, originY);
                    FormattedTextPoint formattedTextPoint = new FormattedTextPoint { drawPoint = drawPoint, formattedText = text };
                    points.points.Add(formattedTextPoint);             
                    Point startPoint = new Point(currentMouseX, realRect.Top);
                    Point endPoint = new Point(currentMouseX, realRect.Bottom);

                    // The grid line spans the full plot height at that x and goes through
                    // FixStraightLinePoints before joining the dashed group.
                    Point[] pts = ChartHelpers.FixStraightLinePoints(startPoint, endPoint, 1);
                    dotedLine.Lines.Add(new LinePoint(pts[0], pts[1]));
                }
            } 
            return Tuple.Create(points, lines);
        }

        public void ClearAxis()
        {
            axis_x.clear();
        }

        public DateTimeDiscreteAxis GetXAxis()
        {
            return axis_x;
        }

        public DateTime GetDatetimeByMouseX(double mouseX)
        {
            // Snaps the pixel to the nearest clamped index, then reads the date stored at that
            // index.
            int index = GetIndexByMouseX(mouseX);
            return axis_x.index_to_value(index);
        }

        public double GetMouseXByDatetime(DateTime dateTime)
        {
            // A negative index from the lookup maps to x 0 through the guard in GetMouseXByIndex.
            int index = GetIndexByDatetime(dateTime);
            return GetMouseXByIndex(index);
        }

        public int GetIndexByDatetime(DateTime dateTime)
        {
            return axis_x.value_to_index(dateTime);
        }

        public double GetMouseXByIndex(int index)
        {
            int count = axis_x.get_count();
            // Indices are spaced evenly, so the first scale sits at 0 and the last at the full
            // width; e.g. 11 scales over width 500 put index 4 at 200. One scale or none gives 0.
            if (index < 0 || index > count || count <= 1) return 0;
            return index * PlotAreaData.Width / (count - 1);
        }
        public int GetIndexByMouseX(double mouseX)
        {
            int count = axis_x.get_count();
            // The inverse of GetMouseXByIndex, rounded to the nearest scale; with 11 scales and
            // width 500, x = 200 gives index 4 and x = 460 gives 9.
            int index = (int)Math.Round(mouseX * (count - 1) / PlotAreaData.Width);
            // With no scales the -1 is then raised to 0 by the clamp below, so an empty axis
            // returns 0; otherwise out-of-range pixels clamp to the first or last index.
            if (count == 0)
                index = -1;
            if (index >= count)
            {
                index = count - 1;
            }
            else if (index < 0)
            {
                index = 0;
            }
            return index;
        }       
    }

}
