using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// These are resource key names for the skin's font families (the first two) and font sizes
    /// (the rest). Each must match the skin's key exactly.
    /// </summary>
    public sealed class FontKeys
    {
        /// <summary>
        /// The class has static members only and cannot be instantiated.
        /// </summary>
        private FontKeys() { }
		/// <summary>
        /// 字体
        /// </summary>
        public static string DefaultFamily { get; } = "FontFamily.Default";
        /// <summary>
        /// 实心字体
        /// </summary>
        public static string SystemButton { get; } = "FontFamily.SystemButton";

        /// <summary>
        /// 大号
        /// </summary>
        public static string Biggest { get; } = "FontSize.Biggest";

        /// <summary>
        /// 中号
        /// </summary>
        public static string Bigger { get; } = "FontSize.Bigger";

        /// <summary>
        /// 普通
        /// </summary>
        public static string Normal { get; } = "FontSize.Normal";

        /// <summary>
        /// 小号
        /// </summary>
        public static string Smaller { get; } = "FontSize.Smaller";

        /// <summary>
        /// 超小
        /// </summary>
        public static string Smallest { get; } = "FontSize.Smallest";

    }
}
