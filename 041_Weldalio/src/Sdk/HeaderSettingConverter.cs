/*
 * Turns a bound value into a Visibility for one-way WPF binding. A null value, or one whose
 * ToString is null or empty, gives Collapsed, and any other value gives Visible. ConvertBack
 * throws NotSupportedException.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.Sdk
{
    public class HeaderSettingConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;

            if (string.IsNullOrEmpty(value.ToString()))
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
