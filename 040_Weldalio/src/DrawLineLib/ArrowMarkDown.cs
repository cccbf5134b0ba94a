/*
 * Holds default settings for a text marker with green text on a fully opaque green background,
 * taking its font family and size from the current drawing controller's theme when each instance
 * is created.
 */
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// The font name falls back to an empty string when Theme or ThemeFamily is null, and the size
    /// falls back to 14.0 when the theme gives none; because these are property initializers, later
    /// theme changes do not reach instances that already exist.
    /// </summary>
    public class ArrowMarkDown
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
        public string TextFontBrushKey { get; set; } = BrushKeys.Green6;
        #endregion

        #region Background config properties
        /// <summary>
        /// 背景笔刷Key
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Green6;
        /// <summary>
        /// 背景透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 1.0;
        #endregion
    }
}
