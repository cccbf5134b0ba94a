/*
 * Zeros one side of a Thickness while a companion element is visible. The first bound value is the
 * Thickness, the second is a Visibility, and the converter parameter names the side (Left, Top,
 * Right or Bottom). While the Visibility is Visible the named side becomes 0. Otherwise, or for an
 * unknown side name, all sides are kept.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 根据方向将单边的值设置为0的转换器
    /// </summary>
    public class OneSideSetZeroConverter : IMultiValueConverter
    {
        public virtual object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no values the result is a uniform thickness of 1; a single value passes through
            // as it is, whatever its type.
            if (value.Length < 2)
            {
                if (value.Length == 0)
                {
                    return new Thickness(1);
                }
                else
                {
                    return value[0];
                }
            }


            object itemAttach = value[0];
            if (itemAttach is Thickness thickness)
            {
                itemAttach = value[1];
                if (itemAttach is Visibility visibility)
                {
                    double left = thickness.Left;
                    double top = thickness.Top;
                    double right = thickness.Right;
                    double bottom = thickness.Bottom;
                    // Hidden and Collapsed both keep every side. Example: (1,1,1,1), Visible,
                    // "Right" gives (1,1,0,1).
                    if (parameter is string pstring && visibility == Visibility.Visible && pstring != null)
                    {
                        switch (pstring)
                        {
                            case "Left":
                                left = 0;
                                break;
                            case "Top":
                                top = 0;
                                break;
                            case "Right":
                                right = 0;
                                break;
                            case "Bottom":
                                bottom = 0;
                                break;
                        }
                    }
                    return new Thickness(left, top, right, bottom);
                }
            }
            // Reached when the first value is not a Thickness or the second is not a Visibility.
            return new Thickness(0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
