using System.Windows.Media;

namespace QuaviRa
{
    /// <summary>
    /// 字体名中文表示
    /// [基本字体]
    ///    默认中文字体 FontFamily.Default
    ///    系统按钮字体 FontFamily.SystemButton
    /// [字号]
    ///    极小 FontSize.Smaller
    ///    小 FontSize.Small
    ///    中    FontSize.Normal
    ///    大 FontSize.Big
    ///    极大    FontSize.Bigger
    /// </summary>
    public sealed class FontKeys
    {
        private FontKeys() { }
        /// <summary>
        /// [基本字体]
        /// 默认中文字体
        /// </summary>
        public static string DefaultFamily { get;  }="FontFamily.Default";
        /// <summary>
        /// [基本字体]
        /// 系统按钮字体
        /// </summary>
        public static string SystemButton { get; } = "FontFamily.SystemButton";
        /// <summary>
        /// [字号]
        /// 极小 
        /// </summary>
        public static string Smaller { get; } = "FontSize.Smaller";

        /// <summary>
        /// [字号]
        /// 小
        /// </summary>
        public static string Small { get; } = "FontSize.Small";

        /// <summary>
        /// [字号]
        /// 中    
        /// </summary>
        public static string Normal { get; } = "FontSize.Normal";

        /// <summary>
        /// [字号]
        /// 大 
        /// </summary>
        public static string Big { get; } = "FontSize.Big";
        /// <summary>
        /// [字号]
        /// 极大    
        /// </summary>
        public static string Bigger { get; } = "FontSize.Bigger";
    }

}
