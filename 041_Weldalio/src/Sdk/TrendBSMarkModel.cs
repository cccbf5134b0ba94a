/*
 * Extends BSMarkModel with two times for one mark, so the period-aligned value and the raw value
 * can both be kept.
 */
using System;

namespace Weldalio.Sdk
{
    public class TrendBSMarkModel : BSMarkModel
    {
        /// <summary>
        /// 买卖点过滤之后，周期对齐的时间
        /// </summary>
        public DateTime RoundTime { get; set; }

        /// <summary>
        /// 买卖点过滤之前，原始数据的时间
        /// </summary>
        public DateTime ExactTime { get; set; }
    }
}
