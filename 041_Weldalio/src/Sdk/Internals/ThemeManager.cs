using System;
using System.IO;

namespace Weldalio.Sdk.Internals
{
    /// <summary>
    /// The theme settings of this machine (ThemeConfigKeys), read at start before any sign-in: the
    /// [theme] section of users\config\theme.ini beside the program. A theme name never saved is
    /// ThemeClassic, the default dark scheme.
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
    }
}
