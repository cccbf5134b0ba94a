using System.Collections.Generic;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 数据点
    /// </summary>
    public class DataPoint
    {
        /// <summary>
        /// X坐标值（时间或分类索引）
        /// </summary>
        public double XValue { get; set; }

        /// <summary>
        /// Y坐标值
        /// </summary>
        public double YValue { get; set; }

        /// <summary>
        /// 系列名称
        /// </summary>
        public string SeriesName { get; set; } = string.Empty;

        /// <summary>
        /// 数据索引
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 数据点是否有效
        /// </summary>
        public bool IsValid => Index >= 0;
    }

    /// <summary>
    /// 提示框数据
    /// </summary>
    public class TooltipData
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string? Title { get; set; }

        /// <summary>
        /// 数据项列表
        /// </summary>
        public List<TooltipItem> Items { get; set; } = [];
    }

    /// <summary>
    /// 提示框项
    /// </summary>
    public class TooltipItem
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; } = string.Empty;

        /// <summary>
        /// 颜色
        /// </summary>
        public string Color { get; set; } = BrushKeys.C2;
    }
}
