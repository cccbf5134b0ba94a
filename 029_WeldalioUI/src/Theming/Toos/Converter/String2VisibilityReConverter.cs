/*
 * Inverse string-to-visibility converter: a null or empty string shows the element, and any other
 * string collapses it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Theming.Toos.Converter
{
    public class String2VisibilityReConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty((string)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true only for a non-null Collapsed value, otherwise false.
            return value != null && (Visibility)value == Visibility.Collapsed;
        }
    }
}
