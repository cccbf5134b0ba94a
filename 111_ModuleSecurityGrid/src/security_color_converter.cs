/*
 * Supplies colour keys and brushes for securities: Convert turns a CellData's foreground key into
 * a brush through SourceHelper, while the two static helpers look up a security in
 * SelfStockManager by its string form and map the returned number to a colour key.
 */
using Weldalio.Sdk;
using Weldalio.Core;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Module.SecurityGrid
{
    public class security_color_converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is CellData))
            {
                // Values that are not CellData get a transparent brush rather than null.
                return Brushes.Transparent;
            }

            // A missing extra passes a null key to InquireBrush.
            return SourceHelper.Current.InquireBrush((value as CellData).extra?.foreground_key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public static string GetSecurityColorKey(Security security)
        {
            var result = SelfStockManager.instance.get_color_check(security.ToString());
            // A result of -1 marks no entry, and this method then returns an empty key, whereas
            // GetSecurityCheckColorKey falls back to "Brush.Transparent".
            if (result != -1)
            {
                return Helpers.check_number_color_list(result);
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetSecurityCheckColorKey(Security security)
        {
            var result = SelfStockManager.instance.get_number_check(security.ToString());
            if (result != -1)
            {
                return Helpers.check_number_color_list(result);
            }
            else
            {
                return "Brush.Transparent";
            }
        }
    }
}
