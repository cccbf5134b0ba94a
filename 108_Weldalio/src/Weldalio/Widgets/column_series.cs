/*
 * Draws volume-style column series on a chart canvas and picks a renderer by series family: candle
 * columns, a nine-bar invest histogram, sign-coloured hlz lines, or a default mode that draws each
 * priced point as one line. Every renderer maps a column_point's begin and end values to screen Y
 * through the canvas y axis. X comes from the point's date or from its slot index. Each renderer
 * records its output into the series' drawing between RenderOpen and Close. When the x axis is
 * still empty, the candle and invest paths fill it and redraw gridlines and axes before the
 * columns. Cross-line navigation reads the main series' column data and hands positioning to
 * inherited crosee-line helpers.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Implements the theme-change interface by replotting. Pens are formatted from brush keys on
    /// every plot, so a replot after a theme change draws with whatever those keys resolve to.
    /// </summary>
    public class column_series : BaseSeries, INewThemeColorChangedInterface
    {
        /// <summary>
        /// When true, the default plot colours a changed column by the sign of its close price
        /// instead of by comparing it with the previous drawn column's close.
        /// </summary>
        public bool is_zero_mode;

        /// <summary>
        /// When true, candle_plot draws each coloured column as a single line shifted one pixel
        /// left, instead of a filled rectangle.
        /// </summary>
        public bool is_little_column;

        /// <summary>
        /// When true, rectangles whose top and bottom both sit on the plot area's bottom edge are
        /// not drawn, so zero-height columns leave no mark.
        /// </summary>
        public bool is_qzx_column;

        /// <summary>
        /// Brush key for the fill of rising candle columns; falling columns are filled with the
        /// fall pen's own brush.
        /// </summary>
        private static string RiseBrushkey = BrushKeys.F1;

        /// <summary>
        /// These pens are static and shared by every instance; each plot call turns them into WPF
        /// Pens with FormatPen.
        /// </summary>
        private static WeldalioPen RisePen = new WeldalioPen() { Brushkey = BrushKeys.CandleRise };

        private static WeldalioPen FallPen = new WeldalioPen() { Brushkey = BrushKeys.CandleFall };

        private static WeldalioPen UnchangedPen = new WeldalioPen() { Brushkey = BrushKeys.DataUnchanged };

        /// <summary>
        /// Switches candle_plot to a mode that colours by end_value against 50 and suppresses the
        /// dashed estimate outline.
        /// </summary>
        private bool isDrawCapitalWareHouseColumn;

        /// <summary>
        /// Must be true for the dashed estimate outline that candle_plot draws on today's last
        /// column.
        /// </summary>
        private bool _is_draw_vr_volume = true;

        /// <summary>
        /// The dashed estimate is drawn only while this equals Periods.day.
        /// </summary>
        private Period _candle_period = Periods.day;

        public DateTime volume_last_time;

        public column_series()
        {
        }

        private void HandleColorProfileChanged(object sender, EventArgs e)
        {
            replot();
        }

        public void HandleThemeColorChanged()
        {
            DoThemeColorChanged();
        }

        public override void DoThemeColorChanged()
        {
            replot();
        }

        public bool IsDrawCapitalWareHouseColumn
        {
            get
            {
                return isDrawCapitalWareHouseColumn;
            }
            set
            {
                isDrawCapitalWareHouseColumn = value;
            }
        }

        public bool is_draw_vr_volume
        {
            get
            {
                return _is_draw_vr_volume;
            }
            set
            {
                _is_draw_vr_volume = value;
            }
        }

        public Period volume_candle_period
        {
            get
            {
                return _candle_period;

            }
            set
            {
                _candle_period = value;
            }
        }

        /// <summary>
        /// Maps a column to two screen points that share one X, taken from the date's ratio along
        /// axis_x scaled by width. Each value's ratio on axis_y is inverted because screen Y grows
        /// downward. For example, height 200 and a y ratio of 0.25 give 200*(1-0.25) = 150 below
        /// offset_point.Y. Item1 is the begin value's point and Item2 the end value's.
        /// </summary>
        public Tuple<Point, Point> column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height)
        {
            double x = Misc.fix_position_value(width * parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1.0)) + offset_point.X + 0.5;
            double begin_y = Misc.fix_position_value(height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value, double.NaN))) + offset_point.Y;
            double end_y = Misc.fix_position_value(height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.end_value, double.NaN))) + offset_point.Y;
            Point begin_point = new Point(x, begin_y);
            Point end_point = new Point(x, end_y);
            return new Tuple<Point, Point>(begin_point, end_point);
        }

        /// <summary>
        /// Same mapping as column_point_to_drawing_point, except that the Y values go through
        /// Misc.fix_delta_yvalue. candle_plot uses this and then replaces X with its own slot
        /// position.
        /// </summary>
        public Tuple<Point, Point> column_point_to_drawing_point_candle(column_point ppt, Point offset_point, double width, double height)
        {
            double x = Misc.fix_position_value(width * parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1.0)) + offset_point.X + 0.5;
            double begin_y = Misc.fix_delta_yvalue(height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value, double.NaN))) + offset_point.Y;
            double end_y = Misc.fix_delta_yvalue(height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.end_value, double.NaN))) + offset_point.Y;
            Point begin_point = new Point(x, begin_y);
            Point end_point = new Point(x, end_y);
            return new Tuple<Point, Point>(begin_point, end_point);
        }

        /// <summary>
        /// Locates date_time among the main series' points with TimeIndexSearch. Offset -1 or 1
        /// then steps one point left or right, -1000 or 1000 jump to the first or last point, and
        /// any other offset selects the first point. The index is clamped to the list and the
        /// chosen end_value is returned through value. The main series data is assumed to be
        /// column_series_data whenever it is non-null.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            if (parent_canvas.main_series.series_data == null)
            {
                return new Point(0.0, 0.0);
            }
            List<column_point> points = ((parent_canvas.main_series.series_data as column_series_data)).points;
            // Dates and end values are copied into date_to_value_point form because the search and
            // trend helpers take that list type.
            List<date_to_value_point> list = new List<date_to_value_point>();
            foreach (column_point item in points)
            {
                list.Add(new date_to_value_point(item.date_time, item.end_value));
            }
            int number = TimeIndexSearch(list, 0, list.Count - 1, date_time);
            int indexnum = 0;
            if (offest == -1)
            {
                indexnum = number - 1;
            }
            else if (offest == 1)
            {
                indexnum = number + 1;
            }
            else if (offest == -1000)
            {
                indexnum = 0;
            }
            else if (offest == 1000)
            {
                indexnum = list.Count - 1;
            }
            // With an empty list both clamps run and leave indexnum at -1, but the empty check
            // below returns before that index is used.
            if (indexnum < 0)
            {
                indexnum = 0;
            }
            if (indexnum > list.Count - 1)
            {
                indexnum = list.Count - 1;
            }
            Point result = new Point(0.0, 0.0);
            if (list.Count == 0)
            {
                return result;
            }
            // Trend and time-series main families get their point from the trend helper; every
            // other family uses the candle helper with the main data's stick sizes.
            if (parent_canvas.main_series.family == chart_family.trend || parent_canvas.main_series.family == chart_family.time_series)
            {
                result = point_to_trend_crosee_line_drawing_point(list.Count - 1, list[indexnum].value, list[indexnum].date);
                value = list[indexnum].value;
            }
            else
            {
                result = point_to_candle_crosee_line_drawing_point(indexnum, points[indexnum].end_value, ((parent_canvas.main_series.series_data as column_series_data)).stick_width, ((parent_canvas.main_series.series_data as column_series_data)).stick_interval);
                value = points[indexnum].end_value;
            }
            return result;
        }

        /// <summary>
        /// Dispatches cross-line movement by the main series' family. Time-series movement is
        /// passed zero stick width and interval, while trend and candle get the main data's sizes.
        /// </summary>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            List<column_point> points = ((parent_canvas.main_series.series_data as column_series_data)).points;
            List<date_to_value_point> list = new List<date_to_value_point>();
            foreach (column_point item in points)
            {
                list.Add(new date_to_value_point(item.date_time, item.end_value));
            }
            if (parent_canvas.main_series.family == chart_family.trend)
            {
                return move_trend_series_crosee_line_with_offset(offset, list, ((parent_canvas.main_series.series_data as column_series_data)).stick_width, ((parent_canvas.main_series.series_data as column_series_data)).stick_interval, is_mouse_over, date_time);
            }
            if (parent_canvas.main_series.family == chart_family.time_series)
            {
                return move_trade_series_crosee_line_with_offset(offset, list, 0.0, 0.0, is_mouse_over, date_time);
            }
            return move_candle_series_crosee_line_with_offset(offset, list, ((parent_canvas.main_series.series_data as column_series_data)).stick_width, ((parent_canvas.main_series.series_data as column_series_data)).stick_interval, is_mouse_over, date_time);
        }

        /// <summary>
        /// Draws candle-family columns in fixed slots of stick_width plus stick_interval, starting
        /// at the plot area's left edge. X therefore comes from the point's position in the list,
        /// not its date, while Y still comes from the axis. Points past the last slot that fits in
        /// width are dropped: width 600 with stick 8 and interval 2 gives 60 slots, so a 75-point
        /// list draws only its first 60.
        /// </summary>
        private void candle_plot(ISeriesData series_data)
        {
            if (series_data == null || series_data.is_empty || !(series_data is column_series_data))
            {
                // Opening and closing an empty context clears anything this series drew before.
                RenderOpen().Close();
                return;
            }
            Rect plot_area = parent_canvas.plot_area;
            Point topLeft = plot_area.TopLeft;
            plot_area = parent_canvas.plot_area;
            double width = plot_area.Width;
            plot_area = parent_canvas.plot_area;
            double height = plot_area.Height;
            column_series_data column_series_data = (series_data as column_series_data);
            int thin_stride = 0;
            int count = column_series_data.points.Count;
            int slot_count = (int)(width / (column_series_data.stick_width + column_series_data.stick_interval));
            if (count > 0)
            {
                // Thinning stride: when columns are narrower than a pixel and there are more than
                // 100 spare slots, only every thin_stride-th point is drawn. For example, width 0.3 and
                // interval 0.2 give (int)(1/0.5)*2 = 4.
                if (column_series_data.stick_width < 1.0 && slot_count > count + 100)
                {
                    thin_stride = (int)(1.0 / (column_series_data.stick_width + column_series_data.stick_interval)) * 2;
                }
                else
                {
                    // With a single point this divides by zero and gives infinity, so thin_stride becomes
                    // 0 and no thinning happens.
                    double column_spacing = parent_canvas.ActualWidth / (double)(count - 1);
                    // For example, ActualWidth 500 over 1001 points gives 0.5 px spacing, so
                    // (int)(1/0.5)*4 = 8. Any spacing of at least one pixel gives 0.
                    thin_stride = (int)(1.0 / column_spacing) * 4;
                }
            }
            DrawingContext drawingContext = RenderOpen();
            // The axis is filled before any column is mapped, because
            // column_point_to_drawing_point_candle reads dates and values through the axes.
            // Gridlines and axes are then redrawn to match.
            if (parent_canvas.axis_x.is_empty())
            {
                foreach (column_point point in column_series_data.points)
                {
                    parent_canvas.axis_x.add(point.date_time);
                }
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
            }
            int slot_index = 0;
            double previous_close = 0.0;
            plot_area = parent_canvas.plot_area;
            double x = plot_area.TopLeft.X;
            double highest = column_series_data.highest;
            double stick_width = column_series_data.stick_width;
            // first_center_x is the centre of slot 0; each later slot adds stick width plus
            // interval, plus the canvas default margin.
            double first_center_x = x + stick_width / 2.0;
            Pen rise_pen = RisePen.FormatPen();
            Pen fall_pen = FallPen.FormatPen();
            foreach (column_point bar in column_series_data.points)
            {
                if (slot_index == slot_count)
                {
                    break;
                }
                // NaN points and thinned-out points still consume a slot, so later columns keep
                // their positions.
                if (double.IsNaN(bar.end_value))
                {
                    slot_index++;
                    continue;
                }
                // The bar equal to the series highest is never thinned away, so the peak always
                // appears.
                if (thin_stride > 0 && slot_index % thin_stride != 0 && bar.end_value != highest)
                {
                    slot_index++;
                    continue;
                }
                double column_x = (double)slot_index * (column_series_data.stick_width + column_series_data.stick_interval) + parent_canvas.default_margin_x + first_center_x;
                Tuple<Point, Point> tuple = column_point_to_drawing_point_candle(bar, topLeft, width, height);
                Point begin_point = tuple.Item1;
                Point end_point = tuple.Item2;
                begin_point.X = column_x;
                end_point.X = column_x;
                Pen bar_pen = rise_pen;
                // Equal top and bottom mean a zero-height column, which is drawn as a horizontal
                // line across the slot instead. With stick width 8 the line runs from column_x-4.5
                // to column_x+2.5. Priced bars whose open equals their close, and unpriced bars
                // with end_value 0, draw nothing.
                if (tuple.Item1.Y == tuple.Item2.Y)
                {
                    end_point.X -= stick_width / 2.0 + 0.5;
                    begin_point.X += stick_width / 2.0 - 1.5;
                    if (!double.IsNaN(bar.close_price) && !double.IsNaN(bar.open_price))
                    {
                        if (bar.close_price > bar.open_price)
                        {
                            drawingContext.DrawLine(rise_pen, Misc.fix_y_point(begin_point), Misc.fix_y_point(end_point));
                        }
                        else if (bar.close_price < bar.open_price)
                        {
                            drawingContext.DrawLine(rise_pen, Misc.fix_y_point(begin_point), Misc.fix_y_point(end_point));
                        }
                    }
                    else if (!double.IsNaN(bar.begin_value) && !double.IsNaN(bar.end_value))
                    {
                        if (bar.end_value > 0.0)
                        {
                            drawingContext.DrawLine(rise_pen, Misc.fix_y_point(begin_point), Misc.fix_y_point(end_point));
                        }
                        else if (bar.end_value < 0.0)
                        {
                            drawingContext.DrawLine(fall_pen, Misc.fix_y_point(begin_point), Misc.fix_y_point(end_point));
                        }
                    }
                    slot_index++;
                    continue;
                }
                // Screen Y grows downward, so a begin point above the end point (begin_value
                // higher on the axis) selects the fall pen.
                if (tuple.Item1.Y < tuple.Item2.Y)
                {
                    bar_pen = fall_pen;
                }
                if (family != chart_family.candle)
                {
                    drawingContext.DrawLine(bar_pen, Misc.fix_new_point(begin_point), Misc.fix_new_point(end_point));
                    slot_index++;
                    continue;
                }
                // is_rise and bar_brush are set below from the prices when both exist, otherwise
                // from the sign of end_value, and later choose the fill.
                bool is_rise = true;
                Brush rise_brush = rise_pen.Brush;
                Brush fall_brush = fall_pen.Brush;
                Brush bar_brush = rise_brush;
                if (!double.IsNaN(bar.close_price) && !double.IsNaN(bar.open_price))
                {
                    // A close within 1E-05 of the open counts as unchanged and is coloured against
                    // previous_close, which starts at 0, so the first such bar with a
                    // positive close is treated as a rise.
                    if (bar.close_price - bar.open_price < 1E-05 && bar.close_price - bar.open_price > -1E-05)
                    {
                        if (bar.close_price > previous_close)
                        {
                            bar_brush = rise_brush;
                        }
                        else
                        {
                            bar_brush = fall_brush;
                            is_rise = false;
                        }
                    }
                    else if (bar.close_price > bar.open_price)
                    {
                        bar_brush = rise_brush;
                    }
                    else
                    {
                        bar_brush = fall_brush;
                        is_rise = false;
                    }
                    // previous_close is updated only for points with both prices, so the comparison uses the
                    // last priced point.
                    previous_close = bar.close_price;
                }
                else if (!double.IsNaN(bar.begin_value) && !double.IsNaN(bar.end_value))
                {
                    // Without prices, an end_value of exactly 0 counts as a rise.
                    if (bar.end_value >= 0.0)
                    {
                        bar_brush = rise_brush;
                    }
                    else
                    {
                        bar_brush = fall_brush;
                        is_rise = false;
                    }
                }
                if (bar_brush == fall_brush)
                {
                    bar_pen = fall_pen;
                }
                if (is_little_column)
                {
                    begin_point.X -= 1.0;
                    end_point.X -= 1.0;
                    drawingContext.DrawLine(bar_pen, Misc.fix_new_point(begin_point), Misc.fix_new_point(end_point));
                    slot_index++;
                    continue;
                }
                // From here end_point is the slot's left edge and begin_point its right edge. Rect
                // normalises its two corners, so their order does not matter.
                end_point.X -= stick_width / 2.0 + 0.5;
                begin_point.X += stick_width / 2.0 - 1.5;
                // The dashed estimate applies only to the last point, and only when it is dated
                // exactly midnight today, the series is shown, VR volume drawing is on, the period
                // is daily and capital warehouse mode is off. It is drawn before the solid column,
                // which then paints over the part the two share.
                if (column_series_data.points.IndexOf(bar) == column_series_data.points.Count - 1 && is_show && _is_draw_vr_volume && volume_candle_period == Periods.day && !IsDrawCapitalWareHouseColumn)
                {
                    DateTime d = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    if (bar.date_time == d)
                    {
                        // Scales the partial volume by 241 over the minutes traded so far. For
                        // example, 1000 after 60 minutes gives 1000*241/60 ≈ 4017.
                        double scaled_end_value = bar.end_value * 241.0 / Weldalio.Sdk.Misc.OS.minutes;
                        Tuple<Point, Point> estimate_tuple = column_point_to_drawing_point_candle(new column_point(bar.begin_value, scaled_end_value, bar.date_time, bar.open_price, bar.close_price, ""), topLeft, width, height);
                        Point estimate_begin = estimate_tuple.Item1;
                        Point estimate_end = estimate_tuple.Item2;
                        estimate_begin.X = column_x;
                        estimate_end.X = column_x;
                        estimate_end.X -= stick_width / 2.0 + 0.5;
                        estimate_begin.X += stick_width / 2.0 - 1.5;
                        DoubleCollection dash_array = new DoubleCollection
                        {
                            4.0,
                            2.0
                        };
                        Pen dash_pen = Theme.Pens.MakePen(BrushKeys.SecurityName, _line_width, new DashStyle(dash_array, 0.0));
                        // No outline is drawn when the scaled value matches the actual one within
                        // 1E-05, for example when end_value is 0.
                        if (Math.Abs(scaled_end_value - bar.end_value) > 1E-05)
                        {
                            drawingContext.DrawRectangle(null, dash_pen, new Rect(estimate_end, estimate_begin));
                        }
                    }
                }
                // Capital warehouse mode colours by end_value against 50: below 50 uses the fall
                // pen, 50 or more the rise pen. A value of exactly 0 draws nothing.
                if (IsDrawCapitalWareHouseColumn)
                {
                    if (bar.end_value < 50.0)
                    {
                        bar_brush = fall_pen.Brush;
                        bar_pen = fall_pen;
                    }
                    else
                    {
                        bar_brush = rise_pen.Brush;
                        bar_pen = rise_pen;
                        is_rise = false;
                    }
                    if (bar.end_value.Equals(100.0))
                    {
                        end_point.Y += 1.0; // 加1个像素，让柱子和最下方的线重合
                    }
                    if (!bar.end_value.Equals(0.0) && (!is_qzx_column || begin_point.Y != end_point.Y || begin_point.Y != topLeft.Y + height))
                    {
                        drawingContext.DrawRectangle(bar_brush, bar_pen, new Rect(end_point, begin_point));
                    }                    
                }
                else if (!is_qzx_column || begin_point.Y != end_point.Y || begin_point.Y != topLeft.Y + height)
                {
                    // is_rise is true for rising columns, which are filled with the RiseBrushkey
                    // brush and outlined with the rise pen. Falling columns are filled and
                    // outlined with the fall pen.
                    if (is_rise)
                    {
                        drawingContext.DrawRectangle(Theme.Brushes[RiseBrushkey], rise_pen, new Rect(end_point, begin_point));
                    }
                    else
                    {
                        drawingContext.DrawRectangle(fall_pen.Brush, fall_pen, new Rect(end_point, begin_point));
                    }
                }
                slot_index++;
            }
            drawingContext.Close();
        }

        /// <summary>
        /// Returns the date of the last point in the main series' column data. It returns
        /// default(DateTime) when that data is not column data, has no points, or any exception is
        /// raised while reading it.
        /// </summary>
        public override DateTime GetLastTime()
        {
            try
            {
                if (!(parent_canvas.main_series.series_data is column_series_data))
                {
                    return default(DateTime);
                }
                List<column_point> points = ((parent_canvas.main_series.series_data as column_series_data)).points;
                if (points.Count > 0)
                {
                    return points.Last().date_time;
                }
                return default(DateTime);
            }
            catch
            {
                return default(DateTime);
            }
        }

        /// <summary>
        /// Draws a fixed nine-bar histogram. Each bar and each gap is (width-10)/18 wide, so nine
        /// bars and nine gaps fill the width less 10 px; width 190 gives 10 px bars and slot_count
        /// = 190/20 = 9. Slots 0 to 3 use the fall pen, slot 4 is orange and later slots use the
        /// rise pen. Each bar has its end_value printed above it.
        /// </summary>
        private void invest_plot(ISeriesData series_data)
        {
            if (series_data == null || series_data.is_empty || !(series_data is column_series_data))
            {
                RenderOpen().Close();
                return;
            }
            Point topLeft = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            column_series_data column_series_data = (series_data as column_series_data);
            // These assignments write into the data object itself, so any later reader of its
            // stick sizes sees the invest layout.
            column_series_data.stick_interval = (width - 10.0) / 18.0;
            column_series_data.stick_width = (width - 10.0) / 18.0;
            DrawingContext drawingContext = RenderOpen();
            if (parent_canvas.axis_x.is_empty())
            {
                // The x axis receives nine tick values, DateTime(0) through DateTime(8), one per
                // bar, and the y labels switch to whole numbers.
                for (int i = 0; i < 9; i++)
                {
                    DateTime time = new DateTime(i);
                    parent_canvas.axis_x.add(time);
                }
                parent_canvas.axis_y.format_string = "F0";
            }
            // With no y range yet, the method returns before drawing gridlines, axes or bars.
            if (parent_canvas.axis_y.ranges.Count == 0)
            {
                return;
            }
            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();
            int slot_index = 0;
            int slot_count = (int)(width / (column_series_data.stick_width + column_series_data.stick_interval));
            double x = parent_canvas.plot_area.TopLeft.X;
            double stick_width = column_series_data.stick_width;
            double first_center_x = x + stick_width / 2.0;
            Pen rise_pen = RisePen.FormatPen();
            Pen fall_pen = FallPen.FormatPen();
            foreach (column_point point in column_series_data.points)
            {
                if (slot_index == slot_count)
                {
                    break;
                }
                if (double.IsNaN(point.end_value))
                {
                    slot_index++;
                    continue;
                }
                // Points whose begin and end values are both 0 are skipped, like NaN end values,
                // and both still consume a slot.
                if (point.begin_value == 0.0 && point.end_value == 0.0)
                {
                    slot_index++;
                    continue;
                }
                double column_x = (double)slot_index * (column_series_data.stick_width + column_series_data.stick_interval) + parent_canvas.default_margin_x + first_center_x;
                Tuple<Point, Point> tuple = column_point_to_drawing_point(point, topLeft, width, height);
                Point begin_point = tuple.Item1;
                Point end_point = tuple.Item2;
                // Unlike candle_plot, X spans the bar's width: begin_point.X is column_x and
                // end_point.X is column_x plus stick_width, each rounded and shifted by 0.5. Both
                // Y values also shift by 0.5.
                begin_point.X = Misc.fix_delta_value(column_x) + 0.5;
                end_point.X = Misc.fix_delta_value(column_x + column_series_data.stick_width) + 0.5;
                begin_point.Y += 0.5;
                end_point.Y += 0.5;
                Rect bar_rect = new Rect(begin_point, end_point);
                if (slot_index < 4)
                {
                    drawingContext.DrawRectangle(fall_pen.Brush, fall_pen, bar_rect);
                }
                else if (slot_index == 4)
                {
                    drawingContext.DrawRectangle(Brushes.Orange, Factory.CreateFrozenPen(Brushes.Orange, 1.0, null), bar_rect);
                }
                else
                {
                    drawingContext.DrawRectangle(rise_pen.Brush, rise_pen, bar_rect);
                }
                FormattedText label_text = Theme.Fonts.MakeFormattedText(point.end_value.ToString(), Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);
                // The label is centred by estimating its width as seven pixels per integer digit.
                // For example, 250 has log10 ≈ 2.4, so 3 digits give 21 and an integer half of 10
                // px. The text sits 15 px above the bar's top.
                int label_shift = ((int)Math.Log10(point.end_value) + 1) * 7;
                Point label_origin = new Point(bar_rect.Left + bar_rect.Width / 2.0 - label_shift / 2, bar_rect.Top - 15.0);
                drawingContext.DrawText(label_text, label_origin);
                slot_index++;
            }
            drawingContext.Close();
        }

        /// <summary>
        /// Entry point for drawing. When the canvas is hidden it returns without touching the
        /// drawing, and null or empty data clears it. Data that is not column_series_data only
        /// redraws gridlines and axes, first filling the x axis from main_column_series_data if the
        /// axis is empty. Candle, invest and hlz families go to their own renderers.
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            if (series_data == null || series_data.is_empty)
            {
                RenderOpen().Close();
                return;
            }
            if (!(series_data is column_series_data))
            {
                if (parent_canvas.axis_x.is_empty() && series_data is main_column_series_data)
                {
                    foreach (main_column_point point in (series_data as main_column_series_data).points)
                    {
                        parent_canvas.axis_x.add(point.date_time);
                    }
                }
                // The context is closed with no content, which clears this series' own drawing
                // while the canvas redraws its gridlines and axes.
                DrawingContext axes_context = RenderOpen();
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                axes_context.Close();
                return;
            }
            Point topLeft = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            if (family == chart_family.candle)
            {
                candle_plot(series_data);
                return;
            }
            if (family == chart_family.invest)
            {
                invest_plot(series_data);
                return;
            }
            if (family == chart_family.hlz)
            {
                hlz_plot(series_data);
                return;
            }
            column_series_data column_series_data = (series_data as column_series_data);
            int thin_stride = 0;
            if (parent_canvas.axis_x.get_count() > 0)
            {
                // thin_stride is the truncated number of axis ticks per pixel. For example,
                // ActualWidth 400 with 1201 ticks gives 1/(400/1200) = 3, so every third point is
                // drawn. One pixel or more per tick gives 0, and with a positive width a single
                // tick divides by zero and also gives 0.
                double pixels_per_point = parent_canvas.ActualWidth / (double)(parent_canvas.axis_x.get_count() - 1);
                thin_stride = (int)(1.0 / pixels_per_point);
            }
            if (family == chart_family.time_series)
            {
                thin_stride = 0;
            }
            int point_index = 0;
            DrawingContext drawingContext = RenderOpen();

            
            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();
            column_point previous_point = null;
            Pen rise_pen = RisePen.FormatPen();
            Pen fall_pen = FallPen.FormatPen();
            Pen unchanged_pen = UnchangedPen.FormatPen();
            foreach (column_point bar in column_series_data.points)
            {
                // Thinning uses the point's position in the list, not its date.
                if (thin_stride > 0 && point_index % thin_stride != 0)
                {
                    point_index++;
                    continue;
                }
                point_index++;
                Tuple<Point, Point> tuple = column_point_to_drawing_point(bar, topLeft, width, height);
                Pen bar_pen = rise_pen;
                if (tuple.Item1.Y < tuple.Item2.Y)
                {
                    bar_pen = fall_pen;
                }
                // Points without a close price are not drawn at all.
                if (!double.IsNaN(bar.close_price))
                {
                    // The unchanged pen is used when this is the first drawn column, or when its
                    // close is within 1E-05 of the previous drawn column's close. Otherwise
                    // is_zero_mode colours by the sign of the close, and normal mode by whether
                    // the close rose or fell. Thinned-out points do not update previous_point.
                    bar_pen = unchanged_pen;
                    if (previous_point != null && ((previous_point.close_price - bar.close_price) > 1E-05 || (previous_point.close_price - bar.close_price) < -1E-05))
                    {
                        if (is_zero_mode)
                        {
                            if (bar.close_price > 0.0)
                            {
                                bar_pen = rise_pen;
                            }
                            else
                            {
                                bar_pen = fall_pen;
                            }
                        }
                        else if (bar.close_price > previous_point.close_price)
                        {
                            bar_pen = rise_pen;
                        }
                        else
                        {
                            bar_pen = fall_pen;
                        }
                    }
                    previous_point = bar;
                    // A positive column shorter than one pixel is drawn as a one-pixel line upward
                    // from its begin point, so it stays visible.
                    if (bar.end_value > 0.0 && Math.Abs(tuple.Item2.Y - tuple.Item1.Y) < 1.0)
                    {
                        drawingContext.DrawLine(bar_pen, tuple.Item1, new Point(tuple.Item1.X, tuple.Item1.Y - 1.0));
                    }
                    else
                    {
                        drawingContext.DrawLine(bar_pen, tuple.Item1, tuple.Item2);
                    }
                }
            }
            drawingContext.Close();
        }

        /// <summary>
        /// Draws every point, without thinning, as one line from begin to end. Red6 is used for a
        /// positive close price and Green5 for any other, including NaN, since a comparison with
        /// NaN is false.
        /// </summary>
        public void hlz_plot(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            if (series_data == null || series_data.is_empty || !(series_data is column_series_data))
            {
                RenderOpen().Close();
                return;
            }
            Point topLeft = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            column_series_data column_series_data = (series_data as column_series_data);
            DrawingContext drawingContext = RenderOpen();
            Pen rise_pen = new WeldalioPen
            {
                Brushkey = BrushKeys.Red6
            }.FormatPen();
            Pen fall_pen = new WeldalioPen
            {
                Brushkey = BrushKeys.Green5
            }.FormatPen();
            Pen unchanged_pen = UnchangedPen.FormatPen();
            foreach (column_point point in column_series_data.points)
            {
                Tuple<Point, Point> tuple = column_point_to_drawing_point(point, topLeft, width, height);
                Pen bar_pen = rise_pen;
                if (tuple.Item1.Y < tuple.Item2.Y)
                {
                    bar_pen = fall_pen;
                }
                bar_pen = unchanged_pen;
                if (point.close_price > 0.0)
                {
                    bar_pen = rise_pen;
                }
                else
                {
                    bar_pen = fall_pen;
                }
                drawingContext.DrawLine(bar_pen, tuple.Item1, tuple.Item2);
            }
            drawingContext.Close();
        }
    }
}
