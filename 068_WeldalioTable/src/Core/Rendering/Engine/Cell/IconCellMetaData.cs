using System.Windows;

namespace Weldalio.Table.Core.Rendering.Engine.Cell
{
    /// <summary>
    /// Icon cells default to right alignment and the Icon renderer.
    /// </summary>
    internal class IconCellMetaData : Rendering.Cell.CellMetaData
    {
        /// <summary>
        /// 图标宽度
        /// </summary>
        public int IconWidth { get; set; } = 16;
        /// <summary>
        /// 图标高度
        /// </summary>
        public int IconHeight { get; set; } = 16;
        /// <summary>
        /// 图标左边间距
        /// </summary>
        public int LeftSpacing { get; set; } = 5;

        /// <summary>
        /// 图标是否可见
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public IconCellMetaData()
        {
            this.HorizontalAlignment = HorizontalAlignment.Right;
            this.CellType = CellRenderers.Icon;
        }
        /// <summary>
        /// 图标key
        /// </summary>
        public string IconKey { get; set; }
        /// <summary>
        /// 图标右边间距
        /// </summary>
        public int RightSpacing { get; set; }

        /// <summary>
        /// 控制当宽度小于这个数值的时候，不显示图标
        /// </summary>
        public int LimitWidthShow { get; set; }

        /// <summary>
        /// 是否为GeometryGroup类型图标
        /// 设置GeometryGroup类型，支持描边和颜色
        /// </summary>
        public bool IsGeometryGroup { get; set; }

        /// <summary>
        /// 图标边框颜色key
        /// </summary>
        public string BorderBrushKey { get; set; }

        /// <summary>
        /// 鼠标悬浮图标边框颜色key
        /// </summary>
        public string MouseOverBorderBrushKey { get; set; }
        /// <summary>
        /// 悬浮提示文本
        /// </summary>
        public string HoverTipText { get; set; }
    }
}
