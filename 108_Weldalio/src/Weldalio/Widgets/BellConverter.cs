/*
 * WPF value converter that maps a bound CellData to its BellImageType for display; any other
 * value, including null, maps to ImageType.Null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class BellConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CellData data = value as CellData;
            if (data != null)
            {
                return data.BellImageType;
            }
            return ImageType.Null;
        }

        /// <summary>
        /// Passes the value back unchanged and does not rebuild a CellData from it.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
