/*
 * Draws a row of small filled diamonds across the top of the plot area, one at each
 * discrete_point's date, with stick sizes taken from the series data. For the trend family X comes
 * from the date's ratio along the x axis. For other families X is the date's index on the axis
 * times the slot width. history_trend_date runs the mapping the other way, turning a mouse X into
 * an axis date with the stick sizes stored by the last plot. The series takes no part in
 * cross-line movement.
 */
using System;
using Weldalio.Sdk;
using System.Windows.Media;
using System.Windows;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class discrete_series : BaseSeries
    {
        private bool _mouse_left_button_down = false;

        private string penkey = BrushKeys.DataFieldValue;

        /// <summary>
        /// Diamond width and height in pixels; markers are centred 5 px down, so each spans Y 0 to
        /// 10.
        /// </summary>
        private readonly double drawingwidth = 10.0;

        private string current_url = string.Empty;

        public WeldalioWindow web_window;

        /// <summary>
        /// Slot sizes used for positioning; plot overwrites both from the data before drawing.
        /// </summary>
        private double stick_width = 5.0;

        private double stick_interval = 2.0;

        public bool is_mouse_left_button_down
        {
            get
            {
                return _mouse_left_button_down;
            }
            set
            {
                _mouse_left_button_down = value;
            }
        }

        public discrete_series(Weldalio.Sdk.chart_family type)
        {
            this.family = type;
        }

        /// <summary>
        /// Total width of all axis slots. For example, 50 ticks with stick 5 and interval 2 give
        /// 350.
        /// </summary>
        public double get_curent_parent_canvas_Width(double stick_width, double stick_interval)
        {
            int count = parent_canvas.axis_x.get_count();
            return count * (stick_width + stick_interval);
        }

        /// <summary>
        /// Converts a mouse X to an axis date. It subtracts the y-axis area width, divides by the
        /// span (plot width for trend, total slot width for candle) and asks the axis for the date
        /// at that ratio. Only trend and candle set the span.
        /// </summary>
        public DateTime history_trend_date(double mouse_x)
        {
            double ccc = 0;
            if (family == Weldalio.Sdk.chart_family.trend)
            {
                ccc = parent_canvas.plot_area.Width;
            }
            else if (family == Weldalio.Sdk.chart_family.candle)
            {
                ccc = get_curent_parent_canvas_Width(stick_width, stick_interval);
            }
            double ratiox = (mouse_x - parent_canvas.axis_y_area.Width) / ccc;
            return parent_canvas.axis_x.ratio_to_value(ratiox);
        }

        /// <summary>
        /// For trend, dx is replaced by the plot width; for other families dx is not used and X
        /// comes from the date's axis index.
        /// </summary>
        public Point polyline_point_to_drawing_point(discrete_point ppt, double dx)
        {
            Point topLeft = parent_canvas.plot_area.TopLeft;
            if (family == Weldalio.Sdk.chart_family.trend)
            {
                dx = parent_canvas.plot_area.Width;
                return new Point(dx * parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1) + topLeft.X, drawingwidth / 2.0);
            }
            return new Point(parent_canvas.axis_x.value_to_index(ppt.date_time) * (stick_width + stick_interval) + parent_canvas.default_margin_x + (stick_width / 2.0) + topLeft.X, drawingwidth / 2.0);
        }

        /// <summary>
        /// This series does not drive the cross line: the offset is always 0, and
        /// get_move_next_point returns the origin.
        /// </summary>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        public override void plot(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible)
            {
               return;
            }
            if (series_data == null || series_data.is_empty || !(series_data is discrete_series_data))
            {
                RenderOpen().Close();
                return;
            }
            discrete_series_data discrete_series_data = (series_data as discrete_series_data);
            // The stick sizes are stored in fields before drawing, because
            // polyline_point_to_drawing_point and history_trend_date read those fields.
            double plotWidth = get_curent_parent_canvas_Width(discrete_series_data.stick_width, discrete_series_data.stick_interval);
            this.stick_width = discrete_series_data.stick_width;
            this.stick_interval = discrete_series_data.stick_interval;  
            DrawingContext drawing_context = RenderOpen();
            double x = parent_canvas.plot_area.TopLeft.X;

            foreach (discrete_point point in discrete_series_data.points)
            {
                Point item = polyline_point_to_drawing_point(point, plotWidth);
                // Markers left of the plot area are skipped; those exactly on its left or right
                // edge keep their unadjusted position.
                if (item.X >= x)
                {
                    if (item.X != x && item.X != x + parent_canvas.plot_area.Width)
                    {
                        item = Misc.fix_new_point(item);
                    }
                    Point top_point = new Point(item.X, item.Y - drawingwidth / 2.0);
                    Point bottom_point = new Point(item.X, item.Y + drawingwidth / 2.0);
                    Point left_point = new Point(item.X - drawingwidth / 2.0, item.Y + 0.0);
                    Point right_point = new Point(item.X + drawingwidth / 2.0, item.Y + 0.0);
                    Point startPoint = left_point;
                    LineSegment[] segments = new LineSegment[3]
                    {
                        new LineSegment(top_point, true),
                        new LineSegment(right_point, true),
                        new LineSegment(bottom_point, true)
                    };
                    // The closed figure is filled without a stroke, then its four edges are
                    // stroked separately with the penkey pen.
                    PathFigure figure = new PathFigure(startPoint, segments, true);
                    PathGeometry diamond_geometry = new PathGeometry(new PathFigure[1]
                    {
                        figure
                    });
                    Pen edge_pen = Theme.Pens[penkey];
                    drawing_context.DrawGeometry(Theme.Brushes[BrushKeys.DataFieldValue], null, diamond_geometry);
                    drawing_context.DrawLine(edge_pen, left_point, top_point);
                    drawing_context.DrawLine(edge_pen, top_point, right_point);
                    drawing_context.DrawLine(edge_pen, left_point, bottom_point);
                    drawing_context.DrawLine(edge_pen, bottom_point, right_point);
                }
            }
            drawing_context.Close();
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            return new Point(0.0, 0.0);
        }
    }
}
