using System;
using System.Globalization;

namespace Flight.Base
{
    /// <summary>
    /// 数值的小数位数：价格步长与输入框按它补齐、限制小数。
    /// </summary>
    public static class DoubleExtension
    {
        /// <summary>
        /// Digits after the decimal point, trailing zeros not counted (0.01 gives 2, 3.50 gives 1,
        /// 3 gives 0). The value is read through decimal, which keeps 15 significant digits, so
        /// binary noise such as 0.1 + 0.2 still gives 1; a value decimal cannot hold gives 0.
        /// </summary>
        public static int GetDecimalNumber(this double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) || Math.Abs(value) > (double)decimal.MaxValue)
            {
                return 0;
            }
            string text = ((decimal)value).ToString(CultureInfo.InvariantCulture);
            int point = text.IndexOf('.');
            return point < 0 ? 0 : text.TrimEnd('0').Length - point - 1;
        }
    }
}
