/*
 * Resolves a function-button background brush directly from Theme.Brushes, choosing the key from a
 * ColorType value and a state name given as the converter parameter. For each of Blue, Yellow,
 * Green and Red, IsEnabled maps to shade 4, IsPressed to shade 5 and IsMouseOver to shade 6. Any
 * other ColorType, or a parameter that is not a string, yields the "Brush.Transparent" brush.
 */
using Weldalio.UI.Attach;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 功能按钮背景色转换器
    /// </summary>
    public class FuncBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ColorType type && parameter is string)
            {
                // State names are compared with string.Equals, so matching is case-sensitive.
                switch (type)
                {
                    // Blue alone tests IsChecked explicitly, and it falls back to shade 4 for an
                    // unknown state name.
                    case ColorType.Blue:
                        if (parameter is string pstring && pstring != null)
                        {
                            if (pstring.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Blue4"];
                            if (pstring.Equals("IsChecked"))
                                return Theme.Brushes["Brush.Blue5"];
                            if (pstring.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Blue5"];
                            if (pstring.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Blue6"];
                        }
                        return Theme.Brushes["Brush.Blue4"];
                    // Yellow, Green and Red have no IsChecked branch, so IsChecked and any unknown
                    // name fall through to shade 5. For Yellow, "IsChecked" gives Brush.Yellow5
                    // while "IsEnabled" gives Brush.Yellow4.
                    case ColorType.Yellow:
                        if (parameter is string pstring1 && pstring1 != null)
                        {
                            if (pstring1.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Yellow4"];
                            if (pstring1.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Yellow5"];
                            if (pstring1.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Yellow6"];
                        }
                        return Theme.Brushes["Brush.Yellow5"];
                    case ColorType.Green:
                        if (parameter is string pstring2 && pstring2 != null)
                        {
                            if (pstring2.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Green4"];
                            if (pstring2.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Green5"];
                            if (pstring2.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Green6"];
                        }
                        return Theme.Brushes["Brush.Green5"];
                    case ColorType.Red:
                        if (parameter is string pstring3 && pstring3 != null)
                        {
                            if (pstring3.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Red4"];
                            if (pstring3.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Red5"];
                            if (pstring3.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Red6"];
                        }
                        return Theme.Brushes["Brush.Red5"];
                }
            }
            // The brush object from Theme.Brushes is returned here, whereas the key converters
            // return only the key string.
            return Theme.Brushes["Brush.Transparent"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
