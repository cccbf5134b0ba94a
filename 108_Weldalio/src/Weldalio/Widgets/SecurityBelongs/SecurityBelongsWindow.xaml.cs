/*
 * Picks a theme brush for a cell from the sign text in its string value. The checks run in a fixed
 * order: "--" gets the neutral C1 brush, then "+" the rise brush, then "-" the fall brush, so "--"
 * never reads as a fall and "+1-2" reads as a rise. Anything else, including null or a non-string,
 * gets C1. ConvertBack returns the value unchanged.
 */
using System;
using System.Windows.Data;

namespace Weldalio.Widgets.SecurityBelongs
{
    public class CellColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string stringValue)
            {
                if (stringValue.Contains("--"))
                {
                    return Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.C1];
                }
                else if (stringValue.Contains("+"))
                {
                    return Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.DataRise];
                }
                else if (stringValue.Contains("-"))
                {
                    return Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.DataFall];
                }
            }

            return Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.C1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
