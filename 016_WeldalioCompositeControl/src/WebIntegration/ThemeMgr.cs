using Weldalio.ContextImpl;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// The client's skin as a page sees it through the Util dispatcher: the current skin's name, and
    /// the page's dark, black and white choices, each switched through the program's skin change
    /// (ClientContextHelper.ApplyClientSkin): dark is ThemeDark, black ThemeClassic, white ThemeLight.
    /// </summary>
    public static class ThemeMgr
    {
        public static string GetCurrentTheme() => Weldalio.UI.Theme.LastThemeName;

        public static void SetCurrentDarkTheme() => ClientContextHelper.ApplyClientSkin("ThemeDark");

        public static void SetCurrentBlackTheme() => ClientContextHelper.ApplyClientSkin("ThemeClassic");

        public static void SetCurrentWhiteTheme() => ClientContextHelper.ApplyClientSkin("ThemeLight");
    }
}
