/*
 * A singleton that reads and writes one key in one section of an INI file through
 * Weldalio.Util.IniCfgHelper.
 */
using Weldalio.Util;
using System.Windows;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class IniFileHelper : Singleton<IniFileHelper>, IIniFileHelper
    {
        /// <summary>
        /// defaultValue is handed to the helper unchanged along with the path, section and key.
        /// </summary>
        public string ReadValue(string iniPath, string section, string key, string defaultValue)
        {
            return Weldalio.Util.IniCfgHelper.ReadValue(iniPath, section, key, defaultValue);
        }

        public void WriteValue(string iniPath, string section, string key, string value)
        {
            Weldalio.Util.IniCfgHelper.WriteValue(iniPath, section, key, value);
            return;
        }
    }
}
