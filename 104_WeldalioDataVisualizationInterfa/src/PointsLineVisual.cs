/*
 * Plots each PolylineParameter's series as separate point markers instead of a joined line: a
 * small cross, or a filled circle sized by stickWidth. DoPlot walks listParameter in order,
 * optionally thins the points to every jump-th one, maps each remaining point to canvas
 * coordinates through polyline_point_to_drawing_point, and drops points whose X falls outside the
 * plot area. IsShowCross and IsDrawSkipLine are read during DoPlot, so they must be set before it
 * runs. An exception ends the pass but still closes the context, keeping what was already drawn.
 */
using GalvoLin.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// PolyPointsLineVisual
    /// </summary>
    public class PointsLineVisual : DrawingVisual, IPolyLineVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// 当前点是否显示十字
        /// </summary>
        public bool IsShowCross;
        /// <summary>
        /// 折线参数列表
        /// </summary>
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();

        /// <summary>
        /// 折线转画图坐标
        /// </summary>
        public Point polyline_point_to_drawing_point(int index, PolyLinePoint ppt, Point offset_point, double width, double height, PolylineParameter paramter)
        {
            // X comes from one of three layouts: fixed candle slots by index, a discrete time axis
            // that maps the time to a pixel itself, or the point's index share of the axis
            // stretched across width. For candles with index 3, stickWidth 5, stickInterval 2,
            // leftDefaultMargin 4 and offset X 10, X is 3·7 + 4 + 10 + 2 = 37, the slot's center.
            double _x = 0.0;
            if (paramter.isCandle)
            {
                _x = index * (paramter.stickWidth + paramter.stickInterval) + paramter.leftDefaultMargin + offset_point.X + (paramter.stickWidth - 1) / 2;
            }
            else if (paramter.axis_x is TrendDiscreteDateTimeAxis)
            {
                _x = paramter.axis_x.DateTimeToPointX(ppt.DateTime);
            }
            else
            {
                _x = width * GetTimeRatio(ppt, paramter) + offset_point.X;
            }
            //计算 height plot_size.Height
            double _y = height * (1 - paramter.axis_y.ConvertValueToRatio(ppt.Value)) + offset_point.Y;
            //防止y坐标超过最大（小）值
            if (_y < paramter.plot_area.Top)
            {
                _y = paramter.plot_area.Top;
            }
            else if (_y > paramter.plot_area.Bottom)
            {
                _y = paramter.plot_area.Bottom;
            }
            // Y is 1 minus the axis ratio because canvas Y grows downward, held inside plot_area;
            // with height 200, offset Y 10 and ratio 0.25 it is 200·0.75 + 10 = 160. X is not
            // limited here, so DoPlot drops out-of-range points itself.
            return new Point(_x, _y);
        }
        /// <summary>
        /// With an axis of one value there is no span to divide by, so the point sits at ratio zero.
        /// </summary>
        private static double GetTimeRatio(PolyLinePoint ppt, PolylineParameter paramter)
        {
            // Index 50 on an axis of 101 values gives 50 / 100 = 0.5, the middle of the width.
            var count = paramter.axis_x.get_count();
            if (count <= 1)
                return 0.0;
            return (double)paramter.axis_x.value_to_index(ppt.DateTime)
                    / (count - 1);
        }
        /// <summary>
        /// 是否抽稀绘制
        /// </summary>
        public bool IsDrawSkipLine { get; set; } = true;
        public string PolyLineTagName { get; set; } = "PointsLine";

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = base.RenderOpen();
            try
            {
                // Each parameter carries its own plot area, axes, pen and data, so several series
                // can share this one visual and draw in list order.
                foreach (var current_parameter in listParameter)
                {
                    Rect plot_area = current_parameter.plot_area;
                    Point topleft = plot_area.TopLeft;
                    double width = plot_area.Width;
                    double height = plot_area.Height;

                    PolyLineDataSet current_series_data = current_parameter.series_data;
                    //点集合不为空
                    if (current_series_data.Points.Count != 0)
                    {
                        StreamGeometry stream = new StreamGeometry();
                        using (StreamGeometryContext ctx = stream.Open())
                        {
                            int draw = 0;//折线图 十字 圆点
                            int jump = 0;//折线
                            var pointCount = current_series_data.Points.Count;
                            // Number of stick slots (stickWidth plus stickInterval) that fit
                            // across the plot width.
                            var currentPoints = (int)(width / (current_parameter.stickWidth + current_parameter.stickInterval));

                            if (pointCount > 0 && IsDrawSkipLine)
                            {
                          
                                // Sticks narrower than a unit with far more slots than points: the
                                // step is twice the slots per unit, so stickWidth 0.25 and
                                // stickInterval 0.25 give (int)(1 / 0.5) · 2 = 4.
                                if (current_parameter.stickWidth < 1 && currentPoints > pointCount + 100)//绘制10w+点的时候优化
                                {
                                    jump = (int)(1f / (current_parameter.stickWidth + current_parameter.stickInterval)) * 2;
                                }
                                else
                                {
                                    // Otherwise the step follows pixels per axis value: width 500
                                    // over 2001 values gives 0.25, so jump = 4 · 4 = 16; once each
                                    // value gets more than one pixel, (int)(1 / ratio2) is 0 and
                                    // nothing is skipped.
                                    double ratio2 = current_parameter.plot_area.Width / (current_parameter.axis_x.get_count() - 1);
                                    jump = (int)(1 / ratio2) * 4;
                                }
                            }
                            foreach (var ppt in current_series_data.Points)
                            {
                                // Counted before the null and NaN check, so invalid points still
                                // advance the thinning count.
                                draw += 1;
                                if (ppt != null && !double.IsNaN(ppt.Value))
                                {
                                    if (jump > 0)
                                    {
                                        // Keeps only points whose 1-based position is a multiple
                                        // of jump; with jump 4 the first kept point is the fourth.
                                        if (draw % jump != 0)
                                            continue;
                                    }
                                    // A negative index is treated as a time not on the axis, and
                                    // the point is skipped.
                                    int ix = current_parameter.axis_x.value_to_index(ppt.DateTime);
                                    if (ix >= 0)
                                    {
                                        /// 数值偏移 
                                        Point pt_move_offset = polyline_point_to_drawing_point(ix, ppt, topleft, width, height, current_parameter);
                                        // Points mapped left or right of the plot area are left
                                        // out; Y is already clamped.
                                        if (pt_move_offset.X <= topleft.X + width && pt_move_offset.X >= topleft.X)
                                        {
                                            if (IsShowCross)
                                            {
                                                // Half of stickWidth sets how far each arm of the
                                                // cross reaches from the point.
                                                double width2 = current_parameter.stickWidth / 2;
                                                //横线左右 竖线上下区间
                                                Point p1 = new Point(pt_move_offset.X - width2, pt_move_offset.Y);
                                                Point p2 = new Point(pt_move_offset.X + width2, pt_move_offset.Y);
                                                Point p3 = new Point(pt_move_offset.X, pt_move_offset.Y - width2);
                                                Point p4 = new Point(pt_move_offset.X, pt_move_offset.Y + width2);
                                                StreamGeometry stream2 = new StreamGeometry();
                                                using (StreamGeometryContext ctx2 = stream2.Open())
                                                {
                                                    ctx2.BeginFigure(p1, true, true);
                                                    ctx2.LineTo(p2, true, true);
                                                    ctx2.BeginFigure(p3, true, true);
                                                    ctx2.LineTo(p4, true, true);
                                                }
                                                // One horizontal and one vertical figure, stroked
                                                // with the series pen and not filled.
                                                dc.DrawGeometry(null, current_parameter.series_pen, stream2);
                                            }
                                            else
                                            {
                                                double percent = current_parameter.stickWidth / 2;
                                                Point thisPoint = pt_move_offset;
                                                StreamGeometry stream2 = new StreamGeometry();
                                                using (StreamGeometryContext ctx2 = stream2.Open())
                                                {
                                                    ctx2.BeginFigure(new Point(thisPoint.X - percent, thisPoint.Y), true, true);
                                                    // Two clockwise half-circle arcs of radius
                                                    // stickWidth / 2, left edge to right edge and back,
                                                    // make a full circle, filled with the pen's brush
                                                    // and not stroked.
                                                    ctx2.ArcTo(new Point(thisPoint.X + percent, thisPoint.Y), new Size(percent, percent), 0, false, SweepDirection.Clockwise, true, true);
                                                    ctx2.ArcTo(new Point(thisPoint.X - percent, thisPoint.Y), new Size(percent, percent), 0, false, SweepDirection.Clockwise, true, true);
                                                }
                                                dc.DrawGeometry(current_parameter.series_pen.Brush, null, stream2);

                                            }
                                        }
                                    }
                                }
                            }

                            ctx.Close();
                        }
                        dc.DrawGeometry(current_parameter.series_pen.Brush, current_parameter.series_pen, stream);
                    }
                }
            }
            catch (Exception err)
            {
                // Closing here and at the end means the context is closed on both paths; the
                // return keeps the second Close from running.
                dc.Close();
                return;
            }
            dc.Close();
        }
    }
}
