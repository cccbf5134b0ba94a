/*
 * Axis helpers for the mini trend chart. MiniNumericAxis maps a 0..1 ratio to a value and back
 * over one or more value ranges laid end to end, so gaps between ranges take no space.
 * MiniDateTimeDiscreteAxis keeps a list of time scales, filled per minute from trading sessions or
 * set directly, and finds a time's position by binary search.
 */
using System.Collections.Generic;
using System;
using Weldalio.Core;

namespace Weldalio.Widgets.FuturesMiniTrend
{
    public class MiniNumericAxis
    {
        /// <summary>
        /// Ranges are expected in ascending order; ratio_to_value and value_to_ratio treat them as
        /// consecutive pieces of one axis.
        /// </summary>
        public IList<AxisRange<double>> ranges = new List<AxisRange<double>>();
        public virtual void set_single_range(double begin, double end)
        {
            ranges.Clear();
            ranges.Add(new AxisRange<double>(begin, end));
        }
        public MiniAxisPosition position { get; set; }

        /// <summary>
        /// No ranges give 0, and a single range maps linearly. With several ranges, a ratio within
        /// 0.0001 of 0 or 1 returns the first range's min or the last range's max; otherwise the
        /// piece is found by cumulative width share. Example: ranges [0,10] and [20,30] have total
        /// width 20. Ratio 0.75 falls in the second piece, and 15 minus the first width 10 leaves
        /// 5, giving 25.
        /// </summary>
        public double ratio_to_value(double ratio)
        {
            if (ranges.Count == 0)
            {
                return 0;
            }
            if (ranges.Count == 1)
            {
                var range = ranges[0];
                return range.min + (range.max - range.min) * ratio;
            }
            double max = ranges[0].min;
            double min = ranges[ranges.Count - 1].max;
            if (ratio < 0.0001 && ratio > -0.0001)
            {
                return max;
            }
            if (ratio < 1.0001 && ratio > 0.9999)
            {
                return min;
            }
            #region 将绘制区域内不连续的坐标创建出来模拟连接的坐标
            double totalRange = 0;
            var rangesList = new List<double>();
            foreach (var item in ranges)
            {
                double tempMin = item.min;
                double tempRange = item.max - tempMin;
                totalRange += tempRange;
                rangesList.Add(tempRange);
            }
            #endregion
            #region 找出对应ratio属于哪一段，在这一段进一步求
            double valueOfRatio = 0;
            double lastPeriodRatio = 0;
            double thisPeriodRatio = 0;
            int j = 0;
            int conuter = 0;
            foreach (double everyRatio in rangesList)
            {
                double tempRatio = everyRatio / totalRange;
                thisPeriodRatio = lastPeriodRatio + tempRatio;
                // The interval is open at its lower end; a ratio outside 0..1 beyond the tolerance
                // matches no piece, and the method returns 0.
                if (ratio > lastPeriodRatio && ratio <= thisPeriodRatio)
                {
                    double call = totalRange * ratio;
                    // Subtracts the widths of all earlier pieces; j and conuter both equal the
                    // current piece index.
                    for (int i = j; i > 0; i--)
                    {
                        call -= rangesList[i - 1];
                    }
                    valueOfRatio = ranges[conuter].min + call;
                    break;
                }
                else
                {
                    lastPeriodRatio += tempRatio;
                }
                j++;
                conuter++;
            }
            #endregion
            return valueOfRatio;
        }

        /// <summary>
        /// Inverse mapping: the widths of ranges below the value are summed, plus the value's
        /// offset inside its own range. With [0,10] and [20,30], 25 gives (10+5)/20 = 0.75. A value
        /// in the gap such as 15 gives 0.5, one below all ranges gives 0, and a zero total width
        /// gives 0.5.
        /// </summary>
        public double value_to_ratio(double value)
        {
            double totalRange = 0;
            double targetRange = 0;
            foreach (var range in ranges)
            {
                double min = range.min;
                double max = range.max;
                if (value >= min && value <= max)
                {
                    targetRange = value - min + totalRange;
                }
                else if (value > max)
                {
                    targetRange = max - min + totalRange;
                }
                totalRange += max - min;
            }
            return totalRange != 0 ? targetRange / totalRange : 0.5;
        }
        /// <summary>
        /// Checks only the first range.
        /// </summary>
        public bool is_in_range(double price)
        {
            if (ranges == null || ranges.Count <= 0)
            {
                return false;
            }
            if (price >= ranges[0].min && price <= ranges[0].max)
            {
                return true;
            }
            return false;
        }
    }



    public class MiniDateTimeDiscreteAxis : DiscreteAxis<DateTime>
    {
        public void add(DateTime date_time)
        {
            scales.Add(date_time);
        }
        public int get_count()
        {
            return scales.Count;
        }
        public DateTime get_last_DateTime()
        {
            if (get_count() > 0)
            {
                return scales[scales.Count - 1];
            }
            return default(DateTime);
        }
        public void clear()
        {
            scales.Clear();
        }
        /// <summary>
        /// Replaces all scales with the minutes of every session, in collection order; a session
        /// ending at the next one's start puts that minute in twice.
        /// </summary>
        public void set_trading_session_collection(TradeTimeSpanCollection tsc)
        {
            scales.Clear();
            foreach (TradeTimeSpan span in tsc)
            {
                add_continous_range_by_minute(span.start, span.stop);
            }
        }
        /// <summary>
        /// Adds one scale per whole minute from begin to end inclusive: 09:30 to 09:32 gives three
        /// scales, and a 2.5-minute span also gives three.
        /// </summary>
        public void add_continous_range_by_minute(DateTime begin_date, DateTime end_date)
        {
            var mins = (end_date - begin_date).TotalMinutes;
            for (int i = 0; i <= mins; i++)
            {
                scales.Add(begin_date.AddMinutes(i));
            }
        }
        public void set_scales(List<DateTime> sc)
        {
            if (sc == null)
            {
                scales.Clear();
                return;
            }
            // Keeps the caller's list itself, so later changes to that list change the axis; null
            // clears the scales instead.
            scales = sc;
        }
        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<DateTime> get_scales()
        {
            return scales;
        }
        /// <summary>
        /// BinarySearch needs scales sorted in date_compare's order; a miss returns -1 instead of
        /// the complemented insertion point.
        /// </summary>
        public override int value_to_index(DateTime value)
        {
            int index = scales.BinarySearch(value, new date_compare());
            if (index >= 0)
            {
                return index;
            }
            return -1;
        }
    }
}
