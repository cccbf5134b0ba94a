namespace Weldalio.Context
{
    /// <summary>
    /// 缩放参数
    /// </summary>
    public interface SplitParam
    {
        /// <summary>
        /// 一次缩放系数
        /// </summary>
        public int PreSplitFactor { get; }
        /// <summary>
        /// 二次缩放系数
        /// </summary>
        public double ExternFactor { get; }
        /// <summary>
        /// 缩放除权的日期区间分割表
        /// </summary>
        public double[] IntervalTable { get; }
    }
}
