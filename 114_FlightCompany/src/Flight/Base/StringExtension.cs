using System.Globalization;

namespace Flight.Base
{
    /// <summary>
    /// 柜台回报中数值字段的转换，无法解析时取默认值。
    /// </summary>
    public static class StringExtension
    {
        public static double ToDouble(this string value, double defaultValue = 0)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
        }

        /// <summary>
        /// Whether the text reads as a number, in the same form as ToDouble; the number is given out.
        /// </summary>
        public static bool ValidAsDouble(this string value, out double result)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        public static int ToInt(this string value, int defaultValue = 0)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
        }
    }
}
