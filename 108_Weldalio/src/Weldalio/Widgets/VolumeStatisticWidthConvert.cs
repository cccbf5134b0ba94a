/*
 * Converts a ratio_value_data into a bar width or a percentage label for a WPF binding, with
 * m_width_id choosing the formula. As an example, take maxWidth 200, value "50", max 100 and ratio
 * 30: mode 0 gives 100, mode 1 gives 70, mode 2 gives 30 and mode 3 gives 102. Every other
 * m_width_id formats value/total, so a total of 400 gives "12.5%".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Weldalio.Widgets
{
    public class VolumeStatisticWidthConvert : IValueConverter
    {
        /**
         * 0:宽度 
         * 1:宽度反比
         * 2:直接乘以比例
         * 3:宽度+2
         * 4:比例
         */
        public long m_width_id;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hands back the incoming value unchanged, so a two-way binding writes the value back
            // as it is.
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ratio_value_data converter_data = value as ratio_value_data;
            if (converter_data == null)
            {
                return 0;
            }

            // A blank value with no brush and a zero maximum counts as an empty row, so 0 is
            // returned before m_value is parsed.
            if (converter_data.m_value == "" && converter_data.m_brush == null && converter_data.m_max_transaction == 0)
            {
                return 0;
            }

            //宽度
            if (m_width_id == 0)
            {
                return converter_data.m_maxWidth * System.Convert.ToDouble(converter_data.m_value) / converter_data.m_max_transaction;
            }

            if (m_width_id == 1)
            {
                return (1 - (converter_data.m_ratio / 100)) * converter_data.m_maxWidth * System.Convert.ToDouble(converter_data.m_value) / converter_data.m_max_transaction;
            }
            if (m_width_id == 2)
            {
                return (converter_data.m_ratio / 100) * converter_data.m_maxWidth * System.Convert.ToDouble(converter_data.m_value) / converter_data.m_max_transaction;
            }

            if (m_width_id == 3)
            {
                // The extra 2 is added after scaling, so a zero value still yields a 2-unit bar.
                return converter_data.m_maxWidth * System.Convert.ToDouble(converter_data.m_value) / converter_data.m_max_transaction + 2;
            }

            //当前值占总值的百分比
            return (System.Convert.ToDouble(converter_data.m_value) / converter_data.m_total_transaction * 100).ToString("F1") + "%";
        }
    }
}
