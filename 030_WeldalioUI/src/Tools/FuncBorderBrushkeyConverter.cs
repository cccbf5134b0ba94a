/*
 * Turns a ColorType plus a state name in the converter parameter into the resource key of a
 * function-button border brush, returned as a string. The table covers Blue, Yellow, Green and
 * Red; for each, IsEnabled maps to shade 4, IsChecked and IsPressed to shade 5, and IsMouseOver to
 * shade 6. An unmapped color, or a parameter that is not a string, gives "Brush.Transparent".
 */
using Weldalio.UI.Attach;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 功能按钮 Border颜色资源转换器
    /// </summary>
    public class FuncBorderBrushkeyConverter : IValueConverter
    {
        /// <summary>
        /// The entries equal those of the table in FuncBackgroundBrushKeyConverter, so both
        /// converters give the same key for a given color and state. "IsEnabled" must stay in each
        /// inner table, because Convert reads it with the indexer as its fallback.
        /// </summary>
        private Dictionary<ColorType, Dictionary<string, string>> FuncBordergroundMap = new Dictionary<ColorType, Dictionary<string, string>>()
        {
            {
                ColorType.Blue,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Blue4" },
                    { "IsChecked", "Brush.Blue5" },
                    { "IsPressed", "Brush.Blue5" },
                    { "IsMouseOver", "Brush.Blue6" },
                }
            },
            {
                ColorType.Yellow,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Yellow4" },
                    { "IsChecked", "Brush.Yellow5" },
                    { "IsPressed", "Brush.Yellow5" },
                    { "IsMouseOver", "Brush.Yellow6" },
                }
            },
            {
                ColorType.Green,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Green4" },
                    { "IsChecked", "Brush.Green5" },
                    { "IsPressed", "Brush.Green5" },
                    { "IsMouseOver", "Brush.Green6" },
                }
            },
            {
                ColorType.Red,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Red4" },
                    { "IsChecked", "Brush.Red5" },
                    { "IsPressed", "Brush.Red5" },
                    { "IsMouseOver", "Brush.Red6" },
                }
            }
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: Red with "IsMouseOver" returns "Brush.Red6". A null parameter fails the
            // string test and returns "Brush.Transparent". A state name missing from the table,
            // such as "IsFocused", gets the IsEnabled key, "Brush.Red4" for Red.
            if (value is ColorType && parameter is string && FuncBordergroundMap.TryGetValue((ColorType)value, out var subdic))
            {
                if (subdic.TryGetValue((string)parameter, out var colorRef))
                    return colorRef;
                return subdic["IsEnabled"];
            }
            return "Brush.Transparent";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
