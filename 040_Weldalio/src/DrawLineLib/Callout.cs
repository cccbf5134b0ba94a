using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Default appearance for a callout: Gray9 text on an opaque Blue6 background. The Blue6 border
    /// is set to 2.0 thickness, but it is hidden by default.
    /// </summary>
    public class Callout
    {
        #region Properties
        /// <summary>
        /// 是否使用新画线基于属性的显示
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        #endregion

        #region Text config properties
        /// <summary>
        /// 字体名称
        /// </summary>
        public string TextFontFamilyName { get; set; } = DrawLineControler.Current.Theme?.ThemeFamily?.ToString() ?? string.Empty.ToString();
        /// <summary>
        /// 字体大小
        /// </summary>
        public double TextFontSize { get; set; } = DrawLineControler.Current.Theme?.DefaultFontSize ?? 14.0;
        /// <summary>
        /// 字体是否加粗
        /// </summary>
        public bool TextBold { get; set; } = false;
        /// <summary>
        /// 字体是否下划线
        /// </summary>
        public bool TextUnderline { get; set; } = false;
        /// <summary>
        /// 笔刷key
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Gray9;
        #endregion

        #region Background config properties
        /// <summary>
        /// 背景笔刷Key
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Blue6;
        /// <summary>
        /// 背景透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 1.0;
        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;
        #endregion

        #region Border config properties
        /// <summary>
        /// 线条笔刷Key
        /// </summary>
        public string BorderBrushKey { get; set; } = BrushKeys.Blue6;
        /// <summary>
        /// 线条粗细
        /// </summary>
        public double BorderThickness { get; set; } = 2.0;
        /// <summary>
        /// 线条透明度
        /// </summary>
        public double BorderOpacity { get; set; } = 1.0;
        /// <summary>
        /// 边框是否可见
        /// </summary>
        public bool BorderVisible { get; set; } = false;
        /// <summary>
        /// 虚线
        /// </summary>
        public int BorderDashType { get; set; } = 0;
        #endregion
    }
}
