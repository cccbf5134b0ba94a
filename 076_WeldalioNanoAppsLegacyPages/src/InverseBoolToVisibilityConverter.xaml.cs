/*
 * Maps true to Collapsed and anything else, including null or non-bool values, to Visible;
 * ConvertBack gives true for any Visibility other than Visible.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Weldalio.NanoApps.LegacyPages
{
    public class InverseBoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b && b)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden as well as Collapsed converts back to true, and a value that is not a
            // Visibility gives false.
            if (value is Visibility v)
                return v != Visibility.Visible;
            else
                return false;
        }
    }

}
