/*
 * Holds a display string paired with a theme brush key, plus a WPF value converter that turns such
 * an item into the matching brush from the theme's brush dictionary, so a binding can color its
 * text by the item's key.
 */
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Weldalio.Widgets
{
    public class SecurityRankItemDataValue
    {
        public string m_value;
        public string m_brush_key;
        public SecurityRankItemDataValue(string value, string brush_key)
        {
            this.m_value = value;
            this.m_brush_key = brush_key;
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }

    public class summary_rank_color_convert : IValueConverter
    {
        public int type_id;
        public object ConvertBack(object value, Type targetType, object parameter,
         CultureInfo culture)
        {
            return value;
        }
        public object Convert(object value, Type targetType, object parameter,
         CultureInfo culture)
        {
            // Any value that is not a SecurityRankItemDataValue, including null, yields null
            // instead of a brush; ConvertBack just passes the value through unchanged.
            var item_data = value as SecurityRankItemDataValue;
            if (item_data == null) return null;
            else return Weldalio.UI.Theme.Brushes[item_data.m_brush_key];
        }
    }

}
