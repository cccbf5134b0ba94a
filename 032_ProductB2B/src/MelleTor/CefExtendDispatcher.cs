/*
 * Bridges a CEF web page to the desktop trading client, so the page can fetch a login token, open
 * the trade window, open external URLs and jump to client menus. Calls are handled synchronously
 * because isAsync is false. GetLoginInfo is the main path. It registers five page-script hooks,
 * reads the current trade login from the trade instance and exchanges it for a token. It returns
 * the token in an HSQueryData JSON envelope, or null if any step fails.
 */
using Weldalio.Util;
using CefSharp;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace Product.B2B.MelleTor
{
    public class CefExtendDispatcher : base_cef_dispatch
    {
        public override bool isAsync => false;
        /// <summary>
        /// Maps page menu ids to client menu ids. JumpToMenu forwards only ids found here, so with
        /// one entry only 3012 has an effect, and it is sent on as "508".
        /// </summary>
        Dictionary<int, string> JumpMenuDic = new Dictionary<int, string>() {
            { 3012, "508"} // 备份系统
        };

        public CefExtendDispatcher(CefWinformBrowser webbrowser) : base(webbrowser) { }

        public override string name
        {
            get { return "HSQuery"; } // 常量，无需变化
        }

        /// <summary>
        /// Returns null when either login field is empty or the trade instance is not a
        /// TradeInstanceB2B. It also returns null when token retrieval throws or gives an empty
        /// token. The diff-station popup is shown only on success.
        /// </summary>
        public string GetLoginInfo()
        {
            RegeistExecuteScript();
            // 登录账户信息
            string accountBranchno = (trader_instance.instance as TradeInstanceB2B)?.NowTradeLoginAccount;
            string account = (trader_instance.instance as TradeInstanceB2B)?.NowTradeLoginPassword;
            if (string.IsNullOrEmpty(accountBranchno) || string.IsNullOrEmpty(account))
            {
                return null;
            }
            string token = null;
            try
            {
                HSQueryGetUserToken userToken = new HSQueryGetUserToken();
                token = userToken.GetLoginTokenString(accountBranchno, account);

                // 使用完毕，清除账户信息
                accountBranchno = null;
                account = null;
            }
            catch (HSQueryDataException e1)
            {
                // Serializing the message makes it a quoted, escaped JavaScript string literal, so
                // quotes inside it cannot break the alert call.
                if (!string.IsNullOrWhiteSpace(e1.ShowMessage))
                {
                    // 弹窗提示
                    CefSharp.WebBrowserExtensions.ExecuteScriptAsync((m_CefWinformBrowser.webBrowser as IWebBrowser), "alert(" + JsonConvert.SerializeObject(e1.ShowMessage) + ");");
                }

                Logger.Error(e1.Message + " " + e1.exception, true);
            }
            catch (Exception e)
            {
                Logger.Error("获取token信息失败 ：" + e.ToString(), true);
            }
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            Singleton<DiffStationManager>.GetInstance().PopupDiffStationInfo();
            // The payload is the request head plus a token entry, wrapped with code "0".
            var responseData = HSQueryGetUserToken.GetRequestHead();
            responseData.Add("token", token);
            return JsonParser.Instanse.Serialize(new HSQueryData(responseData));
        }

        public void GetTradeTicket()
        {
            // Does nothing if the order window is already active. Otherwise it opens the window
            // with empty arguments and switches a TradeInstanceB2B to minimized show mode.
            if (IntradeUtility.IsActiveWindow(trader_instance.instance.handle_xiadan))
            {
                return;
            }
            // 打开交易小窗
            trade_commands.instance.call_xia_dan("", "", "");
            if ((trader_instance.instance as TradeInstanceB2B) is TradeInstanceB2B)
            {
                (trader_instance.instance as TradeInstanceB2B).SetTradeMode(TradeChangeShowMode.Minimize);
            }
        }

        /// <summary>
        /// Always answers the page with code "0" and no data.
        /// </summary>
        public string IsPC()
        {
            return JsonParser.Instanse.Serialize(new HSQueryData());
        }

        public void OpenURL(string url)
        {
            // A failure to start the browser is logged and swallowed, so the page gets no error.
            try
            {
                Utility.Instance.StartWebProcess(url);
            }
            catch (Exception e)
            {
                Logger.Error("OpenURL Open " + url + " Error : " + e.ToString(), true);
            }
        }

        public void JumpToMenu(int menuid)
        {
            string jumpMenuid;
            if (JumpMenuDic.TryGetValue(menuid, out jumpMenuid))
            {
                (trade_commands.instance as TradeCommandsB2B)?.SendJumpMenuToTrade(jumpMenuid);
            }
        }

        /// <summary>
        /// Registers the lock, unlock, account-switch, logout and login-cancel hooks, each with an
        /// empty script, every time a token is requested.
        /// </summary>
        private void RegeistExecuteScript()
        {
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYLock, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYUnLock, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYZHSwitch, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYLogout, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYLoginCancel, "");
        }
    }
}
