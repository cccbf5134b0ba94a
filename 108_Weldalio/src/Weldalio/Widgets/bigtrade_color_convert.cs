/*
 * WPF value converter that chooses a brush for a bound cell. The public type_id field must be set
 * before binding; for five of its values it returns a fixed brush and ignores the bound value. For
 * any other type_id the brush follows the sign of the bound string.
 */
using System;
using System.Windows.Data;
using static Weldalio.UI.Theme;
using Weldalio.UI;
using System.Globalization;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class bigtrade_color_convert : IValueConverter
    {
        public bigtrade_color_type type_id;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        //设置颜色
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In these five fixed branches the bound value is not read at all.
            if (this.type_id == bigtrade_color_type.DataC2)
            {
                return Weldalio.UI.Theme.Brushes[BrushKeys.C2];
            }
            else if (this.type_id == bigtrade_color_type.blue)
            {
                // Unlike the other branches, this is a fixed WPF system brush, not a theme entry.
                return System.Windows.Media.Brushes.LightBlue;
            }
            else if (this.type_id == bigtrade_color_type.rise)
            {
                return Weldalio.UI.Theme.Brushes[BrushKeys.DataRise];
            }
            else if (this.type_id == bigtrade_color_type.fall)
            {
                return Weldalio.UI.Theme.Brushes[BrushKeys.DataFall];
            }
            else if (this.type_id == bigtrade_color_type.QuickBuy)
            {
                return Weldalio.UI.Theme.Brushes[BrushKeys.Blue6];
            }
            else
            {
                //根据值改变，正负颜色
                if ((value as string).IndexOf("-") < 0)
                {
                    return Weldalio.UI.Theme.Brushes[BrushKeys.DataRise];
                }
                else
                {
                    return Weldalio.UI.Theme.Brushes[BrushKeys.DataFall];
                }
            }
            
        }

    }

}
