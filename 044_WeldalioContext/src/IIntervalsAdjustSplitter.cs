/*
 * Older interval splitter. Split returns nothing, so its outcome is read from MaxValue, MinValue,
 * Interval, IntervalCount and Values. PreSplitFactor, ExternFactor and IntervalTable are the
 * settings it splits with.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// 通暨分割器，老算法！！！
    /// </summary>
    public interface IIntervalsAdjustSplitter
    {
        double MaxValue { get; }
        double MinValue { get; }
        double Interval { get; }
        int IntervalCount { get; }

        List<double> Values { get; }

        /// <summary>
        /// 预分割因子，就是说，暗示用户传过来的要分割区间的范围比实际范围大这么多分数
        /// </summary>
        int PreSplitFactor { get; set; }

        /// <summary>
        /// 额外的分割因子
        /// </summary>
        double ExternFactor { get; set; }

        /// <summary>
        /// 分割时的查找表。如果没指定，就按内置的来
        /// </summary>
        double[] IntervalTable { get; set; }

        void Split(double start, double end);
    }
}
