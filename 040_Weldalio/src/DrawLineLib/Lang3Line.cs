using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// DashLineType has no initializer and starts at 0, which is none of the codes 1, 3 or 4 listed
    /// below. Every other setting has an explicit default, and both LineThickness and LineOpacity
    /// start at 1.
    /// </summary>
    public class Lang3Line
    {
        /// <summary>
        /// DrawLine线条的标记的虚线类型
        /// 1：Solid 实线
        /// 4: Dot 点虚线
        /// 3: Dash 虚线
        /// </summary>
        public int DashLineType { get; set; }

        /// <summary>
        /// 是否属性应用新画、选中线
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条的颜色
        /// </summary>
        public string LineBrushKey { get; set; } = Weldalio.UI.BrushKeys.Yellow6;

        /// <summary>
        /// 线条的粗细
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条的透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示文字标记
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
    }
}
