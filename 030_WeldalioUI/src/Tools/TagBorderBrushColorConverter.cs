/*
 * Picks a border brush from a ColorType value and a state name passed as the converter parameter.
 * Blue, Yellow, Green and Red each have their own palette, and any other ColorType uses gray.
 * Within a palette, IsMouseOver picks the level-5 brush, and every other state name, known or not,
 * picks the level-4 brush. A value that is not a ColorType or a parameter that is not a string
 * gives Brush.Gray4. Conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Tools;

/// <summary>
/// DataTrigger的控件自定义状态检查通过后，通过颜色类型和status 值(IsEnabled,IsChecked,IsPressed,IsMouseOver)来设置TagButton的
/// BorderBrush的颜色 条件: Button.Tag.BorderBrush (IsEnabled,IsChecked,IsPressed,IsMouseOver) => BorderBrush(Blue,Yellow,Green,Red)
/// </summary>
public class TagBorderBrushColorConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    if (value is ColorType)
    {
      var colorType = (ColorType)value;
      // The parameter carries the state name, and without one the switch is skipped and gray is
      // returned.
      if (parameter is string status)
      {
        switch (colorType)
        {
          case ColorType.Blue:
            // IsEnabled, IsChecked and IsPressed return the same brush as the fallback, so only
            // IsMouseOver changes the result. For example, Blue with IsMouseOver gives
            // Brush.Blue5, while Blue with IsPressed gives Brush.Blue4. Names are compared
            // case-sensitively, so "ismouseover" also gets Blue4.
            if (status.Equals("IsEnabled"))
              return Theme.Brushes["Brush.Blue4"];
            if (status.Equals("IsChecked"))
              return Theme.Brushes["Brush.Blue4"];
            if (status.Equals("IsPressed"))
              return Theme.Brushes["Brush.Blue4"];
            if (status.Equals("IsMouseOver"))
              return Theme.Brushes["Brush.Blue5"];

            return Theme.Brushes["Brush.Blue4"];

          case ColorType.Yellow:
            if (status.Equals("IsEnabled"))
              return Theme.Brushes["Brush.Yellow4"];
            if (status.Equals("IsChecked"))
              return Theme.Brushes["Brush.Yellow4"];
            if (status.Equals("IsPressed"))
              return Theme.Brushes["Brush.Yellow4"];
            if (status.Equals("IsMouseOver"))
              return Theme.Brushes["Brush.Yellow5"];

            return Theme.Brushes["Brush.Yellow4"];

          case ColorType.Green:
            if (status.Equals("IsEnabled"))
              return Theme.Brushes["Brush.Green4"];
            if (status.Equals("IsChecked"))
              return Theme.Brushes["Brush.Green4"];
            if (status.Equals("IsPressed"))
              return Theme.Brushes["Brush.Green4"];
            if (status.Equals("IsMouseOver"))
              return Theme.Brushes["Brush.Green5"];

            return Theme.Brushes["Brush.Green4"];

          case ColorType.Red:
            if (status.Equals("IsEnabled"))
              return Theme.Brushes["Brush.Red4"];
            if (status.Equals("IsChecked"))
              return Theme.Brushes["Brush.Red4"];
            if (status.Equals("IsPressed"))
              return Theme.Brushes["Brush.Red4"];
            if (status.Equals("IsMouseOver"))
              return Theme.Brushes["Brush.Red5"];

            return Theme.Brushes["Brush.Red4"];

          // Any ColorType other than the four named ones follows the same pattern with the gray
          // palette.
          default:
            if (status.Equals("IsEnabled"))
              return Theme.Brushes["Brush.Gray4"];
            if (status.Equals("IsChecked"))
              return Theme.Brushes["Brush.Gray4"];
            if (status.Equals("IsPressed"))
              return Theme.Brushes["Brush.Gray4"];
            if (status.Equals("IsMouseOver"))
              return Theme.Brushes["Brush.Gray5"];

            return Theme.Brushes["Brush.Gray4"];
        }
      }
    }

    // Reached when the value is not a ColorType or the parameter is not a string.
    return Theme.Brushes["Brush.Gray4"];
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // Throws if this converter is used in a two-way binding.
    throw new NotImplementedException();
  }
}
