/*
 * Trims a CornerRadius to one side for a multi-binding: the first bound value is the radius, and
 * the converter parameter ("Top", "Bottom", "Left" or "Right") names the side whose two corners
 * are kept while the other two become 0. When two values are bound, the second is a Visibility,
 * and the radius passes through untouched only while it is Collapsed. Any other parameter, or a
 * first value that is not a CornerRadius, returns the first value as it is.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 通用复合控件圆角转换器
    /// </summary>
    public class CombineControlCornerConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // 在2个参数的情况下，只有当浮层不可见的时候才直接输出原圆角
            if (value.Length == 2)
            {
                // Visible and Hidden both fall through to the trimming below.
                if (value[0] is CornerRadius _CornorRadius && value[1] is Visibility _IsFloatingVisibility && _IsFloatingVisibility == Visibility.Collapsed)
                {
                    return value[0];
                }
            }
            else if (parameter == null)
            {
                return value[0];
            }

            object itemAttach = value[0];
            if (itemAttach is CornerRadius attach)
            {
                string s_parameter = parameter as string;
                if (s_parameter != null)
                {
                    if (string.Equals("Bottom", s_parameter))
                        return new CornerRadius(0, 0, attach.BottomRight, attach.BottomLeft);
                    if (string.Equals("Top", s_parameter))
                        return new CornerRadius(attach.TopLeft, attach.TopRight, 0, 0);
                    if (string.Equals("Right", s_parameter))
                        return new CornerRadius(0, attach.TopRight, attach.BottomRight, 0);
                    if (string.Equals("Left", s_parameter))
                        return new CornerRadius(attach.TopLeft, 0, 0, attach.BottomLeft);
                }
            }
            return value[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
