using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// 通暨分割器，新算法！！！
    /// </summary>
    public interface IIntervalsAdjustSplitter2
    {
        /// <summary>
        /// 下界、上界之外添加5%
        /// </summary>
        double ReservationFactor { get; set; }

        /// <summary>
        /// 下界
        /// </summary>
        double LowerBound { get; set; }

        /// <summary>
        /// 上界
        /// </summary>
        double UpperBound { get; set; }

        /// <summary>
        /// 是否对称
        /// </summary>
        bool IsSymmetry { get; set; }

        /// <summary>
        ///  预分割因子，用户传过来的要分割区间的范围比实际范围大这么多分数
        /// </summary>
        int PreSplitFactor { get; set; }

        /// <summary>
        /// 分割时的查找表。如果没指定，就按内置的来
        /// </summary>
        List<double> IntegerReferenceTable { get; set; }

        /// <summary>
        /// 画布最小高度
        /// </summary>
        double MinH { get; set; }

        /// <summary>
        /// 坐标轴最大值
        /// </summary>
        double MaxAxixValue { get; }

        /// <summary>
        /// 坐标轴最小值
        /// </summary>
        double MinAxixValue { get; }

        /// <summary>
        /// 坐标轴单位区间值
        /// </summary>
        double Interval { get; }

        /// <summary>
        /// 计算坐标轴
        /// </summary>
        void CalcAxis(double height);
    }
}
