namespace Weldalio.Sdk
{
    /// <summary>
    /// The theme as web pages take it (their skin or theme parameter).
    /// </summary>
    public static class ThemeHelpers
    {
        /// <summary>
        /// The web theme of the applied scheme, as the browser bridge's getJalsavanTheme maps it:
        /// ThemeDark gray, ThemeClassic and ThemeDarkBlue black, any other white.
        /// </summary>
        public static string GetWebTheme()
        {
            switch (Weldalio.UI.Theme.LastThemeName)
            {
                case "ThemeDark":
                    return "gray";
                case "ThemeClassic":
                case "ThemeDarkBlue":
                    return "black";
                default:
                    return "white";
            }
        }
    }
}
