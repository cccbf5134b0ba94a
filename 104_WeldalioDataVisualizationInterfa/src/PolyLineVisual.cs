/*
 * Draws each PolylineParameter's series as a connected line that breaks at null or NaN values, and
 * can fill the area between the line and the bottom of the plot. DoPlot maps points with
 * polyline_point_to_drawing_point, thins them by the same jump rule as the marker visual, starts a
 * new figure after every gap, and collects the kept canvas points in points_pts. The fill is one
 * polygon through all collected points, across gaps too, closed along the plot's bottom edge, with
 * a solid brush or a top-to-bottom gradient chosen by IsDrawShadow and IsTrendLinearBrush.
 */
using GalvoLin.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// PolyPointsLineVisual
    /// </summary>
    public class PolyLineVisual : DrawingVisual, IPolyLineVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// 折线参数列表
        /// </summary>
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();
        public bool IsDrawShadow { get; set; }
        public bool IsDrawBroken { get; set; }
        /// <summary>
        /// 折线转画图坐标
        /// </summary>
        public Point polyline_point_to_drawing_point(int index, PolyLinePoint ppt, Point offset_point, double width, double height, PolylineParameter paramter)
        {
            double _x = 0.0;
            if (paramter.isCandle)
            {
                // Candle layout puts the point at the center of slot index; the other two layouts
                // place it by its time on the x axis.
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
            // Y uses 1 minus the axis ratio because canvas Y grows downward and is held to
            // plot_area; with height 200, offset Y 10 and ratio 0.25, Y is 160. X is not clamped
            // here, so DoPlot filters it.
            return new Point(_x, _y);
        }
        private static double GetTimeRatio(PolyLinePoint ppt, PolylineParameter paramter)
        {
            // Index share of the axis: index 50 of 101 values gives 0.5; an axis of one value or
            // none gives 0.
            int count = paramter.axis_x.get_count();
            if (count <= 1)
            {
                return 0.0;
            }
            return (double)paramter.axis_x.value_to_index(ppt.DateTime)
                    / (count - 1);
        }
        /// <summary>
        /// 是否抽稀绘制
        /// </summary>
        public bool IsDrawSkipLine { get; set; } = true;
        public string PolyLineTagName { get; set; } = "";
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = base.RenderOpen();
            try
            {
                // Parameters draw in list order, so later series paint over earlier ones.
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
                        // Canvas points actually drawn for this series, kept for the area fill
                        // after the line.
                        List<Point> points_pts = new List<Point>();
                        StreamGeometry stream = new StreamGeometry();
                        // is_first_point only opens the very first figure; is_segment_started is
                        // what a gap resets.
                        bool is_first_point = true;
                        using (StreamGeometryContext ctx = stream.Open())
                        {
                            int draw = 0;//折线图 十字 圆点
                            int jump = 0;//折线
                            var pointCount = current_series_data.Points.Count;
                            // Stick slots that fit across the width, compared with the point count
                            // to choose the thinning rule.
                            var currentPoints = (int)(width / (current_parameter.stickWidth + current_parameter.stickInterval));

                            if (pointCount > 0 && IsDrawSkipLine)
                            {
                                // Narrow sticks with many spare slots: stickWidth 0.25 and
                                // stickInterval 0.25 give jump (int)(1 / 0.5) · 2 = 4.
                                if (current_parameter.stickWidth < 1 && currentPoints > pointCount + 100)//绘制10w+点的时候优化
                                {
                                    jump = (int)(1f / (current_parameter.stickWidth + current_parameter.stickInterval)) * 2;
                                }
                                else
                                {
                                    // Pixels per axis value: 500 wide over 2001 values is 0.25, so
                                    // jump = 4 · 4 = 16; above one pixel per value the step is 0
                                    // and every point is kept.
                                    double ratio2 = current_parameter.plot_area.Width / (current_parameter.axis_x.get_count() - 1);
                                    jump = (int)(1 / ratio2) * 4;
                                }
                            }
                            bool is_segment_started = false;
                            foreach (var ppt in current_series_data.Points)
                            {

                                // Counted before the gap test, so invalid points also advance the
                                // thinning count.
                                draw += 1;
                                // A null or NaN point ends the current segment; the next drawable
                                // point begins a new figure, leaving a visible gap.
                                if (ppt == null || double.IsNaN(ppt.Value))
                                {
                                    if (is_segment_started)
                                    {
                                        is_segment_started = false;
                                    }
                                    continue;
                                }
                                if (jump > 0)
                                {
                                    // Thinned-out points do not break the line; the segment runs
                                    // straight on to the next kept point.
                                    if (draw % jump != 0)
                                        continue;
                                }
                                int ix = current_parameter.axis_x.value_to_index(ppt.DateTime);
                                if (ix >= 0)
                                {
                                    Point pt_move_offset = polyline_point_to_drawing_point(ix, ppt, topleft, width, height, current_parameter);
                                    // Points outside the plot's horizontal span are dropped
                                    // without ending the segment, so the line joins across them.
                                    if (pt_move_offset.X > topleft.X + width || pt_move_offset.X < topleft.X) continue;
                                    points_pts.Add(pt_move_offset);
                                    // 断点后重新开始一段折线
                                    if (is_first_point || !is_segment_started)
                                    {
                                        is_first_point = false;
                                        is_segment_started = true;
                                        // Figures are neither filled nor closed, so the brush
                                        // passed to DrawGeometry below paints nothing and only the
                                        // pen shows.
                                        ctx.BeginFigure(pt_move_offset, false, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(pt_move_offset, true, true);
                                    }
                                }

                            }

                            ctx.Close();
                        }
                        dc.DrawGeometry(current_parameter.series_pen.Brush, current_parameter.series_pen, stream);
                        // The fill uses points_pts, so it is skipped when there is no drawable point.
                        if (current_parameter.IsCanDrawPath && points_pts.Count > 0)
                        {
                            if (IsDrawShadow || !current_parameter.IsTrendLinearBrush)
                            {
                                // trendFillBrush is used when set, otherwise the line's own brush
                                // fills the area.
                                var brush = current_parameter.trendFillBrush ?? current_parameter.series_pen.Brush;
                                var streamClip = new StreamGeometry();
                                using (var ctx = streamClip.Open())
                                {
                                    for (var pointIndex = 0; pointIndex < points_pts.Count; pointIndex++)
                                    {
                                        if (pointIndex == 0)
                                        {
                                            ctx.BeginFigure(points_pts[0], true, true);
                                        }
                                        else
                                        {
                                            ctx.LineTo(points_pts[pointIndex], true, true);
                                        }
                                    }

                                    // From the last point straight down to the plot bottom (Top +
                                    // Height), along the bottom to below the first point, then
                                    // back up; points at X 20 and 80 on a plot with Top 10 and
                                    // Height 200 give corners (80, 210) and (20, 210).
                                    ctx.LineTo(new Point(points_pts.Last().X, current_parameter.plot_area.Top + current_parameter.plot_area.Height), true, false);
                                    ctx.LineTo(new Point(points_pts.First().X, current_parameter.plot_area.Top + current_parameter.plot_area.Height), true, false);
                                    ctx.LineTo(points_pts.First(), true, false);
                                    ctx.Close();
                                }
                                dc.DrawGeometry(brush, null, streamClip);
                            }
                            else
                            {
                                // In relative bounding-box units, (0,0) to (0,1) runs the gradient
                                // from the top of the filled shape to its bottom, whatever its
                                // size.
                                LinearGradientBrush brush = new LinearGradientBrush
                                {
                                    StartPoint = new Point(0d, 0d)
                                    ,
                                    EndPoint = new Point(0d, 1d)
                                };
                                // The top color is the series brush through OfStrength at
                                // OpacityKeys.Opacity1 and the bottom color the same at Opacity0.
                                brush.GradientStops = new GradientStopCollection
                                    {
                                        new GradientStop
                                        {
                                            Offset = 0,
                                            Color = current_parameter.series_pen.Brush.OfStrength(OpacityKeys.Opacity1).Color
                                        },
                                        new GradientStop
                                        {
                                            Offset = 1,
                                            Color = current_parameter.series_pen.Brush.OfStrength(OpacityKeys.Opacity0).Color
                                        }
                                    };
                                var streamClip = new StreamGeometry();
                                using (var ctx = streamClip.Open())
                                {
                                    for (var pointIndex = 0; pointIndex < points_pts.Count; pointIndex++)
                                    {
                                        if (pointIndex == 0)
                                        {
                                            ctx.BeginFigure(points_pts[0], true, true);
                                        }
                                        else
                                        {
                                            ctx.LineTo(points_pts[pointIndex], true, true);
                                        }
                                    }

                                    ctx.LineTo(new Point(points_pts.Last().X, current_parameter.plot_area.Top + current_parameter.plot_area.Height), true, false);
                                    ctx.LineTo(new Point(points_pts.First().X, current_parameter.plot_area.Top + current_parameter.plot_area.Height), true, false);
                                    ctx.LineTo(points_pts.First(), true, false);
                                    ctx.Close();
                                }
                                dc.DrawGeometry(brush, null, streamClip);
                            }


                            points_pts.Clear();
                        }

                    }
                }
            }
            catch (Exception err)
            {
                // The context is closed on both paths; the return keeps the final Close from
                // running a second time.
                dc.Close();
                return;
            }
            dc.Close();
        }
    }
}
