using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Default appearance for a half line (ray). It differs from Line only in IsExtendEnd being
    /// true, so it runs on past its end point.
    /// </summary>
    public class HalfLine
    {
        #region Properties
        /// <summary>
        /// 是否使用新画线基于属性的显示
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚线
        /// </summary>
        public int DashLineType { get; set; }

        /// <summary>
        /// 是否向右延长
        /// </summary>
        public bool IsExtendStart { get; set; } = false;

        /// <summary>
        /// 是否向两边延长
        /// </summary>
        public bool IsExtendEnd { get; set; } = true;

        /// <summary>
        /// 是否存在起始箭头
        /// </summary>
        public bool IsArrowStart { get; set; } = false;

        /// <summary>
        /// 是否存在终止箭头
        /// </summary>
        public bool IsArrowEnd { get; set; } = false;

        #endregion

        #region Line Line config properties
        /// <summary>
        ///线条笔刷Key
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        /// <summary>
        ///线条粗细
        /// </summary>
        public double LineThickness { get; set; } = 1.0;
        /// <summary>
        ///线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1.0;
        #endregion
    }
}
