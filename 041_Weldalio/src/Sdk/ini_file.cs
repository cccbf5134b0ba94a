using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The settings kept in ini files (GBK text, as WeldalioHelper.ParseIniFile reads them), read
    /// and written as Windows' profile functions do: names compared without case, a null value
    /// removes its key, a null key removes the whole section.
    /// </summary>
    public static class ini_file
    {
        // The block layout (its columns or rows, blocks and colours), which PositionBlockManager keeps in its files.
        public static int GetPositionColOrRow(string ColOrRow) => PositionBlockManager.GetPositionColOrRow(ColOrRow);
        public static Dictionary<int, Core.Block> GetPositionBlock() => PositionBlockManager.GetPositionBlock();
        public static Dictionary<int, string> GetPositionColor() => PositionBlockManager.GetPositionColor();
        public static void CreatePositionXml(int Row, int col, Dictionary<int, Core.Block> positionBlock) => PositionBlockManager.CreatePositionXml(Row, col, positionBlock);
        public static void CreatePositionColorXml(int Row, int col, Dictionary<int, string> positionColor) => PositionBlockManager.CreatePositionColorXml(Row, col, positionColor);

        /// <summary>The value under the section and key; defaultValue when either is not there.</summary>
        public static string GetPrivateProfileString(IniDictionary ini, string section, string key, string defaultValue)
        {
            var found = ini?.FirstOrDefault(s => string.Equals(s.Key, section, StringComparison.OrdinalIgnoreCase)).Value;
            var value = found?.FirstOrDefault(k => string.Equals(k.Key, key, StringComparison.OrdinalIgnoreCase));
            return value?.Key == null ? defaultValue : value.Value.Value;
        }

        /// <summary>The value under the section and key of the file at path; defaultValue when any is missing.</summary>
        public static string GetPrivateProfileString(string section, string key, string defaultValue, string path)
        {
            return GetPrivateProfileString(GetPrivateProfileIniDictionary(path), section, key, defaultValue);
        }

        /// <summary>As the form above, into returned cut to size - 1 characters; gives the length copied.</summary>
        public static int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returned, int size, string path)
        {
            var value = GetPrivateProfileString(section, key, defaultValue, path) ?? string.Empty;
            if (value.Length > size - 1)
            {
                value = value.Substring(0, Math.Max(0, size - 1));
            }
            returned.Clear().Append(value);
            return value.Length;
        }

        /// <summary>Every section of the file at path; empty when the file cannot be read.</summary>
        public static IniDictionary GetPrivateProfileIniDictionary(string path)
        {
            return File.Exists(path) ? WeldalioHelper.ParseIniFile(path) : new IniDictionary();
        }

        /// <summary>
        /// Sets key=value in the section (both added when absent), keeping the file's other lines;
        /// false when the file cannot be written.
        /// </summary>
        public static bool WritePrivateProfileString(string section, string key, string value, string path)
        {
            try
            {
                var lines = File.Exists(path) ? File.ReadAllLines(path, WeldalioHelper.GbkEncoding).ToList() : new List<string>();
                int start = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
                if (start < 0)
                {
                    if (key == null || value == null)
                    {
                        return true;
                    }
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else
                {
                    int end = lines.FindIndex(start + 1, l => l.TrimStart().StartsWith("["));
                    end = end < 0 ? lines.Count : end;
                    if (key == null)
                    {
                        lines.RemoveRange(start, end - start);
                    }
                    else
                    {
                        int at = lines.FindIndex(start + 1, end - start - 1, l => l.Contains("=")
                            && string.Equals(l.Substring(0, l.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase));
                        if (value == null)
                        {
                            if (at >= 0) lines.RemoveAt(at);
                        }
                        else if (at >= 0)
                        {
                            lines[at] = key + "=" + value;
                        }
                        else
                        {
                            // After the section's last non-blank line, so blank lines stay between sections.
                            int last = end - 1;
                            while (last > start && string.IsNullOrWhiteSpace(lines[last])) last--;
                            lines.Insert(last + 1, key + "=" + value);
                        }
                    }
                }
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllLines(path, lines, WeldalioHelper.GbkEncoding);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
