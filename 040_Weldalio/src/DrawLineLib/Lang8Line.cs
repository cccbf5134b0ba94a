using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Matches Lang3Line and Lang5Line member for member. DashLineType starts at 0 because it has
    /// no initializer, while every other member has an explicit default.
    /// </summary>
    public class Lang8Line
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
