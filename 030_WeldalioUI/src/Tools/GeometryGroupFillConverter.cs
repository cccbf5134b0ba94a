/*
 * One-way binding converter that maps a tip kind string to a theme brush. Normal, warning, failure
 * and success tips get blue, gold, red and green, and any other value gets Brush.C2.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.UI.Tools;

public class GeometryGroupFillConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    var type = value as string;

    if (type != null && !string.IsNullOrEmpty(type))
    {
      var drawingType = value as string;

      if (drawingType != null)
        switch (drawingType)
        {
          case "DrawingGroup.NormalTip":
            return Theme.Brushes["Brush.Blue6"];

          case "DrawingGroup.WarningTip":
            return Theme.Brushes["Brush.Gold6"];

          case "DrawingGroup.FailureTip":
            return Theme.Brushes["Brush.Red6"];

          case "DrawingGroup.SuccessTip":
            return Theme.Brushes["Brush.Green6"];
        }
    }

    // Reached for null, a non-string, an empty string, or any unmatched name, whose case must
    // match exactly.
    return Theme.Brushes["Brush.C2"];
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // Converting back is not supported, so a two-way binding would throw here.
    throw new NotImplementedException();
  }
}
