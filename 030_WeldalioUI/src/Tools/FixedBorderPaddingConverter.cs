/*
 * Computes an inner padding by subtracting a border Thickness (first bound value) from a standard
 * padding (second bound value), side by side, so border plus padding adds up to the standard.
 * Fewer than two values, or values that are not both Thickness, give a zero Thickness.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 固定的Border内间距转换器
    /// </summary>
    public class FixedBorderPaddingConverter : IMultiValueConverter
    {
        public virtual object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.Length < 2)
                return new Thickness(0);
            object itemAttach = value[0];
            if (itemAttach is Thickness thickness)
            {
                itemAttach = value[1];
                if (itemAttach is Thickness _StandardPadding)
                {
                    // Example: standard (12,2,12,2) minus border (1,1,1,1) gives (11,1,11,1). A
                    // border thicker than the standard gives negative sides.
                    return new Thickness(_StandardPadding.Left - thickness.Left, _StandardPadding.Top - thickness.Top, _StandardPadding.Right - thickness.Right, _StandardPadding.Bottom - thickness.Bottom);
                }
            }
            return new Thickness(0);
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
