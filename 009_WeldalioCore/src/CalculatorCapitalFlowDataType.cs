namespace Weldalio.Core
{
    /// <summary>
    /// Numeric values are explicit, so members must not be renumbered if the integers are stored or
    /// compared.
    /// </summary>
    public enum CalculatorCapitalFlowDataType
    {
        /// <summary>
        /// 流入
        /// </summary>
        LiuRu = 0,

        /// <summary>
        /// 流出
        /// </summary>
        LiuChu = 1,
        /// <summary>
        /// 净额
        /// </summary>
        JingE = 2,

        /// <summary>
        /// 净额占比
        /// </summary>
        JingEZhanbi = 3,

        /// <summary>
        /// 总额
        /// </summary>
        ZongE = 4,

        /// <summary>
        /// 总额占比
        /// </summary>
        ZongEZhanbi = 5,

    }
}
