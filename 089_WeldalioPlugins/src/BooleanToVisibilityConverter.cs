/*
 * Converts a boolean binding value to a WPF Visibility and back, for one-way or two-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Bool类型到Visibility类型的转换器
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Anything other than a boolean true, including null or a non-bool value, gives
            // Collapsed rather than Hidden, so the element takes no layout space.
            return value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            return value is Visibility vis && vis == Visibility.Visible;
        }
    }
}
