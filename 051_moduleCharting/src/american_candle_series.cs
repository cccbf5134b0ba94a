/*
 * Draws candle data as American-style OHLC bars: a vertical high-to-low line, a tick to the right
 * at the close and one to the left at the open, coloured by rise or fall. Each point gets a slot
 * of stick_width + stick_interval after the canvas margin, and drawing stops at the number of
 * slots that fit the plot width. Very dense data is thinned by drawing every grid_count-th point.
 * Crosshair stepping turns the main series' candles into date and close pairs and reuses the base
 * candle rule.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 美线类
    /// </summary>
    public class american_candle_series : BaseSeries
    {
        //颜色和线宽
        private readonly Pen rise_pen = QuickPens.DataRise;
        private readonly Brush rise_brush = QuickBrushes.ModuleBackground;
        private readonly Pen fall_pen = QuickPens.DataFallCandle;
        private readonly Brush fall_brush = QuickBrushes.DataCandleFall;

        /// <summary>
        /// 绘图策略
        /// </summary>
        /// <param name="series_data">序列数据</param>
        public override void plot(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            // Null or empty data opens and closes the visual without drawing, which clears what
            // was shown.
            if (series_data == null || series_data.is_empty)
            {
                using (DrawingContext empty_dc = this.RenderOpen())
                {
                    empty_dc.Close();
                }
                return;
            }

            Point top_left = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            candle_series_data cd = series_data as candle_series_data;

            int grid_count = 0;
            int total_candle_count = parent_canvas.axis_x.get_count();
            int max_candle_count = (int)(width / (cd.stick_width + cd.stick_interval));
            // A grid_count of 0 means every point is drawn. With sticks under one pixel and room
            // for over 100 more sticks than axis entries, it is (int)(1 / slot) * 2; stick 0.5 and
            // interval 0 draw every 4th point.
            if (total_candle_count > 0)
            {
                if (cd.stick_width < 1 && max_candle_count > total_candle_count + 100)
                {
                    grid_count = (int)(1 / (cd.stick_width + cd.stick_interval)) * 2;
                }
                else
                {
                    // Otherwise the canvas width per axis entry decides: 800 / (401 - 1) = 2 px
                    // gives (int)0.5 * 4 = 0, so nothing is skipped. A single entry divides by
                    // zero, which yields infinity and again 0.
                    double rec_width = parent_canvas.ActualWidth / (total_candle_count - 1);
                    grid_count = (int)(1 / rec_width) * 4;
                }
            }
            DrawingContext dc = this.RenderOpen();
            // When axis_x has no dates yet, it is filled from these candles, and the canvas
            // redraws its grid lines and axes before the bars, so the axis matches this series.
            if (parent_canvas.axis_x.is_empty())
            {
                foreach (candle_point pt in cd.points)
                {
                    parent_canvas.axis_x.add(pt.date_time);
                }
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
            }
            int i = 0;
            double stick_half_width = cd.stick_width / 2;
            int max_count = (int)(width / (cd.stick_width + cd.stick_interval));
            foreach (candle_point pt in cd.points)
            {
                if (i == max_count) break;
                // Skipped points still advance i, so each x stays tied to the point index and
                // thinning leaves gaps instead of packing bars together.
                if (grid_count > 0 && i % grid_count != 0)
                {
                    i++;
                    continue;
                }
                // A flat candle takes its colour from the previous close: it counts as a rise when
                // that close is below the open. A flat first candle uses the fall colours.
                bool is_rise = pt.close > pt.open;
                if (pt.close == pt.open && i > 0)
                {
                    is_rise = cd.points[i - 1].close < pt.open;
                }
                Pen pen = is_rise ? rise_pen : fall_pen;
                Brush brush = is_rise ? rise_brush : fall_brush;
                double dx = i * (cd.stick_width + cd.stick_interval) + parent_canvas.default_margin_x;
                double dy = double.NaN;
                double dy1 = double.NaN;
                if (is_rise)
                {
                    dy = height * (1 - parent_canvas.axis_y.value_to_ratio(pt.close));
                    dy1 = Math.Abs(height * (1 - parent_canvas.axis_y.value_to_ratio(pt.open)) - dy);
                }
                else
                {
                    dy = height * (1 - parent_canvas.axis_y.value_to_ratio(pt.open));
                    dy1 = Math.Abs(height * (1 - parent_canvas.axis_y.value_to_ratio(pt.close)) - dy);
                }
                // Centre of the slot, where the high-low line is drawn.
                double line_dx = dx + stick_half_width;
                double line_top_dy = height * (1 - parent_canvas.axis_y.value_to_ratio(pt.high));
                double line_top_dx = line_dx;
                double line_bottom_dy = height * (1 - parent_canvas.axis_y.value_to_ratio(pt.low));
                dc.DrawLine(pen, new Point(Misc.fix_position_value(line_dx) + top_left.X, Misc.fix_delta_value(line_top_dy) + top_left.Y),
                        new Point(Misc.fix_position_value(line_top_dx) + top_left.X, Misc.fix_delta_value(line_bottom_dy) + top_left.Y));

                dy = height * (1 - parent_canvas.axis_y.value_to_ratio(pt.close));
                dy1 = height * (1 - parent_canvas.axis_y.value_to_ratio(pt.open));

                // Right tick at the close and left tick at the open, each (stick_width - 1) / 2
                // long.
                dc.DrawLine(pen, new Point(Misc.fix_position_value(line_dx + (cd.stick_width - 1) / 2) + top_left.X, Misc.fix_position_value(dy) + top_left.Y),
                       new Point(Misc.fix_position_value(line_dx) + top_left.X, Misc.fix_position_value(dy) + top_left.Y));
                dc.DrawLine(pen, new Point(Misc.fix_position_value(line_dx - (cd.stick_width - 1) / 2) + top_left.X, Misc.fix_position_value(dy1) + top_left.Y),
                       new Point(Misc.fix_position_value(line_dx) + top_left.X, Misc.fix_position_value(dy1) + top_left.Y));

                i++;
            }
            dc.Close();
        }

        /// <summary>
        /// 移动美线系列十字光标（带有偏移量）
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="is_mouse_over">是否检测鼠标位置是否在当前图表区域</param>
        /// <returns>如果-1则不移动，否则进行移动</returns>
        /// 
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            //找到主序列
            List<candle_point> points = (parent_canvas.main_series.series_data as candle_series_data).points;
            BaseSeries main_series = parent_canvas.main_series;
            List<date_to_value_point> points1 = new List<date_to_value_point>();
            foreach (candle_point pt in points)
            {
                points1.Add(new date_to_value_point(pt.date_time, pt.close));
            }
            // The main series must hold candle_series_data, and its stick sizes are used, not
            // those of this series.
            return move_candle_series_crosee_line_with_offset(offset, points1
                , (parent_canvas.main_series.series_data as candle_series_data).stick_width,
                (parent_canvas.main_series.series_data as candle_series_data).stick_interval, is_mouse_over, date_time);
        }
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            // Returns (0, 0).
            return new Point();
        }

    }
}
