/*
 * Maps numeric chart values to and from fractions of the axis length, and draws the tick labels of
 * a vertical value axis. Values are held in axis units that depend on show_type: plain prices,
 * fractional change from _base_value_for_percent_y, or base-10 logarithms. get_price,
 * ratio_to_price and price_to_ratio convert between prices and those units. The inherited ranges
 * list holds one or more segments laid end to end, and value_to_ratio and ratio_to_value invert
 * each other across them. plot_to_dc sums the tick ratios it is given, turns each sum back into a
 * value, and formats it through value_to_text and on_label_convert before choosing a colour and
 * position.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Theme = Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    public class numeric_axis: continous_axis<double>
    {
        /// <summary>
        /// Enables unit scaling of labels through get_unit and turns every non-base value label
        /// grey in plot_to_dc.
        /// </summary>
        public bool show_unit;
        public AxisYType show_type;
        /// <summary>
        /// When false, the first tick loses its label unless show_unit is set, and unitless
        /// base-value labels are skipped outside PercentageWithLargeLabel.
        /// </summary>
        public bool show_base_zero = true;
        /// <summary>
        /// When false, plot_to_dc drops any tick whose summed ratio reaches 0.9999.
        /// </summary>
        public bool show_last_label = true;
        /// <summary>
        /// Reference price for the percentage modes. It stays NaN until it is set directly or
        /// through the second argument of value_to_ratio, which overwrites it.
        /// </summary>
        public double _base_value_for_percent_y = double.NaN;
        public bool if_need_thick_grid_line { get; set; }


        public LabelMode set_lable_mode = LabelMode.auto;
        public bool IsMiniApp = false;
        /// <summary>
        /// Theme brush keys for labels above and below base_value.
        /// </summary>
        public string RiseBrushkey = BrushKeys.DataRise;
        public string FallBrushkey = BrushKeys.DataFall;
        double ChartFontSize = Theme.Fonts.Smaller;
        /// <summary>
        /// When not NaN, _auction_max and _auction_min replace the single range's upper and lower
        /// bound in ratio_to_value. auction_max also replaces the magnitude that get_unit measures.
        /// </summary>
        public double _auction_max = double.NaN;
		public double _auction_min = double.NaN;
        /// <summary>
        /// Selects the branch in on_label_convert: "P2" for percentages, an "F" format for capped
        /// decimals, and anything else passed straight to ToString.
        /// </summary>
        public string format_string = "F2";
        /// <summary>
        /// Every label is divided by this in on_label_convert, and it also multiplies the
        /// thresholds that get_unit compares against.
        /// </summary>
        public double unit_scale = 1;


        public numeric_axis() { }

        public bool DoThemeColorChanged()
        {
            return true;
        }

        /// <summary>
        /// Turns an axis value back into a price. In the percentage modes, 0.05 with base 20 gives
        /// 21. In log mode, 2 gives 100. Otherwise the value passes through unchanged.
        /// </summary>
        public double get_price(double value)
        {
            if (show_type == AxisYType.DeltaRateWithBase || show_type == AxisYType.PercentageWithBase)
            {
                return value * _base_value_for_percent_y + _base_value_for_percent_y;
            }
            else if (show_type == AxisYType.LogScalePercent)
            {
                return System.Math.Pow(10, value);
            }
            return value;
        }
        

        public override double value_to_ratio(double value, double base_value_for_percent_y = double.NaN)
        {

            // The percentage modes use only the first range. With base 10, value 11 is a 0.1
            // change, and a range of -0.2 to 0.2 places it at (0.1 + 0.2) / 0.4 = 0.75. With no
            // base known at all, the result is 0.
            if ((show_type == AxisYType.DeltaRateWithBase || show_type == AxisYType.PercentageWithBase))
            {
                if (double.IsNaN(_base_value_for_percent_y) && double.IsNaN(base_value_for_percent_y))
                {
                    return 0;
                }
                if (!double.IsNaN(base_value_for_percent_y))
                {
                    _base_value_for_percent_y = base_value_for_percent_y;
                }
                return ((value - _base_value_for_percent_y) / _base_value_for_percent_y - ranges[0].min) / (ranges[0].max - ranges[0].min);
            }
            else if (show_type == AxisYType.LogScalePercent)
            {
                // In log mode the range bounds are base-10 logarithms, so the value is converted
                // before the search.
                value = System.Math.Log10(value);
            }
            // Segments are laid end to end: sum grows by each span, and real_part is the offset
            // into the whole stack. With ranges 0–10 and 20–30, value 25 gives 25 - 20 + 10 = 15
            // over 20, so 0.75. A value above the last range is clamped to its top, and a value
            // that no segment contains leaves real_part at 0.
            double sum = 0;
            double real_part = 0;
            int index = 0;
            foreach (axis_range<double> range in ranges)
            {
                double from = range.min;
                double to = range.max;
                if (value >= from && value <= to)
                {
                    real_part = value - from + sum;
                }
                else if (index == ranges.Count - 1 && value > to)
                {
                    real_part = to - from + sum;
                }
                sum += to - from;
                ++index;
            }
            return real_part / sum;
        }

        /// <summary>
        /// Uses fewer decimals as the value grows: 1000 and above F0, 100 to 999 F1, 10 to 99 F2,
        /// and 1 to 9 F3. Values below 1, including negatives, stay at F0. NaN gives an empty
        /// string.
        /// </summary>
        string index_vaule_text(double value)
        {
            if (double.IsNaN(value))
            {
                return string.Empty;
            }
            string text = "F0";
            if (value < 1000)
            {
                if (value >= 100)
                {
                    text = "F1";
                }
                else if (value >= 10)
                {
                    text = "F2";
                }
                else if (value >= 1)
                {
                    text = "F3";
                }
            }
            return value.ToString(text);
        }
        
        /// <summary>
        /// Checks run in order: index points, rate of rise, the percentage modes and log mode
        /// return early. The percentage and log modes fall through to the price formatting below
        /// only when is_only_show_price is set.
        /// </summary>
        public override string value_to_text(double value, bool is_only_show_price = false)
        {
            if (show_type == AxisYType.IndexPoint)
            {
                return index_vaule_text(value);
            }

            if (show_type == AxisYType.RateOfRise)
            {
                // A rate of rise of 0.0523 becomes "5.2%".
                return (value * 100).ToString("F1") + "%";
            }
            else if (show_type == AxisYType.DeltaRateWithBase || show_type == AxisYType.PercentageWithBase || show_type == AxisYType.PercentageWithoutLabel)
            {
                if (!is_only_show_price)
                    return (value * 100).ToString("F2") + "%";
            }
            if (show_type == AxisYType.LogScalePercent)
            {
                if (!is_only_show_price)
                    return System.Math.Pow(10, value).ToString(format_string);
            }
            // get_unit returns 0 unless there is a single range and show_unit is set, so the value
            // is only divided for the 10,000 and 100,000,000 units.
            double unit = get_unit();
            string ret;
            if (show_type == AxisYType.PercentageWithLargeLabel)
            {
                string computed_text = show_unit ? on_label_convert((unit > 1) ? value / unit : value, format_string) : on_label_convert(value);
                // Long labels without a percent sign lose their decimals: "123456.78" has nine
                // characters and becomes "123456".
                if (computed_text.Length > 8 && !computed_text.EndsWith("%"))
                {
                    int index = computed_text.IndexOf(".");
                    if (index > 0)
                    {
                        computed_text = computed_text.Substring(0, index);
                    }
                }
                return computed_text;
            }
            else
            {
                // Residues within one millionth of zero are formatted as zero.
                if (IsZero(value))
                {
                    value = 0;
                }
                // When a unit above 1 applies, the quotient keeps two decimals. With a unit of 1
                // or less, it is shown without decimals.
                ret = show_unit ? on_label_convert((unit > 1) ? value / unit : value, (unit > 1) ? "F2" : "F0") : on_label_convert(value);
                if (ret.Length > 8 && !ret.EndsWith("%"))
                {
                    int index = ret.IndexOf(".");
                    if (index > 0)
                    {
                        ret = ret.Substring(0, index);
                    }
                }

            }
            return ret;
        }

        private bool IsZero(double value)
        {
            return value > -0.000001 && value < 0.000001;
        }
        

        /// <summary>
        /// With one range, the ratio maps linearly between the bounds, each replaced by its auction
        /// value when set: range 10 to 20 at ratio 0.25 gives 12.5. The local min_value holds the
        /// upper bound.
        /// </summary>
        public override double ratio_to_value(double ratio)
        {
            if (ranges.Count == 0)
            {
                return 0;
            }
            else if (ranges.Count == 1)
            {
                var range = ranges.First();
                double min_value = range.max;
                if (!double.IsNaN(auction_max))
                {
                    min_value = auction_max;
                }
                
			    if (!double.IsNaN(_auction_min))
			    {
				    return _auction_min + (min_value - _auction_min) * ratio; 
			    }
                else
                {
                    return range.min + (min_value - range.min) * ratio;
                }
            }

            double min = ranges[0].min;
            double max = ranges[ranges.Count - 1].max;

            // Ratios within 0.0001 of either end snap to the outer bound of the first or last
            // range.
            if (ratio < 0.0001 && ratio > -0.0001)
                return min;
            if (ratio < 1.0001 && ratio > 0.9999)
                return max;

            double sum = 0;
            List<double> fixed_ranges = new List<double>();
            // 求总弹性
            foreach (var range in ranges)
            {
                var range_size = range.max - range.min;
                sum += range_size;
                fixed_ranges.Add(range_size);
            }

            // Walks the segments, keeping accumulate as the fraction of the axis before the
            // current one. In the matching segment, sum × ratio is the offset into the stack, and
            // subtracting the spans of the temp_count earlier segments leaves the offset inside
            // that segment. With ranges 0–10 and 20–30, ratio 0.75 gives 15, minus 10 is 5, so 20
            // + 5 = 25, the inverse of value_to_ratio. A ratio that matches no segment returns
            // no_touch, which is 0.
            double no_touch = 0;
            double accumulate = 0;
            double current = 0;
            int temp_count = 0;
            int range_index = 0;
            foreach (var range in fixed_ranges)
            {
                // 计算这个区间动态点的比例
                var scale = range / sum;
                current = accumulate + scale;
                // 找出在当前区间的比例, 计算出差值
                if (ratio > accumulate && ratio <= current)
                {
                    double temp_ratio = sum * ratio;
                    while (temp_count-- > 0)
                    {
                        // 除去当前区间前所有区间的大小
                        temp_ratio -= fixed_ranges[temp_count];
                    }
                    return ranges[range_index].min + temp_ratio;
                }
                accumulate += scale;
                ++temp_count;
                ++range_index;
            }
            return no_touch;
        }

        /// <summary>
        /// Applies the inverse of the percentage or log transform to ratio_to_value. Together with
        /// price_to_ratio, it converts between axis fractions and real prices.
        /// </summary>
        public double ratio_to_price(double ratio)
        {
            if (show_type == AxisYType.DeltaRateWithBase || show_type == AxisYType.PercentageWithBase)
                return (ratio_to_value(ratio)+1) * _base_value_for_percent_y;
            else if (show_type == AxisYType.LogScalePercent)
                return System.Math.Pow(10, ratio_to_value(ratio));
            return ratio_to_value(ratio);
        }

        public double price_to_ratio(double price)
        {
            // Passing the stored base leaves it unchanged while still satisfying the percentage
            // branch of value_to_ratio.
            return value_to_ratio(price, this._base_value_for_percent_y);
        }

        /// <summary>
        /// Chooses the unit divisor from the bound of larger magnitude, or from auction_max when
        /// set. With unit_scale 1, 50,000 gives 10,000 and 200,000,000 gives 100,000,000, while
        /// anything up to 10,000 keeps 1. When the larger-magnitude bound is negative, the negated
        /// minimum is measured instead.
        /// </summary>
        double get_unit()
		{
			double unit = 0;
			if (ranges.Count == 1 && show_unit)
			{
				unit = 1;
                var range = ranges.First();
                double abs_max = (System.Math.Abs(range.max) > System.Math.Abs(range.min)) ? range.max : range.min;
                if (abs_max < 0)
                {
                    abs_max = -range.min;
                   
					if (!double.IsNaN(auction_max))
					{
						abs_max = auction_max;
					}
                
                    if (abs_max > 100000000 * unit_scale)
                        unit = 100000000;
                    else if (abs_max > 10000 * unit_scale)
                        unit = 10000;
                }
                else
                {
                  
					if (!double.IsNaN(auction_max))
					{
						abs_max = auction_max;
					}
                
                    if (abs_max > 100000000 * unit_scale)
                        unit = 100000000;
                    else if (abs_max > 10000 * unit_scale)
                        unit = 10000;
                }
			}
			return unit;
        }
        public double auction_max
        {
            get => _auction_max;
            set
            {
                _auction_max = value;
            }
        }
        /// <summary>
        /// Draws one label per tick. ratios holds increments, so their running sum gives each
        /// tick's position from the bottom. Nothing is drawn when there are no ranges, or when the
        /// first range has a NaN bound or a maximum at a double extreme.
        /// </summary>
        public override void plot_to_dc(DrawingContext dc, Rect relative_rect,
            axis_position position, List<double> ratios)
        {
            double ratio = 0;
            if (ranges.Count == 0)
            {
                return;
            }
            if (double.IsNaN(ranges[0].max) || double.IsNaN(ranges[0].min) ||
                double.MaxValue == ranges[0].max || double.MinValue == ranges[0].max)
                return;
            bool check_base_value = true;
            double check = 0;
            short index = 0;
            short yi = 0;
            foreach (double the_ratio in ratios)
            {
                ratio += the_ratio;
                yi++;
                // With neither show_base_zero nor show_unit set, the first tick gets no label.
                if (check_base_value && !show_base_zero && !show_unit)
                {
                    check_base_value = false;
                    continue;
                }
                else if (!show_last_label && ratio >= 0.9999)
                    continue;
                string text;
                FormattedText formatted_text = null;
                Point point = new Point();
                double unit = get_unit();
                
                if (position == axis_position.left || position == axis_position.right)
                {
                    
                    if (position == axis_position.left)
                        point.X = relative_rect.Right - 4;
                    else
                        point.X = relative_rect.Left + 5;
                    // Ratio 0 is the bottom edge, so a rectangle with top 0 and height 200 puts
                    // ratio 0.25 at y 150.
                    point.Y = relative_rect.Height * (1 - ratio) + relative_rect.Top;
                    
                    // check holds the y of the previous tick that passed this test. A tick less
                    // than 24 pixels above it is skipped, except the second-to-last tick when
                    // exactly one tick has passed so far.
                    if (check > 0 && check - point.Y < 24)
                    {
                        if(index != 1 || yi != ratios.Count - 1)
                            continue;
                    }
                    index++;
                    check = point.Y;
                    var value = ratio_to_value(ratio);
                    if (double.IsNaN(value) || double.IsInfinity(value))
                    {
                        continue;
                    }
                    text = value_to_text(value);

                    // Values above base_value use the rise brush and values below it use the fall
                    // brush. Log mode with base 0 keeps the rise brush. With show_unit set, these
                    // labels are grey instead.
                    if (value - base_value > 0.000001)
                        formatted_text = Theme.Fonts.MakeFormattedText(text, show_unit ? Theme.Brushes[BrushKeys.Gray8] : Theme.Brushes[RiseBrushkey], ChartFontSize);
                    else if (value - base_value < -0.000001)
                    {
                        formatted_text = Theme.Fonts.MakeFormattedText(text, show_unit ? Theme.Brushes[BrushKeys.Gray8] : Theme.Brushes[FallBrushkey], ChartFontSize);
                        if (show_type == AxisYType.LogScalePercent && base_value == 0)
                            formatted_text = Theme.Fonts.MakeFormattedText(text, show_unit ? Theme.Brushes[BrushKeys.Gray8] : Theme.Brushes[RiseBrushkey], ChartFontSize);
                    }
                    else
                    {
                        // At the base value, a label with a unit above 1 shows the ten-thousand or
                        // hundred-million unit text in place of the number. Other base labels are
                        // grey, and they are skipped when show_base_zero is off outside
                        // PercentageWithLargeLabel.
                        if (show_unit)
                        {
                            if (unit <= 1) //没有单位的 走下面
                            {
                                if (show_type != AxisYType.PercentageWithLargeLabel && !show_base_zero)
                                    continue;
                                else
                                    formatted_text = Theme.Fonts.MakeFormattedText(text, Theme.Brushes[BrushKeys.Gray9], ChartFontSize);
                            }
                            else
                                formatted_text = Theme.Fonts.MakeFormattedText(unit == 10000 ? Theme.Languages.GetCurrentLanguageText("万", true) : Theme.Languages.GetCurrentLanguageText("亿", true), Theme.Brushes[BrushKeys.Gray8], ChartFontSize);
                        }
                        else
                            formatted_text = Theme.Fonts.MakeFormattedText(text, Theme.Brushes[BrushKeys.Gray9], ChartFontSize);

                    }
                    Point text_point = new Point();

                    // The normal layout right-aligns left labels against the axis edge and
                    // left-aligns right labels, both centred on the tick. In the mini layout the
                    // last tick's text hangs below its line, and the first tick on the left, or
                    // every other tick on the right, sits above it. The right side also drops the
                    // second tick.
                    if (position == axis_position.left)
                    {
                        if (!IsMiniApp)
                        {
                            text_point = new Point(point.X - formatted_text.Width, point.Y - formatted_text.Height / 2);
                        }
                        else
                        {
                            double text_y = yi == ratios.Count ? point.Y : yi == 1 ? point.Y - formatted_text.Height : point.Y - formatted_text.Height / 2;
                            text_point = new Point(relative_rect.Left + 2, text_y);
                        }
                    }
                    else
                    {
                        if (!IsMiniApp)
                        {
                            text_point = new Point(point.X, point.Y - formatted_text.Height / 2);
                        }
                        else
                        {
                            if (yi == 2)
                            {
                                continue;
                            }
                            double text_y = yi == ratios.Count ? point.Y : point.Y - formatted_text.Height;
                            text_point = new Point(relative_rect.Right - formatted_text.Width - 1, text_y);
                        }
                    }
                    // In auto mode, labels are kept inside the rectangle. One that lies within a
                    // text height of relative_rect.Height is moved up to end at that height, and
                    // one with a negative y is moved to 0.
                    if (set_lable_mode == LabelMode.auto)
                    {
                        if (System.Math.Abs(relative_rect.Height - text_point.Y) < formatted_text.Height)
                        {
                            dc.DrawText(formatted_text,
                                new Point(text_point.X, relative_rect.Height - formatted_text.Height));
                        }
                        else if (text_point.Y < 0)
                        {
                            dc.DrawText(formatted_text,
                                new Point(text_point.X, 0));
                        }
                        else
                            dc.DrawText(formatted_text, text_point);
                    }
                    else
                        dc.DrawText(formatted_text, text_point);
                }
            }
        }
        /// <summary>
        /// "P2" gives percentages whose decimals shrink as they grow: 0.5 becomes 50.00%, 12.345
        /// becomes 1234.5%, and 150 becomes 15000%. For F formats, the decimal count is capped so
        /// integer digits plus decimals stay at 6. With F2, 1234.5 keeps two decimals, 12345.6
        /// keeps one, and 100000 or more keeps none.
        /// </summary>
        public override string on_label_convert(double scale)
        {
            if (double.IsNaN(scale))
            {
                return string.Empty;
            }
            if (format_string == "P2")
            {
                double _scale = scale * 100 / unit_scale;
                if (System.Math.Abs(_scale) >= 10000)
                {
                    return _scale.ToString("F0") + "%";
                }
                else if (System.Math.Abs(_scale) >= 1000)
                {
                    return _scale.ToString("F1") + "%";
                }
                return _scale.ToString("F2") + "%";
            }
            else if (format_string.StartsWith("F"))
            {
                double _scale = scale / unit_scale;
                if (System.Math.Abs(_scale) >= 100000)
                {
                    return _scale.ToString("F0");
                }
                int default_count = 0;
                // "F2" becomes "02", which parses as 2. The length of the integer part's text,
                // sign included, sets the cap.
                int.TryParse(format_string.Replace("F", "0"), out default_count);
                int length = ((int)_scale).ToString().Length;
                return _scale.ToString(string.Format("F{0}", System.Math.Min(default_count, 6 - length)));
            }
            return (scale / unit_scale).ToString(format_string);
        }
        /// <summary>
        /// Divides by unit_scale, then applies the given format. value_to_text uses this overload
        /// for unit labels.
        /// </summary>
        public string on_label_convert(double scale, string _format_string)
        {
            if (double.IsNaN(scale))
            {
                return string.Empty;
            }
            return (scale / unit_scale).ToString(_format_string);
        }

        /// <summary>
        /// A single range of exactly 0 to 0 also counts as empty.
        /// </summary>
        public bool is_ranges_empty()
        {
            if (ranges.Count <= 0 ||
                (ranges.Count == 1 && ranges[0].max == 0 && ranges[0].min == 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first range is checked. In the percentage modes with a non-negative base, the
        /// price becomes a ratio and then a change value within that range before the bounds test;
        /// a NaN base skips that path. Log mode compares the base-10 logarithm. Any exception is
        /// logged and yields false.
        /// </summary>
        public bool is_in_range(double price)
        {
            if (ranges == null || ranges.Count <= 0)
                return false;
            try
            {
                if (_base_value_for_percent_y >= 0)
                    if (show_type == AxisYType.DeltaRateWithBase || show_type == AxisYType.PercentageWithBase)
                    {
                        price = value_to_ratio(price, this._base_value_for_percent_y);
                        price = price * (ranges[0].max - ranges[0].min) + ranges[0].min;
                        return price >= ranges[0].min && price <= ranges[0].max;
                    }
                if (show_type == AxisYType.LogScalePercent)
                    price = System.Math.Log10(price);
                if (price >= ranges[0].min && price <= ranges[0].max)
                    return true;
            }
            catch(System.Exception e)
            {
                if (ranges == null)
                    Logger.Error("is_in_range:ranges为null", true);
                else if (ranges.Count == 0)
                    Logger.Error("is_in_range:ranges.Count为0", true);
                else if (ranges[0] == null)
                    Logger.Error("is_in_range:ranges[0]为null", true);
                Logger.Error(e.Message, true);
            }
            return false;
        }

        /// <summary>
        /// Both bounds come from the first range only, and both are NaN when there are no ranges.
        /// </summary>
        public double get_max_value()
        {
            if (ranges == null || ranges.Count == 0)
                return double.NaN;
            return ranges[0].max;
        }

        public double get_min_value()
        {
            if (ranges == null || ranges.Count == 0)
                return double.NaN;
            return ranges[0].min;
        }
    }
}
