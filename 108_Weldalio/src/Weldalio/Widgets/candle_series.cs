/*
 * Models candlestick points (open, high, low, close per date) and their series data, and draws
 * them as a chart series on a canvas. plot is the entry point: it loads dates onto an empty x axis
 * and works out how many candles fit and a thinning step. It then walks the points, merging
 * skipped points into one accumulated candle, and hands each drawn candle to CalculatePointToList.
 * That method appends wick and body shapes to four rise/fall lists, or draws flat bodies and the
 * highest/lowest labels straight into the context. After the walk, plot turns the lists into four
 * StreamGeometry objects, draws them, and clears the lists. draw_gap shades unfilled price gaps
 * before any candle is drawn, and the two crosshair overrides turn the main series' points into
 * date/close pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Core.Protocols;
using System.Diagnostics;
using CandlePlotStruct = Weldalio.Widgets.BasicSeries.CandlePlotStruct;

namespace Weldalio.Widgets
{
    /// <summary>
    /// K线点
    /// </summary>
    public class candle_point : i_series_point
    {
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime date_time;

        /// <summary>
        /// 最高价
        /// </summary>
        public double high;

        /// <summary>
        /// 开盘价
        /// </summary>
        public double open;

        /// <summary>
        /// 最低价
        /// </summary>
        public double low;

        /// <summary>
        /// 收盘价
        /// </summary>
        public double close;

        /// <summary>
        /// 构造K线点类
        /// </summary>
        /// <param name="date_time"></param>
        /// <param name="high"></param>
        /// <param name="low"></param>
        /// <param name="open"></param>
        /// <param name="close"></param>
        public candle_point(DateTime date_time, double high, double low, double open, double close)
        {
            // The parameter order is high, low, open, close, which differs from the field order,
            // so callers must pass prices in exactly this sequence.
            this.date_time = date_time;
            this.high = high;
            this.low = low;
            this.open = open;
            this.close = close;
        }

        #region i_series_point 成员

        /// <summary>
        /// 关联的用户自定义扩展数据
        /// </summary>
        public object user_data { get; set; }
        #endregion
    }

    /// <summary>
    /// K线序列数据类
    /// </summary>
    public class candle_series_data : ISeriesData
    {
        /// <summary>
        /// 点集合
        /// </summary>
        public List<candle_point> points = new List<candle_point>();      //表示一个集合

        #region ISeriesData 成员

        /// <summary>
        /// 是否是空数据
        /// </summary>
        public bool is_empty
        {
            get
            {
                // Only an empty list counts as empty; points whose prices are all NaN still make
                // the data non-empty.
                return points.Count == 0;
            }
        }

        /// <summary>
        /// 数据中的最大值
        /// </summary>
        public double highest
        {
            get
            {
                if (points.Count <= 0)
                    return 0;
                // NaN highs count as 0 here, so highs {NaN, -3} give 0, and an all-NaN series also
                // reports 0, the same as an empty one.
                return points.Max(cp => double.IsNaN(cp.high) ? 0 : cp.high);
            }
        }

        /// <summary>
        /// 数据中的最小值
        /// </summary>
        public double lowest
        {
            get
            {
                if (points.Count <= 0)
                    return 0;

                // The minimum is seeded from the first low. A NaN seed is swapped for
                // double.MaxValue so that any real low below it can replace it.
                double min_value = points[0].low;

                if (double.IsNaN(min_value))
                    min_value = double.MaxValue;

                foreach (var p in points)
                {
                    // NaN lows are skipped so they never become the minimum.
                    if (double.IsNaN(p.low))
                        continue;

                    if (p.low < min_value)
                    {
                        min_value = p.low;
                    }
                }

                // If every low was NaN, the seed is still MaxValue, and the result falls back to
                // 0, matching the empty case.
                if (double.IsNaN(min_value) || min_value == double.MaxValue)
                    min_value = 0;
                return min_value;
            }
        }
        #endregion

        /// <summary>
        /// plot and draw_gap use stick_width plus stick_interval as the horizontal step per point.
        /// With the defaults 5 and 2, point i starts at 7*i plus the canvas margin.
        /// </summary>
        double m_stick_width = 5;

        /// <summary>
        /// 柱宽，默认值为5
        /// </summary>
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

        /// <summary>
        /// The gap between sticks; it is added to stick_width in every x calculation, so changing
        /// it shifts every candle after the first.
        /// </summary>
        double m_stick_interval = 2;

        /// <summary>
        /// 柱间隔，默认值为2
        /// </summary>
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

        /// <summary>
        /// 昨收数据
        /// </summary>
        public double pre_close;
    };

    /// <summary>
    /// K线类
    /// </summary>
    public class candle_series : BaseSeries                              //candle_series继承BaseSerie类
    {

        /// <summary>
        /// 是否重叠线
        /// </summary>
        public bool is_over_lap_series = false;

        /// <summary>
        /// 是否需要进行绘制判断
        /// </summary>
        public bool NeedCandlePaint = true;

        /// <summary>
        /// 下套数据
        /// </summary>
        public Security _Security = Security.BadSecurity;

        /// <summary>
        /// 初始化展示用与Icon关联的上涨下跌标识Tips
        /// </summary>
        public Dictionary<DateTime, FrameworkElement> ExtraTips = new Dictionary<DateTime, FrameworkElement>();

        /// <summary>
        /// 阳线柱体颜色
        /// </summary>
        public string RiseBrushkey = BrushKeys.F1;

        /// <summary>
        /// 阴线柱体颜色
        /// </summary>
        public string FallBrushkey = BrushKeys.CandleFall;

        /// <summary>
        /// 阳线柱体边框颜色
        /// </summary>
        public WeldalioPen RisePen = new WeldalioPen() { Brushkey = BrushKeys.CandleRise };

        /// <summary>
        /// 阴线柱体边框颜色
        /// </summary>
        public WeldalioPen FallPen = new WeldalioPen() { Brushkey = BrushKeys.CandleFall };

        /// <summary>
        /// 是否显示余口-标记断开的日期起止
        /// </summary>
        public bool show_cap = true;

        /// <summary>
        /// 坐标换算用的基准开盘价，为NaN时取第一个点的开盘价
        /// </summary>
        public double open_price = double.NaN;

        #region thread draw line
        /// <summary>
        /// Scratch lists filled by CalculatePointToList during one plot call: wick segments and
        /// body rectangles, split into rising and falling. plot empties them before and after each
        /// pass.
        /// </summary>
        List<CandlePlotStruct> list_rise_line = new List<CandlePlotStruct>();
        List<CandlePlotStruct> list_rise_rectangle = new List<CandlePlotStruct>();
        List<CandlePlotStruct> list_fall_line = new List<CandlePlotStruct>();
        List<CandlePlotStruct> list_fall_rectangle = new List<CandlePlotStruct>();

        /// <summary>
        /// Geometries reused across plots. plot clears and reopens each one every pass instead of
        /// allocating new ones.
        /// </summary>
        StreamGeometry streamGeoRedLine = new StreamGeometry();
        StreamGeometry streamGeoGreenLine = new StreamGeometry();

        StreamGeometry streamGeoRedRectangle = new StreamGeometry();
        StreamGeometry streamGeoGreenRectangle = new StreamGeometry();
        #endregion
        /// <summary>
        /// K线系列构造函数
        /// </summary>
        public candle_series()
        {
        }


        /// <summary>
        /// 重新配置主题颜色
        /// </summary>
        public override void DoThemeColorChanged()
        {
            // Overlay series skip the theme redraw and only change when their owner plots them.
            if (is_over_lap_series)
                return;
            replot();
        }

        /// <summary>
        /// 配色方案变化时重绘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiniHandleColorProfileChanged(object sender, EventArgs e)
        {
            // Same overlay guard as DoThemeColorChanged, then a full replot.
            if (is_over_lap_series)
                return;
            replot();
        }

        /// <summary>
        /// Same overlay guard and replot as the mini handler.
        /// </summary>
        private void HandleColorProfileChanged(object sender, EventArgs e)
        {
            if (is_over_lap_series)
                return;
            replot();
        }

        #region BaseSeries 成员

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="series_data"></param>
        public override void plot(ISeriesData series_data)
        {
            // Logs the elapsed stopwatch time so the start and end log lines bracket the cost of
            // one plot.
            Logger.Debug(string.Format("【{0}】 candle series  plot!", candle_instance.get_instance().stopwatch.ElapsedMilliseconds), true);
            // A hidden canvas returns early, leaving the previous drawing and the lists untouched.
            if (!parent_canvas.IsVisible)
                return;

            // Cleared first so that shapes left from an interrupted earlier pass cannot mix into
            // this one.
            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();

            if (series_data == null || series_data.is_empty)
            {
                // An empty render pass with nothing drawn replaces the previous candles, so null
                // or empty data blanks the series.
                RenderOpen().Close();
                return;
            }

            Point offset_point = parent_canvas.plot_area.TopLeft;
            double dx = parent_canvas.plot_area.Width;
            double dy = parent_canvas.plot_area.Height;

            // The rest of the method reads candle-specific fields, so it relies on the data being
            // a candle_series_data.
            candle_series_data line_data = series_data as candle_series_data;
            #region 节流 
            int Throttled = 0; // 折线节流值
            // The x axis is filled only when empty. It gets every date, including points with NaN
            // close, and takes the stick width and interval from this data.
            if (parent_canvas.axis_x.is_empty())
            {
                foreach (candle_point cp1 in line_data.points)
                {
                    parent_canvas.axis_x.add(cp1.date_time);
                }

                parent_canvas.axis_x.stick_width = line_data.stick_width;
                parent_canvas.axis_x.stick_interval = line_data.stick_interval;
            }

            int candle_point_count = line_data.points.Count;              //数据点数

            // 数据密度控制
            int maxCandleToDraw = (int)(dx / (line_data.stick_width + line_data.stick_interval));

            // maxCandleToDraw is how many sticks fit across the plot width; for example, dx 700
            // with width 5 and interval 2 allows 100. Throttled is the thinning step: only indices
            // that are multiples of it are drawn individually.
            if (candle_point_count > 0)
            {
                // For sub-pixel sticks with plenty of spare room, the step comes from the stick
                // pitch; width 0.5 and interval 0.5 give (int)(1/1*2) = 2.
                if (line_data.stick_width < 1 && maxCandleToDraw > candle_point_count + 100)
                {
                    Throttled = (int)(1 / (line_data.stick_width + line_data.stick_interval) * 2);
                }
                else
                {
                    // Otherwise the step comes from the pixel width per point. ActualWidth 800
                    // with 401 points gives 2 px each, so the step is (int)(4/2) = 2. With 201
                    // points it is 1, which skips nothing. With 2 points it is 0, which disables
                    // thinning. A single point divides by zero to infinity, which also yields 0.
                    double everyWidth = (double)parent_canvas.ActualWidth / (candle_point_count - 1);
                    Throttled = (int)(1 / everyWidth * 4);
                }
            }
            #endregion

            // The extremes span all points, including those past maxCandleToDraw. The label logic
            // matches them by exact equality against each point's high and low.
            var data_highest = line_data.highest;
            var data_lowest = line_data.lowest;

            bool is_need_replot_higest = false;
            bool is_need_replot_lowest = false;

            // Gridlines and axes are drawn before the NeedCandlePaint check, so they appear even
            // when the candles are suppressed.
            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();

            int i = 0;
            // With candle painting turned off, an empty render pass removes any candles drawn
            // earlier.
            if (!NeedCandlePaint)
            {
                RenderOpen().Close();
                return;
            }

            DrawingContext dc = RenderOpen();
            // These hold the first skipped point whose high or low equals the series extreme.
            // Skipped points are never drawn alone, so their labels are drawn after the loop.
            candle_point need_paint_higest_data = null;
            candle_point need_paint_lowest_data = null;

            int need_paint_higest_data_i = 0;
            int need_paint_lowest_data_i = 0;

            // The gap shading goes into the context first, so the candles are painted over it.
            if (show_cap && candle_cap.is_show_cap != "false")
            {
                draw_gap(line_data, dc, dy, dx, offset_point);
            }
            // The accumulator for a run of skipped points. It stays null until the first skipped
            // point of a run.
            candle_point droped_point = null;
            foreach (candle_point p in line_data.points)
            {

                // A NaN close leaves its slot blank but still advances i, so later candles stay
                // aligned with their axis dates. This check runs before the maxCandleToDraw limit.
                if (double.IsNaN(p.close))                    //数据是否为空
                {
                    i++;
                    continue;
                }

                // i equals the point's index in the list, so points at index maxCandleToDraw and
                // beyond are never drawn.
                if (i >= maxCandleToDraw)                 // 遍历k线点
                {
                    break;                                      // i >= maxCandleToDraw
                }

                // Trace with Throttled 3: index 0 is drawn, and points 1 and 2 merge into the
                // accumulator. At index 3 the accumulator is drawn in slot 3, then point 3 is
                // drawn over it in the same slot. The merged candle keeps point 1's open and close
                // and takes the widest high and low.
                if (Throttled > 0 && i % Throttled != 0)        // 通过取模进行节流处理
                {
                    // i is advanced here, before the marker bookkeeping, so the stored marker
                    // index below uses i - 1 to get back this point's own slot.
                    i++;
                    if (droped_point == null)                   // 在以一定的间隔绘制蜡烛时，若对应的数据点为dropped_point，为下一个蜡烛的起始点
                    {
                        // The accumulator starts as a copy of the first skipped point, so widening
                        // its high and low leaves the points in the data unchanged.
                        droped_point = new candle_point(p.date_time, p.high, p.low, p.open, p.close);
                    }
                    else
                    {
                        // Only the high and low grow while merging; the open and close stay those
                        // of the first skipped point.
                        if (p.high > droped_point.high)         // 取最高价和最低价更新
                        {
                            droped_point.high = p.high;
                        }
                        if (p.low < droped_point.low)
                        {
                            droped_point.low = p.low;
                        }
                    }

                    // The first skipped point matching the series high is remembered, so its label
                    // is drawn after the loop in its own slot.
                    if (need_paint_higest_data == null)
                    {
                        if (data_highest == p.high)
                        {
                            need_paint_higest_data = p;
                            need_paint_higest_data_i = i - 1;
                            is_need_replot_higest = true;
                        }
                    }

                    // The same bookkeeping for the series low.
                    if (need_paint_lowest_data == null)
                    {
                        if (data_lowest == p.low)
                        {
                            need_paint_lowest_data = p;
                            need_paint_lowest_data_i = i - 1;
                            is_need_replot_lowest = true;
                        }
                    }

                    // Because i was already incremented, this fires while merging the
                    // second-to-last point. The accumulator is then drawn in the last point's
                    // slot, index Count - 1.
                    if (line_data.points.Count - 1 == i)
                    {
                        CalculatePointToList(dc, i, droped_point, line_data, offset_point, dx, dy, ref is_need_replot_higest, data_highest, ref is_need_replot_lowest, data_lowest);					                        // 蜡烛点绘制
                    }
                    continue;
                }
                // 取模值为0，进行绘制后，置空，以便更新新的dropped_point
                if (droped_point != null)
                {
                    // A pending accumulator is flushed into the current point's slot before that
                    // point is drawn, then reset so the next run starts fresh.
                    CalculatePointToList(dc, i, droped_point, line_data, offset_point, dx, dy, ref is_need_replot_higest, data_highest, ref is_need_replot_lowest, data_lowest);					                        //蜡烛点绘制
                    droped_point = null;
                }

                // Draws the current point at slot i. The by-ref flags make the highest and lowest
                // labels go only to the first matching candle in this pass.
                CalculatePointToList(dc, i, p, line_data, offset_point, dx, dy, ref is_need_replot_higest, data_highest, ref is_need_replot_lowest, data_lowest);					                        //蜡烛点绘制

                i++;            // i++，进行下一个绘制
            }
            // The forced flag makes CalculatePointToList draw the label even when a visible candle
            // already set the flag. This call also appends that point's wick and body to the lists
            // a second time, in its own slot.
            if (need_paint_higest_data != null)
            {
                CalculatePointToList(dc, need_paint_higest_data_i, need_paint_higest_data, line_data, offset_point, dx, dy, ref is_need_replot_higest, data_highest, ref is_need_replot_lowest, data_lowest, true, false);
            }

            if (need_paint_lowest_data != null)
            {
                // The same forced redraw for the point holding the series low.
                CalculatePointToList(dc, need_paint_lowest_data_i, need_paint_lowest_data, line_data, offset_point, dx, dy, ref is_need_replot_higest, data_highest, ref is_need_replot_lowest, data_lowest, false, true);
            }

            // Each rising wick becomes its own open, unfilled figure, so the RiseBrushkey brush
            // passed below has no visible effect and only the pen strokes it.
            streamGeoRedLine.Clear();
            using (StreamGeometryContext stream = streamGeoRedLine.Open())
            {
                foreach (CandlePlotStruct item in list_rise_line)
                {
                    stream.BeginFigure(item.Start, false, false);
                    stream.LineTo(item.End, true, false);
                }
                stream.Close();
            }
            dc.DrawGeometry(Theme.Brushes[RiseBrushkey], RisePen.FormatPen(), streamGeoRedLine);


            // Each body rectangle is one closed, filled figure traced from the Start corner
            // through the other three corners of the box spanned by Start and End.
            streamGeoRedRectangle.Clear();
            using (StreamGeometryContext stream = streamGeoRedRectangle.Open())
            {
                foreach (CandlePlotStruct item in list_rise_rectangle)
                {
                    var startPoint = item.Start;
                    var endPoint = item.End;
                    stream.BeginFigure(startPoint, true, true);
                    stream.LineTo(new Point(endPoint.X, startPoint.Y), true, false);
                    stream.LineTo(new Point(endPoint.X, endPoint.Y), true, false);
                    stream.LineTo(new Point(startPoint.X, endPoint.Y), true, false);
                    stream.LineTo(startPoint, true, false);
                }
                stream.Close();
            }

			// An overlay series always fills rising bodies with the F1 brush, ignoring
			// RiseBrushkey.
			if(is_over_lap_series == true)
				dc.DrawGeometry(Theme.Brushes[BrushKeys.F1], RisePen.FormatPen(), streamGeoRedRectangle);
			else
                dc.DrawGeometry(Theme.Brushes[RiseBrushkey], RisePen.FormatPen(), streamGeoRedRectangle);

            // Falling wicks, built the same way as the rising ones but stroked with FallPen.
            streamGeoGreenLine.Clear();
            using (StreamGeometryContext stream = streamGeoGreenLine.Open())
            {
                foreach (CandlePlotStruct item in list_fall_line)
                {
                    stream.BeginFigure(item.Start,false,false);
                    stream.LineTo(item.End, true, false);
                }
                stream.Close();
            }
            dc.DrawGeometry(Theme.Brushes[FallBrushkey], FallPen.FormatPen(), streamGeoGreenLine);


            // Falling bodies, filled with FallBrushkey and outlined with FallPen.
            streamGeoGreenRectangle.Clear();
            using (StreamGeometryContext stream = streamGeoGreenRectangle.Open())
            {
                foreach (CandlePlotStruct item in list_fall_rectangle)
                {
                    var startPoint = item.Start;
                    var endPoint = item.End;
                    stream.BeginFigure(startPoint, true, true);
                    stream.LineTo(new Point(endPoint.X, startPoint.Y), true, false);
                    stream.LineTo(new Point(endPoint.X, endPoint.Y), true, false);
                    stream.LineTo(new Point(startPoint.X, endPoint.Y), true, false);
                    stream.LineTo(startPoint, true, false);
                }
                stream.Close();
            }
            dc.DrawGeometry(Theme.Brushes[FallBrushkey], FallPen.FormatPen(), streamGeoGreenRectangle);
            // Closing the context commits the gap shading, flat bodies, labels and geometries as
            // the series' new content.
            dc.Close();

            // The lists are emptied after drawing, so the point structs are not held until the
            // next plot.
            if(list_rise_line.Count != 0)
            list_rise_line.Clear();
            if(list_rise_rectangle.Count != 0)
            list_rise_rectangle.Clear();
            if(list_fall_line.Count != 0)
            list_fall_line.Clear();
            if(list_fall_rectangle.Count != 0)
            list_fall_rectangle.Clear();


            // Logs the end time to pair with the start log.
            Logger.Debug(string.Format("【{0}】 candle series  plot  end!", candle_instance.get_instance().stopwatch.ElapsedMilliseconds), true);
        }

        /// <summary>
        /// Scans from the newest point backwards, keeping the high/low range covered by all later
        /// points. A point lying wholly above or below that range marks an unfilled gap, which is
        /// shaded from the next slot to the right edge and labelled with its two bounding prices.
        /// The scan stops after the number of gaps chosen by candle_cap.is_show_cap.
        /// </summary>
        private void draw_gap(candle_series_data series_data, DrawingContext dc, double dy, double dx, Point offset_point)
        {
            int cap_count = 0;

            // The string setting maps to a count from 1 to 5. Any other value leaves 0, and
            // nothing is drawn.
            if (candle_cap.is_show_cap == "true")
            {
                cap_count = 1;
            }

            if (candle_cap.is_show_cap == "two_cap")
            {
                cap_count = 2;
            }

            if (candle_cap.is_show_cap == "three_cap")
            {
                cap_count = 3;
            }

            if (candle_cap.is_show_cap == "four_cap")
            {
                cap_count = 4;
            }

            if (candle_cap.is_show_cap == "five_cap")
            {
                cap_count = 5;
            }

            if (cap_count == 0)
            {
                return;
            }

            // The running extremes start at opposite limits, so the first point examined sets
            // them.
            double highest_price = double.MinValue;
            double lowest_price = double.MaxValue;
            double tmp_high_price = 0;
            double tmp_low_price = 0;
            Point new_end_point = new Point();
            // This is only an initial value; each gap builds its own label before drawing.
            FormattedText text = Theme.Fonts.MakeFormattedText("", Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);
            double width = series_data.stick_width;                                         //连线宽度
            double half_width = width / 2;                                                                      //下一个连线距离变量
            int draw_count = 0;                                                             //画一次+1，控制缺口线段的数量
            // The y scaling uses the same base price as the candles in CalculatePointToList. plot
            // only calls this with non-empty data, so points[0] exists.
            var start_price = double.IsNaN(open_price) ? series_data.points[0].open : open_price;
            for (int i = series_data.points.Count - 1; i >= 0; i--)
            {

                // The newest point only seeds the range, since nothing to its right can form a gap
                // with it.
                if (i == series_data.points.Count - 1)
                {
                    highest_price = Math.Max(series_data.points[i].high, highest_price);
                    lowest_price = Math.Min(series_data.points[i].low, lowest_price);
                    continue;
                }

                tmp_high_price = series_data.points[i].high;
                tmp_low_price = series_data.points[i].low;

                // Example: the later points span 10 to 12, and this point's high of 9.5 is below
                // 10, so a gap from 9.5 to 10 is still open.
                if (tmp_low_price > highest_price || tmp_high_price < lowest_price)
                {
                    // The shading starts at the centre of slot i + 1, the first candle after the
                    // gap. For i = 3 with width 5 and interval 2, that is 4*7 + margin + 2.5.
                    double x = ((i + 1) * (series_data.stick_width + series_data.stick_interval) + parent_canvas.default_margin_x + half_width);
                    double point1_price_ratio_y = 0;
                    double point2_price_ratio_y = 0;

                    double right_x = parent_canvas.plot_area.TopRight.X;

                    // The right end is pulled in by both margins, so the shading and the label
                    // clipping stop short of the plot edge.
                    right_x = right_x - parent_canvas.plot_margin_x - parent_canvas.default_margin_x;	//右侧标记位置

                    // Gap above: it runs from this point's low up to the later range's high. The
                    // label reads "high-low" and is lifted by its own height so it sits above that
                    // edge.
                    if (tmp_low_price > highest_price)
                    {

                        // Y values are scaled against the same base price as the candles:
                        // open_price when set, else the first point's open.
                        point1_price_ratio_y = dy * (1 - parent_canvas.axis_y.value_to_ratio(tmp_low_price, start_price));

                        point2_price_ratio_y = dy * (1 - parent_canvas.axis_y.value_to_ratio(highest_price, start_price));

                        text = Theme.Fonts.MakeFormattedText((highest_price.ToString(parent_canvas.axis_y.format_string) + "-" + tmp_low_price.ToString(parent_canvas.axis_y.format_string)), Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);

                        new_end_point = new Point(Misc.fix_position_value(x) + offset_point.X + 1 + width / 2, Misc.fix_delta_value(point1_price_ratio_y) + offset_point.Y - text.Height);
                    }
                    else if (tmp_high_price < lowest_price)
                    {

                        // Gap below: it runs from this point's high down to the later range's low.
                        // The label is placed at the y of this point's high with no height offset.
                        point1_price_ratio_y = dy * (1 - parent_canvas.axis_y.value_to_ratio(tmp_high_price, start_price));

                        point2_price_ratio_y = dy * (1 - parent_canvas.axis_y.value_to_ratio(lowest_price, start_price));

                        text = Theme.Fonts.MakeFormattedText((tmp_high_price.ToString(parent_canvas.axis_y.format_string) + "-" + lowest_price.ToString(parent_canvas.axis_y.format_string)), Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);
                        new_end_point = new Point(Misc.fix_position_value(x) + offset_point.X + 1 + width / 2, Misc.fix_delta_value(point1_price_ratio_y) + offset_point.Y);
                    }

                    // Rect normalises two corners in any order. The 0.5 offsets pull the top and
                    // bottom edges half a pixel inwards.
                    Point start = new Point(Misc.fix_position_value(x) + offset_point.X, Misc.fix_delta_yvalue(point1_price_ratio_y) + offset_point.Y + 0.5);
                    Point end = new Point(Misc.fix_position_value(right_x) + offset_point.X, Misc.fix_delta_yvalue(point2_price_ratio_y) + offset_point.Y - 0.5);
                    Rect rect = new Rect(start, end);
                    dc.DrawRectangle(Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray4, OpacityKeys.Opacity5), null, rect);


                    // 字体控制范围
                    if (new_end_point.X + text.Width > Misc.fix_position_value(right_x) + offset_point.X)
                    {
                        // The label is cut in proportion to the room left. A 10-character label 60
                        // px wide with 30 px available keeps floor(30/60*10) = 5 characters.
                        int allowWidth = (int)Math.Floor(Math.Abs(Misc.fix_position_value(right_x) + offset_point.X - new_end_point.X) / text.Width * text.Text.Length);
                        string draftText = text.Text.Substring(0, allowWidth > text.Text.Length ? text.Text.Length : allowWidth);
                        text = Theme.Fonts.MakeFormattedText(draftText, Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);

                        dc.DrawText(text, new_end_point);
                    }
                    else
                    {
                        dc.DrawText(text, new_end_point);
                    }

                    draw_count++;
                    // After a gap is drawn, the range is extended to take in the gapped point. A
                    // gap above raises the high to this point's high, so a later gap must clear
                    // that too.
                    if (tmp_low_price > highest_price)
                    {
                        highest_price = tmp_high_price;
                    }
                    else if (tmp_high_price < lowest_price)
                    {
                        lowest_price = tmp_low_price;
                    }

                    // Stops as soon as the configured number of gaps has been drawn.
                    if (draw_count == cap_count)
                    {
                        return;
                    }
                }
                else
                {
                    // With no gap, the point simply widens the running range.
                    highest_price = Math.Max(series_data.points[i].high, highest_price);
                    lowest_price = Math.Min(series_data.points[i].low, lowest_price);
                }
            }
        }

        /// <summary>
        /// 计算分割点以及计算分割点所对应的X和Y的轴坐标（根据位置坐标转换），根据坐标值进行排序存入链表
        /// </summary>
        /// <param name="dc">绘制控制</param>
        /// <param name="i">标识i</param>
        /// <param name="point_data">分割点数据</param>
        /// <param name="current_series_data">当前坐标系统数据</param>
        /// <param name="offset_point">坐标轴偏移量</param>
        /// <param name="dx">X轴长度</param>
        /// <param name="dy">Y轴长度</param>
        /// <param name="is_has_draw_highest">是否绘制了最大值的标识</param>
        /// <param name="highest">最大值</param>
        /// <param name="is_has_draw_lowest">是否绘制了最小值的标识</param>
        /// <param name="lowest">最小值</param>
        /// <param name="is_need_replot_higest">是否绘制最大值的标识</param>
        /// <param name="is_need_replot_lowest">是否绘制最小值的标识</param>
        public void CalculatePointToList(DrawingContext dc, int i, candle_point point_data, candle_series_data current_series_data, Point offset_point, double dx, double dy, ref bool is_has_draw_highest, double highest, ref bool is_has_draw_lowest, double lowest, bool is_need_replot_higest = false, bool is_need_replot_lowest = false)
        {
            // Prices are scaled relative to open_price, or to the first point's open when
            // open_price is NaN. A NaN base adds nothing for this point.
            double open_price_temp = double.IsNaN(open_price) ? current_series_data.points[0].open : open_price;
            if (double.IsNaN(open_price_temp))
                return;

            bool is_rise = false;

            // A candle rises when close is above open. For a doji, it compares its open with the
            // previous list point's close, or with pre_close at index 0. The index used is the
            // slot i, which for an accumulator is the slot it is drawn in.
            is_rise = (point_data.close > point_data.open);

            if (point_data.close == point_data.open && i > 0)
            {
                is_rise = current_series_data.points[i - 1].close < point_data.open;
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                is_rise = point_data.close > current_series_data.pre_close;
            }

            // This pen is used only for the flat one-line body drawn further down.
            Pen pen = is_rise ? RisePen.FormatPen() : FallPen.FormatPen();


            // Left edge of the slot: i * (width + interval) + margin.
            double x = (i * (current_series_data.stick_width + current_series_data.stick_interval) + parent_canvas.default_margin_x);
            double drawing_point_top = double.NaN;
            double width = current_series_data.stick_width;
            double drawing_point_bottom = double.NaN;

            // drawing_point_top is the y of the upper body price (close when rising), and
            // drawing_point_bottom is the body height. For example, a close at y 40 and an open at
            // y 55 give height 15.
            if (is_rise)
            {
                drawing_point_top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, open_price_temp));
                drawing_point_bottom = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, open_price_temp)) - drawing_point_top;
            }
            else
            {
                drawing_point_top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, open_price_temp));
                drawing_point_bottom = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, open_price_temp)) - drawing_point_top;
            }


            // The wick sits at x + (width - 1) / 2, which is x + 2 for width 5. Sub-pixel sticks
            // round it to a whole pixel.
            double middle_x = (x + (width - 1) / 2);

            if (current_series_data.stick_width < 1)
            {
                middle_x = Math.Round(middle_x, (int)0);
            }

            double last_top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.high, open_price_temp));
            double last_x = middle_x;
            double last_bottom = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.low, open_price_temp));

            // The wick runs from the high's y to the low's y at the wick x, shifted left half a
            // pixel.
            Point new_start = new Point(middle_x - 0.5 + offset_point.X, Misc.fix_position_value(last_top) + offset_point.Y);
            Point new_end = new Point(last_x - 0.5 + offset_point.X, Misc.fix_position_value(last_bottom) + offset_point.Y);


            // A wick with equal ends, such as when high equals low, is not added.
            if (new_start.X != new_end.X || new_start.Y != new_end.Y)
            {
                if (is_rise)
                {
                    list_rise_line.Add(new CandlePlotStruct()
                    {
                        Start = new_start,
                        End = new_end
                    });
                }
                else
                {
                    list_fall_line.Add(new CandlePlotStruct()
                    {
                        Start = new_start,
                        End = new_end
                    });
                }
            }

            // An icon for this date is placed 8 px left of the wick. An up icon goes at the low
            // end; any other icon goes 16 px above the high end.
            if (ExtraTips.ContainsKey(point_data.date_time))
            {
                var tipIcon = ExtraTips[point_data.date_time] as ChartSeriesIcon;
                if (tipIcon != null)
                {
                    if (tipIcon.IsUp == true)
                    {
                        Canvas.SetLeft(tipIcon, new_end.X - 8);
                        Canvas.SetTop(tipIcon, new_end.Y);                                //暂时设置为最低价的位置
                    }
                    else
                    {
                        Canvas.SetLeft(tipIcon, new_start.X - 8);
                        Canvas.SetTop(tipIcon, new_start.Y - 16);
                    }
                }
            }

            // Bodies over about one pixel tall become rectangles. Sticks narrower than a pixel
            // instead add the wick line again, so no rectangle is drawn.
            if (drawing_point_bottom > 1.001)
            {
                if (current_series_data.stick_width < 1)                                //当柱子宽度小于1像素的时候，绘制锯齿线
                {
                    if (is_rise)
                    {
                        list_rise_line.Add(new CandlePlotStruct()
                        {
                            Start = new_start,
                            End = new_end
                        });
                    }
                    else
                    {
                        list_fall_line.Add(new CandlePlotStruct()
                        {
                            Start = new_start,
                            End = new_end
                        });
                    }
                }
                else
                {
                    Point start = new Point(x + offset_point.X - 0.5, Misc.fix_delta_yvalue((drawing_point_top)) + offset_point.Y);
                    Point end = new Point(x + offset_point.X - 0.5 + Misc.fix_delta_value(width), Misc.fix_delta_yvalue(drawing_point_top + drawing_point_bottom) + offset_point.Y);


                    if (is_rise)
                    {
                        list_rise_rectangle.Add(new CandlePlotStruct()
                        {
                            Start = start,
                            End = end
                        });
                    }
                    else
                    {
                        list_fall_rectangle.Add(new CandlePlotStruct()
                        {
                            Start = start,
                            End = end
                        });
                    }
                }
            }
            else
            {
                // A flat body is drawn straight into the context, snapped by a guideline set half
                // a pixel either side of its y. It is therefore painted before, and beneath, the
                // geometries drawn at the end of plot.
                Point start = new Point(Misc.fix_delta_value((x)) + offset_point.X, (drawing_point_top) + offset_point.Y);
                Point end = new Point(Misc.fix_delta_value((x)) + offset_point.X + Misc.fix_position_value(width), drawing_point_top + offset_point.Y);
                double middle = 0.5;
                dc.PushGuidelineSet(new GuidelineSet(null, new double[] { end.Y - middle, end.Y + middle }));
                dc.DrawLine(pen, start, end);
                dc.Pop();
            }

            //*******************绘制最大值标记******************************/
            if ((!is_has_draw_highest || is_need_replot_higest) && highest == point_data.high)
            {
                if (dx >= Misc.fix_position_value(middle_x) + 1 + 60)
                {
                    FormattedText highest_text = Theme.Fonts.MakeFormattedText("←" + highest.ToString(parent_canvas.axis_y.format_string), Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);
                    Point highest_text_point = new Point(Misc.fix_position_value(middle_x) + offset_point.X + 1, Misc.fix_delta_value(last_top) + offset_point.Y - 6);
                    dc.DrawText(highest_text, highest_text_point);
                }
                else
                {
                    // The TextBlock is only measured to learn how wide the label is, so it can be
                    // shifted that width plus 8 px left of the wick.
                    TextBlock textBlock = new TextBlock()
                    {
                        TextAlignment = TextAlignment.Left,
                        MinWidth = 32,
                        Height = 16,
                        Text = highest.ToString(parent_canvas.axis_y.format_string) + "→"
                    };
                    try 
                    {
                        textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        textBlock.MaxWidth = Math.Max(64, textBlock.DesiredSize.Width);
                    }
                    catch (Exception)
                    { }
                    // The label is drawn as FormattedText 6 px above the high's y, with its right
                    // edge near the wick.
                    FormattedText highest_text = Theme.Fonts.MakeFormattedText(highest.ToString(parent_canvas.axis_y.format_string) + "→", Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);
                    Point highest_text_point = new Point(Misc.fix_position_value(middle_x) + offset_point.X + 1 - textBlock.DesiredSize.Width - 8, Misc.fix_delta_value(last_top) + offset_point.Y - 6);
                    dc.DrawText(highest_text, highest_text_point);
                }
                is_has_draw_highest = true;
            }
            //*******************绘制最大值标记******************************/

            //*******************绘制最小值标记******************************/
            if ((!is_has_draw_lowest || is_need_replot_lowest) && lowest == point_data.low)
            {
                // The same placement rule for the series low. last_x equals middle_x here, so the
                // room check matches the highest label's.
                if (dx >= Misc.fix_position_value(last_x) + 1 + 60)
                {
                    FormattedText lowest_text = Theme.Fonts.MakeFormattedText("←" + lowest.ToString(parent_canvas.axis_y.format_string), Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);
                    Point lowest_text_point = new Point(Misc.fix_position_value(middle_x) + offset_point.X + 1, Misc.fix_delta_value(last_bottom) + offset_point.Y - 6);
                    dc.DrawText(lowest_text, lowest_text_point);
                }
                else
                {
                    TextBlock textBlock = new TextBlock()
                    {
                        TextAlignment = TextAlignment.Left,
                        MinWidth = 32,
                        Height = 16,
                        Text = lowest.ToString(parent_canvas.axis_y.format_string) + "→"
                    };

                    try
                    {
                        // Measuring failures are swallowed, and the label is then placed using
                        // whatever DesiredSize the block holds.
                        textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        textBlock.MaxWidth = Math.Max(64, textBlock.DesiredSize.Width);
                    }
                    catch (Exception)
                    { }
                    FormattedText lowest_text = Theme.Fonts.MakeFormattedText(lowest.ToString(parent_canvas.axis_y.format_string) + "→", Theme.Brushes[BrushKeys.C2], Constants.LabelFontSize);
                    // "- +" is a plain subtraction of the measured width.
                    Point lowest_text_point = new Point(Misc.fix_position_value(middle_x) + offset_point.X + 1 - +textBlock.DesiredSize.Width - 8, Misc.fix_delta_value(last_bottom) + offset_point.Y - 6);
                    dc.DrawText(lowest_text, lowest_text_point);
                }
                is_has_draw_lowest = true;
            }
        }

        /// <summary>
        /// 获取当前十字线的数据索引序列
        /// </summary>
        /// <param name="is_mouse_over">是否是鼠标划过</param>
        /// <returns></returns>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            // The crosshair works on the main series' points. Each point becomes a date/close
            // pair, and the main series' stick width and interval are passed along for
            // positioning.
            var unit_navs = ((parent_canvas.main_series.series_data as candle_series_data).points);

            var date_vaule_points = new List<date_to_value_point>();

            foreach (var unit_nav in unit_navs)
            {
                var point = new date_to_value_point(unit_nav.date_time, unit_nav.close);
                date_vaule_points.Add(point);
            }

            return move_candle_series_crosee_line_with_offset(offset, date_vaule_points, (parent_canvas.main_series.series_data as candle_series_data).stick_width, (parent_canvas.main_series.series_data as candle_series_data).stick_interval, is_mouse_over, date_time);
        }

        /// <summary>
        /// 获取当前十字线的方向数据索引序列
        /// </summary>
        /// <param name="offest"></param>
        /// <param name="date_time"></param>
        /// <param name="value"></param>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            // With no main series data, or no points, the crosshair goes to the origin.
            if (parent_canvas.main_series.series_data == null)
            {
                return new Point(0, 0);
            }
            var unit_navs = ((parent_canvas.main_series.series_data as candle_series_data).points);
            var date_vaule_points = new List<date_to_value_point>();
            foreach (var unit_nav in unit_navs)
            {
                var point = new date_to_value_point(unit_nav.date_time, unit_nav.close);
                date_vaule_points.Add(point);
            }

            if (date_vaule_points.Count == 0)
            {
                return new Point(0, 0);
            }

            // Finds the slot of the current crosshair date, searching the whole list.
            int cur_index = TimeIndexSearch(date_vaule_points, 0, date_vaule_points.Count - 1, date_time);
            int next_index = 0;
            // Offsets -1 and 1 step one candle; -1000 and 1000 jump to the first and last candle.
            // Any other offset leaves the target index at 0.
            if (offest == -1)
            {
                next_index = cur_index - 1;
            }
            else if (offest == 1)
            {
                next_index = cur_index + 1;
            }
            else if (offest == -1000)
            {
                next_index = 0;
            }
            else if (offest == 1000)
            {
                next_index = date_vaule_points.Count - 1;
            }


            // The target is clamped into the list, so stepping past either end stays on the end
            // candle.
            if (next_index < 0)
            {
                next_index = 0;
            }
            if (next_index > date_vaule_points.Count - 1)
            {
                next_index = date_vaule_points.Count - 1;
            }

            // The returned point is the drawing position of that candle's close, and value is set
            // to the same close for the caller.
            Point new_point = point_to_candle_crosee_line_drawing_point(next_index, date_vaule_points[next_index].value, (parent_canvas.main_series.series_data as candle_series_data).stick_width, (parent_canvas.main_series.series_data as candle_series_data).stick_interval);
            value = date_vaule_points[next_index].value;
            return new_point;
        }

        #endregion
    };
}
