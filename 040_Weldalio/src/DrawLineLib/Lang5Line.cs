using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Same members and defaults as Lang3Line and Lang8Line, but a separate type, so changing a
    /// default here does not change them. DashLineType also starts at 0, outside the listed codes.
    /// </summary>
    public class Lang5Line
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
        /// 线条颜色
        /// </summary>
        public string LineBrushKey { get; set; } = Weldalio.UI.BrushKeys.Yellow6;

        /// <summary>
        /// 线条粗细
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示文字标记
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
    }
}
