using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class polyline_point : i_series_point
    {
        public double value;
        public DateTime date_time;
        public polyline_point()
        {
            value = 0;
        }
        public polyline_point(double value, DateTime date_time)
        {
            this.value = value;
            this.date_time = date_time;
        }
        public object user_data
        {
            get;
            set;
        }
    }

    public class polyline_series_data : ISeriesData
    {

        public List<polyline_point> points = new List<polyline_point>();
        public bool is_empty
        {
            get { return points.Count == 0; }
        }
        public bool IsMutilSeriesData;
        private double m_stick_width = 5;
        public double stick_width
        {
            set { m_stick_width = value; }
            get { return m_stick_width; }
        }
        private double m_stick_interval = 2;
        public double stick_interval
        {
            set { m_stick_interval = value; }
            get { return m_stick_interval; }
        }
        public double highest
        {
            // NaN values count as 0, so the result is never below 0 when NaN is present; an empty
            // list gives 0.
            get { return points.Count > 0 ? points.Max(cp => double.IsNaN(cp.value) ? 0 : cp.value) : 0; }
        }
        public double lowest
        {
            get
            {
                // NaN is mapped to MaxValue so it never wins; if all values are NaN the result
                // falls back to 0.
                double t = points.Count > 0 ? points.Min(cp => double.IsNaN(cp.value) ? double.MaxValue : cp.value) : 0;
                if (t == double.MaxValue)
                {
                    t = 0;
                }
                return t;
            }
        }
        /// <summary>
        /// Appends into data_1 and returns that same object, so the left operand is changed in
        /// place, not copied.
        /// </summary>
        public static polyline_series_data operator +(polyline_series_data data_1, polyline_series_data data_2)
        {
            foreach (var p in data_2.points)
            {
                data_1.points.Add(p);
            }
            return data_1;
        }

        public double start_position = double.NaN;

    }

    public class big_trade_polyline_series_data : polyline_series_data
    {
    }
}

namespace Weldalio.Widgets
{
    /// <summary>
    /// A line through a series' points (prices, averages, indicator values), which the
    /// packs draw with. A point's x comes from its time on the canvas' time axis, its y
    /// from the left value axis (against base_value_for_y_percent on a percent axis), held inside
    /// the plot area; NaN values break the line. With over_lap_y_min and over_lap_y_max set, the
    /// line is an overlaid security scaled on its own range; big-trade data is drawn about the
    /// middle, scaled by its largest amount. The cross line steps over the main series' points.
    /// </summary>
    public class polyline_series : BaseSeries
    {
        public bool is_main_seriese = false;
        public double base_value_for_y_percent = -1;
        public double over_lap_y_min = -1;
        public double over_lap_y_max = -1;
        /// <summary>The overlaid security's times that begin a gap (no line is drawn from them) when its days differ.</summary>
        public List<DateTime> over_lap_time_axis;
        /// <summary>The overlaid security's own time axis.</summary>
        public date_time_discrete_axis time_axis = null;
        /// <summary>The series is an overlaid security's line (the trend pack adds it, and drops what is left of such lines on reload).</summary>
        public bool is_overlap;
        /// <summary>
        /// The buy/sell point icons on the line by minute (the trend pack adds them to the chart's extra
        /// canvas); each is placed at its point when the line is drawn, as candle_series places its own.
        /// </summary>
        public Dictionary<DateTime, FrameworkElement> ExtraTips = new Dictionary<DateTime, FrameworkElement>();

        /// <summary>
        /// The area under the line is filled down to the plot's bottom (the series colour fading
        /// out), as 104's PolyLineVisual does for its IsCanDrawPath; an overlaid line is never filled.
        /// </summary>
        public bool IsCanDrawPath { get; set; }

        public Point polyline_point_to_drawing_point(polyline_point ppt, Point offset_point, double width, double height, double PlotAreaTop, double PlotAreaBottom)
        {
            double x = width * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + offset_point.X;
            double y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent)) + offset_point.Y;
            y = Math.Min(PlotAreaBottom, Math.Max(PlotAreaTop, y));
            return new Point(Misc.fix_delta_value(x), Misc.fix_delta_value(y));
        }

        /// <summary>An overlaid point: its value's place between over_lap_y_min and over_lap_y_max (the bottom outside them).</summary>
        private Point overlap_point(polyline_point ppt)
        {
            Rect plot = parent_canvas.plot_area;
            double share = ppt.value >= over_lap_y_min && ppt.value <= over_lap_y_max ? (ppt.value - over_lap_y_min) / (over_lap_y_max - over_lap_y_min) : 0;
            return new Point(plot.Width * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + plot.Left, plot.Height * (1 - share) + plot.Top);
        }

        /// <summary>A big-trade point: positive amounts above the middle, negative below, the largest at the edge.</summary>
        private Point big_trade_point(polyline_point ppt, double max_value)
        {
            Rect plot = parent_canvas.plot_area;
            double y = plot.Height * (0.5 - 0.5 * (ppt.value / max_value)) + plot.Top;
            return new Point(plot.Width * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + plot.Left, Math.Min(plot.Bottom, Math.Max(plot.Top, y)));
        }

        public void clear_data()
        {
            RenderOpen().Close();
        }

        /// <summary>The time of the main series' last point (today's on a chart showing yesterday); DateTime's default without one.</summary>
        public override DateTime GetLastTime()
        {
            if (!(parent_canvas?.main_series?.series_data is polyline_series_data))
                return new DateTime();
            List<date_to_value_point> points = main_points(out _);
            return points.Count == 0 ? new DateTime() : points[points.Count - 1].date;
        }

        public override void plot(ISeriesData series_data)
        {
            if (parent_canvas == null || !parent_canvas.IsVisible)
                return;
            var data = series_data as polyline_series_data;
            if (!is_show || data == null || data.is_empty)
            {
                clear_data();
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                return;
            }
            bool over_lap = over_lap_y_min >= 0 && over_lap_y_max >= 0;
            if (over_lap && parent_canvas.axis_x.is_empty())
                return;
            if (!over_lap && parent_canvas.axis_x.is_empty())
            {
                foreach (polyline_point p in data.points)
                    parent_canvas.axis_x.add(p.date_time);
            }
            if (!over_lap)
            {
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
            }
            Rect plot = parent_canvas.plot_area;
            double big_trade_max = data is big_trade_polyline_series_data ? data.points.Where(p => !double.IsNaN(p.value)).Select(p => Math.Abs(p.value)).DefaultIfEmpty(0).Max() : 0;
            Func<polyline_point, Point> place;
            if (over_lap)
                place = overlap_point;
            else if (data is big_trade_polyline_series_data)
                place = p => big_trade_point(p, big_trade_max == 0 ? 1 : big_trade_max);
            else
                place = p => polyline_point_to_drawing_point(p, plot.TopLeft, plot.Width, plot.Height, plot.Top, plot.Bottom);
            // an overlaid security whose days differ from the chart's breaks where its own days begin
            bool same_days = !over_lap || time_axis == null || new HashSet<DateTime>(parent_canvas.axis_x.get_list_times()).SetEquals(time_axis.get_list_times());

            using (DrawingContext dc = RenderOpen())
            {
                var drawn = new List<Point>();
                var geometry = new StreamGeometry();
                using (StreamGeometryContext line = geometry.Open())
                {
                    polyline_point last = null;
                    double start_y = data.start_position;
                    foreach (polyline_point point in data.points)
                    {
                        if (over_lap && parent_canvas.axis_x.value_to_index(point.date_time) == -1)
                            continue;
                        if (double.IsNaN(point.value))
                        {
                            last = null;
                            continue;
                        }
                        Point at = place(point);
                        drawn.Add(at);
                        // an up icon stands under its point, a down icon 16 px above it, both centred
                        if (ExtraTips.Count > 0 && ExtraTips.TryGetValue(point.date_time, out FrameworkElement tip) && tip is ChartSeriesIcon icon)
                        {
                            System.Windows.Controls.Canvas.SetLeft(icon, at.X - 8);
                            System.Windows.Controls.Canvas.SetTop(icon, icon.IsUp ? at.Y : at.Y - 16);
                        }
                        bool gap = !same_days && last != null && over_lap_time_axis != null && over_lap_time_axis.Contains(last.date_time);
                        if (last == null || gap)
                        {
                            line.BeginFigure(at, false, false);
                            // the line enters its first point from start_position, one pixel to its left
                            if (!double.IsNaN(start_y))
                            {
                                Point from = place(new polyline_point(start_y, point.date_time));
                                dc.DrawLine(series_pen, new Point(at.X - 1, from.Y), at);
                                start_y = double.NaN;
                            }
                        }
                        else
                            line.LineTo(at, true, false);
                        last = point;
                    }
                }
                geometry.Freeze();
                if (IsCanDrawPath && !over_lap && drawn.Count > 1)
                {
                    var area = new StreamGeometry();
                    using (StreamGeometryContext ctx = area.Open())
                    {
                        ctx.BeginFigure(new Point(drawn[0].X, plot.Bottom), true, true);
                        ctx.PolyLineTo(drawn, false, false);
                        ctx.LineTo(new Point(drawn[drawn.Count - 1].X, plot.Bottom), false, false);
                    }
                    area.Freeze();
                    var fill = new LinearGradientBrush(series_pen.Brush.OfStrength(OpacityKeys.Opacity1).Color,
                        series_pen.Brush.OfStrength(OpacityKeys.Opacity0).Color, 90);
                    dc.DrawGeometry(fill, null, area);
                }
                dc.DrawGeometry(null, series_pen, geometry);
            }
        }

        /// <summary>The main series' points as the cross line searches them.</summary>
        private List<date_to_value_point> main_points(out polyline_series_data main_data)
        {
            main_data = parent_canvas.main_series.series_data as polyline_series_data;
            List<polyline_point> points = main_data.points;
            // a chart showing yesterday's line steps over today's
            if (parent_canvas.main_series is yestoday_polyline_series)
            {
                var today = parent_canvas.serieses.OfType<polyline_series>().LastOrDefault(s => s.name == "今日");
                if (today?.series_data is polyline_series_data today_data)
                    points = today_data.points;
            }
            return points.Select(p => new date_to_value_point(p.date_time, p.value)).ToList();
        }

        /// <summary>
        /// The point the cross line goes to: one point left (-1) or right (1) of date_time, or the
        /// first (-1000) or last (1000) point; placed by time on trend and trade charts, by slot on
        /// candle charts. (0, 0) when the main series holds no points.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            List<date_to_value_point> points = main_points(out polyline_series_data main_data);
            if (points.Count == 0)
                return new Point(0, 0);
            int index = TimeIndexSearch(points, 0, points.Count - 1, date_time);
            if (offest == -1) index--;
            else if (offest == 1) index++;
            else if (offest == -1000) index = 0;
            else if (offest == 1000) index = points.Count - 1;
            index = Math.Max(0, Math.Min(points.Count - 1, index));
            value = points[index].value;
            chart_family main_family = parent_canvas.main_series.family;
            if (main_family == chart_family.trend || main_family == chart_family.trade)
                return point_to_trend_crosee_line_drawing_point(points.Count - 1, points[index].value, points[index].date);
            return point_to_candle_crosee_line_drawing_point(index, points[index].value, main_data.stick_width, main_data.stick_interval);
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            List<date_to_value_point> points = main_points(out polyline_series_data main_data);
            if (family == chart_family.candle)
                return move_candle_series_crosee_line_with_offset(offset, points, main_data.stick_width, main_data.stick_interval, is_mouse_over, date_time);
            if (family == chart_family.trade)
                return move_trade_series_crosee_line_with_offset(offset, points, 0, 0, is_mouse_over, date_time);
            return move_trend_series_crosee_line_with_offset(offset, points, main_data.stick_width, main_data.stick_interval, is_mouse_over, date_time);
        }
    }
}
