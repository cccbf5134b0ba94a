/*
 * Extends SizeToAdaptPaddingConverter with two more bound values: when seven values arrive and the
 * sixth is true, the seventh is returned unchanged as the padding. Otherwise the base computes the
 * padding from the first five values.
 */
using Weldalio.UI.Attach;
using System;
using System.Windows;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// 尺寸转换控件内间距转换器
    /// </summary>
    public class ExtendSizeToPaddingConverter : SizeToAdaptPaddingConverter
    {
        public override object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.Length == 7 && (bool)value[5])
                return value[6];
            return base.Convert(value, targetType, parameter, culture);
        }
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return base.ConvertBack(value, targetTypes, parameter, culture);
        }
    }
}
