/*
 * Base for axes whose values are a fixed list of categories, where the entry at position i of
 * scales sits at ratio i / count. Derived classes fill scales and supply the drawing and the label
 * text. value_to_text defers to on_label_convert. The ratio, index and value lookups all treat an
 * index equal to the count as the last entry.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
namespace Weldalio.Widgets
{
    public abstract class discrete_axis<scale_type>: i_axis<scale_type>
        where scale_type:new()
    {
        protected List<scale_type> scales = new List<scale_type>();

        public double base_value { get; set; }
        /// <summary>
        /// Searches the list with Equals. With four scales, the third entry gives 2 / 4 = 0.5. A
        /// value that is not in the list gives -1. The second parameter is ignored.
        /// </summary>
        public virtual double value_to_ratio(scale_type value, double nothing = -1)
        {
            for (int i = 0; i < scales.Count; i++)
                if (scales[i].Equals(value))
                    return (double)i / scales.Count;
            return -1;
        }
        public scale_type ratio_to_value(double ratio)
        {
            // Rounding to four decimals before the cast lets a product a hair below a whole
            // number, such as 2.9999999, reach that number before truncation. With four scales,
            // ratio 0.62 gives 2.48 and so index 2, while ratio 1.0 gives 4, which maps to the
            // last entry.
            int index = (int)System.Math.Round(ratio * scales.Count, 4);
            if (index >= 0 && index <= scales.Count)
            {
                if (index == scales.Count)
                {
                    if (scales.Count == 0)
                        return new scale_type();
                    else
                        return scales.Last();
                }
                else
                    return scales[index];
            }
            else
                return new scale_type();
        }

        /// <summary>
        /// Uses the same index rule as ratio_to_value but returns the position instead of the
        /// entry. It gives -1 when the index is out of range or the list is empty, and count - 1
        /// for a ratio at the end.
        /// </summary>
        public int GetCurMouseXIndex(double ratio)
        {
	        int index = (int)System.Math.Round(ratio * scales.Count, 4);
	        if (index >= 0 && index <= scales.Count)
	        {
		        if (index == scales.Count)
		        {
			        if (scales.Count == 0)
				        return -1;
			        else
				        return index - 1;
		        }
		        else
			        return index;
	        }
	        else
                return -1;
        }

        /// <summary>
        /// An index equal to the count returns the last entry. A negative or larger index, and any
        /// index on an empty list, returns a new scale_type().
        /// </summary>
        public scale_type index_to_value(int index)
        {
            if (index >= 0 && index <= scales.Count)
            {
                if (index == scales.Count)
                {
                    if (scales.Count == 0)
                        return new scale_type();
                    else
                        return scales.Last();
                }
                else
                    return scales[index];
            }
            else
                return new scale_type();
        }
        public bool is_empty() { return scales.Count == 0;}
        public abstract void plot_to_dc(System.Windows.Media.DrawingContext dc, System.Windows.Rect relative_rect,
            axis_position position, List<double> ratios);
        public abstract string on_label_convert(scale_type scale);

        /// <summary>
        /// A discrete value reads as its label.
        /// </summary>
        public virtual string value_to_text(scale_type value, bool is_only_show_price = false)
        {
            return on_label_convert(value);
        }
    }
}
