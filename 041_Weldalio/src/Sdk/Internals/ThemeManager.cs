using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Sdk.Internals
{
    /// <summary>
    /// The theme settings of this machine (ThemeConfigKeys), read at start before any sign-in: the
    /// [theme] section of users\config\theme.ini beside the program. A theme name never saved is
    /// ThemeClassic, the default dark scheme. The chart colours a user picks (the candle and trend colour
    /// dialogs) are kept per theme in a section of their own, [biz_&lt;theme&gt;], as brush key = colour.
    /// </summary>
    public class ThemeManager
    {
        const string Section = "theme";

        public static ThemeManager Current { get; } = new ThemeManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "theme.ini"));

        readonly string path;

        public ThemeManager(string path)
        {
            this.path = path;
        }

        /// <summary>The saved value; empty when none (the theme name: ThemeClassic).</summary>
        public string GetValue(string key)
        {
            var fallback = key == ThemeConfigKeys.ThemeName ? Weldalio.UI.ThemeNameIds.ThemeClassic : string.Empty;
            return ini_file.GetPrivateProfileString(Section, key, fallback, path);
        }

        public bool SetValue(string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return ini_file.WritePrivateProfileString(Section, key, value, path);
        }

        static string BizSection(string themeName) => "biz_" + themeName;

        /// <summary>Puts the colours saved for <paramref name="themeName"/> into <paramref name="scheme"/>.</summary>
        public void ChangeToBizColor(string themeName, ThemeColorScheme scheme)
        {
            if (scheme == null)
            {
                return;
            }
            if (ini_file.GetPrivateProfileIniDictionary(path).TryGetValue(BizSection(themeName), out var saved))
            {
                foreach (var pair in saved)
                {
                    if (ColorConverter.ConvertFromString(pair.Value) is Color color)
                    {
                        scheme.ModifyBrush(pair.Key, new SolidColorBrush(color));
                    }
                }
            }
        }

        /// <summary>Keeps the brushes of <paramref name="dictionary"/> as the applied theme's colours.</summary>
        public void SaveBizBrush(ResourceDictionary dictionary)
        {
            foreach (var key in dictionary.Keys)
            {
                if (dictionary[key] is SolidColorBrush brush)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    ini_file.WritePrivateProfileString(BizSection(Theme.LastThemeName), key.ToString(), brush.Color.ToString(), path);
                }
            }
        }

        /// <summary>The theme's brushes with the saved colours in place (the colours a dialog goes back to).</summary>
        public ResourceDictionary BizColorDictionary(string themeName)
        {
            var scheme = Theme.CloneColorScheme(themeName);
            ChangeToBizColor(themeName, scheme);
            return scheme?.ResourceDictionary ?? new ResourceDictionary();
        }
    }
}
