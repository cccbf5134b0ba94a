/*
 * Maps cell data and securities to theme brushes and brush keys. The converter looks up the brush
 * named by a CellData's foreground key and returns a transparent brush for anything else. The two
 * static helpers choose a colour key for a security, where position highlighting takes priority
 * over colour marks, and a key derived from its number mark.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.TradeData;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class security_color_converter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            var cd = value as CellData;
            if (cd == null)
            {
                return System.Windows.Media.Brushes.Transparent;
            }

            return Weldalio.UI.Theme.Brushes[ cd.extra?.foreground_key ];
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return value;
        }

        /// <summary>
        /// 获取股票对应的颜色
        /// </summary>
        public static string GetSecurityColorKey( Security security )
        {
            // Position highlighting wins; colour marks are consulted only when it does not apply.
            // A missing mark manager or colour mark yields an empty key.
            if( PositionManager.IsNeedHighlight( security ) )
            {
                return PositionManager.HighlightColorKey;
            }

            ColorMark colorMarkInfo = WidgetPluginService.MarkManager?.GetColorMarkInfo( security );
            if( colorMarkInfo == null )
            {
                return String.Empty;
            }
            else
            {
                return colorMarkInfo.ColorResource;
            }
        }

        /// <summary>
        /// 获取颜色标记，检查颜色标记
        /// </summary>
        public static string GetSecurityCheckColorKey( Security security )
        {
            // A missing mark manager or number mark yields the transparent key; otherwise the
            // mark's value selects the colour key.
            NumberMark number = WidgetPluginService.MarkManager?.GetNumberMarkInfo( security );
            if( number == null )
            {
                return BrushKeys.Transparent;
            }
            else
            {
                return Helpers.check_number_color_list( number.Value );
            }
        }
    }
}
