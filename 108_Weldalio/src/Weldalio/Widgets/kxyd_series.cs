/*
 * Draws dashed vertical lines from chart bars toward a band near the top or bottom of the plot
 * area, after thinning out points whose label positions crowd together. plot copies the stick
 * width and gap from kxyd_series_data into fields, and polyline_point_to_drawing_point uses those
 * fields to place each bar. plot then asks GetFilterPoints for the points to keep. GetFilterPoints
 * groups points into runs whose shifted x positions fall within a 106-pixel span and passes any
 * run of more than three to ExcuteFilter. ExcuteFilter drops the lowest-ranked fifth and recurses
 * through GetFilterPoints until no run is too long. plot then draws at most three lines per run
 * and records the drawn points in top_points or down_points.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class kxyd_series : BaseSeries
    {
        public bool is_mouse_left_button_down
        {
            get { return _mouse_left_button_down; }
            set { _mouse_left_button_down = value; }
        }
        bool _mouse_left_button_down = false;
        public WeldalioWindow web_window;

        /// <summary>
        /// Passed to axis_y.value_to_ratio with every price this series turns into a y position.
        /// </summary>
        public double base_value;
        /// <summary>
        /// Bar width and gap in pixels. plot overwrites both from the series data before any x
        /// position is computed, so these defaults matter only for calls made outside plot.
        /// </summary>
        double stick_width = 5;
        double stick_interval = 2;
        /// <summary>
        /// Dashed pen shared by every line; the constructor gives it a 4-on, 2-off dash pattern.
        /// </summary>
        WeldalioPen DrawPen = new WeldalioPen { Brushkey = BrushKeys.L3 };
        /// <summary>
        /// Pixel distance from the plot's top edge. A point whose range_max lies closer to the top
        /// than this goes to the lower band. Lower lines end this far above the bottom and upper
        /// lines end at this y. plot resets it to 64 for plots up to 300 high, else 100.
        /// </summary>
        double kxyd_offset = 100;
        /// <summary>
        /// Shift subtracted from a bar's x before the 106-pixel span test, both in GetFilterPoints
        /// and in plot.
        /// </summary>
        public double X_offset = 53;
        /// <summary>
        /// Rebuilt on each plot: points whose lines were drawn toward the upper band (top_points)
        /// or the lower band (down_points).
        /// </summary>
        public List<kxyd_series_point> top_points = new List<kxyd_series_point>();
        public List<kxyd_series_point> down_points = new List<kxyd_series_point>();
        KxydSeriesPointCompare compare = new KxydSeriesPointCompare();
        /// <summary>
        /// Orders points by weight, highest first, and on equal weight by close / pre, highest
        /// first; pairs equal on both compare as 0. ExcuteFilter relies on this order to treat the
        /// tail of the sorted list as the points to drop. Example: two points of weight 3 with
        /// close/pre 1.05 and 0.98 sort with the 1.05 point first.
        /// </summary>
        internal class KxydSeriesPointCompare : IComparer<kxyd_series_point>
        {
            public int Compare(kxyd_series_point x, kxyd_series_point y)
            {
                int re = 0;
                if (x.weight > y.weight)
                {
                    re = -1;
                }
                else if (x.weight < y.weight)
                {
                    re = 1;
                }
                else
                {
                    double xvalue = x.close / x.pre;
                    double yvalue = y.close / y.pre;
                    if (xvalue > yvalue)
                    {
                        re = -1;
                    }
                    else if (xvalue < yvalue)
                    {
                        re = 1;
                    }
                }

                return re;
            }
        }
        /// <summary>
        /// Sets the chart family to ohlc and gives the shared pen its dash pattern.
        /// </summary>
        public kxyd_series()
        {
            family = chart_family.ohlc;
            DoubleCollection dc1 = new DoubleCollection() { 4, 2 };
            DrawPen.dashStyle = new DashStyle(dc1, 0);
        }
        /// <summary>
        /// Returns the pixel width of all bars on the x axis, count × (width + gap); for example
        /// 120 bars at 5 + 2 give 840.
        /// </summary>
        public double get_curent_parent_canvas_Width(double stick_width, double stick_interval)
        {

            int count = parent_canvas.axis_x.get_count();
            double pw = parent_canvas.plot_area.Width / (stick_width + stick_interval);
            return count * (stick_width + stick_interval);
        }
        /// <summary>
        /// Maps a point's date to the x of its bar centre: bar index × (width + gap) +
        /// default_margin_x + half a bar, snapped by Misc.fix_position_value, then shifted by the
        /// plot's left edge. Example: index 10, width 5, gap 2, margin 0 and left edge 50 give 70 +
        /// 2.5 + 50 = 122.5 before snapping. The returned y is always 0; callers read only X.
        /// </summary>
        public Point polyline_point_to_drawing_point(kxyd_series_point ppt, double dx)
        {
            Point start = parent_canvas.plot_area.TopLeft;
            double index = parent_canvas.axis_x.value_to_index(ppt.date_time);
            double x = Misc.fix_position_value(index * (stick_width + stick_interval)
                    + parent_canvas.default_margin_x
                    + (stick_width) / 2);
            x = x + start.X;
            return new Point(x, 0);
        }

        /// <summary>
        /// No mouse-driven offset for this series; always 0.
        /// </summary>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        /// <summary>
        /// Returns a copy of points with crowded entries removed. Every input point is added to the
        /// result first, so points left of the plot or skipped by the span test stay in it; only
        /// ExcuteFilter takes entries out. Each visible point goes to the lower or upper group by
        /// the same test plot uses. Within a group, a point whose clamped x falls inside the open
        /// run joins it. A point past the run's end closes that run, which is filtered if it holds
        /// more than three points.
        /// </summary>
        private List<kxyd_series_point> GetFilterPoints(List<kxyd_series_point> points)
        {
            List<kxyd_series_point> new_points = new List<kxyd_series_point>();
            double down_start = double.NaN;
            double down_end = double.NaN;
            List<kxyd_series_point> down_zd_points = new List<kxyd_series_point>();

            double top_start = double.NaN;
            double top_end = double.NaN;
            List<kxyd_series_point> top_zd_points = new List<kxyd_series_point>();



            double height = parent_canvas.plot_area.Height;
            Point offset_point = parent_canvas.plot_area.TopLeft;
            double width = get_curent_parent_canvas_Width(stick_width, stick_interval);

            // Points whose bar x lies left of the plot area stay in the result but never join a
            // run.
            double leftLine = parent_canvas.plot_area.TopLeft.X;
            foreach (var tmp in points)
            {
                new_points.Add(tmp);
                Point np = polyline_point_to_drawing_point(tmp, width);
                if (np.X < leftLine)
                {
                    continue;
                }
                // Pixel distance of range_max below the plot top; under kxyd_offset the point
                // joins the lower group, matching the split plot uses when drawing.
                if (height * (1 - parent_canvas.axis_y.value_to_ratio(tmp.range_max, base_value)) < kxyd_offset)
                {

                    // Shift left by X_offset, then clamp so the 106-pixel span stays inside
                    // axis_x_area. For example, a bar at x 300 gives 247, while a bar near the
                    // right edge is held at the area's right edge minus 106.
                    double temp_x = Math.Min(parent_canvas.axis_x_area.BottomRight.X - 106, np.X - X_offset);
                    temp_x = Math.Max(parent_canvas.axis_x_area.TopLeft.X, temp_x);
                    // A run is open once both bounds are set; until the group's first point they
                    // are NaN.
                    if (!double.IsNaN(down_start) && !double.IsNaN(down_end))
                    {
                        // A point whose clamped x lies before the run start stays in the result
                        // untouched and joins no run.
                        if (temp_x < down_start)
                        {
                            continue;
                        }
                        else if (temp_x <= down_end && temp_x >= down_start)
                        {
                            // Joining pushes the run end to 106 past this point, so points spaced
                            // closer than 106 apart chain into one long run.
                            down_zd_points.Add(tmp);
                            down_end = temp_x + 106;
                        }
                        else
                        {
                            // Run closed: only runs of four or more are thinned, and then this
                            // point opens a new run.
                            if (down_zd_points.Count > 3)
                            {
                                ExcuteFilter(new_points, down_zd_points);
                            }
                            down_zd_points.Clear();
                            down_zd_points.Add(tmp);
                            down_start = temp_x;
                            down_end = temp_x + 106;
                        }
                    }
                    else
                    {
                        // First visible point of the lower group opens its first run.
                        down_zd_points.Add(tmp);
                        down_start = temp_x;
                        down_end = temp_x + 106;
                    }
                }
                else
                {
                    // Same run logic as the lower group, with separate bounds so the two bands are
                    // thinned independently.
                    double temp_x = Math.Min(parent_canvas.axis_x_area.BottomRight.X - 106, np.X - X_offset);
                    temp_x = Math.Max(parent_canvas.axis_x_area.TopLeft.X, temp_x);
                    if (!double.IsNaN(top_start) && !double.IsNaN(top_end))
                    {
                        if (temp_x < top_start)
                        {
                            continue;
                        }
                        else if (temp_x <= top_end && temp_x >= top_start)
                        {

                            top_zd_points.Add(tmp);
                            top_end = temp_x + 106;
                        }
                        else
                        {
                            if (top_zd_points.Count > 3)
                            {
                                ExcuteFilter(new_points, top_zd_points);
                            }
                            top_zd_points.Clear();
                            top_zd_points.Add(tmp);
                            top_start = temp_x;
                            top_end = temp_x + 106;
                        }
                    }
                    else
                    {
                        top_zd_points.Add(tmp);
                        top_start = temp_x;
                        top_end = temp_x + 106;
                    }
                }

            }
            // Thin the runs still open when the loop ends.
            if (top_zd_points.Count > 3)
            {
                ExcuteFilter(new_points, top_zd_points);
            }
            if (down_zd_points.Count > 3)
            {
                ExcuteFilter(new_points, down_zd_points);
            }
            return new_points;
        }
        /// <summary>
        /// Removes the lowest-ranked fifth of a run, at least one point, from both the result and
        /// the run. It then reruns GetFilterPoints on the rest and removes from the result any run
        /// member the nested pass dropped. Example: a run of 12 loses its last 2 after sorting, and
        /// the remaining 10 are regrouped; any sub-run still above three loses another fifth. Each
        /// level removes at least one point, so the recursion ends once no sub-run exceeds three.
        /// </summary>
        private void ExcuteFilter(List<kxyd_series_point> new_points,
                                    List<kxyd_series_point> zd_points)
        {
            List<kxyd_series_point> new_zd_points = new List<kxyd_series_point>();
            // Sort a copy so zd_points keeps its input order for the nested pass.
            new_zd_points.AddRange(zd_points);
            new_zd_points.Sort(compare);
            // Integer division: runs of 4 to 9 drop 1 point, runs of 10 to 14 drop 2.
            int need_count = Math.Max(1, new_zd_points.Count / 5);
            for (int i = new_zd_points.Count - need_count; i < new_zd_points.Count; i++)
            {
                kxyd_series_point item = new_zd_points[i];
                new_points.Remove(item);
                zd_points.Remove(item);
            }
            // The nested pass returns its input minus whatever it filtered, so membership in that
            // result decides which run members survive.
            List<kxyd_series_point> next_zd_points = GetFilterPoints(zd_points);
            foreach (var item in zd_points)
            {
                if (next_zd_points.IndexOf(item) < 0)
                {
                    new_points.Remove(item);
                }
            }
        }

        /// <summary>
        /// Redraws the lines for the current data. A hidden canvas returns without touching the
        /// drawing. Missing or empty data, or data that is not kxyd_series_data, leaves the drawing
        /// empty.
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            if (!this.parent_canvas.IsVisible)
            {
                return;
            }
            down_points.Clear();
            top_points.Clear();
            if (series_data == null || series_data.is_empty || series_data as kxyd_series_data == null)
            {
                RenderOpen().Close();
                return;
            }
            // Plots up to 300 pixels high use a 64-pixel band instead of 100.
            if (parent_canvas.plot_area.Height <= 300)
            {
                kxyd_offset = 64;
            }
            else
            {
                kxyd_offset = 100;
            }
            double height = parent_canvas.plot_area.Height;
            Point offset_point = parent_canvas.plot_area.TopLeft;
            kxyd_series_data tmp_series_data = series_data as kxyd_series_data;
            double width = get_curent_parent_canvas_Width(tmp_series_data.stick_width, tmp_series_data.stick_interval);
            // These fields must be set before GetFilterPoints runs, because
            // polyline_point_to_drawing_point reads them.
            stick_width = tmp_series_data.stick_width;
            stick_interval = tmp_series_data.stick_interval;
            DrawingContext dc = RenderOpen();
            double down_start = double.NaN;
            double down_end = double.NaN;
            // Lines drawn in the current lower run, capped at three per run.
            int down_last_add = 0;

            double top_start = double.NaN;
            double top_end = double.NaN;
            int top_last_add = 0;
            double leftLine = parent_canvas.plot_area.TopLeft.X;
            List<kxyd_series_point> FilterPoints = GetFilterPoints(tmp_series_data.points);
            Pen DrawLinePen = DrawPen.FormatPen();
            foreach (kxyd_series_point ppt in FilterPoints)
            {
                Point pt = polyline_point_to_drawing_point(ppt, width);
                if (pt.X < leftLine)
                {
                    continue;
                }
                // Lower band: the line runs from the bar's low down to kxyd_offset above the
                // plot's bottom.
                if (height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.range_max, base_value)) < kxyd_offset)
                {
                    double up = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.low, base_value));
                    Point line_down = new Point(pt.X, Misc.fix_delta_yvalue(up) + offset_point.Y);
                    Point line_up = new Point(pt.X, parent_canvas.plot_area.Height - kxyd_offset);
                    // The line end is stored on the point even when the run cap then skips drawing
                    // it.
                    ppt.point = line_up;
                    double temp_x = Math.Min(parent_canvas.axis_x_area.BottomRight.X - 106, pt.X - X_offset);
                    temp_x = Math.Max(parent_canvas.axis_x_area.TopLeft.X, temp_x);

                    if (!double.IsNaN(down_start) && !double.IsNaN(down_end))
                    {
                        if (temp_x < down_start)
                        {
                            continue;
                        }
                        else if (temp_x <= down_end && temp_x >= down_start)
                        {
                            // The fourth and later points of a run are skipped without extending
                            // its end, so the next point beyond the end starts a fresh run.
                            // Example: a run starting at 200 draws points at 200, 230 and 260 and
                            // skips 290; a point at 400, past the end of 366, starts a new run.
                            if (down_last_add >= 3) continue;
                            down_end = temp_x + 106;
                        }
                        else
                        {
                            // New run: reset the cap counter.
                            down_last_add = 0;
                            down_start = temp_x;
                            down_end = temp_x + 106;
                        }
                    }
                    else
                    {
                        down_start = temp_x;
                        down_end = temp_x + 106;
                    }
                    down_last_add++;
                    dc.DrawLine(DrawLinePen, line_down, line_up);
                    down_points.Add(ppt);

                }
                else
                {
                    // Upper band: the line runs from the bar's high up to kxyd_offset below the
                    // plot's top; the run cap works the same way.
                    double up = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.hight, base_value));
                    Point line_down = new Point(pt.X, Misc.fix_delta_yvalue(up) + offset_point.Y);
                    Point line_up = new Point(pt.X, kxyd_offset);
                    ppt.point = line_up;
                    double temp_x = Math.Min(parent_canvas.axis_x_area.BottomRight.X - 106, pt.X - X_offset);
                    temp_x = Math.Max(parent_canvas.axis_x_area.TopLeft.X, temp_x);

                    if (!double.IsNaN(top_start) && !double.IsNaN(top_end))
                    {
                        if (temp_x < top_start)
                        {
                            continue;
                        }
                        else if (temp_x <= top_end && temp_x >= top_start)
                        {
                            if (top_last_add >= 3) continue;
                            top_end = temp_x + 106;
                        }
                        else
                        {
                            top_last_add = 0;
                            top_start = temp_x;
                            top_end = temp_x + 106;
                        }
                    }
                    else
                    {
                        top_start = temp_x;
                        top_end = temp_x + 106;
                    }
                    top_last_add++;
                    dc.DrawLine(DrawLinePen, line_down, line_up);
                    top_points.Add(ppt);
                }

            }
            dc.Close();
        }

        /// <summary>
        /// No next point for this series; returns an empty Point.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            return new Point();
        }
    }
}
