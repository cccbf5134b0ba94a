/*
 * Draws one column for each data point of columnParameter, placing it in its stick slot on the x
 * axis and spanning from beginValue to endValue on the y axis. Points with columnWidth -1 or above
 * 0 become rectangles, and the others become vertical lines. When the chart is zoomed out far
 * enough, runs of those lines merge into one line covering their lowest and highest y. tempCount,
 * drawInterval, straightLinePoints and straightLinePen carry this merge state across the loop.
 */
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 只绘制一个column
    /// </summary>
    public class CandleColumnVisual : DrawingVisual, IColumnVisual
    {
        public void DoPlot()
        {
            // Returns before RenderOpen, so the previous drawing stays visible.
            if (columnParameter.series_data == null) return;
            DrawingContext dc = base.RenderOpen();
            Rect rect = columnParameter.plot_area;
            Point offset_point = rect.TopLeft;
            double height = rect.Height;
            ColumnDataSet data_set = columnParameter.series_data;
            // Number of stick slots that fit in the plot width.
            int seriesCount = (int)(columnParameter.plot_area.Width / (columnParameter.stickInterval + columnParameter.stickWidth));
            int drawInterval = 0;
            if (data_set.points.Count > 0)
            {
                // drawInterval stays 0, meaning no merging, when there are no points. For very
                // thin sticks with far more slots than points, stickWidth 0.5 and stickInterval
                // 0.5 give (int)(2/1) = 2.
                if (columnParameter.stickWidth < 1 && seriesCount > data_set.points.Count + 100)
                {
                    drawInterval = (int)(1 / (columnParameter.stickWidth + columnParameter.stickInterval) * 2);
                }
                else
                {
                    // Otherwise the spacing per point decides. A plot 800 wide with 401 points
                    // gives spacing 2, so drawInterval is (int)(4/2) = 2; with 101 points the
                    // spacing is 8 and drawInterval is 0. A single point divides by zero, which
                    // gives infinite spacing and drawInterval 0.
                    var dotInterval = columnParameter.plot_area.Width / (data_set.points.Count - 1);
                    drawInterval = (int)(1 / dotInterval * 4);
                }
            }
            var tempCount = 0;
            Point[] straightLinePoints = null;
            Pen straightLinePen = null;
            foreach (var ppt in columnParameter.series_data.points)
            {
                var index = columnParameter.axis_x.value_to_index(ppt.date_time, false);
                if (double.IsNaN(ppt.endValue) ||
                    double.IsNaN(ppt.beginValue) ||
                    index == -1)
                {
                    // Skipped points still advance tempCount, so the merge rhythm follows the list
                    // position, not the drawn points.
                    tempCount++;
                    continue;
                }
                if (ppt.endValue == 0 && ppt.beginValue == 0)
                {
                    tempCount++;
                    continue;
                }
                var y1 = height * (1 - columnParameter.axis_y.ConvertValueToRatio(ppt.endValue)) + offset_point.Y;
                var y2 = height * (1 - columnParameter.axis_y.ConvertValueToRatio(ppt.beginValue)) + offset_point.Y;
                if (ppt.columnWidth == -1 || ppt.columnWidth > 0)
                {
                    var x11 = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + offset_point.X;
                    var middlePointX = x11 + columnParameter.stickWidth / 2;
                    //指定Column Width会覆盖Parameter Column Width
                    var tempColumnWidth = ppt.columnWidth < 0 ? columnParameter.LineWidth : ppt.columnWidth;
                    x11 = middlePointX - tempColumnWidth / 2;
                    var x21 = middlePointX + tempColumnWidth / 2;

                    var pen = ppt.Pen;
                    // isFill uses the pen's brush as the fill, and a set fillBrush wins over both.
                    var brush = ppt.isFill ? pen.Brush : null;
                    if (ppt.fillBrush != null) brush = ppt.fillBrush;
                    Point startPoint = new Point(ChartHelpers.fix_delta_value(x11), ChartHelpers.fix_delta_value(y1));
                    Point endPoint = new Point(ChartHelpers.fix_delta_x_value(x21), ChartHelpers.fix_delta_value(y2));
                    dc.DrawRectangle(brush, pen, new Rect(startPoint, endPoint));
                }
                else
                {
                    //缩放过小的数据点的竖线合并逻辑
                    if (drawInterval > 0 && tempCount % drawInterval != 0)
                    {
                        // With drawInterval 3, tempCount 1 and 2 merge into the pending line, and
                        // tempCount 3 flushes it and then draws its own line.
                        tempCount++;
                        straightLinePen = ppt.Pen;
                        var middlePointX = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + offset_point.X + columnParameter.stickWidth / 2;
                        //第一个点需要先生成一条线段
                        if (straightLinePoints == null)
                        {
                            //指定Column Width会覆盖Parameter Column Width
                            var tempColumnWidth = ppt.columnWidth < 0 ? columnParameter.LineWidth : ppt.columnWidth;
                            Point tempStartPoint = new Point(middlePointX, y1);
                            Point tempEndPoint = new Point(middlePointX, y2);
                            straightLinePoints = ChartHelpers.FixStraightLinePoints(tempStartPoint, tempEndPoint, tempColumnWidth);
                        }
                        //更新最大最小值的点位置
                        if (y1 > straightLinePoints[0].Y)
                        {
                            // Array elements are variables, so these assignments change the stored
                            // points in place and stretch the merged line to the extreme y values.
                            straightLinePoints[0].Y = y1;
                        }
                        if (y2 < straightLinePoints[1].Y)
                        {
                            straightLinePoints[1].Y = y2;
                        }
                        continue;
                    }
                    else
                    {
                        //不满足的情况绘制合并的数值线
                        if (straightLinePoints != null)
                        {
                            // The pending merged line is drawn with the current point's pen, not
                            // with straightLinePen.
                            dc.DrawLine(ppt.Pen, straightLinePoints[0], straightLinePoints[1]);
                            straightLinePoints = null;
                        }
                    }
                    //缩放比较大的情况下才绘制
                    var x = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + offset_point.X + columnParameter.stickWidth / 2;
                    Point tStartPoint = new Point(x, y1);
                    Point tEndPoint = new Point(x, y2);
                    var pointsArray = ChartHelpers.FixStraightLinePoints(tStartPoint, tEndPoint, ppt.columnWidth < 0 ? columnParameter.LineWidth : ppt.columnWidth);
                    dc.DrawLine(ppt.Pen, pointsArray[0], pointsArray[1]);

                }
                tempCount++;
            }
            // Flushes a run still open at the end, using the pen of the last merged point.
            if (straightLinePoints != null)
            {
                dc.DrawLine(straightLinePen, straightLinePoints[0], straightLinePoints[1]);
            }
            dc.Close();
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public CandleColumnLineParameter columnParameter { get; set; } = new CandleColumnLineParameter();
    }
}
