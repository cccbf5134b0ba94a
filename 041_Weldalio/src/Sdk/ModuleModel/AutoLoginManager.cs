/*
 * Holds startup options for automatic login in one shared instance and fills them from a
 * dictionary of launch arguments. TryParseFromDic sets the credentials, chooses which window to
 * open, records a window handle and applies a theme as a side effect.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    public class AutoLoginManager
    {
        /// <summary>
        /// Shared instance that TryParseFromDic fills in.
        /// </summary>
        public static AutoLoginManager instance = new AutoLoginManager();
        public string args
        {
            get;
            set;
        }
        /// <summary>
        /// 启动小窗口
        /// </summary>
        public Boolean MiniAppEnable { get; set; } = false;
        /// <summary>
        /// 启动行情窗口
        /// </summary>
        public  Boolean QtWindowEnable { get; set; } = false;

        /// <summary>
        /// Becomes true together with either window flag, so it is true when either startup mode
        /// was requested.
        /// </summary>
        public Boolean IsAITradeApp { get; set; } = false;

        public Boolean IsAITradeAppHandled { get; set; } = false;
        /// <summary>
        /// 自动登录账户
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 自动登录密码
        /// </summary>
        public string PassWord { get; set; }


        public int XiadanWnd { get; set; } = 0;
        public int MainWnd { get; set; } = 0;


        /// <summary>
        /// Keys absent from the dictionary leave existing values unchanged, and the dictionary must
        /// not be null since ContainsKey is called on it.
        /// </summary>
        public void TryParseFromDic(Dictionary<string,string> dic)
        {
            if (dic.ContainsKey("UserName"))
            {
                UserName=dic["UserName"];
            }
            if(dic.ContainsKey("PassWord"))
            {
                PassWord=dic["PassWord"];
            }
            // A window flag is set only when both credentials are non-empty, including values kept
            // from an earlier call, and Startup matches exactly with case.
            if (! string.IsNullOrEmpty(PassWord) && !string.IsNullOrEmpty(UserName)&& dic.ContainsKey("Startup") && dic["Startup"] == "CreateSmallWindow")
            {
                
                MiniAppEnable = true;
                IsAITradeApp = true;
            }
            if (!string.IsNullOrEmpty(PassWord) && !string.IsNullOrEmpty(UserName) && dic.ContainsKey("Startup") && dic["Startup"] == "CreateQuotationWindow")
            {

                QtWindowEnable = true;
                IsAITradeApp = true;
            }
            if (dic.ContainsKey("hWnd"))
            {
                int key = 0;
                // A non-numeric value leaves key at 0, because TryParse outputs 0 on failure, so
                // "abc" gives XiadanWnd = 0.
                int.TryParse(dic["hWnd"], out key);
                XiadanWnd = key;
                Logger.Info(string.Format("启动句柄{0}", XiadanWnd), true);
            }
            if (dic.ContainsKey("Skin"))
            {
                // Any other skin value leaves the current theme unchanged.
                if (dic["Skin"] == "black")
                {
                    Theme.SetTheme("ThemeDark");
                }
                else if (dic["Skin"] == "blue")
                {
                    Theme.SetTheme("ThemeLight");
                }
            }
        }
    }
}
