namespace Weldalio.UI
{
    /// <summary>
    /// 主题的名称资源Id定义
    /// </summary>
    public static class ThemeNameIds
    {
        /// <summary>
        /// 经典版
        /// </summary>
        public const string ThemeClassic = "ThemeClassic";

        /// <summary>
        /// 简约版
        /// </summary>
        public const string ThemeLight = "ThemeLight";

        /// <summary>
        /// 炫彩版
        /// </summary>
        public const string ThemeDark = "ThemeDark";

        /// <summary>
        /// 夜色版
        /// </summary>
        public const string ThemeDarkBlue = "ThemeDarkBlue"; //主题 ThemeDarkBlue 改注册为夜色

    }
}
