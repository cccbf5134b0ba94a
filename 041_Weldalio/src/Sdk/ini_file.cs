using System;
using System.Linq;
using Weldalio.Core.DataModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Reads of the settings kept in ini files, once parsed (WeldalioHelper.ParseIniFile): a
    /// section's key as Windows' profile functions read it, names compared without case.
    /// </summary>
    public static class ini_file
    {
        /// <summary>The value under the section and key; defaultValue when either is not there.</summary>
        public static string GetPrivateProfileString(IniDictionary ini, string section, string key, string defaultValue)
        {
            var found = ini?.FirstOrDefault(s => string.Equals(s.Key, section, StringComparison.OrdinalIgnoreCase)).Value;
            var value = found?.FirstOrDefault(k => string.Equals(k.Key, key, StringComparison.OrdinalIgnoreCase));
            return value?.Key == null ? defaultValue : value.Value.Value;
        }
    }
}
