/*
 * A binding converter that turns a ChartItemDataValue into the theme brush named by its
 * foreground_key, and anything else, null included, into a transparent brush.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class event_color_convert : IValueConverter
    {
        public int type_id = 0; //事件类型

        /// <summary>
        /// Returns the value unchanged; no mapping from a brush back to an item is made.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ChartItemDataValue info = value as ChartItemDataValue;
            if (info == null)
            {
                return Brushes.Transparent;
            }
            else
            {
                return Theme.Brushes[info.foreground_key];
            }
        }
    }
}
