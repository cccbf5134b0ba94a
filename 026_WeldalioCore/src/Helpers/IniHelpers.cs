/*
 * Reads INI-style text into a two-level dictionary of sections and key/value strings. Text is
 * decoded as GBK unless the stream overload is given another encoding. The path overloads hand the
 * opened file to the stream parser, which walks each line with a small state machine. The
 * profile-string lookups then read from the resulting IniDictionary and fall back to a caller
 * default. Each path-based call reopens and reparses the file, so a caller reading many keys can
 * parse once with GetPrivateProfileIniDictionary and pass that result to the dictionary overload.
 */
using Weldalio.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Weldalio.Core.Helpers
{
    public class IniHelpers
    {
        public static Encoding GbkEncoding { get; } = Encoding.GetEncoding(CodePageType.Gbk.ToCodePage());

        /// <summary>
        /// Parses the whole file on every call, with values trimmed; a missing file gives an empty
        /// dictionary, so the default comes back.
        /// </summary>
        public static string GetPrivateProfileString(string section, string key, string default_value, string filePath)
        {
            return GetPrivateProfileString(ParseIniFile(filePath, ParseIniFlag.TrimSpace), section, key, default_value);
        }
        /// <summary>
        /// Returns the default when either the section or the key is absent; both dictionaries use
        /// the default string comparer, so lookups are case-sensitive.
        /// </summary>
        public static string GetPrivateProfileString(IniDictionary file_param_dic, string sectionName, string keyName, string default_value)
        {
            if (file_param_dic.TryGetValue(sectionName, out var section) && section.TryGetValue(keyName, out var val))
                return val;
            return default_value;
        }
        public static IniDictionary GetPrivateProfileIniDictionary(string filePath)
        {
            return ParseIniFile(filePath, ParseIniFlag.TrimSpace);
        }

        /// <summary>
        /// 解析INI文件
        /// </summary>
        /// <param name="ini_file_path">Ini文件路径</param>
        /// <returns>返回解析好的字典</returns>
        public static IniDictionary ParseIniFile(string ini_file_path, ParseIniFlag parse_ini_flag = ParseIniFlag.Original)
        {
            // A missing file, or any error while opening or reading it, produces an empty
            // dictionary instead of an exception.
            if (!File.Exists(ini_file_path))
                return new IniDictionary();

            try
            {
                using (var fs = File.OpenRead(ini_file_path))
                    return ParseIniFile(fs, parse_ini_flag);
            }
            catch (Exception)
            {
                return new IniDictionary();
            }
        }
        internal static IniDictionary ParseIniFile(Stream stream, ParseIniFlag parse_ini_flag = ParseIniFlag.Original, Encoding encoding = null)
        {
            string read_line;
            var ini_container = new IniDictionary();
            using (var sr = new StreamReader(stream, encoding ?? GbkEncoding))
            {
                // Carries the latest section header across lines; key/value lines before the first
                // header have no section and are dropped.
                IniSection section = null;
                while ((read_line = sr.ReadLine()) != null)
                {
                    var section_name = string.Empty;
                    // State 0 skips leading spaces, 1 collects a section name, 2 collects a key up
                    // to the first '=', and 3 takes everything after it as the value.
                    var match_state = 0;
                    var keyname = new StringBuilder();
                    var keyvalue = new StringBuilder();
                    foreach (var c in read_line)
                    {
                        switch (match_state)
                        {
                            case 0:
                                if (c == ' ')
                                    continue;
                                if (c == '[')
                                    match_state = 1;
                                else
                                {
                                    match_state = 2;
                                    keyname.Append(c);
                                }
                                continue;

                            // A ']' or ';' ends the name and starts a fresh section, but only the
                            // first occurrence of a name is stored in the result; this break
                            // leaves the switch and the break below stops the line, so text after
                            // ']' is ignored.
                            case 1:
                                if (c == ']' || c == ';')
                                {
                                    match_state = 0;
                                    section = new IniSection();
                                    if (ini_container.ContainsKey(section_name))
                                        break;
                                    ini_container.Add(section_name, section);
                                    break;
                                }
                                section_name += c.ToString();
                                continue;

                            case 2:
                                if (c == '=')
                                {
                                    match_state = 3;
                                    continue;
                                }
                                keyname.Append(c);
                                continue;

                            case 3:
                                keyvalue.Append(c);
                                continue;
                        }
                        break;
                    }
                    // Only lines that reached '=' carry a pair; headers, blank lines and lines
                    // without '=' stop here.
                    if (match_state != 3)
                        continue;

                    // The key keeps any spaces before '=' and only TrimSpace trims the value, so '
                    // port = 80' gives key 'port ' with value ' 80' (Original) or '80'
                    // (TrimSpace); a repeated key keeps its first value.
                    switch (parse_ini_flag)
                    {
                        case ParseIniFlag.Original:
                            if (section != null && !section.ContainsKey(keyname.ToString()))
                                section.Add(keyname.ToString(), keyvalue.ToString());
                            break;

                        case ParseIniFlag.TrimSpace:
                            if (section != null && !section.ContainsKey(keyname.ToString()))
                                section.Add(keyname.ToString(), keyvalue.ToString().Trim());
                            break;
                    }
                }
            }
            return ini_container;
        }
    }

    public class IniDictionary : Dictionary<string, IniSection>
    {
    }

    public class IniSection : Dictionary<string, string>
    {
    }
}
