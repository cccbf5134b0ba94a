/*
 * Describes a continuous axis as a list of value ranges, and leaves conversion between values and
 * 0–1 ratios along the axis to subclasses. set_single_range replaces every range with one new
 * range and keeps it in lastRange so the next call can tell whether the bounds moved.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public abstract class ContinousAxis<scale_type> : IAxis<scale_type>
    {
        public AxisPosition position { get; set; }
        public IList<AxisRange<scale_type>> ranges = new List<AxisRange<scale_type>>();
        protected AxisRange<scale_type> lastRange = null;
        public abstract double ConvertValueToRatio(scale_type value, double baseValue = double.NaN,bool IsCanOverSpan =false);
        public abstract scale_type ConvertRatioToValue(double ratio);
        
        public virtual bool set_single_range(scale_type begin, scale_type end)
        {
            ranges.Clear();
            AxisRange<scale_type> range = new AxisRange<scale_type>(begin, end);
            ranges.Add(range);
            bool isChanged = false;
            // Reports a change on the first call and whenever either bound differs by Equals from
            // the previous call, so setting the same bounds twice returns false.
            if (lastRange == null || !range.min.Equals(lastRange.min) || !range.max.Equals(lastRange.max))
                isChanged = true;
            lastRange = range;
            return isChanged;
        }
    }

    public class AxisRange<scale_type>
    {
        public AxisRange(scale_type minimum, scale_type maximum)
        {
            min = minimum;
            max = maximum;
        }
        public scale_type min { get; set; }
        public scale_type max { get; set; }
    }
}
