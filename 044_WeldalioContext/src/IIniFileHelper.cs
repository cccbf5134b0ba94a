using System.Windows;

namespace Weldalio.Context
{
    /// <summary>
    /// 操作INI文件
    /// </summary>
    public interface IIniFileHelper: IWeldalioInterface
    {
        //写INI文件
        bool INIWriteValue(string sSection, string sKey, string sValue, string iniFilePath);

        //读取INI文件
        string INIGetStringValue(string sSection, string sKey, string iniFilePath);

        //读取INI文件
        int INIGetIntValue(string sSection, string sKey, string iniFilePath);

        /// <summary>
        /// u3d_chat_url.ini   relay_url=127.0.0.1:1925 修改本地ip
        /// </summary>
        /// <param name="iniFilePath"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool ChangeUserDefineValue(string iniFilePath, string oldStr, string newStr);

        /// <summary>
        /// 加载模块加载菜单
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool LoadBlockMenu();
    }
}
