namespace Weldalio.UI
{
    /// <summary>
    ///  主题名称标识符
    /// </summary>
    public class ThemeNameIds
    {
        /// <summary>
        /// 红涨绿跌模式的traditional
        /// 红涨绿跌 是默认dark
        /// </summary>
        public const string ThemeClassic = "ThemeClassic";

        /// <summary>
        /// 红涨绿跌模式的light
        /// 红涨绿跌 是默认light
        /// </summary>
        public const string ThemeLight = "ThemeLight";

        /// <summary>
        /// 红涨绿跌模式的深色
        /// 红涨绿跌 是默认dark
        /// </summary>
        public const string ThemeDark = "ThemeDark";

        /// <summary>
        /// Each theme id's value is the same as its member name. These are const, so their values
        /// are copied into calling assemblies at build time, and changing one means rebuilding
        /// every assembly that uses it.
        /// </summary>
        public const string ThemeTest = "ThemeTest";
    }

    /// <summary>
    /// 主题涨跌颜色模式（行笔涨跌：红涨绿跌，绿涨红跌）
    /// </summary>
    public class ThemeColorModes
    {
        /// <summary>
        /// These are const strings whose values equal their member names. Callers get a copy at
        /// compile time, so renaming a value needs those callers rebuilt as well.
        /// </summary>
        public const string ColorRedRiseGreenFallMode = "ColorRedRiseGreenFallMode";
        public const string ColorGreenRiseRedFallMode = "ColorGreenRiseRedFallMode";
        public const string ColorHelpMode = "ColorHelpMode";
    }
}
