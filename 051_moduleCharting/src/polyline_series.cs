/*
 * Defines line series data and the series that draws it, in one of four modes chosen by plot. The
 * candle family gets slot-positioned vertices, big_trade_polyline_series_data gets a scale that is
 * symmetric around the middle, and a value window is used when over_lap_y_min and over_lap_y_max
 * are both set; otherwise both canvas axes are used. Each mode walks the points in order, carrying
 * the previous point, and never plots a NaN value. All modes except overlap fill an empty canvas x
 * axis from the point dates and redraw gridlines and axes. get_move_next_point and GetLastTime
 * read the canvas main series, or a series with a fixed name when the main series is a
 * yestoday_polyline_series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using System.Windows.Threading;
using Weldalio.Core;
using System.Windows.Controls;

namespace Module.Charting
{
    #region polyline_series

    /// <summary>
    /// One sample, a value at a time; the default constructor gives value 0 and a default date.
    /// </summary>
    public class polyline_point : i_series_point
    {
        public polyline_point()
        {
            value = 0;
        }
        public polyline_point(double value,DateTime date_time)
        {
            this.value = value;
            this.date_time = date_time;
        }
        public double value;
        public DateTime date_time;
        public object user_data { get; set; }
    }

    /// <summary>
    /// Points for a polyline series, plus the stick sizes that the candle layout and the candle
    /// crosshair use.
    /// </summary>
    public class polyline_series_data : ISeriesData
    {

        public bool is_empty
        {
            get
            {

                return this.points.Count == 0;
            }
        }

        /// <summary>
        /// The default width of 5 and interval of 2 make a slot 7 units wide in the candle layout.
        /// </summary>
        private double m_stick_width = 5;
        public double stick_width
        {
            get
            {
                return m_stick_width;
            }
            set
            {
                m_stick_width = value;
            }
        }

        private double m_stick_interval = 2;

        public double stick_interval
        {
            get
            {
                return m_stick_interval;
            }
            set
            {
                m_stick_interval = value;
            }
        }

        public double highest
        {
            get
            {
                // Empty data reports 0. NaN values count as 0, so {3, NaN, -2} gives 3, while {-5,
                // NaN} gives 0.
                if (points.Count <= 0)
                {
                    return 0;
                }
                return points.Max((cp) => { return double.IsNaN(cp.value) ? 0 : cp.value; });
            }
        }

        public double lowest
        {
            get
            {

                if (points.Count <= 0)
                {
                    return 0;
                }

                // NaN values become double.MaxValue so they never win the minimum, and if every
                // value is NaN the result is reset to 0. Example: {3, NaN, -2} gives -2.
                double lowest = points.Min((cp) => { return double.IsNaN(cp.value) ? double.MaxValue : cp.value; });
                if (lowest == double.MaxValue)
                {
                    lowest = 0;
                }

                return lowest;
            }
        }

        public List<polyline_point> points = new List<polyline_point>();
        /// <summary>
        /// NaN means no lead-in. When this is set, the non-candle modes draw one short line from
        /// this value's y, one unit to the left, to the first plotted point.
        /// </summary>
        public double start_position = double.NaN;
        /// <summary>
        /// Appends data_2's points to data_1 and returns data_1 itself, so the left operand changes
        /// and a += b grows a in place; both objects then share the same point instances.
        /// </summary>
        public static polyline_series_data operator +(polyline_series_data data_1, polyline_series_data data_2)
        {
            foreach (polyline_point p in data_2.points)
            {
                data_1.points.Add(p);
            }
            return data_1;
        }
    }



    /// <summary>
    /// Adds nothing of its own; plot routes data of this type to big_trade_plot.
    /// </summary>
    public class big_trade_polyline_series_data : polyline_series_data
    {

    }

    public class polyline_series : BaseSeries
    {
        public bool is_average_line = false;
        public bool is_main_seriese = false;

        /// <summary>
        /// Maps a point through both canvas axes and clamps y into [PlotAreaTop, PlotAreaBottom],
        /// which are absolute coordinates like offset_point; x is not clamped. Example: height 200,
        /// top 20 and y ratio 1.2 give 200 * -0.2 + 20 = -20, which is clamped to 20.
        /// </summary>
        public Point polyline_point_to_drawing_point(polyline_point ppt, Point offset_point, double width, double height, double PlotAreaTop, double PlotAreaBottom)
        {
            double drawing_x = width * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + offset_point.X;
            double drawing_y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, this.base_value_for_y_percent)) + offset_point.Y;
            if (drawing_y < PlotAreaTop)
            {
                drawing_y = PlotAreaTop;
            }
            if (drawing_y > PlotAreaBottom)
            {
                drawing_y = PlotAreaBottom;
            }
            return new Point(Misc.fix_delta_value(drawing_x), Misc.fix_delta_value(drawing_y));
        }

        /// <summary>
        /// Uses the same step codes as the column series: -1 and 1 step from the slot found for
        /// date_time, -1000 and 1000 jump to the ends, and any other value targets 0, then the
        /// index is clamped.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            List<polyline_point> input_points = (parent_canvas.main_series.series_data as polyline_series_data).points;

            // With a yestoday_polyline_series as main series, the points come from the series
            // whose name equals this literal. If several match the last one wins, and if none does
            // the main series points stay.
            if (parent_canvas.main_series is yestoday_polyline_series)
            {
                foreach (var item in parent_canvas.serieses)
                {
                    if ((item as polyline_series)?.name == "今日")
                    {
                        input_points = (item.series_data as polyline_series_data).points;
                    }
                }


            }

            List<date_to_value_point> convert_points = new List<date_to_value_point>();
            foreach (polyline_point element in input_points)
            {
                convert_points.Add(new date_to_value_point(element.date_time, element.value));
            }

            int target_index = 0;
            int old_index = this.TimeIndexSearch(convert_points, 0, convert_points.Count - 1, date_time);
            if (offest == -1)
            {
                target_index = old_index - 1;
            }
            else if (offest == 1)
            {
                target_index = old_index + 1;
            }
            else if (offest == -1000)
            {
                target_index = 0;
            }
            else if (offest == 1000)
            {
                target_index = convert_points.Count - 1;
            }
            if (target_index < 0)
            {
                target_index = 0;
            }
            if (target_index > convert_points.Count - 1)
            {
                target_index = convert_points.Count - 1;
            }
            // The empty check comes after clamping, by which point target_index has become -1;
            // returning here keeps it from being used as an index.
            Point result = new Point(0, 0);
            if (convert_points.Count == 0)
            {
                return result;
            }

            // Trend and trade families both place the crosshair through the trend helper, passing
            // the last index along with the target's value and date. Other families use the candle
            // helper by slot with the stick sizes.
            if (parent_canvas.main_series.family == chart_family.trend_family)
            {
                result = this.point_to_trend_crosee_line_drawing_point(convert_points.Count - 1, convert_points[target_index].value, convert_points[target_index].date);
                value = convert_points[target_index].value;
            }
            else if (parent_canvas.main_series.family == chart_family.trade_family)
            {
                result = this.point_to_trend_crosee_line_drawing_point(convert_points.Count - 1, convert_points[target_index].value, convert_points[target_index].date);
                value = convert_points[target_index].value;
            }
            else
            {
                result = this.point_to_candle_crosee_line_drawing_point(target_index, input_points[target_index].value, (parent_canvas.main_series.series_data as polyline_series_data).stick_width, (parent_canvas.main_series.series_data as polyline_series_data).stick_interval);
                value = input_points[target_index].value;
            }
            return result;
        }

        /// <summary>
        /// Dispatches on this series' own family rather than on the main series' family; the trade
        /// routine gets 0 for both stick width and interval.
        /// </summary>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            List<polyline_point> input_points = (parent_canvas.main_series.series_data as polyline_series_data).points;
            List<date_to_value_point> convert_points = new List<date_to_value_point>();
            foreach (polyline_point element in input_points)
            {
                convert_points.Add(new date_to_value_point(element.date_time, element.value));
            }

            if (this.family == chart_family.candle_family)
            {
                return move_candle_series_crosee_line_with_offset(offset,
                    convert_points,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_width,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_interval,
                    is_mouse_over,
                    date_time);
            }
            else if (this.family == chart_family.trade_family)
            {
                return move_trade_series_crosee_line_with_offset(offset,
                    convert_points,
                    0,
                    0,
                    is_mouse_over,
                    date_time);
            }
            else
            {
                return move_trend_series_crosee_line_with_offset(offset,
                    convert_points,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_width,
                    (parent_canvas.main_series.series_data as polyline_series_data).stick_interval,
                    is_mouse_over,
                    date_time);
            }

        }

        /// <summary>
        /// Lays points out by slot, like the column series: each vertex x is a slot centre, each y
        /// comes from the canvas y axis, and the whole line is drawn as one path.
        /// </summary>
        void candle_plot(ISeriesData series_data)
        {
            PointCollection src_point = new PointCollection();


            PolyLineSegment polyLineSegment = new PolyLineSegment();
            PathFigure pathFigure = new PathFigure();

            List<int> index_array = new List<int>();
            pathFigure.IsClosed = false;
            pathFigure.IsFilled = false;

            Point point_top_left = this.parent_canvas.plot_area.TopLeft;

            double actual_width = this.parent_canvas.plot_area.Width;

            double actual_height = this.parent_canvas.plot_area.Height;

            polyline_series_data series = (series_data as polyline_series_data);
            DrawingContext dc = RenderOpen();
            if (this.parent_canvas.axis_x.is_empty())
            {
                foreach (polyline_point item in series.points)
                {
                    this.parent_canvas.axis_x.add(item.date_time);
                }
            }


            // Here bar_count holds the skip step, computed with the same formula as the column
            // series, while plot_index_count is the slot index.
            int bar_count = 0;
            int axis_count = this.parent_canvas.axis_x.get_count();

            int can_contain_count = (int)(actual_width / (series.stick_width + series.stick_interval));

            if (axis_count > 0)
            {
                if (series.stick_width < 1 && can_contain_count > axis_count + 100)
                {
                    bar_count = (int)(1 / (series.stick_width + series.stick_interval)) * 2;  //画太紧了，需要跳着画
                }
                else
                {
                    double every_width = this.parent_canvas.ActualWidth / (axis_count - 1);
                    bar_count = (int)(1 / every_width) * 4;//画太紧了，需要跳着画
                }
            }

            this.parent_canvas.plot_gridlines();
            this.parent_canvas.plot_axes();

            int plot_index_count = 0;
            double offset_x = this.parent_canvas.plot_area.TopLeft.X;


            double stick_with = series.stick_width;

            double offset = offset_x + stick_with / 2; //节间距
            polyline_point last_point = null;
            foreach (polyline_point point in series.points)
            {

                // The first point only seeds last_point and takes slot 0, so vertices start at
                // slot 1.
                if (last_point == null)
                {
                    last_point = point;
                    plot_index_count++;
                    continue;
                }
                if (plot_index_count == can_contain_count)
                {
                    break;
                }
                // A NaN point, or a valid point that follows one, only moves last_point on and
                // uses up a slot; it adds no vertex.
                if (double.IsNaN(point.value))
                {
                    last_point = point;
                    plot_index_count++;
                    continue;
                }
                else
                {
                    if (double.IsNaN(last_point.value))
                    {
                        last_point = point;
                        plot_index_count++;
                        continue;
                    }
                }

                if (bar_count > 0 && plot_index_count % bar_count != 0)
                {

                    plot_index_count++;

                    continue;
                }


                // Slot centre x. Example: slot 2, stick 5, interval 2, area left 40 and margin 10
                // give 14 + 10 + 42.5 = 66.5.
                double totalx = plot_index_count * (series.stick_width + series.stick_interval)
                    + this.parent_canvas.default_margin_x + offset;





                Point result_1 = this.polyline_point_to_drawing_point(last_point, point_top_left, actual_width, actual_height, this.parent_canvas.plot_area.Top, this.parent_canvas.plot_area.Bottom);


                // The previous point is placed one slot to the left.
                result_1.X = totalx - (series.stick_width + series.stick_interval);



                Point result_2 = this.polyline_point_to_drawing_point(point, point_top_left, actual_width, actual_height, this.parent_canvas.plot_area.Top, this.parent_canvas.plot_area.Bottom);

                result_2.X = totalx;

                // Only src_point[0] is read later, as the path start. The path itself runs through
                // each result_2, so points on either side of a NaN run or a skipped slot are
                // joined by one straight segment.
                src_point.Add(result_1);
                src_point.Add(result_2);


                polyLineSegment.Points.Add(result_2);

                last_point = point;

                index_array.Add(plot_index_count);
                plot_index_count++;
            }

            if (src_point.Count == 0)
            {
                dc.Close();
                return;
            }

            pathFigure.StartPoint = src_point[0];

            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(polyLineSegment);
            pathFigure.Segments = pathSegmentCollection;

            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);


            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;

            // The figure is not filled, so the brush passed as fill has no visible effect and only
            // the stroke shows.
            dc.DrawGeometry(series_pen.Brush, series_pen, pathGeometry);

            dc.Close();
        }

        /// <summary>
        /// Passed to the y axis together with every value in polyline_point_to_drawing_point.
        /// </summary>
        public double base_value_for_y_percent = -1;

        /// <summary>
        /// The order of checks matters: the candle family wins over big trade data, and big trade
        /// data wins over the overlap range. Only the remaining case maps points through both
        /// canvas axes.
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            try
            {
                // A missing or hidden canvas returns without touching this series' drawing, so the
                // old content stays.
                if (parent_canvas == null || parent_canvas.IsVisible == false)
                {
                    return;
                }

                // A hidden series, or data that is empty or of another type, is cleared while
                // gridlines and axes are still redrawn.
                if (is_show == false
                    || series_data == null
                    || series_data.is_empty
                    || !(series_data is polyline_series_data))
                {
                    DrawingContext gl_dc = RenderOpen();
                    this.parent_canvas.plot_gridlines();
                    this.parent_canvas.plot_axes();
                    gl_dc.Close();
                    return;
                }
                if (this.family == chart_family.candle_family)
                {
                    candle_plot(series_data);
                    return;
                }

                if (series_data is big_trade_polyline_series_data)
                {
                    big_trade_plot(series_data);
                    return;
                }

                if (over_lap_y_min >= 0 && over_lap_y_max >= 0)
                {
                    plot_over_lap(series_data);
                    return;
                }

                Point point_top_left = parent_canvas.plot_area.TopLeft;

                double actual_width = parent_canvas.plot_area.Width;

                double actual_height = parent_canvas.plot_area.Height;

                polyline_series_data series = series_data as polyline_series_data;
                DrawingContext dc = RenderOpen();

                if (parent_canvas.axis_x.is_empty())
                {
                    foreach (polyline_point item in series.points)
                    {
                        this.parent_canvas.axis_x.add(item.date_time);
                    }
                }




                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();

                double start_y = series.start_position;
                polyline_point last_point = null;

                PointCollection src_point = new PointCollection();


                PolyLineSegment polyLineSegment = new PolyLineSegment();
                PathFigure pathFigure = new PathFigure();

                pathFigure.IsClosed = false;
                pathFigure.IsFilled = false;

                foreach (polyline_point point in series.points)
                {
                    // For the first valid point last_point equals point, so the first segment has
                    // zero length and the path starts at that point.
                    if (last_point == null)
                    {
                        last_point = point;
                    }


                    if (double.IsNaN(point.value))
                    {
                        last_point = point;
                        continue;
                    }
                    else
                    {
                        // After a NaN run last_point moves to the current point, so no segment
                        // reaches back to the NaN point.
                        if (double.IsNaN(last_point.value))
                        {
                            last_point = point;
                        }

                        Point result_2 = this.polyline_point_to_drawing_point(last_point, point_top_left, actual_width, actual_height, this.parent_canvas.plot_area.Top, this.parent_canvas.plot_area.Bottom);
                        // The lead-in is drawn once, before the first vertex, and then start_y is
                        // cleared.
                        if (!double.IsNaN(start_y))
                        {
                            Point result_1 = this.polyline_point_to_drawing_point(new polyline_point(start_y, last_point.date_time), point_top_left, actual_width, actual_height, this.parent_canvas.plot_area.Top, this.parent_canvas.plot_area.Bottom);
                            result_1.X = result_2.X - 1;
                            dc.DrawLine(series_pen, result_1, result_2);

                            start_y = double.NaN;

                        }
                        Point result_3 = this.polyline_point_to_drawing_point(point, point_top_left, actual_width, actual_height, this.parent_canvas.plot_area.Top, this.parent_canvas.plot_area.Bottom);

                        // As in candle_plot, only src_point[0] is read, as the path start; the
                        // vertices come from each result_3.
                        src_point.Add(result_2);
                        src_point.Add(result_3);


                        polyLineSegment.Points.Add(result_3);

                        last_point = point;
                    }



                }
                if (src_point.Count == 0)
                {
                    dc.Close();
                    return;
                }

                pathFigure.StartPoint = src_point[0];

                PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
                pathSegmentCollection.Add(polyLineSegment);
                pathFigure.Segments = pathSegmentCollection;

                PathFigureCollection pathFigureCollection = new PathFigureCollection();
                pathFigureCollection.Add(pathFigure);


                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures = pathFigureCollection;

                dc.DrawGeometry(series_pen.Brush, series_pen, pathGeometry);

                dc.Close();
            }
            catch (Exception)
            {

                // Any exception ends with an empty drawing for this series.
                RenderOpen().Close();
            }

        }

        /// <summary>
        /// Both values must be 0 or more to switch plot into overlap mode; the -1 defaults keep it
        /// off.
        /// </summary>
        public double over_lap_y_min = -1;
        public double over_lap_y_max = -1;

        /// <summary>
        /// When is_all is false, a segment starting at one of these dates is left out in
        /// plot_over_lap.
        /// </summary>
        public List<DateTime> over_lap_time_axis;
        /// <summary>
        /// Compared with the canvas x axis to decide is_all.
        /// </summary>
        public date_time_discrete_axis time_axis = null;
        /// <summary>
        /// Draws each segment as its own line inside the value window, without filling the axis or
        /// redrawing gridlines and axes; an empty canvas x axis leaves the series blank.
        /// </summary>
        public void plot_over_lap(ISeriesData series_data)
        {
            polyline_series_data series = (series_data as polyline_series_data);

            DrawingContext dc = RenderOpen();
            if (parent_canvas.axis_x.is_empty())
            {
                dc.Close();
                return;
            }

            // is_all is true when no time_axis is set, or when time_axis has as many dates as the
            // canvas axis and contains each of them.
            bool is_all = true;
            if (time_axis != null)
            {
                List<DateTime> collision_times = this.parent_canvas.axis_x.get_list_times();
                List<DateTime> collision_times_2 = time_axis.get_list_times();
                if (collision_times.Count() == collision_times_2.Count() && collision_times.Count((t) =>
                {
                    return collision_times_2.Contains(t) == false;
                }) == 0)
                {
                    is_all = true;
                }
                else
                {
                    is_all = false;
                }
            }
            double start_y = series.start_position;
            polyline_point last_point = null;

            foreach (polyline_point point in series.points)
            {

                // Points whose date is not on the canvas axis are dropped before they can become
                // last_point.
                if (this.parent_canvas.axis_x.value_to_index(point.date_time) == -1)
                {
                    continue;
                }
                if (last_point == null)
                {
                    last_point = point;
                }
                if (double.IsNaN(point.value))
                {
                    last_point = point;
                    continue;
                }
                else
                {
                    if (double.IsNaN(last_point.value))
                    {
                        last_point = point;
                    }

                    Point result_2 = overlap_polyline_point_to_drawing_point(last_point);

                    if (!double.IsNaN(start_y))
                    {
                        Point result_1 = overlap_polyline_point_to_drawing_point(new polyline_point(start_y, last_point.date_time));
                        result_1.X = result_2.X - 1;
                        dc.DrawLine(series_pen, result_1, result_2);
                        start_y = double.NaN;
                    }

                    Point result_3 = overlap_polyline_point_to_drawing_point(point);

                    // When the axes differ, the segment starting at a listed date is not drawn,
                    // though last_point still moves on.
                    if (!is_all && over_lap_time_axis != null && over_lap_time_axis.IndexOf(last_point.date_time) >= 0)
                    {
                        last_point = point;
                        continue;
                    }
                    else
                    {
                        dc.DrawLine(series_pen, result_2, result_3);
                        last_point = point;
                    }


                }



            }

            dc.Close();
        }

        /// <summary>
        /// Scales the value linearly within [over_lap_y_min, over_lap_y_max], and values outside
        /// that range become 0, which is the bottom. Example: min 10, max 30 and value 25 give 15 /
        /// 20 = 0.75, so y = top + 0.25 * height. When min equals max the ratio is 0 / 0, which is
        /// NaN.
        /// </summary>
        public Point overlap_polyline_point_to_drawing_point(polyline_point ppt)
        {
            //把数据归一到覆盖范围对应的值域内,满足重叠的要求

            double start_value = 0;

            double drawing_value = 0;

            double min = this.over_lap_y_min;

            double max = this.over_lap_y_max;


            if (ppt.value >= min && ppt.value <= max)
            {
                drawing_value = ppt.value - min + start_value;
            }

            start_value += max - min;
            double value_percent = drawing_value / start_value;



            Point point_top_left = this.parent_canvas.plot_area.TopLeft;
            double actual_width = this.parent_canvas.plot_area.Width;

            double actual_height = this.parent_canvas.plot_area.Height;



            // x still follows the canvas x axis; y uses neither the y axis nor clamping.
            double drawing_x = actual_width * this.parent_canvas.axis_x.value_to_ratio(ppt.date_time) + point_top_left.X;
            double drawing_y = actual_height * (1 - value_percent) + point_top_left.Y;



            return new Point(drawing_x, drawing_y);
        }


        /// <summary>
        /// Empties this series' drawing.
        /// </summary>
        public void clear_data()
        {
            RenderOpen().Close();
        }



        /// <summary>
        /// Symmetric scale about the middle: max_value reaches the top, 0 the middle and -max_value
        /// the bottom, and then y is clamped. Example: height 200, top 20, max 100 and value 50
        /// give 200 * 0.25 + 20 = 70.
        /// </summary>
        public Point big_trade_plot_polyline_point_to_drawing_point(polyline_point ppt, Point offset_point, double width, double height, double PlotAreaTop, double PlotAreaBottom, double max_value)
        {
            double drawing_x = width * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + offset_point.X;
            double drawing_y = height * (0.5 - 0.5 * (ppt.value / max_value)) + offset_point.Y;
            if (drawing_y < PlotAreaTop)
            {
                drawing_y = PlotAreaTop;
            }
            if (drawing_y > PlotAreaBottom)
            {
                drawing_y = PlotAreaBottom;
            }
            return new Point(drawing_x, drawing_y);
        }



        /// <summary>
        /// Follows the same walk, lead-in and single path as the general case in plot, but uses the
        /// symmetric mapping against the y axis maximum, which is read once before the loop.
        /// </summary>
        public void big_trade_plot(ISeriesData series_data)
        {
            Point point_top_left = parent_canvas.plot_area.TopLeft;
            double actual_width = parent_canvas.plot_area.Width;
            double actual_height = parent_canvas.plot_area.Height;
            polyline_series_data series = series_data as polyline_series_data;
            DrawingContext dc = RenderOpen();

            if (parent_canvas.axis_x.is_empty())
            {
                foreach (polyline_point item in series.points)
                {
                    this.parent_canvas.axis_x.add(item.date_time);
                }
            }


            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();

            double start_y = series.start_position;
            polyline_point last_point = null;

            PointCollection src_point = new PointCollection();


            PolyLineSegment polyLineSegment = new PolyLineSegment();
            PathFigure pathFigure = new PathFigure();

            pathFigure.IsClosed = false;
            pathFigure.IsFilled = false;

            // All points share this one maximum, so every y in a pass is scaled against the same
            // value.
            double FigureMaxValue = parent_canvas.axis_y.get_max_value();
            foreach (polyline_point point in series.points)
            {
                if (last_point == null)
                {
                    last_point = point;
                }


                if (double.IsNaN(point.value))
                {
                    last_point = point;
                    continue;
                }
                else
                {
                    if (double.IsNaN(last_point.value))
                    {
                        last_point = point;
                    }

                    Point result_2 = this.big_trade_plot_polyline_point_to_drawing_point(last_point, point_top_left, actual_width, actual_height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom, FigureMaxValue);
                    if (!double.IsNaN(start_y))
                    {
                        Point result_1 = this.big_trade_plot_polyline_point_to_drawing_point(new polyline_point(start_y, last_point.date_time), point_top_left, actual_width, actual_height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom, FigureMaxValue);
                        result_1.X = result_2.X - 1;
                        dc.DrawLine(series_pen, result_1, result_2);

                        start_y = double.NaN;

                    }
                    Point result_3 = this.big_trade_plot_polyline_point_to_drawing_point(point, point_top_left, actual_width, actual_height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom, FigureMaxValue);

                    src_point.Add(result_2);
                    src_point.Add(result_3);


                    polyLineSegment.Points.Add(result_3);

                    last_point = point;
                }

            }
            if (src_point.Count == 0)
            {
                dc.Close();
                return;
            }

            pathFigure.StartPoint = src_point[0];

            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(polyLineSegment);
            pathFigure.Segments = pathSegmentCollection;

            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);


            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;

            dc.DrawGeometry(series_pen.Brush, series_pen, pathGeometry);
            dc.Close();
        }

        /// <summary>
        /// Returns the last date of the fixed-name series when the main series is a
        /// yestoday_polyline_series and that series has points; otherwise the main series' last
        /// date. It returns default(DateTime) when neither has points or when anything throws.
        /// </summary>
        public override DateTime GetLastTime()
        {
            try
            {
                if (this.parent_canvas.main_series is yestoday_polyline_series)
                {
                    foreach (var item in parent_canvas.serieses)
                    {
                        if ((item as polyline_series)?.name == "今日")
                        {
                            if (item.series_data is polyline_series_data)
                            {
                                List<polyline_point> points = (item.series_data as polyline_series_data).points;
                                if (points.Count > 0)
                                {
                                    return points.Last().date_time;
                                }
                            }
                        }
                    }


                }


                if (this.parent_canvas.main_series.series_data is polyline_series_data)
                {
                    List<polyline_point> points = (this.parent_canvas.main_series.series_data as polyline_series_data).points;
                    if (points.Count > 0)
                    {
                        return points.Last().date_time;
                    }
                }

                return default(DateTime);
            }
            catch
            {
                return default(DateTime);
            }
        }
    }

    /// <summary>
    /// Adds nothing of its own; its type alone makes get_move_next_point and GetLastTime read the
    /// series with the fixed name instead of the main series.
    /// </summary>
    public class yestoday_polyline_series : polyline_series
    {

    }

    #endregion polyline_series

}
