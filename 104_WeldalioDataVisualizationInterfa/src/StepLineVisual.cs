/*
 * Draws each polyline parameter as a step line. From the previous point the line runs horizontally
 * to the new x and then vertically to the new value, forming one unfilled figure per parameter,
 * stroked with the series pen. Positions come from polyline_point_to_drawing_point. It uses bar
 * slots for candle axes, the axis's own mapping for trend time axes, and an index ratio otherwise,
 * and it clamps y to the plot area. When IsDrawSkipLine is on and the data are dense, only every
 * skip-th entry is drawn. Optional diamonds mark each drawn point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class StepLineVisual : DrawingVisual, IPolyLineVisual
    {
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();
        public bool IsShowDiamond = false;
        /// <summary>
        /// 是否需要进行抽样绘制
        /// </summary>
        public bool IsDrawSkipLine { get; set; } = true;
        /// <summary>
        /// pl--polyline  是否需要获取折线的点，并将该点的信息进行存储
        /// </summary>
        public string PolyLineTagName { get; set; } = "StepLine";

        /// <summary>
        /// Candle case, worked through: index 3, stickWidth 5, stickInterval 2, margin m and offset
        /// x0 give 3*7 + m + x0 + 2, which is the centre of the fourth bar. For y, an axis ratio of
        /// 1 lands on the top edge and 0 on the bottom edge. Values outside the axis are clamped
        /// into plot_area.
        /// </summary>
        public Point polyline_point_to_drawing_point(int index, PolyLinePoint ppt, Point offset_point, double width, double height, PolylineParameter paramter)
        {
            double x = 0;
            if (paramter.isCandle)
            {
                x = (index * (paramter.stickWidth + paramter.stickInterval)) + paramter.leftDefaultMargin + offset_point.X + ((paramter.stickWidth - 1) / 2);
            }
            else
            {
                if (paramter.axis_x is TrendDiscreteDateTimeAxis trendDateTime)
                {
                    //当时间轴为trend时间轴，要以时间转id的方式确定时间轴上时点的位置
                    x = paramter.axis_x.DateTimeToPointX(ppt.DateTime);
                }
                else
                {
                    // Spreads points evenly by index across the full width: ratio 0 is the left
                    // edge and ratio 1 is the right edge.
                    double timeratio = GetTimeRatio(ppt, paramter);
                    x = width * timeratio + offset_point.X;
                }
            }
            //由数值计算得到y轴刻度
            double y = height * (1 - paramter.axis_y.ConvertValueToRatio(ppt.Value, double.NaN, false)) + offset_point.Y;
            //经过计算后，y已经存在已知的坐标范围中
            {
                if (y < paramter.plot_area.Top)
                {
                    y = paramter.plot_area.Top;
                }
                else if (y > paramter.plot_area.Bottom)
                {
                    y = paramter.plot_area.Bottom;
                }
            }
            return new Point(x, y);
        }

        private static double GetTimeRatio(PolyLinePoint ppt, PolylineParameter paramter)
        {
            // Index over the last index, e.g. index 50 of 101 slots gives 0.5. With a count of
            // one there is no span to divide by, so the point sits at ratio zero.
            int count = paramter.axis_x.get_count();
            if (count <= 1)
            {
                return 0.0;
            }
            double timeratio = ((double)paramter.axis_x.value_to_index(ppt.DateTime, false) / ((double)count - 1));
            return timeratio;
        }
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = this.RenderOpen();
            try
            {
                foreach (PolylineParameter paramter in listParameter)
                {
                    Rect rect = paramter.plot_area;
                    Point offset_point = rect.TopLeft;
                    double width = rect.Width;
                    double height = rect.Height;
                    PolyLineDataSet dataSet = paramter.series_data;
                    if (dataSet.Points.Count == 0)
                    {
                        continue;
                    }
                    StreamGeometry geometry = new StreamGeometry();
                    bool is_go = true;
                    using (StreamGeometryContext ctx = geometry.Open())
                    {
                        int n = 0;
                        int skip = 0;
                        int dataCount = dataSet.Points.Count;
                        // Number of bar slots that fit in the width; for example, width 700 with 5
                        // + 2 per slot gives 100.
                        int widgetSize = (int)(width / (paramter.stickWidth + paramter.stickInterval));
                        if (dataCount > 0 && this.IsDrawSkipLine)
                        {
                            // With sub-pixel bars and room for more than 100 slots beyond the
                            // data, skip is twice the whole number of slots per pixel; for
                            // example, 0.25 + 0.25 gives 2 per pixel and skip 4. Otherwise skip is
                            // four times the whole number of axis points per pixel; for example,
                            // 1001 points over 500 pixels gives 0.5 pixel each, 2 per pixel and
                            // skip 8. When each point gets one pixel or more, the cast yields 0
                            // and nothing is skipped.
                            if (paramter.stickWidth < 1 && widgetSize > dataCount + 100)
                            {
                                ///简化显示 即:一个像素包含多条k线

                                skip = (int)(1 / (paramter.stickWidth + paramter.stickInterval)) * 2;

                            }
                            else
                            {
                                //一个像素对应多个数据 那么进行跳跃绘制
                                double singleWidth = (paramter.plot_area.Width / (paramter.axis_x.get_count() - 1));
                                skip = (int)(1 / singleWidth) * 4;
                            }
                        }
                        Point? last_point = null;
                        foreach (PolyLinePoint ppt in dataSet.Points)
                        {
                            // n counts every entry, including null and NaN ones, so skipping
                            // follows positions in the data rather than drawn points; with skip 4
                            // only the 4th, 8th and later multiples are candidates.
                            n++;
                            if (ppt == null || double.IsNaN(ppt.Value))
                            {
                                continue;
                            }
                            if (skip > 0)
                            {
                                if (n % skip != 0)
                                {
                                    continue;
                                }
                            }
                            //求出对应的DateTime在横坐标上的刻度
                            int index = paramter.axis_x.value_to_index(ppt.DateTime, false);
                            // Times the axis cannot place give a negative index and are left out;
                            // the step line then joins the kept points on either side.
                            if (index < 0)
                            {
                                continue;
                            }
                            Point draw_point = polyline_point_to_drawing_point(index, ppt, offset_point, width, height, paramter);

                            // Points left or right of the plot area are dropped without breaking
                            // the figure.
                            if (draw_point.X > (offset_point.X + width) || draw_point.X < (offset_point.X))
                            {
                                continue;
                            }
                            // The first kept point opens the figure, and each later point adds a
                            // horizontal segment followed by a vertical one.
                            if (last_point == null)
                            {
                                if (is_go)
                                {
                                    ctx.BeginFigure(draw_point, false, false);
                                    is_go = false;
                                }
                            }
                            else
                            {
                                if (is_go)
                                {
                                    ctx.BeginFigure(last_point.Value, false, false);
                                    is_go = false;
                                }
                                ctx.LineTo(new Point(draw_point.X, last_point.Value.Y), true, true);
                                ctx.LineTo(draw_point, true, true);
                            }
                            last_point = draw_point;
                            if (IsShowDiamond)
                            {
                                // Half-diagonal of the diamond, for example 2.5 for bars of width
                                // 5; the diamond is filled with the pen's brush and has no
                                // outline.
                                double length = paramter.stickWidth / 2;
                                Point diamondTop = new Point(draw_point.X, draw_point.Y - length);   // 菱形上顶点
                                Point diamondRight = new Point(draw_point.X + length, draw_point.Y); // 菱形右顶点
                                Point diamondBottom = new Point(draw_point.X, draw_point.Y + length);// 菱形下顶点
                                Point diamondLeft = new Point(draw_point.X - length, draw_point.Y);  // 菱形左顶点
                                StreamGeometry diamond = new StreamGeometry();
                                using (StreamGeometryContext ctx_diamond = diamond.Open())
                                {
                                    ctx_diamond.BeginFigure(diamondTop, true, true);
                                    ctx_diamond.LineTo(diamondRight, true, true);
                                    ctx_diamond.LineTo(diamondBottom, true, true);
                                    ctx_diamond.LineTo(diamondLeft, true, true);
                                    ctx_diamond.Close();
                                }
                                dc.DrawGeometry(paramter.series_pen.Brush
                                    , null, diamond);
                            }
                        }

                        ctx.Close();
                    }
                    dc.DrawGeometry(paramter.series_pen.Brush, paramter.series_pen, geometry);
                }
            }
            catch (Exception)
            {
                // Any exception stops drawing for all remaining parameters. Closing the context
                // still commits whatever was drawn before the failure.
                dc.Close();
                return;
            }
            dc.Close();
        }
    }
}
