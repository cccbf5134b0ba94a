/*
 * Reads and writes single keys of an INI file through the WinApi profile-string calls.
 */
using System.Text;
using System.IO;
using Weldalio.UI.Theming;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    /// <summary>
    /// INI文件操作类
    /// </summary> 
    public static class IniFile
    {
        /// <summary>
        /// 更改Ini文件
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="path"></param>
        public static void SaveIniFile(string section, string key, string value, string path)
        { 
            // A null value is written as an empty string.
            WinApi.WritePrivateProfileString(section, key, value ?? "", path);   
        }

        /// <summary>
        /// 获取Ini文件Key值
        /// </summary>
        /// <param name="secion"></param>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetInitKeyValue(string secion, string key, string path)
        {
            // A missing file, an absent key and a key whose value is literally "-1" all return an
            // empty string, because "-1" is the default passed to the read. Values are read into a
            // 1024-character buffer, so longer values are cut short.
            if (File.Exists(path))
            {
                StringBuilder temp = new StringBuilder(1024);
                WinApi.GetPrivateProfileString(secion, key, "-1", temp, 1024, path);
                var ret = temp.ToString();
                if (!string.IsNullOrEmpty(ret) && ret != "-1")
                {
                    return ret;
                }
            }

            return string.Empty;
        }
    }
}
