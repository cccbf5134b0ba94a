/*
 * Base for axes whose scale is a finite list of values: position is index / count, so point i of n
 * sits at i / n and ratio 1 at the right edge maps back to the last value. Subclasses supply
 * drawing and labels; lookups here scan linearly, and out-of-range requests yield a new
 * scale_type() or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Module.Charting
{
    public abstract class discrete_axis<scale_type> : i_axis<scale_type> where scale_type : new()
    {
        public abstract void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<double> ratios);
        public abstract string on_label_convert(scale_type scale);
        /// <summary>
        /// A discrete value reads as its label.
        /// </summary>
        public virtual string value_to_text(scale_type value, bool is_only_show_price = false)
        {
            return on_label_convert(value);
        }

        public double base_value
        {
            get;
            set;
        }
        public virtual double value_to_ratio(scale_type value, double nothing= -1)
        {
            for (int i = 0; i < this.scales.Count; i++)
            {
                if (this.scales[i].Equals(value))
                {
                    return ((double)i) / ((double)this.scales.Count);
                }
            }
            return -1;
        }
        public scale_type ratio_to_value(double ratio)
        {
            // Rounding to four decimals before truncating absorbs floating error: 0.29 × 100 is
            // 28.999999999999996 in double, rounds to 29.0 and gives index 29.
            int index = (int)Math.Round(ratio * scales.Count, 4);

            if (index >= 0 && index <= scales.Count)
            {
                if (index == scales.Count)
                {
                    if (scales.Count == 0)
                    {
                        return new scale_type();
                    }
                    return scales.Last();
                }
                return scales[index];
            }
            return new scale_type();
        }

        /// <summary>
        /// Same mapping as ratio_to_value but returns the index, clamping ratio 1 to the last index
        /// and giving -1 when empty or out of range.
        /// </summary>
        public int GetCurMouseXIndex(double ratio)
        {
            int index = (int)Math.Round(ratio * scales.Count, 4);

            if (index >= 0 && index <= scales.Count)
            {
                if (index == scales.Count)
                {
                    if (scales.Count == 0)
                    {
                        return -1;
                    }
                    return index - 1;
                }
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Index equal to the count reads as the last value; empty or out-of-range indices give a
        /// new scale_type().
        /// </summary>
        public scale_type index_to_value(int index)
        {
            if (index >= 0 && index <= scales.Count)
            {
                if (index == scales.Count)
                {
                    if (scales.Count == 0)
                    {
                        return new scale_type();
                    }
                    return scales.Last();
                }
                return scales[index];
            }
            return new scale_type();
        }
        public bool is_empty()
        {
            return (scales.Count == 0);
        }
        protected List<scale_type> scales = new List<scale_type>();
    }
}
