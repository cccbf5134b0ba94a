using System;
using System.IO;
using Weldalio.Core.DataModel;

namespace Weldalio.Sdk.Internals
{
    /// <summary>
    /// The language and font settings of this machine (LanguageConfigKeys), read at start: the
    /// [language] section of users\config\language.ini beside the program. A value never saved is
    /// empty, which Theme.ApplyTo takes as the defaults.
    /// </summary>
    public class LanguageManager
    {
        const string Section = "language";

        public static LanguageManager Current { get; } = new LanguageManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "language.ini"));

        readonly string path;

        IniDictionary values;

        public LanguageManager(string path)
        {
            this.path = path;
        }

        /// <summary>Reads the saved settings: once, or again when reload is true.</summary>
        public void Init(bool reload)
        {
            if (values == null || reload)
            {
                values = ini_file.GetPrivateProfileIniDictionary(path);
            }
        }

        /// <summary>The saved language id of the current settings.</summary>
        public static string GetLanguageType()
        {
            return Current.GetValue(LanguageConfigKeys.LanguageId);
        }

        public string GetValue(string key)
        {
            Init(false);
            return ini_file.GetPrivateProfileString(values, Section, key, string.Empty);
        }

        public bool WriteValue(string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var written = ini_file.WritePrivateProfileString(Section, key, value, path);
            Init(true);
            return written;
        }
    }
}
