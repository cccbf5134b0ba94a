/*
 * Draws a line over the parent canvas plot area whose stroke color can change at chosen dates, and
 * steps the crosshair over the main series by keyboard or mouse. plot redraws gridlines and axes,
 * seeds an empty x axis with the point dates, and maps each point to pixels through
 * polyline_point_to_drawing_point. It then splits the line into separate paths wherever
 * dateBrushDic gives a point a brush different from the current pen. get_move_next_point,
 * move_mouse_offset and GetLastTime read points from the canvas main series. When that main series
 * is a yestoday_polyline_series, get_move_next_point and GetLastTime read instead from the series
 * whose name matches the literal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 彩色折线图
    /// </summary>
    public class colorful_polyline_series : BaseSeries
    {
        /// <summary>
        /// 百分比基点
        /// </summary>
        public double base_value_for_y_percent = -1;

        /// <summary>
        /// 为成交图形的彩色背景准备的日期笔颜色字典
        /// </summary>
        public Dictionary<System.DateTime, System.Windows.Media.Brush> dateBrushDic;

        /// <summary>
        /// X is the width times the axis ratio for the date, plus the offset and 0.5. Y inverts the
        /// ratio because pixel rows grow downward: a ratio of 0.25 on a height of 200 lands 150 px
        /// below the offset.
        /// </summary>
        public Point polyline_point_to_drawing_point(polyline_point ppt, Point offset_point, double width, double height, double PlotAreaTop, double PlotAreaBottom)
        {
            double x_pixel = Misc.fix_position_value(width * parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1)) + offset_point.X + 0.5;
            double y_pixel = Misc.fix_delta_yvalue(height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent))) + offset_point.Y;

            // A zero value on a first y range collapsed to 0..0 is placed at the vertical middle
            // of the area.
            if (ppt.value == 0 && parent_canvas.axis_y.ranges[0].max == 0 && parent_canvas.axis_y.ranges[0].min == 0)
            {
                y_pixel = height * 0.5 + offset_point.Y;
            }
            // Clamping pins out-of-range values to the top or bottom edge of the plot area.
            if (y_pixel < PlotAreaTop)
            {
                y_pixel = PlotAreaTop;
            }
            else if (y_pixel > PlotAreaBottom)
            {
                y_pixel = PlotAreaBottom;
            }


            return new Point(x_pixel, Misc.fix_delta_yvalue(y_pixel));
        }

        /// <summary>
        /// 按键盘偏移获取十字线的下一个点
        /// </summary>
        public override Point get_move_next_point(int offest, System.DateTime date_time, ref double value)
        {
            // Returns the origin when the main series has no data. The value ref is then left
            // unchanged.
            if (parent_canvas.main_series.series_data == null)
            {
                return new Point(0, 0);
            }
            // The swap loop does not stop at a match, so the last series with the literal name
            // wins.
            List<polyline_point> series_origin_data = (parent_canvas.main_series.series_data as polyline_series_data).points;
            if (parent_canvas.main_series is yestoday_polyline_series)
            {
                foreach (BaseSeries main_series in parent_canvas.serieses)
                {
                    polyline_series polyline = main_series as polyline_series;
                    if (polyline?.name == "今日")
                    {
                        series_origin_data = (main_series.series_data as polyline_series_data).points;
                    }
                }
            }
            // Copies the points into date/value pairs, the form TimeIndexSearch and the crosshair
            // helpers take. The pairs keep the source order, so an index is valid in both lists.
            List<date_to_value_point> serise_data = new List<date_to_value_point>();
            foreach (var p in series_origin_data)
            {
                serise_data.Add(new date_to_value_point(p.date_time, p.value));
            }
            int index = 0;
            int nearest = TimeIndexSearch(serise_data, 0, serise_data.Count - 1, date_time);
            // An offset of -1 or 1 steps one point from the nearest match, and -1000 or 1000 jumps
            // to the first or last point. Any other offset leaves index at 0.
            if (offest == -1)
            {
                index = nearest - 1;
            }
            else if (offest == 1)
            {
                index = nearest + 1;
            }
            else if (offest == -1000)
            {
                index = 0;
            }
            else if (offest == 1000)
            {
                index = serise_data.Count - 1;
            }
            // On an empty list the second clamp drives index to -1. The count check below returns
            // before any element is read.
            if (index < 0)
            {
                index = 0;
            }
            if (index > serise_data.Count - 1)
            {
                index = serise_data.Count - 1;
            }
            Point point = new Point(0, 0);
            if (serise_data.Count == 0)
            {
                return point;
            }
            // The two trend-style families pass the last index and the point's date to the trend
            // mapper. Every other family uses candle layout by index with the main series stick
            // sizes.
            if (parent_canvas.main_series.family == chart_family.tick_area_polyline_family)
            {
                point = point_to_trend_crosee_line_drawing_point(serise_data.Count - 1, serise_data[index].value, serise_data[index].date);
                value = serise_data[index].value;

            }
            else if (parent_canvas.main_series.family == chart_family.trade_and_unsettled_profit_loss_and_margin_family)
            {
                point = point_to_trend_crosee_line_drawing_point(serise_data.Count - 1, serise_data[index].value, serise_data[index].date);
                value = serise_data[index].value;
            }
            else
            {
                point = point_to_candle_crosee_line_drawing_point(index, series_origin_data[index].value,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_width,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_interval);
                value = series_origin_data[index].value;
            }
            return point;
        }

        /// <summary>
        /// 十字线随键盘移动的功能（趋势图只实现了左右移动）
        /// </summary>
        public override int move_mouse_offset(int offset, bool is_mouse_over, System.DateTime date_time)
        {
            // Dispatches on this series' own family, not the main series' family. Candle and trend
            // paths get the main series stick sizes, the trade family gets zero width and
            // interval, and the helper's result is returned as is.
            List<polyline_point> series_origin_data = (parent_canvas.main_series.series_data as polyline_series_data).points;
            List<date_to_value_point> serise_data = new List<date_to_value_point>();
            foreach (var p in series_origin_data)
            {
                serise_data.Add(new date_to_value_point(p.date_time, p.value));
            }
            if (family == chart_family.candle_family)
            {
                return move_candle_series_crosee_line_with_offset(offset, serise_data,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_width,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_interval, is_mouse_over, date_time);
            }
            else if (family == chart_family.trade_and_unsettled_profit_loss_and_margin_family)
            {
                return move_trade_series_crosee_line_with_offset(offset, serise_data, 0, 0, is_mouse_over, date_time);
            }
            else
            {
                return move_trend_series_crosee_line_with_offset(offset, serise_data,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_width,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_interval, is_mouse_over, date_time);
            }
        }

        /// <summary>
        /// 绘制走势图
        /// </summary>
        /// <param name="series_data"></param>
        public override void plot(ISeriesData series_data)
        {
            try
            {
                // Returning before RenderOpen keeps whatever this visual last rendered.
                if (parent_canvas == null || !parent_canvas.IsVisible)
                {
                    return;
                }
                // Opening and closing an empty context clears this series' drawing while gridlines
                // and axes are still redrawn.
                if (!is_show || series_data == null || series_data.is_empty || !(series_data is polyline_series_data))
                {
                    DrawingContext dc_empty = RenderOpen();
                    parent_canvas.plot_gridlines();
                    parent_canvas.plot_axes();
                    dc_empty.Close();
                    return;
                }
                // Candle family series draw nothing here and keep their previous content.
                if (family == chart_family.candle_family) { return; }

                Point drawing_point = parent_canvas.plot_area.TopLeft;
                double width = parent_canvas.plot_area.Width;
                double height = parent_canvas.plot_area.Height;
                polyline_series_data design_series_data = series_data as polyline_series_data;

                var dc = RenderOpen();
                // The x axis is filled from these point dates only when it holds none, so the date
                // ratios used below have a scale to work from.
                if (parent_canvas.axis_x.is_empty())
                {
                    foreach (var p in design_series_data.points)
                    {
                        parent_canvas.axis_x.add(p.date_time);
                    }
                }
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();

                // When start_position is not NaN, a lead-in line runs from that value to the first
                // drawn point, 1 px to its left. The value is then reset to NaN so the lead-in is
                // drawn once.
                double start_position = design_series_data.start_position;

                polyline_point ppt = null;
                PointCollection otherPointCollection = new PointCollection();
                PolyLineSegment otherPolyLineSegment = new PolyLineSegment();
                Dictionary<Point, Brush> pointDateBrushDic = new Dictionary<Point, Brush>();

                // ppt trails hpp by one point, and on the first pass both are the same point. A
                // NaN point is skipped but becomes ppt, and the next valid point replaces a NaN
                // ppt. Only hpp's pixel (point2) feeds the path, so NaN points add nothing to it.
                foreach (var hpp in design_series_data.points)
                {
                    if (ppt == null)
                    {
                        ppt = hpp;
                    }
                    if (double.IsNaN(hpp.value))
                    {
                        ppt = hpp;
                        continue;
                    }
                    if (double.IsNaN(ppt.value))
                    {
                        ppt = hpp;
                    }
                    Point point = polyline_point_to_drawing_point(ppt, drawing_point, width, height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom);
                    if (!double.IsNaN(start_position))
                    {
                        polyline_point startPoint = new polyline_point(start_position, ppt.date_time);
                        Point startDrawing = polyline_point_to_drawing_point(startPoint, drawing_point, width, height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom);
                        startDrawing.X = point.X - 1;
                        dc.DrawLine(series_pen, startDrawing, point);
                        start_position = double.NaN;
                    }
                    Point point2 = polyline_point_to_drawing_point(hpp, drawing_point, width, height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom);
                    // Pairs reaching past the right edge, or more than 5 px left of the area, are
                    // dropped, though ppt still advances.
                    if (point.X > drawing_point.X + width || point2.X > drawing_point.X + width || point.X < drawing_point.X - 5 || point2.X < drawing_point.X - 5)
                    {
                        ppt = hpp;
                        continue;
                    }


                    otherPointCollection.Add(point);
                    otherPointCollection.Add(point2);

                    otherPolyLineSegment.Points.Add(point2);
                    Brush theBrush = null;
                    // The brush is looked up by the exact point date and stored under its pixel.
                    // Two points landing on the same pixel keep the later brush.
                    if (dateBrushDic != null && dateBrushDic.TryGetValue(hpp.date_time, out theBrush))
                    {
                        pointDateBrushDic[point2] = theBrush;
                    }
                }

                // With nothing inside the area, closing the empty context clears the drawing.
                if (otherPointCollection.Count == 0)
                {
                    dc.Close();
                    return;
                }
                // Points accumulate into curSegment until one carries a brush other than the
                // current pen's, a reference comparison. That segment is then drawn up to and
                // including the point, and a new pen of series thickness with that brush starts a
                // new segment at the same point. Example: A, B, C (red), D draws A→B→C in
                // series_pen and then C→D in red. The last point flushes whatever remains.
                Pen thePen = this.series_pen;
                PolyLineSegment curSegment = new PolyLineSegment();
                Point curStartPoint = otherPolyLineSegment.Points.First();
                foreach (var p in otherPolyLineSegment.Points)
                {
                    curSegment.Points.Add(p);
                    if (pointDateBrushDic.ContainsKey(p) && thePen.Brush != pointDateBrushDic[p])
                    {
                        DrawPath(dc, curSegment, curStartPoint, null, thePen, false);
                        thePen = Factory.CreateFrozenPen(pointDateBrushDic[p], series_pen.Thickness, null);
                        curSegment = new PolyLineSegment();
                        curStartPoint = p;

                    }
                    else if (p == otherPolyLineSegment.Points.Last())
                    {
                        DrawPath(dc, curSegment, curStartPoint, null, thePen, false);
                    }
                }
                dc.Close();
            }
            catch (System.Exception)
            {
                // Any failure while drawing leaves this series blank instead of showing a partial
                // line.
                var dc_empty = RenderOpen();
                dc_empty.Close();
            }

        }

        /// <summary>
        /// Wraps one segment in a single open figure starting at StartPoint, with isFill setting
        /// IsFilled. plot passes a null brush and false, so only the stroke is drawn.
        /// </summary>
        private void DrawPath(DrawingContext dc, PolyLineSegment plineSeg, Point StartPoint, Brush brush, Pen pen, bool isFill)
        {
            var plineFigure = new PathFigure
            {
                IsClosed = false,
                IsFilled = isFill
            };
            plineFigure.StartPoint = StartPoint;
            var pathsegs = new PathSegmentCollection();

            pathsegs.Add(plineSeg);
            plineFigure.Segments = pathsegs;

            var pathfigures = new PathFigureCollection();
            pathfigures.Add(plineFigure);
            var pgeo = new PathGeometry { Figures = pathfigures };
            dc.DrawGeometry(brush, pen, pgeo);

        }

        /// <summary>
        /// 获取走势图线条的最后日期
        /// </summary>
        public override System.DateTime GetLastTime()
        {
            // Prefers the last point of the first series with the literal name that has points,
            // when the main series is a yestoday_polyline_series. Otherwise it uses the main
            // series' last point. With no points, or on any exception, it returns
            // default(DateTime).
            try
            {
                if (parent_canvas.main_series is yestoday_polyline_series)
                {
                    foreach (BaseSeries main_series in parent_canvas.serieses)
                    {
                        if ((main_series as polyline_series)?.name == "今日" && main_series.series_data is polyline_series_data)
                        {
                            List<polyline_point> polylines = (main_series.series_data as polyline_series_data).points;
                            if (polylines.Count > 0)
                            {
                                return polylines.Last().date_time;
                            }
                        }
                    }
                }
                if (parent_canvas.main_series.series_data is polyline_series_data)
                {
                    List<polyline_point> polylines = (parent_canvas.main_series.series_data as polyline_series_data).points;
                    if (polylines.Count > 0)
                    {
                        return polylines.Last().date_time;
                    }
                }
                return default(System.DateTime);
            }
            catch
            {
                return default(System.DateTime);
            }
        }
    }
}
