/*
 * WPF value converter that scales a ratio_value_data item to a bar width so that a value equal to
 * m_max_transaction spans m_maxWidth; m_width_id picks the full bar, a sell or buy share, the bar
 * plus 2, or a percentage label.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Weldalio.Widgets.FuturePro {
    public class width_Convert:IValueConverter {
        public long m_width_id;

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
            return value;
        }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
            ratio_value_data item = value as ratio_value_data;
            if (item == null) {
                return 0;
            }
            if (item.m_value == "" && item.m_brush == null && item.m_max_transaction == 0) {
                return 0;
            }
            if (m_width_id == 0) {
                return item.m_maxWidth * System.Convert.ToDouble(item.m_value) / item.m_max_transaction;
            }
            else if (m_width_id == 1)//卖方
            {
                // m_ratio is a percent: with ratio 30, maxWidth 200, value 50 and max 100, the
                // result is 0.7 × 200 × 50 / 100 = 70.
                return (1-item.m_ratio/100) * item.m_maxWidth * System.Convert.ToDouble(item.m_value) / item.m_max_transaction;
            }
            else if (m_width_id == 2)//买方
            {
                // Same inputs give 0.3 × 200 × 50 / 100 = 30, so the buy and sell widths add up to
                // the mode 0 width.
                return (item.m_ratio / 100) * item.m_maxWidth * System.Convert.ToDouble(item.m_value) / item.m_max_transaction;
            }
            else if (m_width_id == 3) {
                return item.m_maxWidth * System.Convert.ToDouble(item.m_value) / item.m_max_transaction + 2;
            }
            else {
                // Any other id returns text, not a number: value 25 with total 200 gives "12.5%".
                return (System.Convert.ToDouble(item.m_value) / item.m_total_transaction * 100).ToString("F1")+"%";
            }
        }
    }
}
