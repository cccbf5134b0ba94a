/*
 * Maps a ColorType and a state name, passed as the converter parameter, to the key of a brush
 * resource, returning the key string rather than the brush itself. A nested table holds keys for
 * Blue, Yellow, Green and Red, where IsEnabled, IsChecked, IsPressed and IsMouseOver map to shades
 * 4, 5, 5 and 6. A ColorType outside the table, or a parameter that is not a string, gives
 * "Brush.Transparent".
 */
using Weldalio.UI.Attach;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 功能按钮背景色资源转换器
    /// </summary>
    public class FuncBackgroundBrushKeyConverter : IValueConverter
    {
        /// <summary>
        /// The outer key is the color and the inner key is the state name from the converter
        /// parameter. Every inner table must contain "IsEnabled", because Convert reads it with the
        /// indexer as its fallback.
        /// </summary>
        private Dictionary<ColorType, Dictionary<string, string>> FuncBackgroundMap = new Dictionary<ColorType, Dictionary<string, string>>()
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
            // Example: Green with "IsPressed" returns "Brush.Green5". Green with an unlisted state
            // such as "IsFocused" falls back to the IsEnabled entry, "Brush.Green4".
            if (value is ColorType && parameter is string && FuncBackgroundMap.TryGetValue((ColorType)value, out var subdic))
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
