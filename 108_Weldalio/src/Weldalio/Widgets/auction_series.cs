/*
 * Draws an auction-period chart with two time windows: a main area (jihe_area) running 600 seconds
 * from 09:15:00 and a close area (AuctionCloseArea) running 180 seconds from 14:57:00, both on the
 * date of the data's first point. set_axis_x_range fixes these windows. value_to_ratio turns a
 * time into a fraction of its window, and the point conversions use that fraction to pick the area
 * and the pixel position. plot draws the background, the 09:15 label and the grid lines, then
 * either a price line (type 0) or columns (type 1). The windows must be set before any time is
 * converted, and plot does this itself once it knows the data is not empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization;
using System.Globalization;
using static Weldalio.UI.Theme;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class auction_series : BaseSeries
    {
        /// <summary>
        /// Holds only until the first plot, which recomputes it from the plot area height.
        /// </summary>
        public uint grid_lines_y_ratios = 12;
        
      
        
        public auction_series()
            : base()
        {
          
         
        }
        /// <summary>
        /// Static pens shared by every instance; each draw calls FormatPen on them rather than
        /// handing them to DrawLine directly.
        /// </summary>
        private static WeldalioPen NormalPen = new WeldalioPen() { Brushkey = BrushKeys.L1 };
        private static WeldalioPen Thick3Pen = new WeldalioPen() { Brushkey = BrushKeys.L1, Thickness = 3};
        private static WeldalioPen RisePen = new WeldalioPen() { Brushkey = BrushKeys.CandleRise};
        private static WeldalioPen FallPen = new WeldalioPen() { Brushkey = BrushKeys.CandleFall};
        /// <summary>
        /// Set to the point count by the line (type 0) branch of plot.
        /// </summary>
        private int series_count = 0;
        /// <summary>
        /// Chooses the plot branch: 0 draws a line from acuction_series_data, 1 draws columns from
        /// column_series_data, and any other value draws only the background and grid.
        /// </summary>
        public int type;
        /// <summary>
        /// Window lengths stay zero, and the two start times stay DateTime.MinValue, until
        /// set_axis_x_range succeeds.
        /// </summary>
        private double total_seconds;
        private double closeTotalSeconds;
        private DateTime begin_date;
        private DateTime closeBeginDate;
       
       
      
        /// <summary>
        /// Redraws with the current data so pens and brushes pick up the new theme colors.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            replot();
        }
        /// <summary>
        /// Same redraw as a theme change, shaped as an event handler.
        /// </summary>
        private void HandleColorProfileChanged(object sender, EventArgs e)
        {
            
            replot();
        }

        /// <summary>
        /// Example with the windows set: 14:58:30 is at or after 14:57:00, so it goes in the close
        /// area at ratio 90/180 = 0.5, half the close width right of its left edge plus the close
        /// offset. 09:20:00 goes in the main area at 300/600 = 0.5.
        /// </summary>
        public Point polyline_point_to_drawing_point(polyline_point ppt)
        {
            Point offset_xy1;
            double height1;
            double width1;

            // Before set_axis_x_range has run, closeBeginDate is DateTime.MinValue, so every point
            // falls into the close area.
            if (ppt.date_time >= closeBeginDate)
            {
                offset_xy1 = new Point(parent_canvas.AuctionCloseArea.Left + parent_canvas.grid_lines.GetAuctionCloseOffset(), parent_canvas.AuctionCloseArea.Top);
                width1 = parent_canvas.AuctionCloseArea.Width;
                height1 = parent_canvas.AuctionCloseArea.Height;
            }
            else
            {
                offset_xy1 = parent_canvas.jihe_area.TopLeft;
                width1 = parent_canvas.jihe_area.Width;
                height1 = parent_canvas.jihe_area.Height;
            }

            var x = Misc.fix_position_value(width1 * (value_to_ratio(ppt.date_time))) + offset_xy1.X;
            // The y axis is flipped: larger values give smaller y, so they draw higher in the
            // area.
            var y = height1 * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value)) + offset_xy1.Y;

            return new Point(x, y);
        }
        /// <summary>
        /// 柱形图X坐标
        /// </summary>
        /// <param name="ppt"></param>
        /// <returns></returns>
        public double ColumnPointToDrawingPointX(column_point ppt)
        {
            // Chooses the area the same way as polyline_point_to_drawing_point, but returns only
            // the x coordinate of a column.
            Point offset_xy1;
            double width1;
            double height1;

            if (ppt.date_time >= closeBeginDate)
            {
                offset_xy1 = new Point(parent_canvas.AuctionCloseArea.Left + parent_canvas.grid_lines.GetAuctionCloseOffset(), parent_canvas.AuctionCloseArea.Top);
                width1 = parent_canvas.AuctionCloseArea.Width;
                height1 = parent_canvas.AuctionCloseArea.Height;
            }
            else
            {
                offset_xy1 = parent_canvas.jihe_area.TopLeft;
                width1 = parent_canvas.jihe_area.Width;
                height1 = parent_canvas.jihe_area.Height;
            }

            return Misc.fix_position_value(width1 * (value_to_ratio(ppt.date_time))) + offset_xy1.X;
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            // Always returns 0 and ignores its arguments, so mouse movement does not shift this
            // series.
            return 0;
        }

        /// <summary>
        /// The close window is tested first, so a close-time point is never measured from
        /// begin_date. Ratios are not clamped: 09:30:00 gives 900/600 = 1.5. A time at or before
        /// begin_date, or before any window is set, gives 0.
        /// </summary>
        private double value_to_ratio(DateTime dt)
        {
            if (dt >= closeBeginDate && closeTotalSeconds != 0)
            {
                return (dt - closeBeginDate).TotalSeconds / closeTotalSeconds;
            }
            if (dt > begin_date && total_seconds != 0)
            {
                return (dt - begin_date).TotalSeconds / total_seconds;
            }
            return 0;
        }

       
        public void set_axis_x_range(acuction_series_data series_data)
        {
            // The window is recomputed only when the last point is not earlier than the first;
            // otherwise the previous window stays.
            if (series_data.points[series_data.points.Count - 1].date_time >= series_data.points[0].date_time)
            {
               
                // 600 seconds covers 09:15 to 09:25, and 180 seconds covers 14:57 to 15:00.
                total_seconds = 600;
                closeTotalSeconds = 180;
                DateTime date = series_data.points[0].date_time;
                // Year, zero-padded month and day, and a fixed HHmmss produce a string that
                // matches the exact ParseExact pattern below.
                String Stringdate = date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00") + "091500";
                String closeStringdate = date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00") + "145700";
                begin_date = DateTime.ParseExact(Stringdate, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                closeBeginDate = DateTime.ParseExact(closeStringdate, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

               
            }

        }
        /// <summary>
        /// Same window setup as the overload above, for column data.
        /// </summary>
        public void set_axis_x_range(column_series_data series_data)
        {
            if (series_data.points[series_data.points.Count - 1].date_time >= series_data.points[0].date_time)
            {

                total_seconds = 600;
                closeTotalSeconds = 180;
                DateTime date = series_data.points[0].date_time;
                String Stringdate = date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00") + "091500";
                String closeStringdate = date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00") + "145700";
                begin_date = DateTime.ParseExact(Stringdate, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                closeBeginDate = DateTime.ParseExact(closeStringdate, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


            }

        }

        /// <summary>
        /// Each entry of gridline_percentages is an increment added to a running total, so four
        /// entries of 0.25 put lines at 0.25, 0.5, 0.75 and 1.0. Horizontal lines are drawn in both
        /// areas, vertical lines only in the main area.
        /// </summary>
        public void plot_single_way_grid_line(DrawingContext dc, gridline_orientation orientation, List<double> gridline_percentages)
        {
            double prev_gridline_percentage = 0;

            double jihe_area_width_c = parent_canvas.jihe_area.Width;
            double jihe_close_area_width_c = parent_canvas.AuctionCloseArea.Width;
            double jihe_area_height_c = parent_canvas.jihe_area.Height;
            foreach (double gridline_percentage in gridline_percentages)
            {
                prev_gridline_percentage += gridline_percentage;

                switch (orientation)
                {
                    case gridline_orientation.horizontal:
                        {
                            double jihe_x_1 = 0;
                            // Fractions are measured up from the bottom, so a total of 1 puts the
                            // line at y 0, the top edge.
                            double jihe_y_1 = jihe_area_height_c * (1 - prev_gridline_percentage);
                            double jihe_x_2 = jihe_area_width_c;
                            // The close-area line starts at x 0 and runs the full close width
                            // after conversion through to_jihe_close_area_point.
                            double jihe_close_x_1 = jihe_close_area_width_c;
                            // A line landing on the top edge is moved to 0.5 instead of exactly
                            // zero.
                            if (jihe_y_1 > -0.0000001 && jihe_y_1 < 0.0000001)
                            {
                                jihe_y_1 = 0.5;
                            }

                            double jihe_y_2 = jihe_y_1;
                            double jihe_close_y_2 = jihe_y_1;
                            Point jihe_pt_1 = new Point(jihe_x_1, jihe_y_1);
                            Point jihe_pt_2 = new Point(jihe_x_2, jihe_y_2);
                            Point jihe_close_pt_2 = new Point(jihe_close_x_1, jihe_close_y_2);

                            // The thick pen marks the line whose axis value equals the base value,
                            // and never a line at a running total of 0.
                            if (parent_canvas.axis_y.if_need_thick_grid_line && parent_canvas.axis_y.ratio_to_value(prev_gridline_percentage) == parent_canvas.axis_y.base_value && prev_gridline_percentage != 0) //粗线
                            {
                                var pen1 = Thick3Pen.FormatPen();

                                dc.DrawLine(pen1, Misc.fix_gridline_point(to_jihe_area_point(jihe_pt_1)), Misc.fix_gridline_point(to_jihe_area_point(jihe_pt_2)));
                                dc.DrawLine(pen1, Misc.fix_gridline_point(to_jihe_close_area_point(jihe_pt_1)), Misc.fix_gridline_point(to_jihe_close_area_point(jihe_close_pt_2)));
                            }
                            else
                            {
                                var pen2 = NormalPen.FormatPen();
                                dc.DrawLine(pen2, Misc.fix_gridline_point(to_jihe_area_point(jihe_pt_1)), Misc.fix_gridline_point(to_jihe_area_point(jihe_pt_2)));
                                dc.DrawLine(pen2, Misc.fix_gridline_point(to_jihe_close_area_point(jihe_pt_1)), Misc.fix_gridline_point(to_jihe_close_area_point(jihe_close_pt_2)));
                            }
                            break;
                        }
                    case gridline_orientation.vertical:
                        {
                            double jihe_x_1 = jihe_area_width_c * prev_gridline_percentage;
                            double jihe_y_1 = 0;
                            double jihe_x_2 = jihe_x_1;
                            double jihe_y_2 = jihe_area_height_c;

                            Point jihe_pt_1 = new Point(jihe_x_1, jihe_y_1);
                            Point jihe_pt_2 = new Point(jihe_x_2, jihe_y_2);
                            dc.DrawLine(NormalPen.FormatPen(), Misc.fix_gridline_point(to_jihe_area_point(jihe_pt_1)), Misc.fix_gridline_point(to_jihe_area_point(jihe_pt_2)));

                            break;
                        }
                    default:
                        // Any orientation other than horizontal or vertical throws.
                        throw new ArgumentOutOfRangeException(nameof(orientation));
                }
            }
        }

        public override void plot(ISeriesData series_data)
        {
            // A hidden canvas is skipped entirely, which leaves the previous drawing in place.
            if (parent_canvas.IsVisible == false)
            {
                return;
            }
            DrawingContext dc = this.RenderOpen();
            var jihe_area_offset = parent_canvas.jihe_area.TopLeft;
            // One pixel is taken off the background width, and a non-positive width is clamped to
            // zero.
            dc.DrawRectangle(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(Weldalio.UI.BrushKeys.F2, OpacityKeys.Opacity5), null,
                new Rect(jihe_area_offset, new Size(parent_canvas.jihe_area.Width > 0 ? parent_canvas.jihe_area.Width - 1 : 0d, parent_canvas.jihe_area.Height)));

            plot_single_way_grid_line(dc, gridline_orientation.vertical, Misc.average_layout(0));
            FormattedText ft = Weldalio.UI.Theme.Fonts.MakeFormattedText("09:15", Weldalio.UI.Theme.Brushes[BrushKeys.Gray8], Constants.LabelFontSize);
            Point bottomLeft = parent_canvas.jihe_area.BottomLeft;
            // 14*60+57 minutes is the time of day 14:57, the start of the close window.
            TimeSpan timeSpan = TimeSpan.FromMinutes(14 * 60 + 57);
            // With this 1-pixel shift plus the 4 below, the 09:15 label sits 5 pixels under the
            // area and is right-aligned to its left edge.
            bottomLeft.Y += 1;
            if (this.parent_canvas.has_jihe)
            {
                dc.DrawText(ft, new Point(bottomLeft.X - ft.Width, bottomLeft.Y + 4));
            }

            var junheareawidth = parent_canvas.jihe_area.Width;
            var jiheareaheight = parent_canvas.jihe_area.Height;

            double gridlines_ys_st_to_fit_actual_height = parent_canvas.plot_area.Height;
            // Example: a height of 250 gives 250/2/30 = 4.17, floored to 4 and doubled to 8 lines.
            // Any height under 60 floors to 0 and is raised to 1.
            grid_lines_y_ratios = (uint)Math.Floor((double)gridlines_ys_st_to_fit_actual_height / 2 / 30) * 2;
            if (grid_lines_y_ratios < 1)
            {
                grid_lines_y_ratios = 1;
            }
            plot_single_way_grid_line(dc, gridline_orientation.horizontal, Misc.average_layout(this.grid_lines_y_ratios));

            // Empty or null data still gets the background and grid; the context is closed before
            // returning.
            if (series_data == null || series_data.is_empty)
            {
                dc.Close();
                return;
            }


            if (type == 0)
            {
                // The as-cast gives null if type does not match the actual data class.
                acuction_series_data atype_data = series_data as acuction_series_data;

                set_axis_x_range(atype_data);
                
                series_count = atype_data.points.Count;

                // The first segment starts at the base value at 09:15, so the line rises or falls
                // from the window start.
                polyline_point current_point = new polyline_point(parent_canvas.axis_y.base_value, this.begin_date);

                polyline_point lead_current_point = new polyline_point(current_point.value, current_point.date_time); 

                var PolylinePen = Weldalio.UI.Theme.Pens[Weldalio.UI.PenKeys.Gray9];

                foreach (polyline_point point in atype_data.points)
                {
                    // Crossing 14:57 moves the start to the current point, so the segment there
                    // has zero length and no line bridges the two areas.
                    if (current_point.date_time.TimeOfDay < timeSpan && point.date_time.TimeOfDay >= timeSpan)
                    {
                        //直线伸到这里，就是不双线出来
                        current_point = point; //根据参考数据设定为14:57结束竞价
                    }
                    // A NaN point draws nothing and becomes the previous point, so the line breaks
                    // there and the next real value starts fresh through the check below.
                    if (double.IsNaN(point.value))
                    {
                        current_point = point;
                        continue;
                    }

                    if (double.IsNaN(current_point.value))
                    {
                        current_point = point;
                    }
                    Point pti = polyline_point_to_drawing_point(current_point);
                    Point ptc = polyline_point_to_drawing_point(point);

                    dc.DrawLine(PolylinePen, pti, ptc);

                    current_point = point;

                }
                // A second line for lead prices is drawn with the average-line pen, and only for
                // index data that has it; it follows the same break and 14:57 rules.
                if (atype_data.is_index && atype_data.has_lead)
                {
                    var avelinePen = Weldalio.UI.Theme.Pens[Weldalio.UI.PenKeys.DataAveLine];

                    foreach (polyline_point point in atype_data.pointsLeadPrice)
                    {
                        if (lead_current_point == null || (lead_current_point.date_time.TimeOfDay < timeSpan && point.date_time.TimeOfDay >= timeSpan))
                        {
                            //直线伸到这里，就是不双线出来
                            lead_current_point = point; //根据参考数据设定为14:57结束竞价
                        }
                        if (double.IsNaN(point.value))
                        {
                            lead_current_point = point;
                            continue;
                        }

                        if (double.IsNaN(lead_current_point.value))
                        {
                            lead_current_point = point;
                        }
                        Point pti = polyline_point_to_drawing_point(lead_current_point);
                        Point ptc = polyline_point_to_drawing_point(point);

                        dc.DrawLine(avelinePen, pti, ptc);

                        lead_current_point = point;

                    }

                }

            }
            else if (type == 1)
            {
                column_series_data ctype_data = series_data as column_series_data;

                set_axis_x_range(ctype_data);

                
                var fallcolorPen = Weldalio.UI.Theme.Pens[Weldalio.UI.PenKeys.Gray9];
              
                // The 10% headroom keeps the tallest column below the top. Example: a maximum of
                // 100 scales to 110, so an end value of 55 lands at half the height.
                double max = ctype_data.get_auction_max() * 1.1; 

                // Holds the previous index column's end value, so each column's color reflects its
                // change from the one before.
                double lastend = double.NaN;

                foreach (column_point point in ctype_data.points)
                {
                    Tuple<Point, Point> pt = auction_column_point_to_drawing_point(point, jihe_area_offset, junheareawidth, jiheareaheight, max);
                    if (ctype_data.is_index == false)
                    {
                        // Imbalance columns hang down from the area top with length |ask - bid| /
                        // max of the area height; more asks than bids is drawn with the fall color
                        // and more bids with the rise color; a point without one keeps the gray pen.
                        fallcolorPen = Weldalio.UI.Theme.Pens[Weldalio.UI.PenKeys.Gray9];
                        if (point.ask_count_2_value > 0 || point.bid_count_2_value > 0)
                        {
                            var fixvalue = point.ask_count_2_value - point.bid_count_2_value;
                            if (fixvalue > 0)
                            {
                                fallcolorPen = FallPen.FormatPen();
                            }
                            else if (fixvalue == 0)
                            {
                                fallcolorPen = Weldalio.UI.Theme.Pens[Weldalio.UI.PenKeys.Gray9];
                            }
                            else
                            {
                                fallcolorPen = RisePen.FormatPen();
                            }
                            // Length is measured down from the area top: a difference of 30
                            // against a max of 120 reaches a quarter of the height.
                            double nowheight = parent_canvas.jihe_area.Height * (Math.Abs(fixvalue) / max) + jihe_area_offset.Y;
                            Point pt1 = new Point(pt.Item1.X, parent_canvas.jihe_area.TopLeft.Y);
                            Point pt3 = new Point(pt.Item2.X, nowheight);

                            dc.DrawLine(fallcolorPen, Misc.fix_new_point(pt1), Misc.fix_new_point(pt3));

                        }
                    }
                    else { 
                    if (lastend != double.NaN)
                    {
                        // For the first column lastend is NaN; both comparisons are then false, so
                        // it is drawn gray.
                        if (point.end_value > lastend)
                        {
                            fallcolorPen = RisePen.FormatPen();
                        }
                        else if (point.end_value < lastend)
                        {
                            fallcolorPen = FallPen.FormatPen();
                        }
                        else
                        {
                            fallcolorPen = Weldalio.UI.Theme.Pens[Weldalio.UI.PenKeys.Gray9];
                        }
                    }
                     lastend = point.end_value; 
                    }
                    // For non-index data the pen here is the one the imbalance branch set for this
                    // point, or gray when it has no imbalance.
                    dc.DrawLine(fallcolorPen, Misc.fix_new_point(pt.Item1), Misc.fix_new_point(pt.Item2));
                   
                }
            }

            dc.Close();
        }
        /// <summary>
        /// Maps begin and end values through axis_y, using only the main window's offset and size
        /// that are passed in, with no choice of area by time.
        /// </summary>
        public Tuple<Point, Point> column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height)
        {
            double x = width * (value_to_ratio(ppt.date_time)) + offset_point.X;
            double y1 = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value)) + offset_point.Y;
            double y2 = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.end_value)) + offset_point.Y;
            Point ptb = new Point(x, y1);
            Point pte = new Point(x, y2);

            return new Tuple<Point, Point>(ptb, pte);
        }

        /// <summary>
        /// Scales values by max instead of axis_y, so a value of 0 sits on the area's bottom edge
        /// and a value equal to max sits on its top edge.
        /// </summary>
        public Tuple<Point, Point> auction_column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height, double max)
        {
            double x = width * (value_to_ratio(ppt.date_time)) + offset_point.X;
            double y1 = height * (1 - (ppt.begin_value / max)) + offset_point.Y;
            double y2 = height * (1 - (ppt.end_value / max)) + offset_point.Y;
            Point ptb = new Point(x, y1);
            Point pte = new Point(x, y2);

            return new Tuple<Point, Point>(ptb, pte);
        }

        #region 2017/11/8
        
        /// <summary>
        /// 将横坐标映射成竞价时间段内时间
        /// </summary>
        /// <param name="ratioX">当前比例</param>
        /// <param name="isClose">是否在收盘竞价时间范围内</param>
        /// <returns>时间</returns>
        public DateTime CalculateCurDateTimeByRatioX(double ratioX, bool isClose = false)
        {
            // This is the inverse of value_to_ratio for one window: 0.5 gives 09:20:00, or
            // 14:58:30 with isClose. A negative ratio returns DateTime.MinValue.
            DateTime curTime = DateTime.MinValue;
            if (isClose)
            {
                if (ratioX >= 0)
                {
                    curTime = closeBeginDate.AddSeconds(closeTotalSeconds * ratioX);
                }
            }
            else
            {
                if (ratioX >= 0)
                {

                    curTime = begin_date.AddSeconds(total_seconds * ratioX);
                }
            }
            return curTime;
            
        }

        public void clear_data()
        {
            // Opening and closing the render context with nothing drawn replaces the previous
            // content with an empty drawing.
            DrawingContext dc = this.RenderOpen();

            dc.Close();
        }

        #endregion
    }

}
