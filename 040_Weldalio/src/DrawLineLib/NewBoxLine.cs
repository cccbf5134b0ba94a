using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Default appearance for a box: a yellow outline with the same key filled at 0.15 opacity,
    /// matching RectangleLine.
    /// </summary>
    public class NewBoxLine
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

        #region Background config properties
        /// <summary>
        /// 背景笔刷Key
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        /// <summary>
        /// 背景透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;
        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;
        #endregion
    }
}
