/*
 * Numeric helpers: a range test against upper and lower limits, factories for two kinds of
 * interval splitter, and the integer greatest common divisor and least common multiple.
 */
namespace Weldalio.Context.Tools
{
    public interface IMathTool:IWeldalioInterface
    {
        /// <summary>
        /// 是否超出当前显示范围
        /// </summary>
        bool IsOutRange(double value, double limitUp, double limitDown);


        /// <summary>
        /// 区间分割器
        /// </summary>
        IIntervalsAdjustSplitter CreateIIntervalsAdjustSplitter(int preSplitFactor, double externFactor, double[] customIntervals);


        /// <summary>
        /// 区间分割器：划分区间规则不同
        /// </summary>
        /// <param name="isSymmetry">是否关于X轴对称</param>
        IIntervalsAdjustSplitter2 CreateIIntervalsAdjustSplitter2(double lowerBound, double upperBound, bool isSymmetry);

        int GetGreatestCommonDivisor(int a, int b);

        /// <summary>
        /// By definition lcm(4, 6) = 12, since gcd(4, 6) = 2 and 4 × 6 / 2 = 12; an int return caps
        /// how large a result can be.
        /// </summary>
        int GetLeastCommonMultiple(int a, int b);
    }
}
