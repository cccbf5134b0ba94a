using System.Collections.Generic;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 数据系列
    /// </summary>
    public class DataSeries
    {
        /// <summary>
        /// 序列名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 数据值列表（每个X坐标对应一个值）
        /// </summary>
        public List<double> Values { get; set; } = [];

        /// <summary>
        /// 线条/填充颜色
        /// </summary>
        public string Color { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 系列类型（用于判断渲染方式）
        /// </summary>
        public SeriesType Type { get; set; }

        /// <summary>
        /// 额外属性（用于存储特定图表的自定义数据）
        /// 例如：K线图的上涨/下跌、均量标记等
        /// </summary>
        public Dictionary<string, object> Extra { get; set; } = [];
    }
}
