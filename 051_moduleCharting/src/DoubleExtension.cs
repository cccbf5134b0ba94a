namespace Module.Charting
{
    using System;

    /// <summary>
    /// 自定义扩展方法
    /// </summary>
    public static class DoubleExtension
    {                                             

        /// <summary>
        /// 判断是否大于等于A
        /// </summary>
        /// <param name="N"></param>
        /// <param name="A"></param>
        /// <returns></returns>
        public static bool IsBiggerOrEqual(this double N, double A)
        {
            // Equals makes NaN equal to NaN, so two NaNs return true here where >= would return
            // false.
            return N > A || N.Equals(A);
        }

        /// <summary>
        /// 判断是否小于等于A
        /// </summary>
        /// <param name="N"></param>
        /// <param name="A"></param>
        /// <returns></returns>
        public static bool IsSmallerOrEqual(this double N, double A)
        {
            // Same NaN rule as IsBiggerOrEqual: NaN compared with NaN returns true.
            return N < A || N.Equals(A);
        }

    }

}
