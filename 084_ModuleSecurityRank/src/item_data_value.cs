/*
 * Pairs a display string with a theme brush key, and converts such a pair to the themed brush in a
 * WPF binding.
 */
using Weldalio.Sdk.Controls;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Module.SecurityRank
{
    public class item_data_value
    {
        public string m_value;
        public string m_brush_key;

        public item_data_value(string value, string brush_key)
        {
            m_value = value;
            m_brush_key = brush_key;
        }
        public override string ToString()
        {
            // The value string itself is shown wherever the pair is turned into text.
            return m_value.ToString();
        }
    }
    public class summary_rank_color_convert : IValueConverter
    {
        public int type_id;

        /// <summary>
        /// Returns its input unchanged, so a two-way binding passes the target value back as is.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            item_data_value model = value as item_data_value;
            // A null value or any other type gives null instead of throwing.
            if (model == null)
            {
                return null;
            }
            return Weldalio.UI.Theme.ResourceBrush(model.m_brush_key);
        }
    }
}
