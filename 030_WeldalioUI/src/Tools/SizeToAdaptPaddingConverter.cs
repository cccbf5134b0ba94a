/*
 * Adapts the size-based padding of SizeToPaddingConverter to the kind of widget. Drop-downs use
 * the base "Fixed" paddings. Other widgets use the regular paddings and give up 4 units on the
 * side where a visible docked element sits. Values 0 and 1 feed the base; values 2, 3 and 4 are a
 * Visibility, a Dock and a WidgetType, cast directly.
 */
using Weldalio.UI.Attach;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 尺寸转换控件内间距转换器
    /// </summary>
    public class SizeToAdaptPaddingConverter : SizeToPaddingConverter
    {
        public override object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.Length < 5)
                return new Thickness(0);

            Thickness pt;
            if ((WidgetType)value[4] == WidgetType.wtDropDown)
            {
                pt = (Thickness)base.Convert(value, targetType, "Fixed", culture);
            }
            else
            {
                pt = (Thickness)base.Convert(value, targetType, "", culture);
                // Example: Normal size with a (1,1,1,1) border and a visible element docked Right:
                // the base gives (11,1,11,1), then the right side drops to 7.
                if ((Visibility)value[2] == Visibility.Visible)
                {
                    if ((Dock)value[3] == Dock.Right)
                        pt.Right = pt.Right - 4;
                    else if ((Dock)value[3] == Dock.Left)
                        pt.Left = pt.Left - 4;
                }
            }
            return pt;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
