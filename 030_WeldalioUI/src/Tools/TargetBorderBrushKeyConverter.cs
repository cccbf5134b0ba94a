/*
 * Maps a ColorType and a state name given as the converter parameter to the resource key of a
 * button border brush, returned as a string. It covers five colors: Blue, Yellow, Green, Red and
 * Gray. IsEnabled, IsChecked and IsPressed share shade 4, and only IsMouseOver steps up to shade
 * 5. Unlike the function-button key converters, an unmapped color or a parameter that is not a
 * string falls back to "Brush.Gray4" instead of "Brush.Transparent".
 */
using Weldalio.UI.Attach;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 按钮边框颜色资源转换器
    /// </summary>
    public class TargetBorderBrushKeyConverter : IValueConverter
    {
        /// <summary>
        /// Each inner table needs an "IsEnabled" entry, which Convert reads with the indexer when
        /// the state name is missing. Adding a color means adding a full inner table here.
        /// </summary>
        private Dictionary<ColorType, Dictionary<string, string>> TargetBorderMap = new Dictionary<ColorType, Dictionary<string, string>>()
        {
            {
                ColorType.Blue,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Blue4" },
                    { "IsChecked", "Brush.Blue4" },
                    { "IsPressed", "Brush.Blue4" },
                    { "IsMouseOver", "Brush.Blue5" },
                }
            },
            {
                ColorType.Yellow,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Yellow4" },
                    { "IsChecked", "Brush.Yellow4" },
                    { "IsPressed", "Brush.Yellow4" },
                    { "IsMouseOver", "Brush.Yellow5" },
                }
            },
            {
                ColorType.Green,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Green4" },
                    { "IsChecked", "Brush.Green4" },
                    { "IsPressed", "Brush.Green4" },
                    { "IsMouseOver", "Brush.Green5" },
                }
            },
            {
                ColorType.Red,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Red4" },
                    { "IsChecked", "Brush.Red4" },
                    { "IsPressed", "Brush.Red4" },
                    { "IsMouseOver", "Brush.Red5" },
                }
            },
            {
                ColorType.Gray,
                new Dictionary<string, string>()
                {
                    { "IsEnabled", "Brush.Gray4" },
                    { "IsChecked", "Brush.Gray4" },
                    { "IsPressed", "Brush.Gray4" },
                    { "IsMouseOver", "Brush.Gray5" },
                }
            }
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: Gray with "IsMouseOver" gives "Brush.Gray5", and Gray with "IsFocused"
            // falls back to "Brush.Gray4". ColorType.DarkBlue is not in the table, so it also gets
            // "Brush.Gray4", from the final return.
            if (value is ColorType && parameter is string && TargetBorderMap.TryGetValue((ColorType)value, out var subdic))
            {
                if (subdic.TryGetValue((string)parameter, out var colorRef))
                    return colorRef;
                return subdic["IsEnabled"];
            }
            return "Brush.Gray4";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
