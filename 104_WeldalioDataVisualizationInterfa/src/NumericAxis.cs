/*
 * Maps numbers on a value axis to ratios between 0 and 1 and back, over the ranges inherited from
 * ContinousAxis. Values first pass through axisYType: Percent works on change relative to
 * baseValueForPercent, Logarithm on the base-10 logarithm, any other type on the raw value.
 * ConvertRatioToValue walks every range, while ConvertValueToRatio, GetRange and is_in_range use
 * only the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization.Interface
{
    public class NumericAxis : ContinousAxis<double>
    {
        /// <summary>
        /// 简洁轴的真实轴类型
        /// </summary>
        public YAxisValueType axisYType;

        /// <summary>
        /// 百分比计算时的基准值, double.NaN 是表示没有
        /// </summary>
        public double baseValueForPercent;


        public override double ConvertRatioToValue(double ratio)
        {
            if (ranges.Count == 0)
            {
                return 0;
            }

            if (ranges.Count == 1)
            {
                AxisRange<double> range_2 = ranges.First();
                double range_max_2 = range_2.max;
                // One range maps linearly, so range 10 to 20 with ratio 0.25 gives 12.5; ratios
                // outside 0 to 1 extrapolate.
                return range_2.min + (range_max_2 - range_2.min) * ratio;
            }

            double min_all = ranges[0].min;
            double max_all = ranges[ranges.Count - 1].max;
            // Ratios within 0.0001 of 0 or 1 snap to the outer bounds of the first and last
            // ranges.
            if (ratio < 0.0001 && ratio > -0.0001)
            {
                return min_all;
            }
            if (ratio < 1.0001 && ratio > 0.9999)
            {
                return max_all;
            }

            //2.根据比例，找出比例对应的价格
            double totalSpan = 0;

            List<double> listSpanRange = new List<double>();
            foreach (AxisRange<double> r in ranges)
            {
                double beginRange = r.min;
                double endRange = r.max;
                double span = endRange - beginRange;
                totalSpan += span;
                listSpanRange.Add(span);
            }

            double result = 0;
            double totalRate = 0.0;
            double rateTotal = 0.0;

            int index = 0;
            int indexRange = 0;
            // Each range takes a share of the ratio in proportion to its span. The range whose
            // cumulative share (totalRate, rateTotal] holds the ratio is chosen, and the spans of
            // earlier ranges are subtracted from totalSpan × ratio. For ranges 0–10 and 20–30,
            // ratio 0.75 falls in (0.5, 1], and 20 × 0.75 − 10 = 5 gives 25.
            foreach (var rangeSpan in listSpanRange)
            {
                double rate = rangeSpan / totalSpan; //这里先不乘以 1000将带来计算误差，导致基准股 4.0,现货却出现 6.0的情况， 改：rate∗1000→rangeSpan/totalSpan
                rateTotal = totalRate + rate;
                //判定范围取整修改
                if (ratio > totalRate && ratio <= rateTotal)
                {
                    double ratioRate = totalSpan * ratio;
                    for (; index > 0; --index)
                    {
                        ratioRate -= listSpanRange[index - 1];
                    }
                    return ranges[indexRange].min + ratioRate;
                }

                totalRate += rate;
                index++;
                indexRange++;
            }

            // A ratio inside no share, such as a negative one or one above 1.0001, returns 0.
            return result;
        }

        /// <summary>
        /// Turns an axis value back into a price. Percent gives (value + 1) × base, so 0.05 with
        /// base 10 gives 10.5; Logarithm gives 10 raised to the value.
        /// </summary>
        public double ConvertRatioToPrice(double ratio)
        {
            if (axisYType == YAxisValueType.Percent)
            {
                return (ConvertRatioToValue(ratio) + 1) * this.baseValueForPercent;
            }
            else if (axisYType == YAxisValueType.Logarithm)
            {
                return Math.Pow(10,ConvertRatioToValue(ratio));
            }
            return ConvertRatioToValue(ratio);
        }

        public override bool set_single_range(double begin, double end)
        {
            ranges.Clear();
            AxisRange<double> range = new AxisRange<double>(begin, end);
            ranges.Add(range);
            bool isChanged = false;
            if (lastRange == null || !range.min.Equals(lastRange.min) || !range.max.Equals(lastRange.max))
                isChanged = true;
            // The very first range reports no change when a bound is NaN or infinite, begin is
            // Double.MaxValue or end is Double.MinValue. It is still stored in lastRange, so the
            // next call compares against it.
            if ((double.IsNaN(begin) ||
                 double.IsNaN(end) ||
                 double.IsInfinity(begin) ||
                 double.IsInfinity(end)
                 || begin == Double.MaxValue
                 || end == Double.MinValue) && lastRange == null)
                isChanged = false;
            lastRange = range;
            return isChanged;
        }

        /// <summary>
        /// Reads the first range only; with no range set it returns false and both bounds 0.
        /// </summary>
        public bool GetRange(out double begin, out double end)
        {
            begin = 0;
            end = 0;
            if (ranges.Count > 0)
            {
                begin = ranges[0].min;
                end = ranges[0].max;
                return true;
            }
            return false;
        }


        /// <summary>
        /// price to ratio 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        public override double ConvertValueToRatio(double value, double baseValue = double.NaN, bool IsCanOverSpan = false)
        {
            // Percent turns the value into its relative change from the base and places it within
            // the first range: base 10 and value 11 give 0.1, and range −0.2 to 0.2 gives (0.1 +
            // 0.2) / 0.4 = 0.75. If no base is passed and baseValueForPercent is NaN too, the
            // result is 0.
            if (axisYType == YAxisValueType.Percent)
            {
                if (double.IsNaN(baseValue))
                {
                    baseValue = baseValueForPercent;
                }
                if (double.IsNaN(baseValue))
                {
                    return 0;
                }
                return ((value - baseValue) / baseValue - ranges[0].min) / (ranges[0].max - ranges[0].min);
            }
            if (axisYType == YAxisValueType.Logarithm)
            {
                value = Math.Log10(value);
            }

            double total = 0;
            double pointY = 0;
            int indexLoop = 0;
            // Only the first range is read. A value inside it gives (value − min) / (max − min)
            // and a value below it gives 0. A value above it gives 1 when it is the only range, or
            // the unclamped ratio with IsCanOverSpan, so range 0–10 and value 15 give 1.5. A value
            // above the first of several ranges gives 0.
            if (ranges.Count > 0)
            {
                AxisRange<double> range_1 = ranges[0];
                double min = range_1.min;
                double max = range_1.max;
                if (value >= min && value <= max)
                {
                    pointY = (value - min) + total;
                }
                else if (indexLoop == ranges.Count - 1)
                {
                    if (value > max)
                    {
                        if (IsCanOverSpan)
                        {
                            pointY = value - min;
                            return pointY / (max - min);
                        }
                        pointY = (max - min) + total;
                    }
                }
                total += (max - min);
                indexLoop++;
            }

            // A zero-width range gives 0 instead of dividing by zero.
            if (total == 0)
            {
                return total;
            }
            return pointY / total;
        }

        public bool is_in_range(double price)
        {
            //当坐标轴范围为空
            if (ranges == null || ranges.Count <= 0) return false;
            // The percent path converts the price to a ratio and back into the first range's units
            // before the bounds test. A NaN base fails the >= 0 test, so the raw price is compared
            // instead.
            if (baseValueForPercent >= 0 && axisYType == YAxisValueType.Percent)
            {
                price = ConvertValueToRatio(price, baseValueForPercent);
                price = price * (ranges[0].max - ranges[0].min) + ranges[0].min;
                if (price >= ranges[0].min && price <= ranges[0].max) return true;
            }
            else
            {
                if (axisYType == YAxisValueType.Logarithm)
                {
                    price = Math.Log10(price);
                }
                if (price >= ranges[0].min && price <= ranges[0].max)
                    return true;
            }
            return false;
        }
    }



}
