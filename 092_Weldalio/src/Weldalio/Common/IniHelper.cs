/*
 * Reads and writes string values in a key/value profile file through WinApi profile calls, with
 * the file path fixed when the object is built.
 */
using System.Text;
using System.IO;
using Weldalio.UI.Theming;
namespace Weldalio.Common
{
    public class IniHelper
    {
        public string inipath;  
        public IniHelper(string INIPath)
        {
            inipath= INIPath;
        }
        public void WriteValue(string Section, string Key, string Value)
        {
            WinApi.WritePrivateProfileString(Section, Key, Value,inipath);
        }

        public string ReadValue(string Section, string Key)
        {
                StringBuilder temp = new StringBuilder(500);
                // Passes an empty default and a 500-character buffer, and returns whatever text
                // the call leaves in that buffer.
                WinApi.GetPrivateProfileString(Section, Key, "", temp, 500, inipath);
                return temp.ToString();
        }

        public bool ExistINIFile()
        {
            return File.Exists(inipath);
        }
    }
}
