/*
 * Writes and reads single keys of an INI file through Windows profile-string calls.
 */
using System.IO;
using Weldalio.Sdk;
using Weldalio.UI.Theming;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public static class IniFile
    {
        /// <summary>
        /// 保存ini文件
        /// </summary>
        public static void SaveIniFile(string section, string key, string value, string path)
        {
            // A null value is written as an empty string.
            WinApi.WritePrivateProfileString(section, key, value == null ? "" : value, path);
        }
        /// <summary>
        /// 获取ini文件
        /// </summary>
        /// <param name="path">指标key的ini存储路径</param>
        public static string GetInitKeyValue(string secion, string key, string path)
        {
            if (File.Exists(path))
            {
                // "-1" is the not-found default, so a stored "-1", an empty value and a missing
                // key all come back as string.Empty, as does a missing file.
                string outStr = ini_file.GetPrivateProfileString(secion, key, "-1", path);
                if (!string.IsNullOrEmpty(outStr) && outStr != "-1")
                {
                    return outStr;
                }
            }
            return string.Empty;
        }
    }
}
