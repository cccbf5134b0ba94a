/*
 * Draws the call-auction panel inside the canvas's jihe_area. Each plot masks the area, draws
 * vertical and horizontal grid lines and a 09:15 label, then by type draws either a polyline from
 * acuction_series_data or columns from column_series_data. Each point's x is its seconds after
 * 09:15:00 on the first point's day divided by a 600-second span, set by set_axis_x_range before
 * drawing. Polyline y uses axis_y, while columns are scaled by the data's auction maximum. Grid
 * pens are reloaded, and the panel redrawn, when theme colours change.
 */
using Weldalio.Sdk;
using System.Globalization;
using System.Windows.Media;
using System.Windows;
using Weldalio.Core;
using System;
using System.Collections.Generic;
using Common.WPF;

namespace Module.Charting
{
    /// <summary>
    /// 集合竞价图序列类
    /// </summary>
    public class auction_series : BaseSeries, IWeakEventListener
    {

        /// <summary>
        /// Static, so every instance shares these pens, and a theme change reloads them for all
        /// instances.
        /// </summary>
        private static Pen thick_pen = Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.GridLineThick");
        private static Pen normal_pen = Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.GridLine");
        private static Pen rise_pen = QuickPens.DataRise;
         private static Pen fall_pen = QuickPens.DataFallCandle;
         private int series_count;
         /// <summary>
         /// 0 draws the polyline and 1 the columns; any other value leaves only the background,
         /// grid and label.
         /// </summary>
         public int type;

        /// <summary>
        /// 构造函数
        /// </summary>
         public auction_series()
        {
            // Registers with the theme colour manager, which calls ReceiveWeakEvent below on each
            // colour change.
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }

        /// <summary>
        /// 处理主题颜色更改
        /// </summary>
        /// <param name="managerType">管理类型</param>
        /// <param name="source">事件源类型</param>
        /// <param name="e">事件源属性</param>
        /// <returns>返回是否处理成功</returns>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
         {
             // The arguments are ignored and the event is always reported as handled.
             HandleColorProfileChanged(null, null);
             return true;
         }
        /// <summary>
        /// 处理颜色更改
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件源属性</param>
         private void HandleColorProfileChanged(object sender, EventArgs e)
         {
             // The pens are reloaded before replot so the redraw uses the new colours; replot
             // skips a series that is hidden or detached.
             thick_pen = Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.GridLineThick");
             normal_pen = Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.GridLine");
             replot();
         }
        /// <summary>
        /// 将指定的集合竞价成交量折线点转换为绘图区域的绘图点
        /// </summary>
        /// <param name="ppt">指定的折线点</param>
        /// <returns>绘图区域的绘图点</returns>
        public Point polyline_point_to_drawing_point(polyline_point ppt)
        {
            Point top_left = parent_canvas.jihe_area.TopLeft;
            double width = parent_canvas.jihe_area.Width;
            double height = parent_canvas.jihe_area.Height;
            // x is the time ratio across the panel width, and y is the axis_y ratio flipped.
            // Example: 09:20:00 against an origin of 09:15:00 is 300 / 600 = 0.5, so width 120 at
            // Left 10 gives x = 70.
            double dx = width * value_to_ratio(ppt.date_time) + top_left.X;
            double dy = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value)) + top_left.Y;
            Point polyline_drawing_point = new Point(dx, dy);
            return polyline_drawing_point;
        }
        /// <summary>
        /// 移动集合竞价图序列十字光标（带有偏移量）
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="is_mouse_over">是否检测鼠标位置是否在当前图表区域</param>
        /// <returns>如果-1则不移动，否则进行移动</returns>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            // Always 0, whatever the input.
            return 0;
        }
        /// <summary>
        /// Span and origin for value_to_ratio. Until set_axis_x_range sees a time span,
        /// total_seconds is 0 and every point maps to ratio 0.
        /// </summary>
        double total_seconds = 0;
        DateTime begin_date;
        private double value_to_ratio(DateTime dt)
        {
            // Times at or before the origin map to 0. There is no upper clamp, so a time more than
            // 600 seconds later lands beyond the panel width.
            if (dt > begin_date && total_seconds != 0)
                return (dt - begin_date).TotalSeconds / total_seconds;
            else
                return 0;
        }
        public void set_axis_x_range(acuction_series_data series_data)
        {
            // Needs at least one point. The range is set only when the last point is later than
            // the first: the origin becomes 09:15:00 on the first point's day and the span 600
            // seconds. Otherwise the previous range stays.
            if (series_data.points[series_data.points.Count - 1].date_time > series_data.points[0].date_time)
            {
                total_seconds = 600;
                DateTime point_datetime = series_data.points[0].date_time;
                string str = point_datetime.Year.ToString() + point_datetime.Month.ToString("00") + point_datetime.Day.ToString("00") + "091500";
                begin_date = DateTime.ParseExact(str, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }
        }
        public void set_axis_x_range(column_series_data series_data)
        {
            // Same range rule, applied to column data.
            if (series_data.points[series_data.points.Count - 1].date_time > series_data.points[0].date_time)
            {
                total_seconds = 600;
                DateTime point_datetime = series_data.points[0].date_time;
                string str = point_datetime.Year.ToString() + point_datetime.Month.ToString("00") + point_datetime.Day.ToString("00") + "091500";
                begin_date = DateTime.ParseExact(str, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Recomputed on every plot from the main plot area's height.
        /// </summary>
        public uint grid_lines_y_ratios = 12;

        /// <summary>
        /// 单向绘制坐标网格线
        /// </summary>
        /// <param name="dc">指定的绘图内容</param>
        /// <param name="orientation">垂直或者水平的方向</param>
        /// <param name="gridline_percentages">网格率集合</param>
        public void plot_single_way_grid_line(DrawingContext dc, gridline_orientation orientation, List<double> gridline_percentages)
        {
            // The percentages accumulate, and each line sits at the running total. Four entries of
            // 0.25 with h 100 give horizontal lines at y 75, 50, 25 and 0. Coordinates are
            // relative until to_jihe_area_point shifts them into the panel.
            double current = 0;
            double w = parent_canvas.jihe_area.Width;
            double h = parent_canvas.jihe_area.Height;
            foreach (double percentage in gridline_percentages)
            {
                current += percentage;
                if (orientation == gridline_orientation.horizontal)
                {
                    double from_x = 0, from_y, to_x, to_y;
                    from_y = h * (1 - current);
                    to_x = w;
                    // A line lying exactly on the top edge is moved down half a pixel so it stays
                    // inside the panel.
                    if (from_y > -0.0000001 && from_y < 0.0000001)
                    {
                        from_y = 0.5;
                    }
                    to_y = from_y;
                    Point from = new Point(from_x, from_y);
                    Point to = new Point(to_x, to_y);
                    //paint thick gridline when current == base_value.
                    if (parent_canvas.axis_y.if_need_thinck_grid_line)
                    {
                        // The thick pen marks the line whose exact axis value equals base_value,
                        // except the bottom line at ratio 0, and only when the axis asks for a
                        // thick line.
                        if (parent_canvas.axis_y.ratio_to_value(current) == parent_canvas.axis_y.base_value && current != 0)
                            dc.DrawLine(thick_pen,
                                    Misc.fix_point(to_jihe_area_point(from)),
                                    Misc.fix_point(to_jihe_area_point(to)));
                        else
                        {
                            dc.DrawLine(normal_pen,
                                    Misc.fix_point(to_jihe_area_point(from)),
                                    Misc.fix_point(to_jihe_area_point(to)));
                            
                        }
                    }
                    else
                        dc.DrawLine(normal_pen,
                                    Misc.fix_point(to_jihe_area_point(from)),
                                    Misc.fix_point(to_jihe_area_point(to)));
                }
                else if (orientation == gridline_orientation.vertical)
                {
                    double from_x, from_y, to_x, to_y;
                    from_x = w  * current;
                    to_x = from_x;
                    from_y = 0;
                    to_y = h;
                    Point from = new Point(from_x, from_y);
                    Point to = new Point(to_x, to_y);
                    dc.DrawLine(normal_pen,
                            Misc.fix_point(to_jihe_area_point(from)),
                            Misc.fix_point(to_jihe_area_point(to)));
                }
                else
                    throw new ArgumentOutOfRangeException("orientation");
            }
        }
       
        /// <summary>
        /// 绘图策略
        /// </summary>
        /// <param name="series_data">序列数据</param>
        public override void plot(ISeriesData series_data)
        {
            // A hidden canvas keeps the previous drawing.
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            DrawingContext dc = this.RenderOpen();

            //清空相交区域
            Point plot_area_top_left = parent_canvas.jihe_area.TopLeft;
            // Fills the panel with the mask brush, one pixel narrower than the area, or 0 wide
            // when the area has no width.
            dc.DrawRectangle(Theme.ResourceBrush("Brush.Mask"), null, new Rect(plot_area_top_left, new Size(parent_canvas.jihe_area.Width > 0 ? parent_canvas.jihe_area.Width - 1 : 0, parent_canvas.jihe_area.Height)));
            plot_single_way_grid_line(dc, gridline_orientation.vertical, Misc.average_layout(0));
            // The 09:15 label ends at the panel's bottom-left corner and sits 5 pixels below it;
            // it is drawn only when the canvas has a jihe panel.
            FormattedText label = Misc.make_formatted_text("09:15", Theme.ResourceBrush("Brush.TextHighlight"), Constants.LabelFontSize);
            Point jihe_area_bottom_left = parent_canvas.jihe_area.BottomLeft;
            OperatingSystem system = Environment.OSVersion;

            jihe_area_bottom_left.Y = jihe_area_bottom_left.Y + 1;
            if (parent_canvas.has_jihe)
                dc.DrawText(label, new Point(jihe_area_bottom_left.X - label.Width, jihe_area_bottom_left.Y + 4));
            /*************************************************************
             * 分挑着画水平线
             * ***********************************************************/
            double w = parent_canvas.jihe_area.Width;
            double h = parent_canvas.jihe_area.Height;

            //计算分割数，根据高度决定
            double plot_height = parent_canvas.plot_area.Height;
            // The horizontal line count is floor(height / 60) * 2 of the main plot area, e.g. 250
            // gives 8, raised to 1 when it comes out 0.
            grid_lines_y_ratios = (uint)Math.Floor((plot_height / 2 / 30)) * 2;
            if (grid_lines_y_ratios < 1)
                grid_lines_y_ratios = 1;
            plot_single_way_grid_line(dc, gridline_orientation.horizontal, Misc.average_layout(grid_lines_y_ratios));

            // Without data, only the background, grid and label remain.
            if (series_data == null || series_data.is_empty)
            {
                dc.Close();
                return;
            }
            if (type == 0)
            {
                acuction_series_data auc_data = series_data as acuction_series_data;
                series_count = auc_data.points.Count;

                polyline_point ppt1 = null;
                // Sets the time origin from this data before any point is mapped.
                set_axis_x_range(auc_data);
                //画折现图线
                var pen = QuickPens.DataWhite;
                foreach (polyline_point pt in auc_data.points)
                {
                    // The first point pairs with itself and draws a zero-length segment. A NaN
                    // point is skipped but becomes the previous point, so the next valid point
                    // starts fresh. Example: values NaN, 3, 5 draw 3 to 3, then 3 to 5.
                    if (ppt1 == null)
                    {
                        ppt1 = pt;
                    }
                    if (double.IsNaN(pt.value))
                    {
                        ppt1 = pt;
                        continue;
                    }
                    if (double.IsNaN(ppt1.value))
                    {
                        ppt1 = pt;
                    }
                    Point from = polyline_point_to_drawing_point(ppt1);//集合竞价成交量绘图区域起点
                    Point to = polyline_point_to_drawing_point(pt);//集合竞价成交量绘图区域终点
                    dc.DrawLine(pen,from, to);
                    ppt1 = pt;
                }
            }
            else if(type==1)
            {
                column_series_data auc_data = series_data as column_series_data;
                set_axis_x_range(auc_data);
                var pen = QuickPens.DataWhite;
                //计算点数值相对于集合竞价成交量绘图区域的最大值的比值
                double max = auc_data.get_auction_max() * 1.1;
                foreach (column_point pt in auc_data.points)
                {
                    Tuple<Point, Point> c_pts = auction_column_point_to_drawing_point(pt, plot_area_top_left, w, h,
                            max);
                    pen = QuickPens.DataWhite;
                    // When ask or bid counts are present, their difference picks the pen: more
                    // asks use fall, more bids use rise, equal uses white. A bar then hangs from
                    // the panel's top edge, |diff| / max of its height long. Example: max 1100,
                    // diff -220, height 100 and top 300 give a rise-coloured bar down to y 320.
                    if (pt.ask_count_2_value > 0 || pt.bid_count_2_value > 0)
                    {
                        double diff = pt.ask_count_2_value-pt.bid_count_2_value;
                        if (diff > 0)
                        {
                            pen = fall_pen;
                        }
                        else if (diff == 0)
                        {
                            pen = QuickPens.DataWhite;
                        }
                        else
                        {
                            pen = rise_pen;
                        }
                        var y1 = parent_canvas.jihe_area.Height;

                        var aps = Math.Abs(diff) / max;
                        var y2 = y1 * aps +plot_area_top_left.Y;

                        var p1 = new Point(c_pts.Item1.X, parent_canvas.jihe_area.TopLeft.Y);
                        var p2 = new Point(c_pts.Item2.X, y2);

                        dc.DrawLine(pen, Misc.fix_point(p1), Misc.fix_point(p2));
                    }
                    // The column itself is drawn last, with the same pen.
                    dc.DrawLine(pen,
                               Misc.fix_point(c_pts.Item1), Misc.fix_point(c_pts.Item2));
                   
                }
            }
            dc.Close();

        }
        /// <summary>
        /// 将指定的集合竞价成交量列转换为绘图区域的偏移量绘图点
        /// </summary>
         /// <param name="ppt">指定的集合竞价成交量列</param>
        /// <param name="offset_point">指定的偏移量</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>绘图区域的偏移量绘图点</returns>
        public Tuple<Point, Point> column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height)
        {
            //POINTS CONVERT
            double dx = width * value_to_ratio(ppt.date_time) + offset_point.X;
            // Unlike auction_column_point_to_drawing_point, this variant scales the begin and end
            // values through axis_y.
            double dy_from = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value)) + offset_point.Y;
            double dy_to = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.end_value)) + offset_point.Y;
            Point from = new Point(dx, dy_from);
            Point to = new Point(dx, dy_to);
            return new Tuple<Point, Point>(from, to);
        }
        /// <summary>
        /// 将指定的集合竞价成交量列转换为绘图区域的偏移量绘图点
        /// </summary>
        /// <param name="ppt">指定的集合竞价成交量列</param>
        /// <param name="offset_point">指定的偏移量</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="max">最大值</param>
        /// <returns>绘图区域的偏移量绘图点</returns>
        public Tuple<Point, Point> auction_column_point_to_drawing_point(column_point ppt, Point offset_point,
                double width, double height, double max)
        {
            //POINTS CONVERT
            double dx = width * value_to_ratio(ppt.date_time) + offset_point.X;
            // Values are scaled linearly by max, with 0 at the bottom edge; a value equal to max
            // maps to the top.
            double dy_from = height * (1 - (ppt.begin_value / max)) + offset_point.Y;
            double dy_to = height * (1 -  (ppt.end_value / max)) + offset_point.Y;
            Point from = new Point(dx, dy_from);
            Point to = new Point(dx, dy_to);
            return new Tuple<Point, Point>(from, to);
        }
        /// <summary>
        /// 清除所有数据
        /// </summary>
        public void clear_data()
        {
            // Opening and closing the drawing context without drawing anything empties the visual.
            DrawingContext dc = this.RenderOpen();
            dc.Close();
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            // Always (0, 0).
            return new Point();
        }
    }
}
