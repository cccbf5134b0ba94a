/*
 * Turns a bound value into a Visibility for watermark-style display: Visible when the value is
 * null or its text is empty, Collapsed otherwise. It only works one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.CompositeControl
{
    public class WaterVisibilityConverter : IValueConverter
    {
        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null value is judged by its ToString(), so, for example, the number 0 gives
            // "0" and is Collapsed.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
