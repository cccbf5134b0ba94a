/*
 * Three WPF value converters read a CellData whose value has the form "amount|class" and split it
 * on the vertical bar. Two of them turn the class digit 1 to 6 into an icon: one returns a theme
 * drawing and the other builds a new 15 by 15 WeldalioIcon. The third formats the amount as a
 * number and uses yi and wan units when the language ID is Chinese. Other input gives null, or an
 * empty string for the amount converter. Each ConvertBack returns the value unchanged.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI;
    using Weldalio.UI.Controls;

    /// <summary>
    /// 显示 "New" 特别关注图标
    /// </summary>
    public class CellJlrCellImageNewConverter : IValueConverter
    {
        /// <summary>
        /// 转换数值
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>返回结果</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not CellData, including null, go straight to the final null.
            if ((value as CellData) is { } cellData)
            {
                string[] widgetInfos = cellData.value.Split('|');
                // The value must have exactly two parts, so "500|1|x", or a value with no bar,
                // returns null.
                if (widgetInfos.Length == 2)
                {
                    // Only the part after the bar picks the drawing, and digits 5 and 6 map to the
                    // Yu and Kuai drawings instead of numbered ones.
                    if (widgetInfos[1] == "1")
                    {
                        return Theme.Drawings["DrawingGroup.JLR1.New"];
                    }
                    else if (widgetInfos[1] == "2")
                    {
                        return Theme.Drawings["DrawingGroup.JLR2.New"];
                    }
                    else if (widgetInfos[1] == "3")
                    {
                        return Theme.Drawings["DrawingGroup.JLR3.New"];
                    }
                    else if (widgetInfos[1] == "4")
                    {
                        return Theme.Drawings["DrawingGroup.JLR4.New"];
                    }
                    else if (widgetInfos[1] == "5")
                    {
                        return Theme.Drawings["DrawingGroup.JLRYu.New"];
                    }
                    else if (widgetInfos[1] == "6")
                    {
                        return Theme.Drawings["DrawingGroup.JLRKuai.New"];
                    }
                    else
                    {
                        // Any other class text, such as "7" or an empty string, gives no image.
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// ConvertBack (此方法无实现)
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the bound value as is, so a two-way binding writes back whatever it
            // received.
            return value;
        }
    }

    /// <summary>
    /// Uses the same class-digit mapping as the converter above, but builds a fresh icon element on
    /// each call instead of looking up a theme drawing.
    /// </summary>
    public class cell_jlr_cell_image_converter : IValueConverter
    {
        /// <summary>
        /// 转换数值
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>返回结果</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value as CellData) is { } cellData)
            {
                string[] widgetInfos = cellData.value.Split('|');
                if (widgetInfos.Length == 2)
                {
                    if (widgetInfos[1] == "1")
                    {
                        // Each call creates a new icon with both brush keys set to Brush.C2 and a
                        // fixed size of 15 by 15.
                        return new WeldalioIcon("DrawingGroup.JLR1", "Brush.C2", "Brush.C2") { Height = 15, Width = 15 };
                    }
                    else if (widgetInfos[1] == "2")
                    {
                        return new WeldalioIcon("DrawingGroup.JLR2", "Brush.C2", "Brush.C2") { Height = 15, Width = 15 };
                    }
                    else if (widgetInfos[1] == "3")
                    {
                        return new WeldalioIcon("DrawingGroup.JLR3", "Brush.C2", "Brush.C2") { Height = 15, Width = 15 };
                    }
                    else if (widgetInfos[1] == "4")
                    {
                        return new WeldalioIcon("DrawingGroup.JLR4", "Brush.C2", "Brush.C2") { Height = 15, Width = 15 };
                    }
                    else if (widgetInfos[1] == "5")
                    {
                        return new WeldalioIcon("DrawingGroup.JLRYu", "Brush.C2", "Brush.C2") { Height = 15, Width = 15 };
                    }
                    else if (widgetInfos[1] == "6")
                    {
                        return new WeldalioIcon("DrawingGroup.JLRKuai", "Brush.C2", "Brush.C2") { Height = 15, Width = 15 };
                    }
                    else
                    {
                        // Any class text outside 1 to 6 produces no icon.
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// ConvertBack (此方法无实现)
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// Formats the amount part for display; the class part only has to be present so the value
    /// splits into two parts.
    /// </summary>
    public class cell_jlr_celldata_converter : IValueConverter
    {
        /// <summary>
        /// 转换数值
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>返回结果</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value as CellData) is { } cellData)
            {
                string[] widgetInfos = cellData.value.Split('|');
                if (widgetInfos.Length == 2)
                {
                    double intConvert = System.Convert.ToDouble(widgetInfos[0]);
                    // For any language other than zh_cn or zh_tw, the amount goes to
                    // FieldTextConverter.GetQFWNumber with zero as its second argument, and the
                    // unit logic below is skipped.
                    if (Theme.Languages.CurrentLanguageID != "zh_cn" && Theme.Languages.CurrentLanguageID != "zh_tw")
                    {
                        return FieldTextConverter.GetQFWNumber(intConvert, 0);
                    }

                    // The sign is kept apart and the magnitude is scaled, so 123456789 gives
                    // 1.23456789; that is above 1, so the result is "1.23" plus the GetYi unit.
                    double yiCount = Math.Abs(intConvert / 100000000);
                    var symbol = intConvert >= 0 ? string.Empty : "-";
                    // The test is strictly greater than 1, so exactly 100000000 gives a yiCount of
                    // 1 and falls through to the wan branch, which shows "10000" plus the GetWan
                    // unit.
                    if (yiCount > 1)
                    {
                        return symbol + yiCount.ToString("F2") + FieldTextConverter.GetYi();
                    }

                    double wanCount = Math.Abs(intConvert / 10000);
                    // For example, -250000 gives a wanCount of 25 and returns "-25" plus the
                    // GetWan unit; F0 rounds, so 15500 shows as "2".
                    if (wanCount > 1)
                    {
                        return symbol + wanCount.ToString("F0") + FieldTextConverter.GetWan();
                    }

                    // Below 10000 the raw amount is shown with no unit and no rounding; for
                    // example 5000 gives "5000".
                    return symbol + Math.Abs(intConvert);
                }
                else if (cellData.value.Equals("--"))
                {
                    // A value with no bar that equals "--" passes through as the placeholder text.
                    return "--";
                }
            }

            // Anything else, including values that are not CellData, binds as an empty string
            // rather than null.
            return string.Empty;
        }

        /// <summary>
        /// ConvertBack (此方法无实现)
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding gets back exactly what it passed in.
            return value;
        }
    }
}
