/*
 * Maps a bound value to a theme brush for WPF bindings. When type_id names one of four fixed
 * kinds, that kind's brush is returned; for any other kind, the value is treated as text and
 * colored by its sign.
 */
using Weldalio.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class mini_color_convert : IValueConverter
    {

        public color_type type_id;

        /// <summary>
        /// Returns the input unchanged, so a two-way binding writes back exactly what it received.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (type_id == color_type.gray)
            {
                return UI.Theme.Brushes[UI.BrushKeys.C2];
            }
            else if (type_id == color_type.blue)
            {
                return UI.Theme.Brushes[UI.BrushKeys.DataFieldValue];
            }
            else if (type_id == color_type.rise)
            {
                return UI.Theme.Brushes[UI.BrushKeys.DataRise];
            }
            else if (type_id == color_type.fall)
            {
                return UI.Theme.Brushes[UI.BrushKeys.DataFall];
            }

            // Reached only when type_id is none of the four kinds. For example, "-1.5" contains a
            // minus sign and gets the fall brush, while "2.3" gets the rise brush.
            if ((value as String).IndexOf("-") < 0)
            {
                return UI.Theme.Brushes[UI.BrushKeys.DataRise];
            }
            else
            {
                return UI.Theme.Brushes[UI.BrushKeys.DataFall];
            }
        }
    }

}
