/*
 * Declares the generic axis contract: convert a scale value to a plot ratio or label text and a
 * ratio back to a value, and draw labels at given ratios on one side of a rect.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Module.Charting
{
    public interface i_axis<scale_type>
    {
        double value_to_ratio(scale_type value, double base_value_for_percent_y = -1);
        string value_to_text(scale_type value, bool is_only_show_price = false);
        scale_type ratio_to_value(double ratio);
        void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<double> ratios);
        string on_label_convert(scale_type scale);
    }
}
