/*
 * Draws each point of a chart's main series as up to four coloured columns and moves the cross
 * line over those points. plot gets each column's y coordinates from
 * column_point_to_drawing_point, then replaces their x with a slot position worked out from
 * stick_width and stick_interval, drawing only some points when they are too dense.
 * move_mouse_offset and get_move_next_point read the canvas' main series data rather than the data
 * passed to plot, and pass a date/value list to the base class' cross line helpers. plot fills an
 * empty x axis from the points before any point is mapped through it.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class main_column_series : BaseSeries
    {
        /// <summary>
        /// Fill brushes for the four column parts, taken from palette slots 0, 1, 6 and 7; plot
        /// looks each key up in Theme.Brushes every time it draws.
        /// </summary>
        private string R1BrushKey = IndexedPalette.IndexToBrushKey(0);
        private string R2BrushKey = IndexedPalette.IndexToBrushKey(1);
        private string R3BrushKey = IndexedPalette.IndexToBrushKey(6);
        private string R4BrushKey = IndexedPalette.IndexToBrushKey(7);

        /// <summary>
        /// Scales the x that column_point_to_drawing_point takes from the time axis; plot
        /// overwrites that x, so this value has no effect there.
        /// </summary>
        public double offset_ratio = 1.0;
        /// <summary>
        /// Returns four corner pairs, one pair for each of r1, r2, r3 and r4, and each pair is the
        /// two corners of one rectangle. r1 rises from the vertical centre, and r2 is stacked on it
        /// up to the y of r1+r2.
        /// </summary>
        public List<Point> column_point_to_drawing_point(main_column_point ppt, Point offset_point, double width, double height)
        {
            double y_center = height / 2 + offset_point.Y;
            double x = offset_ratio * width * parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1) + offset_point.X;
            double rx1_y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r1_value, double.NaN)) + offset_point.Y;
            double rx2_y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r1_value + ppt.r2_value, double.NaN)) + offset_point.Y;

            // The r3 and r4 heights are mirrored, so a larger value lies lower: with height 200,
            // offset_point.Y 10 and a ratio of 0.7, rx3_y is 200 − 60 + 10 = 150, while r1 at the
            // same ratio gives 70 and the centre is 110.
            double rx3_y = height - height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r3_value, double.NaN)) + offset_point.Y;
            double rx4_y = height - height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r3_value + ppt.r4_value, double.NaN)) + offset_point.Y;
            Point rx1 = new Point(x, rx1_y);
            Point rx1_2 = new Point(x, y_center);
            Point rx2 = new Point(x, rx1_y);
            Point rx2_2 = new Point(x, rx2_y);

            Point rx3 = new Point(x, rx3_y);
            Point rx3_2 = new Point(x, y_center);
            Point rx4 = new Point(x, rx3_y);
            Point rx4_2 = new Point(x, rx4_y);
            return new List<Point> { rx1, rx1_2, rx2, rx2_2, rx3, rx3_2, rx4, rx4_2 };
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            // Any other data type gives an offset of 0.
            if (!(parent_canvas.main_series.series_data is main_column_series_data))
            {
                return 0;
            }
            var points = (parent_canvas.main_series.series_data as main_column_series_data).points;
            var main_series = parent_canvas.main_series;

            List<date_to_value_point> date_to_value_points = new List<date_to_value_point>();
            // Only r1 values go into the search list.
            foreach (main_column_point point in points)
            {
                date_to_value_points.Add(new date_to_value_point(point.date_time, point.r1_value));
            }

            // Bar charts use the trend helper; every other family uses the candle helper.
            if (parent_canvas.main_series.family == chart_family.bar)
            {
                return move_trend_series_crosee_line_with_offset(offset, date_to_value_points,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_width,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_interval,
                    is_mouse_over, date_time);
            }
            else
            {
                return move_candle_series_crosee_line_with_offset(offset, date_to_value_points,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_width,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_interval,
                    is_mouse_over, date_time);
            }
        }

        public override void plot(ISeriesData series_data)
        {
            main_column_series_data d = series_data as main_column_series_data;
            // Without column data the series' drawing is opened and closed empty, but gridlines
            // and axes are still drawn.
            if (d == null)
            {
                DrawingContext dc0 = RenderOpen();
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                dc0.Close();
                return;
            }
            Point p = parent_canvas.plot_area.TopLeft;
            double w = parent_canvas.plot_area.Width;
            double h = parent_canvas.plot_area.Height;

            DrawingContext dc = RenderOpen();

            if (parent_canvas.axis_x.is_empty())
            {
                foreach (var ppt in d.points)
                {
                    parent_canvas.axis_x.add(ppt.date_time);
                }
            }

            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();

            int i = 0;
            int skip = 0;
            int c = d.points.Count;

            // The number of slots that fit the plot width: with width 700 and 5 + 2 per slot there
            // are 100, and the loop below stops at that slot.
            int cnt_w_s = (int)(w / (d.stick_width + d.stick_interval));
            if (c > 0)
            {
                // Sets how many points to skip when there are too many. For sticks thinner than a
                // pixel with far more slots than points, stick 0.5 and interval 0 give
                // (int)(1/0.5)*2 = 4. Otherwise, with 3201 points over 800 px, between_x is 0.25
                // and skip is 16. With 401 points it is 2, giving skip 0, so every point is drawn.
                if (d.stick_width < 1 && cnt_w_s > c + 100)
                {
                    skip = (int)(1 / (d.stick_width + d.stick_interval)) * 2;
                }
                else
                {
                    double between_x = parent_canvas.ActualWidth / (c - 1);
                    skip = (int)(1 / between_x) * 4;
                }
            }

            double left = parent_canvas.plot_area.TopLeft.X;
            double left1 = left + d.stick_width / 2;

            // i counts every point, even those not drawn, so each point keeps its own slot and
            // gaps stay in place.
            foreach (main_column_point ppt in d.points)
            {
                if (i == cnt_w_s)
                {
                    break;
                }
                // A NaN in any of the four values leaves that slot empty.
                if (double.IsNaN(ppt.r1_value) || double.IsNaN(ppt.r2_value) || double.IsNaN(ppt.r3_value) || double.IsNaN(ppt.r4_value))
                {
                    i++;
                    continue;
                }
                if (skip > 0)
                {
                    if (i % skip != 0)
                    {
                        i++;
                        continue;
                    }
                }
                // The centre of slot i, measured from the plot's left edge plus the canvas margin.
                double x = i * (d.stick_width + d.stick_interval) + parent_canvas.default_margin_x + left1;
                List<Point> points = column_point_to_drawing_point(ppt, p, w, h);
                Point rx1 = points[0];
                Point rx1_2 = points[1];
                Point rx2 = points[2];
                Point rx2_2 = points[3];
                Point rx3 = points[4];
                Point rx3_2 = points[5];
                Point rx4 = points[6];
                Point rx4_2 = points[7];

                rx1.X = x;
                rx1_2.X = x;
                rx2.X = x;
                rx2_2.X = x;
                rx3.X = x;
                rx3_2.X = x;
                rx4.X = x;
                rx4_2.X = x;
                // Each rectangle spans from x − stick_width/2 − 0.5 to x + stick_width/2 − 1.5.
                // With stick_width 1 both edges fall on x − 1, so the left edge moves 0.5 to keep
                // the rectangle from having zero width.
                rx1.X += d.stick_width / 2 - 1.5;
                rx1_2.X -= d.stick_width / 2 + 0.5;
                if (rx1.X == rx1_2.X)
                {
                    rx1_2.X += 0.5;
                }
                // A part whose two y values are equal has no height and is not drawn.
                if (rx1.Y != rx1_2.Y)
                {
                    dc.DrawRectangle(Theme.Brushes[R1BrushKey], null, new Rect(rx1, rx1_2));
                }
                rx2.X += d.stick_width / 2 - 1.5;
                rx2_2.X -= d.stick_width / 2 + 0.5;
                if (rx2.X == rx2_2.X)
                {
                    rx2_2.X += 0.5;
                }
                if (rx2.Y != rx2_2.Y)
                {
                    dc.DrawRectangle(Theme.Brushes[R2BrushKey], null, new Rect(rx2, rx2_2));
                }
                rx3.X += d.stick_width / 2 - 1.5;
                rx3_2.X -= d.stick_width / 2 + 0.5;
                if (rx3.X == rx3_2.X)
                {
                    rx3_2.X += 0.5;
                }
                if (rx3.Y != rx3_2.Y)
                {
                    dc.DrawRectangle(Theme.Brushes[R3BrushKey], null, new Rect(rx3, rx3_2));
                }
                rx4.X += d.stick_width / 2 - 1.5;
                rx4_2.X -= d.stick_width / 2 + 0.5;
                if (rx4.X == rx4_2.X)
                {
                    rx4_2.X += 0.5;
                }
                if (rx4.Y != rx4_2.Y)
                {
                    dc.DrawRectangle(Theme.Brushes[R4BrushKey], null, new Rect(rx4, rx4_2));
                }

                i++;
            }

            dc.Close();
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            if (parent_canvas.main_series.series_data == null)
            {
                return new Point(0, 0);
            }
            // The search list holds r2 values, but the returned point and value use r1.
            var points = (parent_canvas.main_series.series_data as main_column_series_data).points;
            var main_series = parent_canvas.main_series;

            List<date_to_value_point> date_to_value_points = new List<date_to_value_point>();
            foreach (main_column_point point in points)
            {
                date_to_value_points.Add(new date_to_value_point(point.date_time, point.r2_value));
            }
            if (date_to_value_points.Count == 0)
            {
                return new Point(0, 0);
            }
            int tm_index = TimeIndexSearch(date_to_value_points, 0, date_to_value_points.Count - 1, date_time);
            int index = 0;
            // Only −1, 1, −1000 and 1000 move the index; any other offset leaves it at 0. The
            // result is clamped to the list, so stepping past either end stays on the end point.
            if (offest == -1)
            {
                index = tm_index - 1;
            }
            else if (offest == 1)
            {
                index = tm_index + 1;
            }
            else if (offest == -1000)
            {
                index = 0;
            }
            else if (offest == 1000)
            {
                index = date_to_value_points.Count - 1;
            }
            if (index < 0)
            {
                index = 0;
            }
            if (index > date_to_value_points.Count - 1)
            {
                index = date_to_value_points.Count - 1;
            }
            // The cross line point is placed by slot index, as candle charts place it.
            Point tm = point_to_candle_crosee_line_drawing_point(index,
               points[index].r1_value,
               (parent_canvas.main_series.series_data as main_column_series_data).stick_width,
               (parent_canvas.main_series.series_data as main_column_series_data).stick_interval);
            value = points[index].r1_value;

            return tm;
        }
    }
}
