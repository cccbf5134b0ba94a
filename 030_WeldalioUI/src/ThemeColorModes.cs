namespace Weldalio.UI
{
    /// <summary>
    /// Resource names for the up/down color schemes. Switching modes should swap which brushes
    /// DataRise and DataFall resolve to.
    /// </summary>
    public static class ThemeColorModes
    {
        /// <summary>
        /// 红涨绿跌
        /// </summary>
        public const string ColorRedRiseGreenFallMode = "ColorRedRiseGreenFallMode";

        /// <summary>
        /// 绿涨红跌
        /// </summary>
        public const string ColorGreenRiseRedFallMode = "ColorGreenRiseRedFallMode";

        /// <summary>
        /// 看盘专业模式
        /// </summary>
        public const string ColorHelpMode = "ColorHelpMode";
    }
}
