/*
 * Maps an Attach.ColorType, together with a control-state name passed as the converter parameter,
 * to the key of a theme brush. It returns the key string rather than the brush. Unknown states
 * fall back to the IsEnabled key, and anything that cannot be mapped yields "Brush.Transparent".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    public class TargetBackgroundBrushKeyConverter : IValueConverter
    {
        /// <summary>
        /// For each colour, the enabled, checked and pressed states share one key. Mouse-over takes
        /// the next shade for Blue, Yellow, Green, Red and Gray, while DarkBlue and DarkRed use one
        /// key for all four states.
        /// </summary>
        private Dictionary<Attach.ColorType, Dictionary<string, string>> TargetBackgroundMap = new Dictionary<Attach.ColorType, Dictionary<string, string>>()
        {
            {
                Attach.ColorType.Blue,
                new Dictionary<string,string>()
                {
                    {"IsEnabled","Brush.Blue2"},
                    {"IsChecked","Brush.Blue2"},
                    {"IsPressed","Brush.Blue2"},
                    {"IsMouseOver","Brush.Blue3"},
                }
            },
            {
                Attach.ColorType.Yellow,
                new Dictionary<string,string>()
                {
                    {"IsEnabled","Brush.Yellow2"},
                    {"IsChecked","Brush.Yellow2"},
                    {"IsPressed","Brush.Yellow2"},
                    {"IsMouseOver","Brush.Yellow3"},
                }
            },
            {
                Attach.ColorType.Green,
                new Dictionary<string,string>()
                {
                    {"IsEnabled","Brush.Green2"},
                    {"IsChecked","Brush.Green2"},
                    {"IsPressed","Brush.Green2"},
                    {"IsMouseOver","Brush.Green3"},
                }
            },
            {
                Attach.ColorType.Red,
                new Dictionary<string,string>()
                {
                    {"IsEnabled","Brush.Red2"},
                    {"IsChecked","Brush.Red2"},
                    {"IsPressed","Brush.Red2"},
                    {"IsMouseOver","Brush.Red3"},
                }
            },
            {
                Attach.ColorType.DarkBlue,
                new Dictionary<string,string>()
                {
                    {"IsEnabled","Brush.C4"},
                    {"IsChecked","Brush.C4"},
                    {"IsPressed","Brush.C4"},
                    {"IsMouseOver","Brush.C4"},
                }
            },
            {
                Attach.ColorType.DarkRed,
                new Dictionary<string,string>()
                {
                    {"IsEnabled","Brush.Red6"},
                    {"IsChecked","Brush.Red6"},
                    {"IsPressed","Brush.Red6"},
                    {"IsMouseOver","Brush.Red6"},
                }
            },
            {
                Attach.ColorType.Gray,
                new Dictionary<string,string>()
                {
                    {"IsEnabled","Brush.Gray2"},
                    {"IsChecked","Brush.Gray2"},
                    {"IsPressed","Brush.Gray2"},
                    {"IsMouseOver","Brush.Gray3"},
                }
            },
        };
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Attach.ColorType)
            {
                var colorType = (Attach.ColorType)value;
                string param = parameter as string;
                // A null or non-string parameter, a non-ColorType value, or a colour missing from
                // the map all reach the "Brush.Transparent" result.
                if (param != null)
                {
                    Dictionary<string, string> innerMap = null;
                    if (TargetBackgroundMap.TryGetValue(colorType, out innerMap))
                    {
                        string brush_key = null;
                        if (innerMap.TryGetValue(param, out brush_key))
                        {
                            // Blue with "IsMouseOver" gives "Brush.Blue3". Blue with "IsFocused"
                            // has no entry and falls to the line below, giving "Brush.Blue2".
                            return brush_key;
                        }
                        // Each of the seven inner maps has an IsEnabled entry, so this lookup
                        // cannot throw for a mapped colour.
                        return innerMap["IsEnabled"];
                    }
                }
            }
            return "Brush.Transparent";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            // The conversion is one-way; a two-way binding that writes back throws.
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
