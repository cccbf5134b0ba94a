/*
 * Maps numbers to positions along a chart axis and back, formats the tick labels, and draws them.
 * numeric_axis treats its ranges list as segments laid end to end, and value_to_ratio and
 * ratio_to_value convert between a value and a 0..1 fraction of their combined span. show_type
 * changes the value space: the percent kinds hold fractional change from _base_value_for_percent_y
 * and the log kind holds log10 of the price, so get_price, ratio_to_price and price_to_ratio
 * convert to and from prices. plot_to_dc adds up tick ratios, turns each into a value and a label,
 * colours it against base_value and places it. Theme colour events refresh the cached brushes.
 */
namespace Module.Charting
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Linq;
    using Weldalio.Sdk;
    using Weldalio.UI;

    /// <summary>
    /// A weak listener for theme colour changes, so the cached brushes below follow the current
    /// theme.
    /// </summary>
    public class numeric_axis : continous_axis<double>, System.Windows.IWeakEventListener
    {
        public bool if_need_thinck_grid_line;
        public bool show_unit;
        /// <summary>
        /// Selects the value space and the label format in nearly every method below.
        /// </summary>
        public Weldalio.Sdk.axis_type show_type;
        public LabelMode set_lable_mode = LabelMode.DEFAULT;
        public bool IsMiniApp = false;

        public bool show_base_zero = true;
        public bool show_last_label = true;
        /// <summary>
        /// NaN until set; value_to_ratio overwrites it whenever it is given a non-NaN base. A
        /// percent value v stands for the price base * (1 + v), so base 10 and v 0.05 give 10.5.
        /// </summary>
        public double _base_value_for_percent_y = double.NaN;

        /// <summary>
        /// Cached here and refreshed by ReceiveWeakEvent.
        /// </summary>
        Brush rise_brush = QuickBrushes.DataRise;
        Brush fall_brush = QuickBrushes.DataFall;
        Brush base_brush = QuickBrushes.DataAxisLabel;
        Brush plain_brush = Theme.ResourceBrush("Brush.Text");
        double ChartFontSize = Theme.SmallestFontSize;

        /// <summary>
        /// When not NaN, replaces the single range's max in ratio_to_value and get_unit.
        /// </summary>
        public double _auction_max = double.NaN;
        /// <summary>
        /// Used by on_label_convert and by the log-axis tick labels.
        /// </summary>
        public string format_string = "F2";
        // 单位转换系数
        public double unit_scale = 1; //扩展单位转换

        public numeric_axis()
        {
            // Registered in the constructor, so every instance receives theme events from creation
            // on.
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }

        /// <summary>
        /// Re-reads the four brushes whatever the manager or event, and returns true to report the
        /// event as handled.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            rise_brush = QuickBrushes.DataRise;
            fall_brush = QuickBrushes.DataFall;
            base_brush = QuickBrushes.DataAxisLabel;
            plain_brush = Theme.ResourceBrush("Brush.Text");
            return true;
        }

        /// <summary>
        /// Turns a value-space number back into a price. For percent kinds, 0.05 with base 10 gives
        /// 10.5. For the log kind, 2 gives 100.
        /// </summary>
        public double get_price(double value) {
            if (show_type == axis_type.百分比轴 || show_type == axis_type.价格占比轴) {
                return value * _base_value_for_percent_y + _base_value_for_percent_y;
            } else if (show_type == axis_type.对数轴)
            {
                return Math.Pow(10, value);
            }
            return value;
        }

        /// <summary>
        /// For the percent kinds only ranges[0] is used. With base 10, price 11 becomes 0.1, and in
        /// a range of -0.2..0.2 that gives (0.1 + 0.2) / 0.4 = 0.75. It returns 0 while no base is
        /// known. Passing a base also stores it.
        /// </summary>
        public override double value_to_ratio(double value, double base_value_for_percent_y = double.NaN) {
            if (show_type == axis_type.百分比轴 || show_type == axis_type.价格占比轴)
            {
                if (double.IsNaN(this._base_value_for_percent_y) && double.IsNaN(base_value_for_percent_y))
                {
                    // 尚未设置基准值
                    return 0;
                }
                if (!double.IsNaN(base_value_for_percent_y))
                {
                    this._base_value_for_percent_y = base_value_for_percent_y;
                }
                return (((value - this._base_value_for_percent_y)/this._base_value_for_percent_y) - this.ranges[0].min) / (this.ranges[0].max - this.ranges[0].min);
            }
            else if (show_type == axis_type.对数轴)
            {
                // Log-axis ranges are held in log10 space, so the price is converted before the
                // segment walk.
                value = Math.Log10(value);
            }
            double total_range = 0;
            double vr = 0;
            int range_index = 0;
            // Segments are laid end to end. With [0,10] and [20,30], value 25 misses the first
            // segment, so total_range becomes 10. The second gives vr = 25 - 20 + 10 = 15, and 15
            // / 20 = 0.75. Values below the first min or inside a gap leave vr at 0. Values above
            // the last max clamp to 1.
            foreach (var range in ranges)
            {
                var min = range.min;
                var max = range.max;
                // Bounds are inclusive. The loop does not stop at a match, so where two segments
                // share a bound the later one sets vr.
                if (value >= min && value <= max)
                {
                    vr = value - min + total_range;
                }
                else if (range_index == ranges.Count - 1 && value > max)
                {
                    // 数字轴上下限数值较小,如0.00001~0.00002. 数值超过最大边界
                    vr = max - min + total_range;
                }
                total_range += max - min;
                ++range_index;
            }

            return vr / total_range;
        }

        /// <summary>
        /// Uses fewer decimals as the value grows: 150.26 gives "150.3" and 5.5 gives "5.500".
        /// Values of 1000 or more fall through to F0, and so do values below 1, negatives included.
        /// </summary>
        private string index_vaule_text(double value)
        {
            if (double.IsNaN(value))
            {
                return string.Empty;
            }
            var format_str = "F0";

            if (value < 1000)
            {
                if (value >= 100)
                {
                    format_str = "F1";
                }
                else if (value >= 10)
                {
                    format_str = "F2";
                }
                else if (value >= 1)
                {
                    format_str = "F3";
                }
            }
           
            var lable = value.ToString(format_str);
            return lable;
        }
        /// <summary>
        /// Each show_type has its own label format. For 涨跌幅轴, 0.123 becomes "12.3%". With
        /// is_only_show_price set, the percent and log kinds skip their own format and fall through
        /// to the generic path below.
        /// </summary>
        public override string value_to_text(double value, bool is_only_show_price = false)
        {
            if (show_type == axis_type.指数轴)
            {
                return this.index_vaule_text(value);
            }
            else if (show_type == axis_type.涨跌幅轴)
            {
                return (value * 100).ToString("F1") + "%";
            }
            else if (this.show_type == axis_type.百分比轴 || this.show_type == axis_type.价格占比轴)
            {
                if (!is_only_show_price)
                {
                    return (value * 100).ToString("F2") + "%";
                }
            } 
            //对数轴需要特殊情况
            else if (this.show_type == axis_type.对数轴)
            {
                //坐标轴需要显示的值
                if (!is_only_show_price)
                {
                    return Math.Pow(10, value).ToString(this.format_string);
                }
            }
            // get_unit returns 0 unless there is a single range and show_unit is set. When the
            // unit is above 1, the value is divided and shown with F2, so 250000 with unit 10000
            // and unit_scale 1 gives "25.00". Otherwise F0 is used with units, or format_string
            // without.
            double unit = get_unit();
            string lable_value;
            lable_value = show_unit ? on_label_convert(unit > 1 ? value / unit : value, unit > 1 ? "F2" : "F0") : on_label_convert(value);

            // Labels longer than 8 characters lose their fractional part, so "123456.78" (9 chars)
            // becomes "123456".
            if (lable_value.Length > 8)
            {
                var index = lable_value.IndexOf(".");
                if (index > 0)
                {
                    lable_value = lable_value.Substring(0, index);
                }
            }

            return lable_value;
        }

        /// <summary>
        /// Inverse of the segment walk in value_to_ratio. It works in value space and does no
        /// percent or log conversion. A single range interpolates linearly, so min 0, max 10 and
        /// ratio 0.3 give 3, with auction_max used as the max when it is set.
        /// </summary>
        public override double ratio_to_value(double ratio)
        {
            if (ranges.Count == 0) return 0;
            if (ranges.Count == 1)
            {
                // 单区段, 直接插值
                var range = ranges.First();
                var max = range.max;
                if(!double.IsNaN(this.auction_max))
                {
                    max = this.auction_max;
                }
                return range.min + (max - range.min) * ratio;
            }

            var _min = ranges[0].min;
            var _max = ranges[ranges.Count - 1].max;
            // Ratios within 0.0001 of 0 or 1 snap to the outer bounds of all segments.
            if (ratio < 0.0001 && ratio > -0.0001) return _min;
            if (ratio < 1.0001 && ratio > 0.9999) return _max;
            var total_range = 0.0;
            var range_list = new List<double>();
            foreach (var range in ranges)
            {
                var min = range.min;
                var range_value = range.max - min;
                total_range += range_value;
                range_list.Add(range_value);
            }
            double vr = 0;
            double sr = 0;
            double ratio_now = 0d;
            int count = 0;
            int range_index = 0;
            // Finds the segment whose share contains the ratio, then subtracts the lengths of the
            // earlier segments from total_range * ratio. With [0,10], [20,30] and ratio 0.75, the
            // total is 20, 0.75 falls in (0.5, 1], 15 - 10 = 5, and the result is 20 + 5 = 25. A
            // ratio that falls in no segment returns 0.
            foreach (var range_value in range_list)
            {
                double _ratio = range_value / total_range;
                ratio_now = sr + _ratio;
                if (ratio > sr && ratio <= ratio_now)
                {
                    double _value_radio = total_range * ratio;
                    // count equals the number of segments before the matching one.
                    for (; count > 0; count--)
                    {
                        _value_radio -= range_list[count - 1];
                    }
                    return ranges[range_index].min + _value_radio;
                }
                sr += _ratio;
                ++count;
                ++range_index;
            }

            return vr;
        }
        /// <summary>
        /// Converts the value-space result back to a price: (v + 1) * base for the percent kinds,
        /// and 10^v for the log kind.
        /// </summary>
        public double ratio_to_price(double ratio)
        {
            if (this.show_type == axis_type.百分比轴 || this.show_type == axis_type.价格占比轴)
            {
                return (this.ratio_to_value(ratio) + 1) * this._base_value_for_percent_y;
            }
            else if (show_type == axis_type.对数轴)
            {
                return Math.Pow(10, ratio_to_value(ratio));
            }
            return ratio_to_value(ratio);
        }
        /// <summary>
        /// Passes the stored base, so the stored base never changes here. For the percent kinds it
        /// returns 0 while that base is NaN.
        /// </summary>
        public double price_to_ratio(double price)
        {
            return this.value_to_ratio(price, this._base_value_for_percent_y);
        }

        /// <summary>
        /// Chooses the divisor for large labels: 0 when the label has no unit, otherwise 1, 10000
        /// or 100000000 against thresholds scaled by unit_scale. A max of 50000 with unit_scale 1
        /// gives 10000. Both comparisons are strict.
        /// </summary>
        private double get_unit()
        {
            double lable_unit = 0;
            if (ranges.Count == 1 && show_unit)
            {
                lable_unit = 1;
                var max = ranges.First().max;
                if (!double.IsNaN(this.auction_max))
                {
                    max = this.auction_max;
                }
                if (max > 100000000 * unit_scale) //原100000000   万亿时处理 1000000000000 可以被除尽，显示 1万 ... 
                {
                    lable_unit = 100000000;
                }
                else if (max > 10000 * unit_scale) //原10000
                {
                    lable_unit = 10000;
                }
            }
            return lable_unit;
        }

        public double auction_max
        {
            set
            {
                _auction_max = value;
            }
            get
            {
                return _auction_max;
            }
        }

        /// <summary>
        /// ratios are step sizes from the bottom. Their running sum is each tick's position, and
        /// index counts ticks from 1.
        /// </summary>
        public override void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<double> ratios)
        {
            double total = 0;
            if (ranges.Count == 0) return;
            if (double.IsNaN(ranges[0].max) || double.IsNaN(ranges[0].min)) return;

            bool is_base_value_unit_plot = true;
            double sub_top = 0;
            short _total_1 = 0;
            short index = 0;
            foreach (var ratio in ratios)
            {
                total += ratio;
                ++index;

                // When the base zero is hidden and units are off, only the first tick is skipped,
                // because the flag is cleared there.
                if (is_base_value_unit_plot && show_base_zero == false && show_unit == false)
                {
                    is_base_value_unit_plot = false;
                    continue;
                }
                else if (show_last_label == false)
                {
                    // Once the running total reaches the top, the remaining labels are dropped.
                    if (total >= 0.9999)
                    {
                        continue;
                    }
                }
                Point point = new Point();
                var unit = get_unit();
                if (position == axis_position.left || position == axis_position.right)
                {
                    // On a left axis the anchor sits 4px inside the right edge so text can end
                    // there. On a right axis it sits 5px inside the left edge.
                    point.X = position == axis_position.left ? relative_rect.Right - 4 : relative_rect.Left + 5;
                    // Ratio 0 is the bottom, so Y is flipped.
                    point.Y = relative_rect.Height * (1 - total) + relative_rect.Top;
                    // Y shrinks as ticks go up, so a tick less than 24px above the last kept one
                    // is skipped. The exception is when only one has been kept and this is the
                    // second-to-last tick.
                    if (sub_top > 0 && (sub_top - point.Y) < 24)
                    {
                        if ((_total_1 == 1 && index == ratios.Count - 1))
                        {

                        }
                        else
                        {
                            continue;
                        }
                    }
                    // Counts the ticks that passed the spacing check. sub_top keeps this Y for the
                    // next comparison.
                    _total_1++;
                    sub_top = point.Y;
                    // The label value is in value space, so percent ticks are fractions and are
                    // compared with base_value in that space.
                    var lable_value = this.ratio_to_value(total);
                    var lable = this.value_to_text(lable_value);
                    
                    Brush text_brush = QuickBrushes.DataAxisLabel;
                    FormattedText text = null;
                    // Values more than 1e-6 above base_value use the rise colour and those below
                    // use the fall colour. With units shown, StaticText replaces both. A negative
                    // base_value makes every label use the rise brush.
                    if (base_value >= 0) {
                        if (lable_value - base_value > 0.000001) {
                            // 显示为涨颜色
                            text = Misc.make_formatted_text(lable, show_unit ? QuickBrushes.StaticText : rise_brush, ChartFontSize);
                        } else if (lable_value - base_value < -0.000001) {
                            // 显示跌颜色
                            text = Misc.make_formatted_text(lable, show_unit ? QuickBrushes.StaticText : fall_brush, ChartFontSize);
                            // On the log axis with base_value 0, labels below the base use the
                            // rise brush as well.
                            if (show_type == Weldalio.Sdk.axis_type.对数轴) {
                                if (base_value == 0) {
                                    // 对数图等于0时显示为涨颜色
                                    text = Misc.make_formatted_text(lable, show_unit ? QuickBrushes.StaticText : rise_brush, ChartFontSize);
                                }
                            }
                        } else {
                            // At the base tick with units shown, the unit name is drawn in place
                            // of the number. When the unit is 1 or 0 there is no name, so nothing
                            // is drawn.
                            if (show_unit) {
                                if (unit <= 1) {
                                    // 单位为空时, 不需要显示任何东西
                                    continue;
                                }
                                else {
                                    // 单位文字
                                    text = Misc.make_formatted_text(unit == 10000 ? "万" : "亿",
                                        QuickBrushes.StaticText, ChartFontSize);
                                }
                            }
                            else {
                            text = Misc.make_formatted_text(lable, text_brush, ChartFontSize);
                            }
                        }
                    }
                    else {
                        text = Misc.make_formatted_text(lable, rise_brush, ChartFontSize);
                    }

                    //设置Text位置
                    Point text_point = new Point();
                    if (position == axis_position.left)
                    {
                        // Outside the mini app, text is right-aligned to the anchor and centred
                        // vertically on the tick.
                        if (!IsMiniApp)
                        {
                            text_point = new Point(point.X - text.Width, point.Y - text.Height / 2);
                        }
                        else
                        {
                            // 小程序 - 左边刻度显示
                            // 最大值显示文本距离顶部最小间距
                            double top = point.Y;
                            // Top tick text hangs below its line and the first tick's text sits
                            // above it, so neither leaves the rect. Other ticks are centred.
                            if(index == ratios.Count)
                                top = point.Y;
                            // 最小值文本到底部间距
                            else if(index == 1)
                                top = point.Y - text.Height;
                            else
                                top = point.Y - text.Height / 2;
                            text_point = new Point(relative_rect.Left + 2, top);
                        }
                    }
                    else
                    {
                        if (!IsMiniApp)
                        {
                            text_point = new Point(point.X, point.Y - text.Height / 2);
                        }
                        else
                        {
                            // The second tick gets no label on the right side. Text is
                            // right-aligned 1px from the edge, sits below the line on the top tick
                            // and above it on all others.
                            if (index == 2) // 小程序右边刻度显示P3.
                                continue;
                            // 小程序 - 右边刻度显示
                            // 最大值文本距离顶部边距
                            // 最小值文本距离底部边距。
                            var point_y = index == ratios.Count ? point.Y : point.Y - text.Height;
                            text_point = new Point(relative_rect.Right - text.Width - 1, point_y);
                        }
                    }

                    // In DEFAULT mode, text within one text height of relative_rect.Height is
                    // pulled up to end at that height, and text with a negative Y is pushed to 0.
                    if (set_lable_mode == LabelMode.DEFAULT)
                    {
                        if (Math.Abs(relative_rect.Height - text_point.Y) < text.Height)
                        {
                            dc.DrawText(text, new Point(text_point.X, relative_rect.Height - text.Height));
                        }
                        else if (text_point.Y < 0)
                        {
                            dc.DrawText(text, new Point(text_point.X, 0));
                        }
                        else
                        {
                            dc.DrawText(text, text_point);
                        }
                    }
                    else
                    {
                        dc.DrawText(text, text_point);
                    }
                }
            }
        }
        /// <summary>
        /// Divides by unit_scale before formatting, so 2500 with unit_scale 1000 and F2 gives
        /// "2.50". NaN gives an empty string.
        /// </summary>
        public override string on_label_convert(double scale)
        {
            if (double.IsNaN(scale))
            {
                return string.Empty;
            }
            return (scale / unit_scale).ToString(this.format_string);
        }

        /// <summary>
        /// Same as above with a caller-chosen format, used by value_to_text when units are shown.
        /// </summary>
        public string on_label_convert(double scale, string _format_string) {
            if (double.IsNaN(scale))
            {
                return string.Empty;
            }
            return (scale / unit_scale).ToString(_format_string);
        }

        /// <summary>
        /// No ranges, or a single [0,0] range, counts as empty.
        /// </summary>
        public bool is_ranges_empty()
        {
            if (this.ranges.Count <= 0 || (this.ranges.Count == 1 && this.ranges[0].max == 0 && this.ranges[0].min == 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks only ranges[0]. For the percent kinds with a non-negative base, the price is
        /// first turned into fractional change. With a NaN base the test fails, so the raw price is
        /// compared.
        /// </summary>
        public bool is_in_range(double price)
        {
            if (this.ranges == null || this.ranges.Count <= 0)
            {
                return false;
            }

            if (this._base_value_for_percent_y >= 0 && (this.show_type == axis_type.百分比轴 || this.show_type == axis_type.价格占比轴))
            {
                // Maps the ratio back into ranges[0]'s space. With base 10, price 11 and a range
                // of -0.2..0.2, 0.75 * 0.4 - 0.2 = 0.1, which is in range. A miss falls through to
                // the same comparison below.
                price = this.value_to_ratio(price, this._base_value_for_percent_y);
                price = price * (this.ranges[0].max - this.ranges[0].min) + this.ranges[0].min;
                if (price >= this.ranges[0].min && price <= this.ranges[0].max)
                {
                    return true;
                }
            }
            else if (show_type == axis_type.对数轴)
            {
                price = Math.Log10(price);
            }
            if (price >= this.ranges[0].min && price <= this.ranges[0].max)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads only the first segment, so with several segments this is not the overall top.
        /// </summary>
        public double get_max_value()
        {
            return this.ranges[0].max;
        }

        /// <summary>
        /// Reads only the first segment, like get_max_value.
        /// </summary>
        public double get_min_value()
        {
            return this.ranges[0].min;
        }
    }

    /// <summary>
    /// One segment's bounds, stored as given. The axis code reads min as the lower end and max as
    /// the upper end.
    /// </summary>
    public class axis_range<scale_type>
    {
        public axis_range(scale_type minimum, scale_type maximum)
        {
            min = minimum;
            max = maximum;
        }

        public scale_type min { get; set; }
        public scale_type max { get; set; }
    }
}
