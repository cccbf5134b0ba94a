/*
 * Converts between a fraction and percentage text. Convert formats any value whose text parses as
 * a double as a percent with two decimals. ConvertBack turns percent text back into a fraction.
 * Input it cannot read passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Flight.Base;

namespace Weldalio.CompositeControl.WatchAssist
{
    /// <summary>
    /// 小数转百分比
    /// </summary>
    public class DoubleToPercentConvert:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && double.TryParse(value.ToString(), out double doubleValue))
            {
                return doubleValue.ToString("P2");
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value.ToString();
            // IndexOf > 0 needs a '%' after at least one character, so a bare "%" or text without
            // the sign comes back as is.
            if (!string.IsNullOrEmpty(text) && text.IndexOf('%') > 0)
            {
                // Divides by 100 so "5.23%" returns 0.0523, the inverse of Convert; text that does
                // not parse gives no value.
                if (double.TryParse(text.TrimEnd('%'), out double parsed))
                {
                    return parsed / 100d;
                }
                return System.Windows.DependencyProperty.UnsetValue;
            }
            return value;
        }
    }
}
