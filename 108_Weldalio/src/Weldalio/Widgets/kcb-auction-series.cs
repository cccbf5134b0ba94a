/*
 * Plots a time-based series inside the canvas's KCB_jihe_area. A moment is placed horizontally by
 * its seconds after begin_time divided by total_seconds, and a value is placed vertically by the
 * parent y axis. plot paints a background, grid lines and an end-time label, then draws the points
 * in kcb_auction_series_data as a connected line (type 0) or as vertical columns from the area
 * bottom (type 1). Server time decides whether the line is extended flat to end_time or to the
 * present moment. The data class also reports highest and lowest values with NaN points handled.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Weldalio.UI;

    public class kcb_auction_series_data : ISeriesData
    {
        public bool is_empty
        {
            get
            {
                return points.Count == 0;
            }
        }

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

        public double latest = 0;
        public List<polyline_point> points = new List<polyline_point>();
        private double m_stick_width = 5;
        private double m_stick_interval = 2;

        public double highest
        {
            get
            {
                if (points.Count <= 0) return 0;
                // A NaN counts as 0 here. An empty list also returns 0.
                return points.Max(cp => double.IsNaN(cp.value) ? 0 : cp.value);
            }
        }

        public double lowest
        {
            get
            {
                // The scan starts from the first value, or from Double.MaxValue if that value is
                // NaN, and keeps the smallest non-NaN value. If every value is NaN it returns 0.
                // For example, {NaN, 5, 3} gives 3.
                if (points.Count <= 0) return 0.0;
                double ret = points[0].value;
                if (double.IsNaN(ret)) ret = Double.MaxValue;
                foreach (var p in points)
                {
                    if (!double.IsNaN(p.value))
                    {
                        if (p.value < ret)
                        {
                            ret = p.value;
                        }
                    }
                }
                if (double.IsNaN(ret) || ret == Double.MaxValue) ret = 0;
                return ret;
            }
        }
    }

    public class kcb_auction_series : BaseSeries
    {
        private int series_count;
        public int type = 0;

        public DateTime begin_time;
        public DateTime end_time;
        public bool is_trading = false;
        public UInt32 grid_lines_y_ratios = 12;
        /// <summary>
        /// This is the length in seconds of the time span mapped onto the area width. It is the
        /// divisor in value_to_ratio and the multiplier in CalculateCurDateTimeByRatioX.
        /// </summary>
        public double total_seconds = 1500.0;
        /// <summary>
        /// Static pens are shared by every instance of this series.
        /// </summary>
        static WeldalioPen NormalPen = new WeldalioPen
        {
            Brushkey = BrushKeys.L1
        };

        static WeldalioPen Thick3Pen = new WeldalioPen
        {
            Brushkey = BrushKeys.L1,
            Thickness = 3
        };

        public kcb_auction_series() : base()
        {
        }

        /// <summary>
        /// 主题颜色改变时，负责重新绘制。
        /// </summary>
        public override void DoThemeColorChanged()
        {
            this.replot();
        }

        void HandleColorProfileChanged(object sender, EventArgs e)
        {
            this.replot();
        }

        /// <summary>
        /// 计算图形点的坐标。
        /// </summary>
        /// <param name="ppt">数据点，ppt.value 应该是数据点的 Y 数值，ppt.date_time 是数据点的日期时间。</param>
        public Point polyline_point_to_drawing_point(polyline_point ppt)
        {
            Point begin_point = parent_canvas.KCB_jihe_area.TopLeft;
            double area_width = parent_canvas.KCB_jihe_area.Width;
            double area_height = parent_canvas.KCB_jihe_area.Height;
            // The x coordinate is rounded to a whole unit from the time ratio, then offset by the
            // area's left edge plus 0.5. The y coordinate is computed the same way from the axis
            // ratio, and points above the area top are pulled down to the top. For example, width
            // 300 and ratio 0.5 give x = 150 + left + 0.5.
            double x = Math.Round(area_width * value_to_ratio(ppt.date_time), 0) + begin_point.X + 0.5;
            double y = Math.Round(area_height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.value)), 0) + begin_point.Y + 0.5;
            return new Point(x, y < begin_point.Y ? begin_point.Y : y);
        }

        public Point polyline_point_to_x_point(polyline_point ppt)
        {
            Point begin_point = parent_canvas.KCB_jihe_area.TopLeft;
            double area_width = parent_canvas.KCB_jihe_area.Width;
            double area_height = parent_canvas.KCB_jihe_area.Height;
            double x = Math.Round(area_width * value_to_ratio(ppt.date_time), 0) + begin_point.X + 0.5;
            // This uses the same x as polyline_point_to_drawing_point, with y at the area's
            // rounded bottom, giving the base of a column.
            double y = Math.Round(parent_canvas.KCB_jihe_area.Bottom, 0);
            return new Point(x, y < begin_point.Y ? begin_point.Y : y);
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        private double value_to_ratio(DateTime dt)
        {
            DateTime area_begin = begin_time;
            // Times at or before begin_time, or a total_seconds of 0, map to 0. Later times are
            // not capped, so moments past the span give ratios above 1. For example, 750 s after
            // begin_time with 1500 total gives 0.5.
            if (dt > area_begin && total_seconds != 0)
            {
                double ratio = (dt - area_begin).TotalSeconds / total_seconds;
                return ratio;
            }
            return 0;
        }

        internal DateTime CalculateCurDateTimeByRatioX(double xRatio)
        {
            // Ratios outside 0 to 1 return DateTime.MinValue. Otherwise the result is the inverse
            // of value_to_ratio; for example, 0.2 of 1500 s is begin_time plus 300 s.
            if (xRatio > 1 || xRatio < 0)
                return DateTime.MinValue;

            DateTime curTime;

            curTime = begin_time.AddSeconds(total_seconds * xRatio);

            return curTime;
        }

        /// <summary>
        /// 绘制一个方向的网格线。
        /// </summary>
        /// <param name="dc">绘图的 DrawingContext</param>
        /// <param name="orientation">方位</param>
        /// <param name="gridline_percentages">网格比例的 list</param>
        public void plot_single_way_grid_line(DrawingContext dc,
                                              gridline_orientation orientation,
                                              List<double> gridline_percentages, int type, ISeriesData series_data)
        {
            double percentage = 0.0;
            double _width = parent_canvas.KCB_jihe_area.Width;
            double _height = parent_canvas.KCB_jihe_area.Height;
            foreach (double gridline_percent in gridline_percentages)
            {
                // Both orientations use the running sum of the entries, so each entry is the width
                // of one band.
                percentage += gridline_percent;

                if (orientation == gridline_orientation.horizontal)
                {
                    double x = 0.0;
                    double y = _height * (1.0 - percentage);
                    double width = _width;
                    if (y > -0.0000001 && y < 0.0000001) y = 0.5;
                    double y_r = y;
                    Point grid_start = new Point(x, y);
                    Point grid_end = new Point(width, y_r);
                    Point fixed_start = Misc.fix_gridline_point(to_KCB_jihe_area_point(grid_start));
                    Point fixed_end = Misc.fix_gridline_point(to_KCB_jihe_area_point(grid_end));
                    // The thick pen goes on the line whose axis value exactly equals base_value.
                    // The bottom line, where the sum is 0, is excluded.
                    if (parent_canvas.axis_y.if_need_thick_grid_line && parent_canvas.axis_y.ratio_to_value(percentage) == parent_canvas.axis_y.base_value && percentage != 0)
                    {
                        dc.DrawLine(Thick3Pen.FormatPen(), fixed_start, fixed_end);
                    }
                    else
                    {
                        dc.DrawLine(NormalPen.FormatPen(), fixed_start, fixed_end);
                    }
                }
                else if (orientation == gridline_orientation.vertical)
                {
                    // Each vertical line spans the full area height at the summed fraction of its
                    // width.
                    double x = _width * percentage;
                    double y = 0.0;
                    double width = x;
                    double y_r = _height;
                    Point grid_start = new Point(x, y);
                    Point grid_end = new Point(width, y_r);
                    dc.DrawLine(NormalPen.FormatPen(), Misc.fix_gridline_point(to_KCB_jihe_area_point(grid_start)), Misc.fix_gridline_point(to_KCB_jihe_area_point(grid_end)));
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        public override void plot(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible) return;
            DrawingContext dc = RenderOpen();
            //以下，渲染背景
            if (parent_canvas.KCB_jihe_area.Width == 0)
            {
                dc.Close();
                return;
            }
            Point begin_point = parent_canvas.KCB_jihe_area.TopLeft;
            // The background rectangle covers the whole area. A negative width is treated as 0.
            dc.DrawRectangle(Theme.Brushes[BrushKeys.F2], null, new Rect(begin_point, new Size(parent_canvas.KCB_jihe_area.Width > 0 ? parent_canvas.KCB_jihe_area.Width : 0, parent_canvas.KCB_jihe_area.Height)));
            plot_single_way_grid_line(dc, gridline_orientation.vertical, Misc.average_layout(1), type, series_data);
            // The label needs end_time to be set, since a default DateTime has year 1. It also
            // needs more than 8 units of vertical margin. It is right-aligned to the area's
            // bottom-right corner, 4 units below it.
            if (end_time.Year > 1900 && parent_canvas.plot_margin_y > 8)
            {
                FormattedText end_time_text = Theme.Fonts.MakeFormattedText(end_time.ToString("HH:mm"), Theme.Brushes[BrushKeys.DataUnchanged], Constants.LabelFontSize);
                Point area_bottom_right = parent_canvas.KCB_jihe_area.BottomRight;
                dc.DrawText(end_time_text, new Point(area_bottom_right.X - end_time_text.Width, area_bottom_right.Y + 4));
            }
            double _width = parent_canvas.KCB_jihe_area.Width;
            double _height = parent_canvas.KCB_jihe_area.Height;
            double pHeight = parent_canvas.plot_area.Height;
            // This gives an even number of horizontal bands, about one per 30 units of the main
            // plot height. For example, height 250 gives Floor(4.17) × 2 = 8. Heights under 60
            // give 0, which is raised to 1.
            grid_lines_y_ratios = (uint)Math.Floor(pHeight / 2 / 30) * 2;
            if (grid_lines_y_ratios < 1)
                grid_lines_y_ratios = 1;
            plot_single_way_grid_line(dc, gridline_orientation.horizontal, Misc.average_layout(grid_lines_y_ratios), type, series_data);
            // Without an end_time only the background and grid are drawn.
            if (end_time.Year <= 1900)
            {
                dc.Close();
                return;
            }
            DateTime now = Sdk.NewProtocol.DataCenter.ServerTimeV2;
            // is_last means server time is past end_time. is_active means it falls between
            // begin_time and end_time.
            bool is_last = now.Ticks > end_time.Ticks;
            bool is_active = now.Ticks > begin_time.Ticks && !is_last;

            if (series_data == null || series_data.is_empty)
            {
                // With no points, a flat line at latest spans the area. This happens only after
                // the span has ended, while not trading, and when latest is positive.
                if (is_last && !is_trading && series_data != null && (series_data as kcb_auction_series_data).latest > 0)
                {
                    Pen pen_latest = Theme.Pens[PenKeys.DataUnchanged];
                    double yValue = _height * (1.0 - parent_canvas.axis_y.value_to_ratio((series_data as kcb_auction_series_data).latest)) + begin_point.Y;
                    dc.DrawLine(pen_latest, new Point(parent_canvas.KCB_jihe_area.Left + 1, yValue), new Point(parent_canvas.KCB_jihe_area.Right, yValue));
                }
                dc.Close();
                return;
            }
            if (this.type == 0)
            {
                kcb_auction_series_data _series_data = series_data as kcb_auction_series_data;
                this.series_count = _series_data.points.Count;
                polyline_point prev_point = null;
                Pen pen = Theme.Pens[PenKeys.DataUnchanged];
                foreach (var ppt in _series_data.points)
                {
                    if (prev_point == null)
                    {
                        prev_point = ppt;
                        // The first point also gets a flat lead-in from begin_time at its own
                        // value, so the line starts at the left edge.
                        Point left_edge_point = polyline_point_to_drawing_point(new polyline_point(ppt.value, begin_time));
                        Point first_point = polyline_point_to_drawing_point(ppt);
                        dc.DrawLine(pen, left_edge_point, first_point);
                    }
                    // At a NaN point no segment is drawn, and prev_point moves on to that point.
                    if (double.IsNaN(ppt.value))
                    {
                        prev_point = ppt;
                        continue;
                    }
                    // After a NaN, the next real point becomes its own start, so no segment
                    // bridges the gap.
                    if (double.IsNaN(prev_point.value))
                    {
                        prev_point = ppt;
                    }
                    Point start_point = polyline_point_to_drawing_point(prev_point);
                    Point end_point = polyline_point_to_drawing_point(ppt);
                    // With a single point, start and end coincide, so the end moves 1 unit right
                    // to leave a visible mark.
                    if (_series_data.points.Count == 1)
                    {
                        end_point.X += 1;
                    }
                    dc.DrawLine(pen, start_point, end_point);
                    prev_point = ppt;
                }
                // The last value is extended flat to end_time once the span has ended while not
                // trading. While the span is in progress, it is extended only up to the present
                // server time.
                if (is_last && !is_trading)
                {
                    Point last_point = polyline_point_to_drawing_point(prev_point);
                    Point extended_end = polyline_point_to_drawing_point(new polyline_point(prev_point.value, end_time));
                    dc.DrawLine(pen, last_point, extended_end);
                }
                else if (is_active)
                {
                    Point last_point = polyline_point_to_drawing_point(prev_point);
                    Point extended_end = polyline_point_to_drawing_point(new polyline_point(prev_point.value, now));
                    dc.DrawLine(pen, last_point, extended_end);
                }
            }
            else if (this.type == 1)
            {
                kcb_auction_series_data column_data = series_data as kcb_auction_series_data;
                this.series_count = column_data.points.Count;
                Pen column_pen = Theme.Pens[PenKeys.DataUnchanged];
                foreach (var ppt in column_data.points)
                {
                    Point bottom_point = polyline_point_to_x_point(ppt);
                    Point top_point = polyline_point_to_drawing_point(ppt);
                    // When a column's top and base fall on the same y, and the rounded base
                    // differs from the area's exact bottom, the top is raised 1 unit so the column
                    // still shows.
                    if (bottom_point.Y == top_point.Y && bottom_point.Y != parent_canvas.KCB_jihe_area.Bottom)
                    {
                        top_point.Y -= 1;
                    }
                    dc.DrawLine(column_pen, bottom_point, top_point);
                }
            }
            dc.Close();
        }

        public Tuple<Point, Point> column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height)
        {
            // Both ends of the column share one x from the time ratio. Each end's y is mapped
            // through the parent y axis.
            double x = width * value_to_ratio(ppt.date_time) + offset_point.X;
            double begin_y = height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value)) + offset_point.Y;
            double end_y = height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.end_value)) + offset_point.Y;
            Point begin_point = new Point(x, begin_y);
            Point end_point = new Point(x, end_y);
            return Tuple.Create(begin_point, end_point);
        }

        public Tuple<Point, Point> auction_column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height, double max)
        {
            double x = width * value_to_ratio(ppt.date_time) + offset_point.X;
            // Values are scaled against max instead of the y axis: max lands on the top edge and 0
            // on the bottom. For example, height 80, max 200 and value 50 give 80 × 0.75 = 60
            // below the offset.
            double begin_y = height * (1.0 - ppt.begin_value / max) + offset_point.Y;
            double end_y = height * (1.0 - ppt.end_value / max) + offset_point.Y;
            Point begin_point = new Point(x, begin_y);
            Point end_point = new Point(x, end_y);
            return Tuple.Create(begin_point, end_point);
        }

        public void clear_data()
        {
            DrawingContext dc = RenderOpen();
            dc.Close();
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            throw new NotImplementedException();
        }
    }
}
