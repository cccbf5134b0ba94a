using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A drawing on a ChartCanvas (a line, columns, candles, the axes, the grid), the base of the
    /// series of this part's engine. Each series draws its data into the canvas' plot area;
    /// setting new data draws it again unless the canvas is in edit mode. The helpers place a
    /// value and a time (or a candle index) in the plot area, and decide whether the keyboard
    /// cross line can step to the next point or has to scroll the chart.
    /// </summary>
    public abstract class BaseSeries : DrawingVisual, i_series
    {
        /// <summary>Answer of the cross-line moves: the line is at the first or last point, so the chart scrolls.</summary>
        public const int cross_line_at_edge = -1;

        public double _line_width = 1;
        public chart_family family { get; set; }
        public string name;
        /// <summary>Whether the layout shows this series (the packs' check boxes switch it).</summary>
        public bool is_show = true;
        public Pen series_pen = new Pen(Brushes.White, 1);
        /// <summary>Index of the colour behind this series' value in the cross-line tip.</summary>
        public string ColorIndex = "0";

        protected ChartCanvas _parent_canvas;
        protected ISeriesData _series_data;

        protected BaseSeries()
        {
            CacheMode = new BitmapCache { SnapsToDevicePixels = true, RenderAtScale = 1 };
        }

        public abstract void plot(ISeriesData series_data);

        /// <summary>
        /// Moves the cross line by offset points (see the move helpers for the answers); a series
        /// without points of its own (axes, grid, bands) answers 0: nothing to step over.
        /// </summary>
        public virtual int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        /// <summary>
        /// The drawing point the cross line goes to from date_time, offset points on, with value
        /// set to its value; a series without points of its own keeps it at date_time's place.
        /// </summary>
        public virtual Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            return point_to_trend_crosee_line_drawing_point(0, value, date_time);
        }

        /// <summary>The theme changed: draw again in its colours.</summary>
        public virtual void DoThemeColorChanged()
        {
            replot();
        }

        /// <summary>The latest time this series holds; DateTime's default when it holds none.</summary>
        public virtual DateTime GetLastTime()
        {
            return new DateTime();
        }

        public virtual ChartCanvas parent_canvas
        {
            get { return _parent_canvas; }
            set { _parent_canvas = value; }
        }

        public virtual ISeriesData series_data
        {
            get { return _series_data; }
            set
            {
                _series_data = value;
                if (parent_canvas != null && !parent_canvas.is_in_edit_mode)
                    replot();
            }
        }

        /// <summary>Drops the series' data without drawing: the packs clear their points and draw on the next update.</summary>
        public void OnlyClearSeries_data()
        {
            _series_data = null;
        }

        /// <summary>Draws the series again, when it stands on a visible canvas.</summary>
        public void replot()
        {
            if (parent_canvas == null || !parent_canvas.IsVisible)
                return;
            plot(series_data);
        }

        /// <summary>A point relative to the plot area moved onto the canvas.</summary>
        public Point to_chart_point(Point series_point)
        {
            series_point.Offset(_parent_canvas.plot_area.Left, _parent_canvas.plot_area.Top);
            return series_point;
        }

        /// <summary>A point relative to the opening-auction area moved onto the canvas.</summary>
        public Point to_jihe_area_point(Point series_point)
        {
            series_point.Offset(_parent_canvas.jihe_area.Left, _parent_canvas.jihe_area.Top);
            return series_point;
        }

        /// <summary>A point relative to the closing-auction area moved onto the canvas.</summary>
        public Point to_jihe_close_area_point(Point series_point)
        {
            series_point.Offset(_parent_canvas.AuctionCloseArea.Left, _parent_canvas.AuctionCloseArea.Top);
            return series_point;
        }

        /// <summary>A point relative to the STAR-market after-hours area moved onto the canvas.</summary>
        public Point to_KCB_jihe_area_point(Point series_point)
        {
            series_point.Offset(_parent_canvas.KCB_jihe_area.Left, _parent_canvas.KCB_jihe_area.Top);
            return series_point;
        }

        /// <summary>Height on the canvas of a value on the left value axis; 0 for a value the axis cannot place.</summary>
        private double value_to_canvas_y(double value)
        {
            Rect plot = parent_canvas.plot_area;
            double y = Misc.fix_position_value(plot.Height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + plot.Top);
            return double.IsNaN(y) ? 0 : y;
        }

        /// <summary>A trend point on the canvas: x from its time on the time axis (the index is not used).</summary>
        public Point point_to_trend_crosee_line_drawing_point(int index, double value, DateTime date)
        {
            Rect plot = parent_canvas.plot_area;
            double x = plot.Width * parent_canvas.axis_x.value_to_ratio(date, -1) + plot.Left;
            return new Point(x, value_to_canvas_y(value));
        }

        /// <summary>A tick on the canvas: its time's place on the time axis on a whole pixel's centre, as the tick line is drawn.</summary>
        public Point point_to_tick_crosee_line_drawing_point(int index, double value, DateTime date)
        {
            Rect plot = parent_canvas.plot_area;
            double x = Misc.fix_position_value(plot.Width * parent_canvas.axis_x.value_to_ratio(date, -1)) + plot.Left + 0.5;
            return new Point(x, value_to_canvas_y(value));
        }

        /// <summary>A candle's centre on the canvas: index slots of stick width and gap after the left margin.</summary>
        public Point point_to_candle_crosee_line_drawing_point(int index, double value, double stick_width, double stick_interval)
        {
            Rect plot = parent_canvas.plot_area;
            double x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + plot.Left + stick_width / 2;
            return new Point(x, value_to_canvas_y(value));
        }

        /// <summary>
        /// Binary search of points (ascending by time) between the two indices for the time; the
        /// last of several equal times, or -1 when none is equal.
        /// </summary>
        public int TimeIndexSearch(List<date_to_value_point> points, int startIndex, int endIndex, DateTime time)
        {
            int begin = startIndex, end = endIndex;
            while (begin <= end)
            {
                int mid = (begin + end) / 2;
                if (time < points[mid].date)
                    end = mid - 1;
                else if (time > points[mid].date)
                    begin = mid + 1;
                else
                {
                    while (mid < points.Count - 1 && points[mid + 1].date == time)
                        mid++;
                    return mid;
                }
            }
            return -1;
        }

        private bool mouse_outside_plot => parent_canvas.mask.is_out_of_dx(parent_canvas.mask.mouse_x_value);

        /// <summary>
        /// The cross line of a time-placed series (trend, trades) stepping offset points from
        /// date_time: cross_line_at_edge when it stands at the first or last point in that
        /// direction, 0 when there is nothing to step (no points, the mouse outside the plot, a
        /// time the series does not hold, or a jump to an end: offset ±1000), 1 for a step right
        /// and 2 for a step left; with the mouse over the chart a step answers 3 (right) or 4 (left).
        /// </summary>
        private int move_time_series_cross_line(int offset, List<date_to_value_point> points, bool is_mouse_over, DateTime date_time)
        {
            if (points == null || points.Count == 0 || mouse_outside_plot || offset >= 1000 || offset <= -1000)
                return 0;
            int index = TimeIndexSearch(points, 0, points.Count - 1, date_time);
            if (index == -1)
                return 0;
            double mouse_x = Mouse.GetPosition(parent_canvas).X;
            if (offset >= 0)
            {
                date_to_value_point last = points[points.Count - 1];
                if (mouse_x >= (int)point_to_trend_crosee_line_drawing_point(points.Count - 1, last.value, last.date).X || index + 1 >= points.Count)
                    return cross_line_at_edge;
                return is_mouse_over ? 3 : 1;
            }
            date_to_value_point first = points[0];
            if (mouse_x <= (int)point_to_trend_crosee_line_drawing_point(0, first.value, first.date).X || index == 0)
                return cross_line_at_edge;
            return is_mouse_over ? 4 : 2;
        }

        /// <summary>The trade (tick) chart's cross line; answers as the trend's.</summary>
        public int move_trade_series_crosee_line_with_offset(int offset, List<date_to_value_point> points, double stick_width, double stick_inner, bool is_mouse_over, DateTime date_time)
        {
            return move_time_series_cross_line(offset, points, is_mouse_over, date_time);
        }

        /// <summary>The tick chart's cross line; answers as the trend's.</summary>
        public int move_tick_series_crosee_line_with_offset(int offset, List<date_to_value_point> points, bool is_mouse_over, DateTime date_time)
        {
            return move_time_series_cross_line(offset, points, is_mouse_over, date_time);
        }

        /// <summary>The trend chart's cross line stepping from point to point.</summary>
        public int move_trend_series_crosee_line_with_offset(int offset, List<date_to_value_point> points, double stick_width, double stick_inner, bool is_mouse_over, DateTime date_time)
        {
            return move_time_series_cross_line(offset, points, is_mouse_over, date_time);
        }

        /// <summary>
        /// The candle chart's cross line: cross_line_at_edge when a step right passes the last
        /// candle that fits in the plot area, or a step left passes the first candle (or starts on
        /// it), so the candles scroll; otherwise 0 (the line moves within the chart).
        /// </summary>
        public int move_candle_series_crosee_line_with_offset(int offset, List<date_to_value_point> points, double stick_width, double stick_inner, bool is_mouse_over, DateTime date_time)
        {
            if (points == null || points.Count == 0 || mouse_outside_plot)
                return 0;
            double mouse_x = parent_canvas.mask.mouse_x_value;
            int fitting = (int)((parent_canvas.plot_area.Width - parent_canvas.default_margin_x + stick_inner - 3) / (stick_width + stick_inner));
            if (offset >= 0)
            {
                int index = Math.Min(fitting - 1, points.Count - 1);
                if (index < 0)
                    return 0;
                Point last = point_to_candle_crosee_line_drawing_point(index, points[index].value, stick_width, stick_inner);
                return index >= fitting - 1 && mouse_x + stick_width / 2 >= (int)last.X ? cross_line_at_edge : 0;
            }
            Point first = point_to_candle_crosee_line_drawing_point(0, points[0].value, stick_width, stick_inner);
            if (points.Count >= fitting - 1 && mouse_x + offset <= (int)first.X)
                return cross_line_at_edge;
            return date_time == points[0].date ? cross_line_at_edge : 0;
        }
    }
}
