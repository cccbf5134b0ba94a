using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Weldalio.UI;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// An amount of the Stock Connect funds pane (in 亿) as text: a missing or unparsed value (NaN,
    /// infinity) shows the string parameter, else "--"; with the parameter true (the change against
    /// the previous day) the value carries its sign.
    /// </summary>
    public class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double d) || double.IsNaN(d) || double.IsInfinity(d))
            {
                return parameter as string ?? "--";
            }
            var text = d.ToString("0.00", CultureInfo.InvariantCulture) + "亿";
            return parameter is bool signed && signed && d > 0 ? "+" + text : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The colour of an amount by its sign: inflow rises, outflow falls, nought or missing plain.
    /// </summary>
    public class DoubleToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = BrushKeys.C2;
            if (value is double d && !double.IsNaN(d) && !double.IsInfinity(d) && d != 0)
            {
                key = d > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
            }
            return Theme.Brushes[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A label-and-amount block hides while its amount is missing (NaN or infinity); a block bound
    /// to no amount (the view model itself) stays shown.
    /// </summary>
    public class DoubleToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double d && (double.IsNaN(d) || double.IsInfinity(d)) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
