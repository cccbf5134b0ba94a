/*
 * Draws a stacked column chart into this series' render context and moves a crosshair over the
 * canvas main series. plot fills the canvas x axis from the point dates when it is empty and has
 * the canvas redraw gridlines and axes. For each point it asks column_point_to_drawing_point for
 * four vertical spans and turns each one into a rectangle, placed by the point's slot index and
 * painted with its own theme brush. r1 and r3 spans run between the area's vertical middle and
 * their value's y, r2 and r4 stack on them, and r3 and r4 use a mirrored y mapping.
 * move_mouse_offset and get_move_next_point read the canvas main series data, not the data handed
 * to plot, and report r1 values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;



namespace Module.Charting
{
    public class main_column_series : BaseSeries
    {
        /// <summary>
        /// Scales the x produced from the date ratio; plot replaces that x with a slot-based one,
        /// so within plot it has no effect.
        /// </summary>
        public double offset_ratio = 1;
        /// <summary>
        /// Returns four spans as consecutive point pairs that share one x: (r1 y, middle), (r1 y,
        /// r1+r2 y), (r3 y, middle) and (r3 y, r3+r4 y); plot reads them by index 0 to 7 and relies
        /// on this order.
        /// </summary>
        public List<Point> column_point_to_drawing_point(main_column_point ppt, Point offset_point, double width, double height)
        {
            // Vertical middle of the area, the common baseline of the r1 and r3 spans.
            double zero_value_y = height / 2 + offset_point.Y;
            double drawing_x = offset_ratio * width * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + offset_point.X;
            // Normal mapping, where ratio 1 is the top. Example: height 200, offset Y 0 and ratio
            // 0.75 give y 50, so the r1 span runs from 50 down to the middle at 100.
            double drawing_y1 = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r1_value)) + offset_point.Y;
            double drawing_y2 = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r1_value + ppt.r2_value)) + offset_point.Y;
            // Mirrored mapping, which works out to height * ratio + offset Y: with the same
            // numbers ratio 0.75 gives 150, so the r3 span runs from the middle at 100 down to
            // 150.
            double drawing_y3 = height - height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r3_value)) + offset_point.Y;
            double drawing_y4 = height - height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.r3_value + ppt.r4_value)) + offset_point.Y;
            Point result_1 = new Point(drawing_x, drawing_y1);
            Point result_2 = new Point(drawing_x, zero_value_y);
            Point result_3 = new Point(drawing_x, drawing_y1);
            Point result_4 = new Point(drawing_x, drawing_y2);
            Point result_5 = new Point(drawing_x, drawing_y3);
            Point result_6 = new Point(drawing_x, zero_value_y);
            Point result_7 = new Point(drawing_x, drawing_y3);
            Point result_8 = new Point(drawing_x, drawing_y4);
            return new List<Point>() {
                result_1,
                result_2,
                result_3,
                result_4,
                result_5,
                result_6,
                result_7,
                result_8
            };
        }
        /// <summary>
        /// The crosshair follows the main series' r1 values; main series data other than
        /// main_column_series_data gives 0.
        /// </summary>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            if (!(parent_canvas.main_series.series_data is main_column_series_data))
            {
                return 0;
            }
            // Only the dates and r1 values are passed on; the stick width and interval below are
            // read from the same main series data.
            List<main_column_point> input_point = (parent_canvas.main_series.series_data as main_column_series_data).points;
            List<date_to_value_point> convert_points = new List<date_to_value_point>();
            foreach (main_column_point element in input_point)
            {
                convert_points.Add(new date_to_value_point(element.date_time, element.r1_value));
            }
            // A main series in the trend family uses the trend routine, and every other family
            // goes through the candle routine.
            if (parent_canvas.main_series.family == chart_family.trend_family)
            {
                return move_trend_series_crosee_line_with_offset(offset,
                    convert_points,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_width,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_interval,
                    is_mouse_over,
                    date_time);
            }
            else
            {
                return move_candle_series_crosee_line_with_offset(offset,
                    convert_points,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_width,
                    (parent_canvas.main_series.series_data as main_column_series_data).stick_interval,
                    is_mouse_over,
                    date_time);
            }
        }

        /// <summary>
        /// Brushes are looked up from the theme once per instance, one for each of the four spans.
        /// </summary>
        private readonly Brush r1_brush = Theme.ResourceBrush("main_colume_r1");
        private readonly Brush r2_brush = Theme.ResourceBrush("main_colume_r2");
        private readonly Brush r3_brush = Theme.ResourceBrush("main_colume_r3");
        private readonly Brush r4_brush = Theme.ResourceBrush("main_colume_r4");



        /// <summary>
        /// Expects main_column_series_data; anything else, null included, leaves this series blank
        /// while the canvas still redraws gridlines and axes.
        /// </summary>
        public override void plot(ISeriesData series_data)
        {

            main_column_series_data series = (series_data as main_column_series_data);
            if (series == null)
            {
                // Opening and closing the context without drawing anything leaves this series
                // empty.
                DrawingContext gl_dc = RenderOpen();
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                gl_dc.Close();
                return;
            }

            Point point_top_left = parent_canvas.plot_area.TopLeft;

            double actual_width = parent_canvas.plot_area.Width;

            double actual_height = parent_canvas.plot_area.Height;
            DrawingContext dc = RenderOpen();

            // Only an empty axis is filled, so when several series share the canvas the axis keeps
            // the dates of whichever series filled it first.
            if (parent_canvas.axis_x.is_empty())
            {
                foreach (main_column_point item in series.points)
                {
                    parent_canvas.axis_x.add(item.date_time);
                }
            }

            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();


            int bar_count = 0;
            int skip_count = 0;
            int axis_count = parent_canvas.axis_x.get_count();

            // Most columns that fit across the area, and the loop stops at this slot. Example:
            // width 700 with stick width 5 and interval 2 gives 100.
            int can_contain_count = (int)(actual_width / (series.stick_width + series.stick_interval));

            if (axis_count > 0)
            {
                // skip_count is a step: only slots whose index is a multiple of it are drawn, and
                // 0 draws every slot. Example for this branch: stick width 0.5 and interval 0 give
                // (int)(1 / 0.5) * 2 = 4.
                if (series.stick_width < 1 && can_contain_count > axis_count + 100)
                {
                    skip_count = (int)(1 / (series.stick_width + series.stick_interval)) * 2;  //画太紧了，需要跳着画
                }
                else
                {
                    // Example: ActualWidth 800 over 2001 dates gives 0.4 per date, and (int)2.5 =
                    // 2 gives a step of 8. Any spacing above one unit per date truncates to 0, so
                    // every slot is drawn.
                    double every_width = parent_canvas.ActualWidth / (axis_count - 1);
                    skip_count = (int)(1 / every_width) * 4;//画太紧了，需要跳着画
                }
            }
            double offset_x = parent_canvas.plot_area.TopLeft.X;


            double stick_with = series.stick_width;

            // Half a stick in from the left edge, so that totalx below is a column's centre.
            double offset = offset_x + stick_with / 2; //节间距

            foreach (main_column_point point in series.points)
            {
                if (bar_count == can_contain_count)
                {
                    break;
                }
                // A NaN in any of the four values leaves the slot empty but still counts it, so
                // later columns keep their positions.
                if (double.IsNaN(point.r1_value)
                    || double.IsNaN(point.r2_value)
                    || double.IsNaN(point.r3_value)
                    || double.IsNaN(point.r4_value))
                {

                    bar_count++;
                    continue;
                }

                // Skipped slots also advance bar_count, for the same reason.
                if (skip_count > 0 && bar_count % skip_count != 0)
                {
                    bar_count++;
                    continue;
                }


                // x comes from the slot index, not from the date. Example: slot 3, stick 5,
                // interval 2, margin 10 and area left 40 give 3 * 7 + 10 + 42.5 = 73.5.
                double totalx = bar_count * (series.stick_width + series.stick_interval) + parent_canvas.default_margin_x + offset;

                // Only the y values of these points are kept; every x is replaced with totalx
                // next.
                List<Point> points = column_point_to_drawing_point(point, point_top_left, actual_width, actual_height);

                Point result_1 = points[0];
                Point result_2 = points[1];
                Point result_3 = points[2];
                Point result_4 = points[3];
                Point result_5 = points[4];
                Point result_6 = points[5];
                Point result_7 = points[6];
                Point result_8 = points[7];

                result_1.X = totalx;
                result_2.X = totalx;
                result_3.X = totalx;
                result_4.X = totalx;
                result_5.X = totalx;
                result_6.X = totalx;
                result_7.X = totalx;
                result_8.X = totalx;

                // The right edge goes to totalx + w/2 - 1.5 and the left edge to totalx - w/2 -
                // 0.5, a width of w - 1. With w 5 and totalx 73.5 the column spans 70.5 to 74.5.
                result_1.X += (stick_with / 2 - 1.5);
                result_2.X -= (stick_with / 2 + .5);
                // With stick width 1 both edges land on totalx - 1, so the left edge moves by 0.5
                // to keep a rectangle 0.5 wide.
                if (result_1.X == result_2.X)
                {
                    result_2.X += .5;
                }

                // Spans of zero height are not drawn.
                if (result_1.Y != result_2.Y)
                {
                    dc.DrawRectangle(r1_brush, null, new Rect(result_1, result_2));
                }

                // The r2 span uses the same edges and stacks from the r1 y to the r1 + r2 y.
                result_3.X += (stick_with / 2 - 1.5);
                result_4.X -= (stick_with / 2 + .5);
                if (result_3.X == result_4.X)
                {
                    result_4.X += .5;
                }

                if (result_3.Y != result_4.Y)
                {
                    dc.DrawRectangle(r2_brush, null, new Rect(result_3, result_4));

                }

                // The r3 and r4 spans repeat this with the mirrored y.
                result_5.X += (stick_with / 2 - 1.5);
                result_6.X -= (stick_with / 2 + .5);
                if (result_5.X == result_6.X)
                {
                    result_6.X += .5;
                }

                if (result_5.Y != result_6.Y)
                {

                    dc.DrawRectangle(r3_brush, null, new Rect(result_5, result_6));

                }


                result_7.X += (stick_with / 2 - 1.5);
                result_8.X -= (stick_with / 2 + .5);
                if (result_7.X == result_8.X)
                {
                    result_8.X += .5;
                }

                if (result_7.Y != result_8.Y)
                {

                    dc.DrawRectangle(r4_brush, null, new Rect(result_7, result_8));
                }

                bar_count++;
            }

            dc.Close();
        }

        /// <summary>
        /// Moves the crosshair by slot. offest -1 and 1 step back and forward from the slot found
        /// for date_time, -1000 and 1000 jump to the first and last slot, and any other value
        /// targets slot 0; the result is then clamped to the list.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            List<main_column_point> input_points = (parent_canvas.main_series.series_data as main_column_series_data).points;
            List<date_to_value_point> convert_points = new List<date_to_value_point>();
            foreach (main_column_point element in input_points)
            {
                convert_points.Add(new date_to_value_point(element.date_time, element.r2_value));


            }
            // An empty main series returns (0, 0) and leaves value unchanged.
            if (convert_points.Count == 0)
            {
                return new Point(0, 0);
            }
            int old_index = this.TimeIndexSearch(convert_points, 0, convert_points.Count - 1, date_time);


            int target_index = 0;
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
            // The position comes from the candle helper, by slot index and with the r1 value,
            // whatever the main series family is.
            Point result_point = this.point_to_candle_crosee_line_drawing_point(target_index, input_points[target_index].r1_value, (parent_canvas.main_series.series_data as main_column_series_data).stick_width, (parent_canvas.main_series.series_data as main_column_series_data).stick_interval);
            value = input_points[target_index].r1_value;
            return result_point;
        }


    }

}
