/*
 * Converts a SoftDataGridTypeValue to the theme brush named by its foreground_key and any other
 * value to a transparent brush; converting back returns the value unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    internal class SoftDataGridColorConvert : IValueConverter
    {
        public int type_id;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stv = value as SoftDataGridTypeValue;
            if (stv != null)
            {
                return Theme.Brushes[stv.foreground_key];
            }
            return Brushes.Transparent;
        }
    }
}
