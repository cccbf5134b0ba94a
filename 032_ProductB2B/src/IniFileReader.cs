/*
 * Parses an INI file, read with GBK encoding, into nested dictionaries mapping section to key to
 * value. Parsing happens once, in the constructor. GetSetting then looks values up, returning an
 * empty string when the section or key is absent. Key lines that appear before any section header
 * are placed in a section named "ROOT".
 */
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.IO;

namespace Product.B2B
{
    /// <summary>
    /// 用于读取.ini文件的类
    /// </summary>
    class IniFileReader
    {
        /// <summary>
        /// The outer dictionary and each section dictionary ignore case, so "tou_bing" finds a
        /// "[TOU_BING]" section.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> IniDictionary
        {
            get;
        } = new Dictionary<string, Dictionary<string, string>>(StringComparer.InvariantCultureIgnoreCase);

        public IniFileReader(string filePath)
        {
            this.ReadIniToDictionary(filePath);
        }

        private void ReadIniToDictionary(string ini_file_path)
        {
            // A missing file leaves the dictionary empty, so every later GetSetting call returns
            // an empty string.
            if (!File.Exists(ini_file_path))
            {
                return;
            }

            try
            {
                IniDictionary.Clear();

                Dictionary<string, string> section = null;
                foreach (string lineread in File.ReadAllLines(ini_file_path, WeldalioHelper.GbkEncoding))
                {
                    if (lineread.IsNullOrWhiteSpace())
                    {
                        continue;
                    }
                    string line = lineread.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        // "[TOU_BING]" gives the name "TOU_BING". A repeated header assigns a
                        // fresh dictionary, so keys from the earlier section of that name are
                        // lost.
                        string sectionName = line.Substring(1, line.Length - 2);
                        section = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                        IniDictionary[sectionName] = section;
                    }
                    else
                    {
                        // Splitting at the first '=' only keeps later '=' signs in the value:
                        // "URL=a=b" gives key "URL" and value "a=b". Key and value are not
                        // trimmed, and lines with no '=' are skipped.
                        string[] keyPair = line.Split(new char[] { '=' }, 2);
                        if (keyPair.Length == 2)
                        {
                            if (section == null)
                            {
                                section = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                                IniDictionary["ROOT"] = section;
                            }
                            // A duplicate key within a section overwrites the earlier value.
                            section[keyPair[0]] = keyPair[1];
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception partway through keeps the entries parsed up to that point.
                Logger.Error("ReadIniToDictionary 解析INI文件 " + ini_file_path + " 失败, " + ex.ToString(), true);
            }
        }

        /// <summary>
        /// 从已解析的Ini文件中获取指定的配置项
        /// </summary>
        /// <param name="sectionName">如TOU_BING</param>
        /// <param name="settingName">如COMMERCE_URL</param>
        /// <returns></returns>
        public string GetSetting(string sectionName, string settingName)
        {
            // A null sectionName or settingName makes TryGetValue throw ArgumentNullException.
            if (IniDictionary.TryGetValue(sectionName, out var section))
            {
                if (section.TryGetValue(settingName, out string val))
                    return val;
            }
            return string.Empty;
        }
    }
}
