/*
 * Works out text-box padding from a WidgetSize and a border Thickness, the first two bound values.
 * The standard padding has left and right of 8, and top and bottom of 1, 2 or 4 for Small, Normal
 * or Large; the border is subtracted from it side by side. The converter parameter may then name
 * one side (Left, Top, Right or Bottom) to force to 0. Short input, or values of the wrong type,
 * give a zero Thickness.
 */
using Weldalio.UI.Attach;
using System;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 尺寸转换控件内间距转换器
    /// </summary>
    public class SizeToPaddingConverterTextBox : IMultiValueConverter
    {
        public virtual object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.Length < 2)
                return new Thickness(0);

            object itemAttach = value[0];
            if (itemAttach is WidgetSize widgetSize)
            {
                itemAttach = value[1];
                if (itemAttach is Thickness thickness)
                {
                    // The standard stays at 0 for a size other than the three listed, which leaves
                    // a negated border.
                    Thickness _StandardPadding = new Thickness(0);
                    if (widgetSize.Equals(WidgetSize.Small))
                    {
                        _StandardPadding = new Thickness(8, 1, 8, 1);
                    }
                    else if (widgetSize.Equals(WidgetSize.Normal))
                    {
                        _StandardPadding = new Thickness(8, 2, 8, 2);
                    }
                    else if (widgetSize.Equals(WidgetSize.Large))
                    {
                        _StandardPadding = new Thickness(8, 4, 8, 4);
                    }

                    // Subtracting keeps the outer edge of border plus padding fixed; a border
                    // wider than the standard gives negative padding.
                    double left = _StandardPadding.Left - thickness.Left;
                    double top = _StandardPadding.Top - thickness.Top;
                    double right = _StandardPadding.Right - thickness.Right;
                    double bottom = _StandardPadding.Bottom - thickness.Bottom;

                    // The side is zeroed after the subtraction, so it ends at 0 whatever the
                    // border is, and unknown names change nothing. Example: Small, border
                    // (1,1,1,1), "Left": (8,1,8,1) minus the border gives (7,0,7,0), then the left
                    // side becomes 0 for (0,0,7,0).
                    if (parameter is string pstring && pstring != null)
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
            return new Thickness(0);
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
