/*
 * Draws one or more polylines into this DrawingVisual, one per PolylineParameter. Each parameter
 * supplies its own plot area, axes, data and pen. DoPlot redraws everything: it maps each data
 * point to the screen through polyline_point_to_drawing_point and strokes the resulting path. For
 * a trend series it also fills the area under the line with a vertical gradient. In candle mode, x
 * comes from the bar index and stick geometry; otherwise x comes from the point's time position on
 * the x axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    /// <summary>
    /// 封装折线图的绘图对象类，该类用于封装单条折线图对象，可以进行对应折线图的绘制
    /// </summary>
    public class PolyLineVisual : DrawingVisual, IPolyLineVisual
    {
        /// <summary>
        /// 折线图列表参数
        /// </summary>
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();

        /// <summary>
        /// 将折线图上的一个点转换为绘图坐标系上的一个点。
        /// </summary>
        /// <param name="index">点在 x 坐标轴上的的序号。</param>
        /// <param name="ppt">待转换的折线图上的点。</param>
        /// <param name="offset_point">因填充而导致的图的左上角点座标。</param>
        /// <param name="width">绘制区域的宽度。</param>
        /// <param name="height">绘制区域的高度。</param>
        /// <param name="paramter">折线图显示参数对象。</param>
        /// <returns></returns>
        public Point polyline_point_to_drawing_point(int index, PolyLinePoint ppt, Point offset_point,
            double width, double height, PolylineParameter paramter)
        {
            // Centres the point on its candle stick. For example, with stickWidth 5, stickInterval
            // 2, leftDefaultMargin 3, offset X 10 and index 4, the result is 4*7 + 3 + 10 + 2 =
            // 43.
            double d_x = 0d;
            if (paramter.isCandle)
            {
                d_x = index * (paramter.stickWidth + paramter.stickInterval) + paramter.leftDefaultMargin + offset_point.X +
                      (paramter.stickWidth - 1.0d) / 2.0d;
            }
            else
            {
                // Time mode scales the 0..1 time ratio across the full width. In this mode the
                // index argument is not used.
                d_x = width * GetTimeRatio(ppt, paramter) + offset_point.X;
            }

            // Screen y grows downward, so the axis ratio is inverted. With height 100, offset Y 20
            // and ratio 0.25, the point lands at 75 + 20 = 95. A ratio of 1 puts the point at the
            // top edge.
            double d_y = height * (1 - paramter.axis_y.ConvertValueToRatio(ppt.value)) +
                         offset_point.Y;

            return new Point(d_x, d_y);
        }

        private double GetTimeRatio(PolyLinePoint ppt, PolylineParameter paramter)
        {
            // Maps the time index onto 0..1 across the axis. With count 241, index 120 gives 0.5.
            // With a count of 1 there is no span to divide by, so the point sits at ratio zero.
            if (paramter.axis_x.count <= 1)
            {
                return 0.0;
            }
            double ratio = (double)paramter.axis_x.value_to_index(ppt.date_time) / (double)(paramter.axis_x.count - 1);
            return ratio;
        }

        /// <summary>
        /// 将当前对象作为 System.Windows.Media.DrawingVisual 对象返回，以便其他对象
        /// 通过当前对象访问绘图成果，无需转换为本项目引用的 DrawingVisual 对象。
        /// </summary>
        /// <returns>
        /// 返回一个 System.Windows.Media.DrawingVisual 对象。
        /// </returns>
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// 绘制图形。
        /// </summary>
        public void DoPlot()
        {
            // RenderOpen replaces whatever this visual drew before. If anything throws, the catch
            // closes the context, which keeps the figures drawn up to that point.
            DrawingContext dc = RenderOpen();
            try
            {
                foreach (PolylineParameter parameter in listParameter)
                {
                    // A trend series is skipped entirely while its display flag is off.
                    if (parameter.isTrend && !parameter.isShowTrend)
                    {
                        continue;
                    }

                    Rect plot_area = parameter.plot_area;
                    Point offset_point = plot_area.TopLeft;
                    double width = plot_area.Width;
                    double height = plot_area.Height;

                    PolyLineDataSet series = parameter.series_data;

                    if (series.points.Count == 0)
                    {
                        continue;
                    }

                    List<Point> points = new List<Point>();

                    StreamGeometry geometry = new StreamGeometry();
                    bool first = true;

                    using (StreamGeometryContext context = geometry.Open())
                    {
                        foreach (PolyLinePoint ppt in series.points)
                        {
                            // Null or NaN points are skipped. The next valid point is joined to
                            // the previous one, so gaps are bridged rather than broken.
                            if (ppt == null || double.IsNaN(ppt.value))
                            {
                                continue;
                            }

                            int index = parameter.axis_x.value_to_index(ppt.date_time);
                            Point dp = polyline_point_to_drawing_point(index, ppt, offset_point,
                                width, height, parameter);

                            // shrink point for not to drawn outside of plot area
                            if (dp.X > offset_point.X + width || dp.X < offset_point.X)
                            {
                                continue;
                            }

                            points.Add(dp);

                            if (first)
                            {
                                first = false;
                                // The first visible point starts an open, unfilled figure. Every
                                // later point extends it with a stroked segment.
                                context.BeginFigure(dp, false, false);
                            }
                            else
                            {
                                context.LineTo(dp, isSmoothJoin: true, isStroked: true);
                            }
                        }

                        context.Close();
                    }

                    // The figure was begun unfilled, so only the pen stroke shows. If no point
                    // fell inside the area, the geometry is empty and nothing is drawn.
                    dc.DrawGeometry(parameter.series_pen.Brush, parameter.series_pen, geometry);


                    // 绘制趋势
                    if (true == parameter.isTrend && points.Count > 0)
                    {
                        // A vertical gradient runs from the trend colour at the top to fully
                        // transparent at the bottom.
                        LinearGradientBrush gradientBrush = new LinearGradientBrush();
                        gradientBrush.StartPoint = new Point(0.5, 0);
                        gradientBrush.EndPoint = new Point(0.5, 1);
                        gradientBrush.Opacity = parameter.opacity;
                        parameter.trendBrushColol.A = (byte)(255 * parameter.opacity);
                        gradientBrush.GradientStops.Add(new GradientStop() { Offset = 0, Color = parameter.trendBrushColol });
                        parameter.trendBrushColol.A = (byte)0;
                        gradientBrush.GradientStops.Add(new GradientStop() { Offset = 1, Color = parameter.trendBrushColol });

                        StreamGeometry gconnection = new StreamGeometry();
                        using (StreamGeometryContext context = gconnection.Open())
                        {
                            int count = points.Count;
                            for (int i = 0; i < count; i++)
                            {
                                if (i == 0)
                                {
                                    // The points are re-walked as a closed, filled figure, so the
                                    // fill follows the same path as the stroked line.
                                    context.BeginFigure(points[0], true, true);
                                }
                                else
                                {
                                    context.LineTo(points[i], true, true);
                                }
                            }

                            // Closes the polygon down to the plot bottom under the last and first
                            // points so the area beneath the line is filled. The points list is
                            // never empty here.
                            context.LineTo(new Point(points.Last().X, parameter.plot_area.Top + parameter.plot_area.Height), true, false);
                            context.LineTo(new Point(points.First().X, parameter.plot_area.Top + parameter.plot_area.Height), true, false);
                            context.LineTo(points.First(), true, false);
                            // 关闭图形
                            context.Close();
                        }

                        // Fill only, with no pen, so the line drawn above keeps its own stroke.
                        dc.DrawGeometry(gradientBrush, null, gconnection);

                        points.Clear();
                    }
                }
            }
            catch (Exception)
            {
                dc.Close();
                return;
            }

            dc.Close();
        }
    }
}
