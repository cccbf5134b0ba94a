using System.Collections.Generic;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 图表数据
    /// </summary>
    public class ChartData
    {
        /// <summary>
        /// X轴数据（时间戳或分类）
        /// </summary>
        public List<double> XValues { get; set; } = [];

        /// <summary>
        /// 数据序列列表
        /// </summary>
        public List<DataSeries> Series { get; set; } = [];

        /// <summary>
        /// 原始索引映射表（仅在过滤数据后使用）
        /// </summary>
        public List<int>? OriginalIndices { get; set; }

        /// <summary>
        /// 图表类型特定的扩展元数据
        /// </summary>
        public Dictionary<string, object> Metadata { get; set; } = [];
    }
}
