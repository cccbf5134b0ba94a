using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Base of the axes that scale continuously (numeric_axis): value to 0..1 ratio and back, the
    /// labels drawn at given ratios, and the value ranges (trading sessions) the axis spans.
    /// </summary>
    public abstract class continous_axis<scale_type> : i_axis<scale_type>
    {
        public abstract double value_to_ratio(scale_type value, double base_value_for_percent_y = -1);
        public abstract string value_to_text(scale_type value, bool is_only_show_price = false);
        public abstract scale_type ratio_to_value(double ratio);
        public abstract void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<double> ratios);
        public abstract string on_label_convert(scale_type scale);

        public double base_value { get; set; }

        public axis_position position { get; set; }

        /// <summary>The sections the axis spans, in order (a stock day: morning and afternoon).</summary>
        public IList<axis_range<scale_type>> ranges = new List<axis_range<scale_type>>();

        /// <summary>Raised after set_single_range gives the axis its span (the chart group places its position
        /// lines again, the drawing canvas its warning lines).</summary>
        public event Action RangeChanged;

        /// <summary>One section from begin to end in place of any others.</summary>
        public void set_single_range(scale_type begin, scale_type end)
        {
            ranges.Clear();
            ranges.Add(new axis_range<scale_type>(begin, end));
            RangeChanged?.Invoke();
        }
    }
}
