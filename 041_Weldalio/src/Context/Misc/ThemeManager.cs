/*
 * Reads and writes the theme name as the ThemeName entry of the SDK theme manager's key-value
 * store, and reports the web theme from the SDK theme helpers.
 */
using Weldalio.Util;

namespace Weldalio.Context.Misc
{
    using SdkThemeHelpers = Weldalio.Sdk.ThemeHelpers;
    using SdkThemeManager = Weldalio.Sdk.Internals.ThemeManager;
    using SdkThemeConfigKeys = Weldalio.Sdk.Internals.ThemeConfigKeys;

    internal class ThemeManager : Singleton<ThemeManager>, IThemeManager
    {
        public string ThemeName
        {
            // SdkThemeManager.Current is looked up again on each get and set.
            get => SdkThemeManager.Current.GetValue(SdkThemeConfigKeys.ThemeName);
            set => SdkThemeManager.Current.SetValue(SdkThemeConfigKeys.ThemeName, value);
        }

        public string WebTheme => SdkThemeHelpers.GetWebTheme();
    }
}
