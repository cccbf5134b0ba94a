using System;
using System.Globalization;
using System.Windows.Data;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A brush key (such as a security's colour key from GetSelfStockBrushColorKey) to the current
    /// theme's brush of that key; a value that is no key gives no brush, so the binding's fallback
    /// shows.
    /// </summary>
    public class KeyToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string key && !string.IsNullOrEmpty(key) ? Theme.Brushes[key] : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
