/*
 * Converts a CellData into the theme brush named by its foreground key. It also provides helpers
 * that map a security's stored color or check number to a brush key.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    public class security_color_converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a CellData gets a transparent brush.
            if (value is CellData data)
            {
                return Weldalio.UI.Theme.Brushes[data.extra?.foreground_key];
            }

            return System.Windows.Media.Brushes.Transparent;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// A lookup result of -1 is treated as no color and yields an empty key. Other numbers are
        /// mapped through Helpers.CheckNumberColorList.
        /// </summary>
        public static string GetSecurityColorKey(Security security)
        {
            var color = SelfStockManager.instance.get_color_check(security.ToString());
            if (color != -1)
            {
                return Helpers.CheckNumberColorList(color);
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup scheme for the check number, but when there is no entry it returns
        /// the Transparent brush key instead of an empty string.
        /// </summary>
        public static string GetSecurityCheckColorKey(Security security)
        {
            var check = SelfStockManager.instance.get_number_check(security.ToString());
            if (check != -1)
            {
                return Helpers.CheckNumberColorList(check);
            }

            return UI.BrushKeys.Transparent;
        }
    }
}
