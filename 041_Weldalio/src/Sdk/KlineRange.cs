using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// K线数据范围信息
    /// </summary>
    public class KlineRange
    {
        /// <summary>
        /// K线总数
        /// </summary>
        public int DataCount { get; set; }
        
        /// <summary>
        /// 最早时间
        /// </summary>
        public DateTime? StartTime { get; set; }
        
        /// <summary>
        /// 最晚时间
        /// </summary>
        public DateTime? EndTime { get; set; }
    }
}
