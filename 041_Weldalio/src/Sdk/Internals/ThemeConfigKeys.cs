namespace Weldalio.Sdk.Internals
{
    /// <summary>
    /// The keys of the theme settings (ThemeManager): each its own name.
    /// </summary>
    public static class ThemeConfigKeys
    {
        /// <summary>The colour scheme's unique name (Theme.LastThemeName's values: ThemeClassic, ThemeLight, ...).</summary>
        public const string ThemeName = "ThemeName";

        /// <summary>The rise/fall colour mode, such as ColorRedRiseGreenFallMode.</summary>
        public const string ThemeMode = "ThemeMode";

        /// <summary>"true" or "false": the chart's water effect.</summary>
        public const string WaterEffect = "WaterEffect";
    }
}
