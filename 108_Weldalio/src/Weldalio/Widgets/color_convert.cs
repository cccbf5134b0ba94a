/*
 * Maps a big-trade item value to its theme foreground brush for WPF binding. ConvertBack passes
 * its input through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class color_convert : IValueConverter
    {
        public int type_id = 0;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is BigTradeItemDataValue)
            {
                return UI.Theme.Brushes[(value as BigTradeItemDataValue).foreground_key];
            }
            // Null and any value that is not an item still give the binding a brush.
            return Brushes.Transparent;
        }
    }
}
