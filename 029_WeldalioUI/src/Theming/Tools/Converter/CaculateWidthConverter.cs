/*
 * One-way WPF value converter that halves a boxed double, so 300 becomes 150; any other boxed type
 * or null fails the unboxing cast, and converting back throws.
 */
using System;
using System.Windows.Data;

namespace Weldalio.UI.Theming.Tools.Converter
{
    public class CaculateWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value / 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
