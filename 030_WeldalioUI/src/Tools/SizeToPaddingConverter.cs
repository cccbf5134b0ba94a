/*
 * Derives a control's inner padding from its WidgetSize (first bound value) and its border
 * Thickness (second bound value), so that border plus padding equals a standard padding for that
 * size. The parameter "Fixed" selects a narrower set with left 8 and right 4, and any other
 * parameter uses symmetric paddings. Inputs that do not match these types give a zero Thickness.
 */
using Weldalio.UI.Attach;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 尺寸转换控件内间距转换器
    /// </summary>
    public class SizeToPaddingConverter : IMultiValueConverter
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
                    // parameter.Equals uses object equality, so only a parameter equal to the
                    // string "Fixed" matches.
                    bool isFixed = parameter != null && parameter.Equals("Fixed");
                    Thickness _StandardPadding = new Thickness(0);
                    // A WidgetSize other than Small, Normal or Large leaves the standard at 0, so
                    // the result is the negated border.
                    if (widgetSize.Equals(WidgetSize.Small))
                    {
                        _StandardPadding = isFixed ? new Thickness(8, 1, 4, 1) : new Thickness(8, 1, 8, 1);
                    }
                    else if (widgetSize.Equals(WidgetSize.Normal))
                    {
                        _StandardPadding = isFixed ? new Thickness(8, 2, 4, 2) : new Thickness(12, 2, 12, 2);
                    }
                    else if (widgetSize.Equals(WidgetSize.Large))
                    {
                        _StandardPadding = isFixed ? new Thickness(8, 4, 4, 4) : new Thickness(16, 4, 16, 4);
                    }
                    // Example: Large, not fixed, border (1,1,1,1): (16,4,16,4) minus the border
                    // gives (15,3,15,3).
                    return new Thickness(_StandardPadding.Left - thickness.Left, _StandardPadding.Top - thickness.Top, _StandardPadding.Right - thickness.Right, _StandardPadding.Bottom - thickness.Bottom);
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
