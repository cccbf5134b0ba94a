/*
 * Keeps chosen sides of a Thickness and zeroes the rest. The parameter has four comma-separated
 * parts in Left, Top, Right, Bottom order, and "1" keeps that side.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Tools;

public class ThicknessSplitConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    if (value is Thickness thickness)
    {
      if (parameter is string paramsStr)
      {
        var ps = paramsStr.Split(',');

        // A parameter with the wrong number of parts returns the thickness unchanged.
        if (ps.Length != 4)
          return thickness;

        // For example, "1,0,1,0" on 2,4,6,8 gives 2,0,6,0, and any part other than exactly "1",
        // such as " 1", becomes zero.
        return new Thickness(ps[0].Equals("1") ? thickness.Left : 0,
            ps[1].Equals("1") ? thickness.Top : 0,
            ps[2].Equals("1") ? thickness.Right : 0,
            ps[3].Equals("1") ? thickness.Bottom : 0);
      }
    }

    // Values that are not a Thickness, or parameters that are not strings, pass through unchanged.
    return value;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
