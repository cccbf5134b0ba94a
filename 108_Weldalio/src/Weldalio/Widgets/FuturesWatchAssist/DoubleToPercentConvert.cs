/*
 * Converts between numbers and percent text for WPF bindings: Convert formats anything whose text
 * parses as a double as a two-decimal percentage, and ConvertBack turns percent text back into a
 * fraction.
 */
using System;
using System.Windows.Data;
namespace Weldalio.Widgets.FuturesWatchAssist
{
    public class DoubleToPercentConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value != null && double.TryParse(value.ToString(), out var tmp))
            {
                // For example, 0.0523 becomes 5.23 followed by the culture's percent sign.
                return tmp.ToString("P2");
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int i = 0;
            // Only text whose first '%' comes after at least one character is parsed, so "5.23%"
            // yields 0.0523; other text passes back unchanged.
            if (!String.IsNullOrEmpty(value.ToString()) && value.ToString().IndexOf('%') > i)
            {
                if (double.TryParse(value.ToString().TrimEnd('%'), out var parsed))
                {
                    return parsed / 100;
                }
                return System.Windows.DependencyProperty.UnsetValue;
            }
            return value;
        }
    }
}
