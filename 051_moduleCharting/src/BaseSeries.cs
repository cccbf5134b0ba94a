/*
 * Base for chart series drawn as a WPF DrawingVisual: it keeps the series data and the ChartCanvas
 * it is attached to, and routes redraws through replot into the abstract plot that each subclass
 * implements. Assigning series_data redraws at once when a canvas is attached, and replot also
 * checks visibility, so data set earlier is drawn later. The other members turn series-relative
 * points, axis values and dates into canvas pixels through plot_area, jihe_area and the canvas
 * axes. They also search date-sorted points and decide whether a crosshair step is allowed,
 * returning integer codes. Each conversion reads parent_canvas, so it must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows.Input;
using System.Runtime.InteropServices;

namespace Module.Charting
{
    /// <summary>
    /// 抽象序列类
    /// </summary>
    public abstract class BaseSeries : DrawingVisual, i_series
    {
        /// <summary>
        /// 默认线宽
        /// </summary>
        public double _line_width = 1;
        public chart_family _family;
        /// <summary>
        /// 获取或设置图表族
        /// </summary>
        public chart_family family { get { return _family; } set { _family = value; } }

        /// <summary>
        /// 获取所有点中的最大日期
        /// </summary>
        /// <returns>所有点中最大日期</returns>
        public virtual DateTime GetLastTime()
        {
            // The base version returns default(DateTime), which is DateTime.MinValue.
            return new DateTime();
        }

        /// <summary>
        /// 序列名称
        /// </summary>
        public string name;
        /// <summary>
        /// 表示此序列是否按布局要求显示
        /// </summary>
        /// <remarks>由画布控制，用于控制显示/隐藏，可手动改变以实现局部显示</remarks>
        public bool is_show = true;
        /// <summary>
        /// 抽象出函数，使得子类可以实现不同绘制策略
        /// </summary>
        /// <param name="series_data">序列数据</param>
        public abstract void plot(ISeriesData series_data);
        /// <summary>
        /// 线宽
        /// </summary>
        public Pen series_pen = new Pen(Brushes.White, 1);
        /// <summary>
        /// 色指标索引（十字光标详细信息的背景色）
        /// </summary>
        public string ColorIndex = "0";
        /// <summary>
        /// 偏移量的比例
        /// </summary>
        private int offset_ratio = 1;

        public BaseSeries()
        {
            // Renders this visual's drawing into a cached bitmap at scale 1 with device-pixel
            // snapping, so re-composition reuses the bitmap instead of re-rendering the drawing.
            CacheMode = new BitmapCache() { SnapsToDevicePixels = true, RenderAtScale = 1 };
        }
        /// <summary>
        /// 移动鼠标（带有偏移量）
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="is_mouse_over">是否检测鼠标位置是否在当前图表区域</param>
        /// <param name="date_time">日期</param>
        /// <returns>-1不移动，否则移动</returns>
        public abstract int move_mouse_offset(int offset, bool is_mouse_over, System.DateTime date_time);
        /// <summary>
        /// 获取移动后的下一个点
        /// </summary>
        /// <param name="offest">偏移量</param>
        /// <param name="date_time">日期</param>
        /// <param name="value">该点的值</param>
        /// <returns>下一个点</returns>
        public abstract Point get_move_next_point(int offest, DateTime date_time, ref double value);

        /// <summary>
        /// Win32 call that places the system cursor at absolute screen coordinates x, y.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetCursorPos(int x, int y);//引入Windows API函数

        /// <summary>
        /// 重绘区域
        /// </summary>
        public void replot()
        {
            // Nothing is drawn without an attached canvas or while it is hidden; otherwise plot
            // receives the currently stored series_data, so the latest assignment is what gets
            // drawn.
            if (parent_canvas == null) return;
            if (!parent_canvas.IsVisible) return;
            plot(series_data);
        }

        /// <summary>
        /// Stays null until assigned; every coordinate helper below reads it without a null check.
        /// </summary>
        protected ChartCanvas _parent_canvas = null;
        /// <summary>
        /// 获取或设置所依附于的画布类
        /// </summary>
        public virtual ChartCanvas parent_canvas
        {
            get { return _parent_canvas; }
            set { _parent_canvas = value; }
        }
        /// <summary>
        /// 序列数据
        /// </summary>
        protected ISeriesData _series_data;
        /// <summary>
        /// 序列数据
        /// </summary>
        public virtual ISeriesData series_data
        {
            get { return _series_data; }
            set
            {
                // The field is stored before the redraw so plot, via replot, sees the new data;
                // replot repeats the null check and also skips drawing while the canvas is hidden.
                _series_data = value;
                if (parent_canvas != null)
                {
                    replot();
                }
            }
        }
        /// <summary>
        /// 将序列上的点转换到绘图区域上的点
        /// </summary>
        /// <param name="series_point">序列上的点</param>
        /// <returns>绘图区域上的点</returns>
        public Point to_chart_point(Point series_point)
        {
            // Point is a struct, so pt is a copy and the caller's point is unchanged. The result
            // is shifted by the plot area's top-left corner: (5, 20) with plot_area at Left 40,
            // Top 10 becomes (45, 30).
            Point pt = series_point;
            pt.Offset(_parent_canvas.plot_area.Left, _parent_canvas.plot_area.Top);
            return pt;
        }
        /// <summary>
        /// 将序列上的点转换到附图区域上的点
        /// </summary>
        /// <param name="series_point">序列上的点</param>
        /// <returns>附图区域上的点</returns>
        public Point to_jihe_area_point(Point series_point)
        {
            // Same shift as to_chart_point but relative to the jihe_area corner, which
            // auction_series uses for its grid lines.
            Point pt = series_point;
            pt.Offset(_parent_canvas.jihe_area.Left, _parent_canvas.jihe_area.Top);
            return pt;
        }
        /// <summary>
        /// 将特定的索引、值、日期确定的点转换为趋势图的绘图区域点
        /// </summary>
        /// <param name="index">特定的索引</param>
        /// <param name="value">特定的值</param>
        /// <param name="date">特定的日期</param>
        /// <returns>绘图区域点</returns>
        public Point point_to_trend_crosee_line_drawing_point(int index, double value, DateTime date)
        {
            Point top_left = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            // The index argument plays no part. x is the date's axis_x ratio scaled to the plot
            // width; y is the value's axis_y ratio flipped, because screen y grows downward.
            // Example: height 200, top 10 and ratio 0.25 give dy = 200 * 0.75 + 10 = 160.
            double dx = offset_ratio * width * parent_canvas.axis_x.value_to_ratio(date, -1)
                  + top_left.X;
            double dy = Misc.fix_position_value(height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN))
                    + top_left.Y);
            // A NaN y is replaced by 0, the top of the canvas, so callers always compare against a
            // finite coordinate.
            if (double.IsNaN(dy)) dy = 0;
            Point crossline_drawing_point = new Point(dx, dy);
            return crossline_drawing_point;
        }
        /// <summary>
        /// 将特定的索引、值、日期确定的点转换为蜡烛图的绘图区域点
        /// </summary>
        /// <param name="index">特定的索引</param>
        /// <param name="value">特定的值</param>
        /// <param name="stick_width">特定的蜡烛图宽度</param>
        /// <param name="stick_interval">特定的蜡烛图间隔</param>
        /// <returns>绘图区域点</returns>
        public Point point_to_candle_crosee_line_drawing_point(int index, double value, double stick_width, double stick_interval)
        {
            Point top_left = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            // Centre of the index-th stick: each slot is stick_width + stick_interval wide, and
            // the first starts after default_margin_x. Example: index 3, width 5, interval 2,
            // margin 4 and plot Left 40 give 3 * 7 + 4 + 40 + 2.5 = 67.5.
            double dx = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + top_left.X 
                + stick_width / 2;
            double dy = Misc.fix_position_value(
                    height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + top_left.Y);
            Point crossline_drawing_point = new Point(dx, dy);
            return crossline_drawing_point;
        }
        /// <summary>
        /// 将特蜡烛图的十字光标点转换为绘图区域点
        /// </summary>
        /// <param name="cur_point">当前点（接着此点进行比较）</param>
        /// <param name="stick_width">蜡烛图宽度</param>
        /// <param name="stick_interval">蜡烛图间距</param>
        /// <param name="values">特定的值集合</param>
        /// <param name="move_left">是否向左寻找</param>
        /// <returns>绘图区域点</returns>
        public Point candle_point_to_drawing_point(Point cur_point,  
            double stick_width, double stick_interval, List<double> values, bool move_left)
        {

            // Starts at (0, 0), which is returned unchanged when values is empty.
            Point crossline_drawing_point = new Point();
            Point top_left = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            int index = 0;
            candle_series_data cds = series_data as candle_series_data;
            // Number of whole slots that fit the plot width, e.g. 300 / 7 truncates to 42; the
            // loop visits at most that many values.
            int total_candle_count = (int)(width / (stick_width + stick_interval));
            // Walks the values from the left, building a candidate point for each index until its
            // x reaches cur_point.X; if none does, the last visited candidate is returned. Each y
            // uses axis_y.value_to_ratio with values[0] as its second argument.
            foreach (double v in values)
            {
                if (index == total_candle_count) break;
                if (move_left == true)
                {
                    // The leftward search tests two slots ahead of the current index. Once that
                    // reaches the cursor, x is pulled back to the start of the index-th slot,
                    // without the margin. At index 0, if the first slot already reaches the
                    // cursor, the candidate is kept as is.
                    double dx = (index + 2) * (stick_width + stick_interval) + parent_canvas.default_margin_x;
                    double dy = double.NaN;
                    dy = height * (1-parent_canvas.axis_y.value_to_ratio(v,values[0]));
                    crossline_drawing_point.X = dx + top_left.X;
                    crossline_drawing_point.Y = dy + top_left.Y;
                    if (crossline_drawing_point.X >= cur_point.X)
                    {
                        if (index == 0)
                        {
                            if (stick_width + stick_interval + top_left.X >= cur_point.X)
                                break;
                        }
                        crossline_drawing_point.X = index * (stick_width + stick_interval) + top_left.X;
                        break;
                    }
                    else
                    {
                        index++;
                        continue;
                    }
                }
                else
                {
                    // The rightward search returns the first stick left edge at or past the
                    // cursor. Example: slot 7, margin 4, Left 40 and cursor x 60 try 44, 51 and
                    // 58, then stop at 65.
                    double dx = index * (stick_width + stick_interval) + parent_canvas.default_margin_x;
                    double dy = double.NaN;
                    dy = height * (1 - parent_canvas.axis_y.value_to_ratio(v, values[0]));
                    crossline_drawing_point.X = dx + top_left.X;
                    crossline_drawing_point.Y = dy + top_left.Y;
                    if (crossline_drawing_point.X >= cur_point.X)
                        break;
                    else
                        index++;

                }
            }
            return crossline_drawing_point;
        }
        /// <summary>
        /// 查询数据点索引
        /// </summary>
        /// <param name="points">列表点集合</param>
        /// <param name="startIndex">起始</param>
        /// <param name="endIndex">结束</param>
        /// <param name="time">时间</param>
        /// <returns>如果-1则不找到，否则为找到</returns>
        public int TimeIndexSearch(List<date_to_value_point> points, int startIndex, int endIndex,
            DateTime time)
        {
            // An empty range means there is nothing to search.
            if (startIndex > endIndex)
            {
                return -1;
            }
            int begin = startIndex;
            int end = endIndex;
            int mid = 0;
            // The binary search requires points sorted ascending by date between startIndex and
            // endIndex.
            while (begin <= end)//折半查找非递归实现  
            {
                mid = (begin + end) / 2;
                if (time < points[mid].date)
                {
                    end = mid - 1;
                }
                else if (time > points[mid].date)
                {
                    begin = mid + 1;
                }
                else
                {
                    //取最右侧的匹配索引
                    int i = mid;
                    // On a hit, steps right over equal dates and returns the last one; this scan
                    // can pass endIndex and run to the list's end. Example: dates a, b, b, b, c
                    // searched for b hit index 2 and return 3.
                    for (; i < points.Count - 1; i++)
                    {
                        if (points[i + 1].date != time)
                            break;
                    }
                    return i;
                }
            }
            // No point carries an equal date.
            return -1;
        }

        /// <summary>
        /// 移动趋势图十字光标（带有偏移量）
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="points">点集合</param>
        /// <param name="stick_width">蜡烛图宽度</param>
        /// <param name="stick_inner">蜡烛图间距</param>
        /// <param name="is_mouse_over">是否检测鼠标位置是否在当前图表区域</param>
        /// <param name="date_time">日期</param>
        /// <returns>如果-1则不移动，否则进行移动</returns>
        public int move_trade_series_crosee_line_with_offset(int offset, 
            List<date_to_value_point> points, 
            double stick_width, double stick_inner, bool is_mouse_over,
            DateTime date_time)
        {
            const int left_right_blank = 0;
            // Null or empty points fall through to 0.
            if(points!=null && points.Count >= 1)
            {   
                // While the mask reports the mouse x out of range, the result is 0 whatever the
                // offset.
                if (parent_canvas.mask.is_out_of_dx(parent_canvas.mask.mouse_x_value))
                {
                    int total_candle_count1 =
                        (int)((parent_canvas.plot_area.Width -
                        ChartCanvas.default_plot_margin_x + left_right_blank)
                     / (stick_width + left_right_blank));

                    if (offset < 0)
                    {
                        Point parent_canvas_pt = point_to_trend_crosee_line_drawing_point(points.Count - 1,
                            points[points.Count - 1].value, 
                            points[points.Count - 1].date);
                        Point pt = PointToScreen(parent_canvas_pt);

                    }
                    return 0;

                }
                int index = 0;
                // Finds the last point carrying date_time; an unknown date gives -1.
                index = TimeIndexSearch(points, 0, points.Count - 1, date_time);
                if (index == -1)
                {
                    return -1;
                }
                // Mouse position relative to the canvas, the same space that
                // point_to_trend_crosee_line_drawing_point returns.
                Point pt1 = Mouse.GetPosition(parent_canvas);
                if (offset >= 0)
                {
                    // Offsets of 1000 or more return -1 here.
                    if (offset >= 1000)
                    {
                        return -1;
                    }
                    Point parent_canvas_pt1 = point_to_trend_crosee_line_drawing_point(points.Count - 1,
                         points[points.Count - 1].value,
                         points[points.Count - 1].date);
                    // A cursor at or right of the last point's truncated x cannot step further
                    // right; the same holds when no point follows index.
                    if (pt1.X >= (int)parent_canvas_pt1.X)
                    {
                        return -1;
                    }
                    if (index + 1 >= points.Count) return -1;
                    // The helper ignores its index argument, so only the date and value of
                    // points[index + 1] place this point.
                    Point parent_canvas_pt2 = point_to_trend_crosee_line_drawing_point(points.Count - 1,
                         points[index + 1].value,
                         points[index + 1].date);
                    // Both branches return 3 when is_mouse_over is true; otherwise the method ends
                    // with 0.
                    if (pt1.X >= (int)parent_canvas_pt2.X)
                    {
                        if (is_mouse_over == true) return 3;
                    }
                    else
                    {
                        PointToScreen(parent_canvas_pt2);
                        if (is_mouse_over == true) return 3;
                    }

                }
                else
                {
                    // Offsets of -1000 or less return 0.
                    if (offset <= -1000)
                    {
                        return 0;
                    }

                    Point parent_canvas_pt2 = point_to_trend_crosee_line_drawing_point(0,
                         points[0].value,
                         points[0].date);
                    // A cursor at or left of the first point, or a hit on the first point, gives
                    // -1.
                    if (pt1.X <= (int)parent_canvas_pt2.X)
                    {
                        return -1;
                    }
                    if (index == 0)
                    {
                        return -1;
                    }
                    // Shifts the mouse x by the negative offset before comparing it with the
                    // previous point. Either outcome returns 4 when is_mouse_over is true, else 0.
                    pt1.X += offset;
                    Point parent_canvas_pt3 = point_to_trend_crosee_line_drawing_point(points.Count - 1,
                         points[index - 1].value,
                         points[index - 1].date);
                    if (pt1.X <= (int)parent_canvas_pt3.X)
                    {
                        if (is_mouse_over == true) return 4;
                    }
                    else 
                    {
                        PointToScreen(parent_canvas_pt3);
                        if (is_mouse_over == true) return 4;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 移动趋势图十字光标（带有偏移量）
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="points">点集合</param>
        /// <param name="stick_width">蜡烛图宽度</param>
        /// <param name="stick_inner">蜡烛图间距</param>
        /// <param name="is_mouse_over">是否检测鼠标位置是否在当前图表区域</param>
        /// <param name="date_time">日期</param>
        /// <returns>如果-1则不移动，否则进行移动  1开启往左键，2关闭往左键，3开启往右键、4关闭往右键</returns>
        public int move_trend_series_crosee_line_with_offset(int offset,
            List<date_to_value_point> points,
            double stick_width, double stick_inner,
            bool is_mouse_over,
            DateTime date_time)
        {
            const int left_right_blank = 0;
            if (points != null && points.Count >= 1)
            {
                // Same out-of-range rule as the trade variant: 0 whatever the offset.
                if (parent_canvas.mask.is_out_of_dx(parent_canvas.mask.mouse_x_value))
                {
                    int total_candle_count1 =
                        (int)((parent_canvas.plot_area.Width -
                        ChartCanvas.default_plot_margin_x + left_right_blank)
                     / (stick_width + left_right_blank));

                    return 0;

                }
                int index = 0;
                index = TimeIndexSearch(points, 0, points.Count - 1, date_time);
                // An unknown date returns 0. An offset of exactly 1000 or -1000 passes this check,
                // but the offset limits below then also return 0.
                if (index == -1 && offset != -1000 && offset != 1000)
                {
                    return 0;
                }
                Point pt1 = Mouse.GetPosition(parent_canvas);
                if (offset >= 0)
                {
                    if (offset >= 1000)
                    { 
                        return 0;
                    }
                    Point parent_canvas_pt1 = point_to_trend_crosee_line_drawing_point(points.Count - 1,
                         points[points.Count - 1].value,
                         points[points.Count - 1].date);
                    // A cursor already at the last point, or no following point, gives -1;
                    // otherwise the result is 3 when is_mouse_over is true, else 1.
                    if (pt1.X >= (int)parent_canvas_pt1.X)
                    {
                        return -1;
                    }
                    if (index + 1 >= points.Count) return -1;
                    Point parent_canvas_pt2 = point_to_trend_crosee_line_drawing_point(points.Count - 1,
                         points[index + 1].value,
                         points[index + 1].date);
                    if (pt1.X >= (int)parent_canvas_pt2.X)
                    {
                        if (is_mouse_over == true) return 3;
                    }
                    else
                    {
                        PointToScreen(parent_canvas_pt2);
                        if (is_mouse_over == true) return 3;
                    }
                    return 1;
                }
                else
                {
                    if (offset <= -1000)
                    {
                        return 0;
                    }
                    Point parent_canvas_pt2 = point_to_trend_crosee_line_drawing_point(0,
                         points[0].value,
                         points[0].date);
                    // A cursor at or left of the first point, or a hit on index 0, gives -1;
                    // otherwise the result is 4 when is_mouse_over is true, else 2.
                    if (pt1.X <= (int)parent_canvas_pt2.X)
                    {
                        return -1;
                    }
                    if (index == 0)
                    {
                        return -1;
                    }
                    Point parent_canvas_pt3 = point_to_trend_crosee_line_drawing_point(points.Count - 1,
                         points[index - 1].value,
                         points[index - 1].date);
                    // The comparison does not change the result: both branches return 4 under
                    // is_mouse_over.
                    if (pt1.X <= (int)parent_canvas_pt3.X)
                    {
                        if (is_mouse_over == true) return 4;
                    }
                    else 
                    {
                        if (is_mouse_over == true) return 4;
                    }
                    return 2;
                }
            }
            return 0;
        }
        /// <summary>
         /// 移动蜡烛图系列十字光标（带有偏移量）
         /// </summary>
         /// <param name="offset">偏移量</param>
         /// <param name="points">点集合</param>
         /// <param name="stick_width">蜡烛图宽度</param>
         /// <param name="stick_inner">蜡烛图间距</param>
         /// <param name="is_mouse_over">是否检测鼠标位置是否在当前图表区域</param>
         /// <param name="date_time">日期</param>
        /// <returns>如果-1则不移动，否则进行移动</returns>
        public int move_candle_series_crosee_line_with_offset(int offset,
            List<date_to_value_point> points,
            double stick_width, double stick_inner,
            bool is_mouse_over,
            DateTime date_time)
        {
            // Returns only -1 or 0. It gives -1 when the step would leave the visible sticks, and
            // 0 otherwise, including for null or empty points and an out-of-range mask.
            if (points != null && points.Count >= 1)
            {
                if (parent_canvas.mask.is_out_of_dx(parent_canvas.mask.mouse_x_value))
                {
                    return 0;
                }
                else
                {
                    if (offset >= 0)
                    {
                        // Visible stick count. Example: width 300, margin 4, interval 2 and stick
                        // 5 give (300 - 4 + 2 - 3) / 7 = 42.
                        int total_candle_count1 =
                           (int)((parent_canvas.plot_area.Width -
                           parent_canvas.default_margin_x + stick_inner-3) / (stick_width + stick_inner));

                        // The last visible stick or the last point, whichever comes first; if no
                        // stick fits the width, the result is -1.
                        int index = Math.Min(total_candle_count1 - 1, points.Count - 1);
                        if (index < 0)
                            return -1;

                        Point parent_canvas_pt = point_to_candle_crosee_line_drawing_point(index,
                            points[index].value, stick_width, stick_inner);

                        // A rightward step is blocked only when that stick fills the last visible
                        // slot and the mouse x plus half a stick has reached its centre.
                        if (index >= total_candle_count1 - 1 && parent_canvas.mask.mouse_x_value + stick_width / 2 >= (int)parent_canvas_pt.X)
                            return -1;
                    }
                    else
                    {
                        int total_candle_count1 =
                           (int)((parent_canvas.plot_area.Width -
                           parent_canvas.default_margin_x + stick_inner-3) / (stick_width + stick_inner));

                        Point parent_canvas_pt = point_to_candle_crosee_line_drawing_point(0,
                            points[0].value, stick_width, stick_inner);

                        // A leftward step is blocked in two cases. One is when the shifted mouse x
                        // reaches the first stick's centre while the points fill at least count -
                        // 1 slots. The other is when the crosshair already sits on the first
                        // point's date.
                        if (points.Count >= total_candle_count1 - 1 && parent_canvas.mask.mouse_x_value + offset <= (int)parent_canvas_pt.X )
                            return -1;
                        if (date_time == points[0].date)
                            return -1;
                    }
                
                }
            }

           return 0;
        }
    }
}
