/*
 * One-way converter that keeps or zeroes each side of a Thickness according to a comma-separated
 * flag string passed as the converter parameter; converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Theming.Tools.Converter
{
    public class ThicknessSplitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Thickness)
            {
                var th = (Thickness)value; // 4段式厚度
                var convesion = parameter as string;  // 转换标志，左><上><右><下<,1可用，0不启用，例如：1，0，0，1 只有左右边界有效
                if (convesion != null)
                {
                    // Flags are matched exactly against "1" in left, top, right, bottom order, so
                    // with Thickness(5,6,7,8) the parameter "1,0,0,1" yields (5,0,0,8), and a flag
                    // such as " 1" counts as off.
                    var cvt_flage = convesion.Split(',');
                    if (cvt_flage.Length != 4)
                        return th;//如果解析格式有误，返回传入的值
                    else
                        return new Thickness(
                            cvt_flage[0].Equals("1") ? th.Left : 0,
                            cvt_flage[1].Equals("1") ? th.Top : 0,
                            cvt_flage[2].Equals("1") ? th.Right : 0,
                            cvt_flage[3].Equals("1") ? th.Bottom : 0
                            );
                }
            }
            // Reached when the value isn't a Thickness or the parameter isn't a string, returning
            // the input unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
