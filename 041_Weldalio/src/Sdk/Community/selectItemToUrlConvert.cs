/*
 * Turns a selected tab into its URL for binding: null gives an empty string, and ConvertBack hands
 * the value back unchanged.
 */
using System;
using System.Windows.Data;

namespace Weldalio.Sdk.Community
{
    public class SelectItemToUrlConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value==null)
            {
                return string.Empty;
            }
            return (value as TabContentModel).Url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
