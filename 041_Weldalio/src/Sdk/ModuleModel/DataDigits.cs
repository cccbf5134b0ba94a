namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 数字位数，如10,000 元，显示10,000，为小数点前0位
    /// </summary>
    public enum DataDigits
    {
        /// <summary>
        /// Each value is the number of digits by which the number is scaled. For example, with Wan
        /// (4) the value 1,000,000 shows as 100.00万.
        /// </summary>
        None  = 0,

        /// <summary>
        /// 小数点前3位，如10.00千
        /// </summary>
        Thousand = 3,

        /// <summary>
        /// 小数点前4位，如100.00万
        /// </summary>
        Wan = 4,

        /// <summary>
        /// 小数点前6位，如1,000.00万
        /// </summary>
        Million = 6,

        /// <summary>
        /// 小数点前8位，如1亿
        /// </summary>
        YI = 8,

        /// <summary>
        /// 小数点前10位，如100亿
        /// </summary>
         Billion=10
    }
}
