/*
 * Converts a big-trade row value into one of its display properties for WPF binding. The _id field
 * picks the property: text, mark drawing, foreground brush, time, font key or thickness.
 * ConvertBack returns its input unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 特殊数据处理转换类
    /// </summary>
    public class SpecialConvert : IValueConverter
    {
        /// <summary>
        /// Set on each converter instance. Values 1 to 5 pick a specific property, and any other
        /// value, including the default 0, falls through to thickness.
        /// </summary>
        public long _id = 0;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var _value = value as BigTradeRowValue;
            if (_value == null)
            {
                // Null and any value that is not a row both yield an empty string.
                return "";
            }
            else
            {
                if (_id == 1)
                {
                    return _value.m_value;
                }
                else if (_id == 2)
                {
                    // The drawing and brush cases look up theme resources by the key stored on the
                    // row.
                    return UI.Theme.Drawings[_value.mark_key];
                }
                else if (_id == 3)
                {
                    return UI.Theme.Brushes[_value.foreground_key];
                }
                else if (_id == 4)
                {
                    return _value.time;
                }
                else if (_id == 5)
                {
                    return _value.fontkey;
                }
                else
                {
                    return _value.thickness;
                }
            }

        }
    }
}
