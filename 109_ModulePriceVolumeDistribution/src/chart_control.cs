/*
 * Two WPF value converters map a ratio_value_data row to display values: width_Convert returns a
 * bar width scaled by max_panel_width against m_max_transaction, optionally split by m_ratio
 * percent, or a percentage label, while color_Convert returns a brush; each picks its output by a
 * mode field set on the instance.
 */
using System;
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Module.PriceVolumeDistribution
{
    public class width_Convert : System.Windows.Data.IValueConverter
    {
        public long m_width_id = 0;
        public double max_panel_width = 0;
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ratio_value_data tmp = value as ratio_value_data;
            if (tmp == null)
                return 0;
            // A row with an empty value, no brush and a zero maximum counts as blank and gets
            // width 0.0.
            if (tmp.m_value == "" && (object)tmp.m_brush == null && tmp.m_max_transaction == 0)
                return 0.0;
            // Mode 0 scales linearly; for example, value 50, maximum 100 and panel 200 give width
            // 100.
            if (m_width_id == 0)
                return max_panel_width * System.Convert.ToDouble(tmp.m_value) / tmp.m_max_transaction;
            if (m_width_id == 1)
                return (1 - tmp.m_ratio / 100) * max_panel_width * System.Convert.ToDouble(tmp.m_value) / tmp.m_max_transaction;
            if (m_width_id == 2)
                return tmp.m_ratio / 100 * max_panel_width * System.Convert.ToDouble(tmp.m_value) / tmp.m_max_transaction;
            if (m_width_id == 3)
                return max_panel_width * System.Convert.ToDouble(tmp.m_value) / tmp.m_max_transaction + 2;
            // Any other mode returns the share of the total with one decimal; for example, 25 of
            // 200 gives "12.5%" under a culture using a point.
            return (System.Convert.ToDouble(tmp.m_value) / tmp.m_total_transaction * 100).ToString("F1")+"%";
        }
    }
    public class color_Convert : System.Windows.Data.IValueConverter
    {
        public int type_id = 0;
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ratio_value_data tmp = value as ratio_value_data;
            if (tmp == null)
                return QuickBrushes.DataMacro;
            if (type_id == 0)
                return tmp.m_brush;
            // With a nonzero type_id, only a row whose m_total_transaction is 1 gets the theme
            // highlight brush; any other row gets null.
            if (tmp.m_total_transaction == 1)
                return Theme.ResourceBrush("Brush.HighLight");
            return null;
        }

    }
}
