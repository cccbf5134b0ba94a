/*
 * Scales a number into 万, 亿 or 万亿 units and picks a fixed-point format string so the shown value
 * has about `digits` significant digits. The return value is the scaled number, which the caller
 * formats with the out format before appending the out unit.
 */
using static Weldalio.UI.Theme;
using System;

namespace Weldalio.Sdk
{
    public static class DoubleExtension
    {
        /// <summary>
        /// 格式化浮点型转换为字符串
        /// </summary>
        /// <param name="number">待格式化浮点类型</param>
        /// <param name="format">根据浮点类型值返回格式化 格式</param>
        /// <param name="unit">根据浮点类型值返回单位</param>
        /// <param name="digits">公共基础位数</param>
        /// <returns>格式化后的浮点类型</returns>
        public static double FormatOutput(this double number, out string format, out string unit, int digits = 4)
        {
            // NaN 和 无穷大
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                // NaN and infinity come back unchanged, with the general format and no unit.
                format = "G";
                unit = "";
                return number;
            }

            // 0 时输出，返回如0
            if (object.Equals(number, 0))
            {
                format = "F0";
                unit = "";
                return 0;
            }

            double scaled = number;
            double magnitude = Math.Abs(number);
            // 万亿
            if (magnitude / 10000 >= 100000000)
            {
                scaled = number / 10000 / 100000000;
                unit = Languages.GetCurrentLanguageText("万亿");
            }
            // 亿
            else if (magnitude >= 100000000)
            {
                scaled = number / 100000000;
                unit = Languages.GetCurrentLanguageText("亿");
            }
            // 万
            else if (magnitude >= 10000)
            {
                scaled = number / 10000;
                unit = Languages.GetCurrentLanguageText("万");
            }
            else
            {
                unit = "";
            }

            magnitude = scaled;
            // Counts the digits before the decimal point of the scaled value; values below 1 in
            // size, including 0, count as 0 digits.
            int integerDigits = 0;
            while (Math.Abs(magnitude) >= 1)
            {
                magnitude /= 10;
                integerDigits++;
            }

            // Example: 123456789 becomes 1.23456789 亿 with 1 integer digit, so 3 decimals; the
            // rounded text "1.235" keeps all 3, giving F3 and a display of 1.235.
            int decimals = ((integerDigits <= digits) ? (digits - integerDigits) : 0);
            // Invariant culture makes '.' the separator, which is what the IndexOf below looks
            // for.
            string roundedText = Math.Round(scaled, decimals).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            int dotIndex = roundedText.IndexOf('.');
            if (dotIndex >= 0)
            {
                // Trailing zeros drop out of the rounded text, so 12000 becomes 1.2万, rounds to
                // "1.2", and the format shrinks from F3 to F1; text with no dot, such as 0, gives
                // F0.
                decimals = Math.Min(roundedText.Length - (dotIndex + 1), decimals);
            }
            else
            {
                decimals = 0;
            }

            format = $"F{decimals}";
            // 显示原数值（千、百、十、无前缀与符号）or 显示万或亿单位
            return scaled;
        }
    }
}
