/*
 * Holds default line settings for a drawing: a flag for property-based display, a dash type, and a
 * yellow line style.
 */
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// DashLineType has no initializer, so it starts at the int default of 0; Yellow6 at thickness
    /// 1.0 and full opacity is used until callers set other values.
    /// </summary>
    public class FenceLine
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
