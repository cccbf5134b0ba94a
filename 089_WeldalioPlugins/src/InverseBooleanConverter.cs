/*
 * A WPF value converter that negates a boolean in both directions, so Convert and ConvertBack are
 * identical. A null or non-boolean value throws.
 */
using System;
using System.Windows.Data;

namespace Weldalio.Plugins
{
    internal class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
