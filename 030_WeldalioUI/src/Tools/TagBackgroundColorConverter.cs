/*
 * Picks the background brush of a tag control from Theme.Brushes, based on its ColorType and the
 * state name passed as the converter parameter. The light colors Blue, Yellow, Green and Red use
 * shade 2 at rest and shade 3 on mouse-over. DarkBlue and DarkRed use one brush for all four named
 * states. Every ColorType without its own case, such as Gray, takes the gray shades, so any
 * ColorType reaches a lookup; only a value that is not a ColorType, or a parameter that is not a
 * string, gives the transparent brush.
 */
using Weldalio.UI.Attach;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// Tagcontrol背景色转换器
    /// </summary>
    public class TagBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ColorType type && parameter is string)
            {
                // State names are matched case-sensitively. A name other than IsEnabled,
                // IsChecked, IsPressed or IsMouseOver drops to the return after each block.
                switch (type)
                {
                    // Example: Blue with "IsPressed" returns Brush.Blue2, and with "IsMouseOver"
                    // it returns Brush.Blue3. For each light color, IsEnabled, IsChecked and
                    // IsPressed give the same brush, so only hovering changes the result.
                    case ColorType.Blue:
                        if (parameter is string pstring && pstring != null)
                        {
                            if (pstring.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Blue2"];
                            if (pstring.Equals("IsChecked"))
                                return Theme.Brushes["Brush.Blue2"];
                            if (pstring.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Blue2"];
                            if (pstring.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Blue3"];
                        }
                        return Theme.Brushes["Brush.Blue2"];
                    case ColorType.Yellow:
                        if (parameter is string pstring1 && pstring1 != null)
                        {
                            if (pstring1.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Yellow2"];
                            if (pstring1.Equals("IsChecked"))
                                return Theme.Brushes["Brush.Yellow2"];
                            if (pstring1.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Yellow2"];
                            if (pstring1.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Yellow3"];
                        }
                        return Theme.Brushes["Brush.Yellow2"];
                    case ColorType.Green:
                        if (parameter is string pstring2 && pstring2 != null)
                        {
                            if (pstring2.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Green2"];
                            if (pstring2.Equals("IsChecked"))
                                return Theme.Brushes["Brush.Green2"];
                            if (pstring2.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Green2"];
                            if (pstring2.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Green3"];
                        }
                        return Theme.Brushes["Brush.Green2"];
                    case ColorType.Red:
                        if (parameter is string pstring3 && pstring3 != null)
                        {
                            if (pstring3.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Red2"];
                            if (pstring3.Equals("IsChecked"))
                                return Theme.Brushes["Brush.Red2"];
                            if (pstring3.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Red2"];
                            if (pstring3.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Red3"];
                        }
                        return Theme.Brushes["Brush.Red2"];
                    // DarkBlue returns Brush.C4 for every named state but Brush.Blue5 for an
                    // unknown name such as "IsFocused", so the two paths give different keys.
                    case ColorType.DarkBlue:
                        if (parameter is string pstring4 && pstring4 != null)
                        {
                            if (pstring4.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.C4"];
                            if (pstring4.Equals("IsChecked"))
                                return Theme.Brushes["Brush.C4"];
                            if (pstring4.Equals("IsPressed"))
                                return Theme.Brushes["Brush.C4"];
                            if (pstring4.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.C4"];
                        }
                        return Theme.Brushes["Brush.Blue5"];
                    // DarkRed likewise returns Brush.Red6 for the four named states and Brush.Red5
                    // for any other name.
                    case ColorType.DarkRed:
                        if (parameter is string pstring5 && pstring5 != null)
                        {
                            if (pstring5.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Red6"];
                            if (pstring5.Equals("IsChecked"))
                                return Theme.Brushes["Brush.Red6"];
                            if (pstring5.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Red6"];
                            if (pstring5.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Red6"];
                        }
                        return Theme.Brushes["Brush.Red5"];
                    // Catches every remaining ColorType, including Gray: Gray2 at rest and Gray3
                    // on hover.
                    default:
                        if (parameter is string pstring9 && pstring9 != null)
                        {
                            if (pstring9.Equals("IsEnabled"))
                                return Theme.Brushes["Brush.Gray2"];
                            if (pstring9.Equals("IsChecked"))
                                return Theme.Brushes["Brush.Gray2"];
                            if (pstring9.Equals("IsPressed"))
                                return Theme.Brushes["Brush.Gray2"];
                            if (pstring9.Equals("IsMouseOver"))
                                return Theme.Brushes["Brush.Gray3"];
                        }
                        return Theme.Brushes["Brush.Gray2"];
                }
            }
            // Reached only when the value is not a ColorType or the parameter is not a string; a
            // null parameter fails the string test.
            return Theme.Brushes["Brush.Transparent"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
