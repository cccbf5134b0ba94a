/*
 * Supplies bar data and WPF value converters. Each ratio_value_data carries a numeric value as
 * text, a percentage ratio, the largest and total transaction amounts and a brush. width_Convert
 * and color_Convert turn one item into a width, a percentage label or a brush, choosing the result
 * by a mode field set on the converter instance.
 */
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class ratio_value_data
    {
        public string m_value;
        public double m_ratio;
        public double m_max_transaction;
        public Brush m_brush;
        public Brush m_backgroud_brush;
        public double m_total_transaction;
        public double m_maxWidth;

        public ratio_value_data(string value, double ratio, double max_transaction, Brush brush,double total_transaction)
        {
            m_value = value;
            m_ratio = ratio;
            m_max_transaction = max_transaction;
            m_brush = brush;
            m_total_transaction = total_transaction;
        }

        /// <summary>
        /// Returns the raw value text, so an item shown without a converter displays its value.
        /// </summary>
        public override string ToString()
        {
            return m_value.ToString();
        }
    }

    public class width_Convert :IValueConverter
    {
        public long m_width_id;
        public double max_panel_width;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// m_width_id picks the result: 0 scales value/max to max_panel_width, 1 and 2 take the
        /// (100 − ratio)% and ratio% shares of that width, 3 adds 2, and any other id returns
        /// value/total as a one-decimal percent string. Example with width 200, value "50", max
        /// 100, ratio 30 and total 400: id 0 gives 100, id 1 gives 70, id 2 gives 30, id 3 gives
        /// 102, and any other id gives "12.5%".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ratio_value_data the_data = value as ratio_value_data;
            if (the_data == null)
            {
                return 0;
            }
            // An item with an empty value, no brush and zero max counts as a blank and gets width
            // 0 instead of dividing by the zero max.
            if (the_data.m_value == "" && the_data.m_brush == null && the_data.m_max_transaction == 0)
            {
                return 0.0;
            }

            if (m_width_id == 0)
            {
                return max_panel_width * System.Convert.ToDouble(the_data.m_value) / the_data.m_max_transaction;
            }
            else if (m_width_id == 1)
            {
                return (1-the_data.m_ratio / 100) * max_panel_width * System.Convert.ToDouble(the_data.m_value) / the_data.m_max_transaction;
            }
            else if (m_width_id == 2)
            {
                return the_data.m_ratio / 100 * max_panel_width * System.Convert.ToDouble(the_data.m_value) / the_data.m_max_transaction;
            }
            else if (m_width_id == 3)
            {
                return max_panel_width * System.Convert.ToDouble(the_data.m_value) / the_data.m_max_transaction + 2;
            }
            else
            {
                return String.Format("{0:F1}", System.Convert.ToDouble(the_data.m_value) / the_data.m_total_transaction*100) + "%";
            }           
        }
    }

    public class color_Convert : IValueConverter
    {
        public int type_id;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// type_id 0 returns the item's own brush. Any other id returns the T3 brush only when
        /// m_total_transaction is exactly 1, and null otherwise. A value that is not an item gets
        /// the DataFieldValue brush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ratio_value_data the_data = value as ratio_value_data;
            
            if (the_data == null)
            {
                return Theme.Brushes[BrushKeys.DataFieldValue];
            }
            
            if (type_id == 0)
            {
                return the_data.m_brush;
            }
            else
            {
                if (the_data.m_total_transaction != 1)
                {
                    return null;
                }
                else
                {
                    return Theme.Brushes[BrushKeys.T3];
                }
            }
        }
    }
}
