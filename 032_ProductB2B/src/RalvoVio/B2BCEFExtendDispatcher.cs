/*
 * Provides the "HSQuery" dispatcher for a CefSharp browser control, whose methods hand account
 * data, trade actions and JSON replies to the hosted page. GetLoginInfo turns the current trade
 * login into a token added to a request head. GetTradeTicket, OpenURL and JumpToMenu drive the
 * trading window or the system browser. HSQueryData is the outgoing JSON shape with code "0", and
 * HSQueryResponseData reads code, msg and an optional data field from a JSON reply, turning parse
 * errors into code "-100".
 */
using CefSharp;
using CefSharp.WinForms;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Product.B2B;
using Product.B2B.Center;
using Product.B2B.Defines;
using Product.B2B.RalvoVio;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Product.B2B.RalvoVio
{
    public class CefExtendDispatcher : base_cef_dispatch
    {
        public override bool isAsync => false;

        /// <summary>
        /// Only ids listed here trigger a jump; JumpToMenu ignores any other id.
        /// </summary>
        private Dictionary<int, int> JumpMenuDic = new Dictionary<int, int> { { 3012,508 } };

        public CefExtendDispatcher(CefWinformBrowser webbrowser)
            : base(webbrowser)
        {
        }

        public override string name
        {
            get { return "HSQuery"; }
        }

        /// <summary>
        /// Returns null unless the trade instance is a TradeInstanceB2B with both account and
        /// password set and a non-empty token comes back. On success, it returns the request head
        /// with the token added, wrapped in HSQueryData and serialized. The five trade-event
        /// scripts are registered first, on every call.
        /// </summary>
        public string GetLoginInfo()
        {
            RegeistExecuteScript();

            string username = (trader_instance.instance as TradeInstanceB2B)?.NowTradeLoginAccount;
            string password = (trader_instance.instance as TradeInstanceB2B)?.NowTradeLoginPassword;
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return null;
            }
            String txtToken = null;
            try
            {
                HSQueryGetUserToken data = new HSQueryGetUserToken();
                txtToken = data.GetLoginTokenString(username, password);
                username = null;
                password = null;
            }
            catch (HSQueryDataException e)
            {
                // Serializing the message turns it into a quoted, escaped JavaScript string
                // literal, so quotes in it cannot end the alert call.
                m_CefWinformBrowser.webBrowser.ExecuteScriptAsync($"alert({JsonConvert.SerializeObject(e.Message.ToString())});");
                if (e.exception != null)
                {
                    Logger.Error($"{e.Message} {e.exception.ToString()}", true);
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error($"获取token信息失败 ：{ex.ToString()}", true);
                return null;
            }
            if (string.IsNullOrEmpty(txtToken))
            {
                return null;
            }
            var requestHead = HSQueryGetUserToken.GetRequestHead();
            requestHead.Add("token", txtToken);
            return Newtonsoft.Json.JsonConvert.SerializeObject(new HSQueryData(requestHead));
        }

        public void GetTradeTicket()
        {
            // Opens the order ticket, then minimizes the trade window when it is the B2B type.
            trade_commands.instance.call_xia_dan("", "", "");
            if (trader_instance.instance is TradeInstanceB2B)
                (trader_instance.instance as TradeInstanceB2B).SetTradeMode(TradeChangeShowMode.Minimize) ;
        }
        public string IsPC()
        {
            // Yields {"data":null,"code":"0"} with Newtonsoft's default settings, which keep null
            // values.
            return Newtonsoft.Json.JsonConvert.SerializeObject(new HSQueryData());
        }

        public void OpenURL(string url)
        {
            try
            {
                // Only absolute http and https URLs pass. A bare host name is not absolute and a
                // file URL has the wrong scheme, so both are logged and ignored.
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    Logger.Error($"{nameof(OpenURL)} Open {url} Error : unsupported url", true);
                    return;
                }
                // The parsed AbsoluteUri is started rather than the raw input string.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(OpenURL)} Open {url} Error : {e.ToString()}", true);
            }
        }

        public void JumpToMenu(int menuid)
        {
            // For a mapped id, the target menu id is sent as a string, and then the trade window
            // is restored to normal size.
            if (JumpMenuDic.TryGetValue(menuid, out var tarMenu))
            {
               (trade_commands.instance as TradeCommandsB2B)?.SendJumpMenuToTrade(tarMenu.ToString());
                (trade_commands.instance as TradeCommandsB2B)?.SendMinMaxToTrade(TradeChangeShowMode.Normal);
            }
        }

        #region 交易账户注册
        private void RegeistExecuteScript()
        {
            // Each key is registered with an empty script string.
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYLock, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYUnLock, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYZHSwitch, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYLogout, "");
            cefWebCenter.instance.regeistSingleExecuteScriptNoParams(WebBrowserExecuteKey.OnJYLoginCancel, "");
        }
        #endregion
    }

    #region 网络请求响应

    public class HSQueryData
    {
        public object data;

        /// <summary>
        /// Defaults to "0", so each instance reports success unless changed.
        /// </summary>
        public string code = "0";

        public HSQueryData(object data)
        {
            this.data = data;
        }

        public HSQueryData() { }
    }

    public class HSQueryResponseData
    {
        /// <summary>
        /// The setters are private, so the values come only from the constructor's parse.
        /// </summary>
        public string code { get; private set; }
        public string msg { get; private set; }
        public string data { get; private set; }

        public bool isSuccess { get => code == "0"; }

        public HSQueryResponseData(string message, string data_key = null)
        {
            try
            {
                // Invalid JSON or a missing "code" or "msg" throws and lands in the catch. data
                // stays null when data_key is empty or the path is absent.
                // {"code":"0","msg":"ok","data":{"t":"x"}} with data_key "t" gives data "x" and
                // isSuccess true.
                JObject jsonObj = JObject.Parse(message);
                code = jsonObj["code"].ToString();
                msg = jsonObj["msg"].ToString();
                if (!string.IsNullOrEmpty(data_key))
                {
                    data = jsonObj["data"]?[data_key]?.ToString();
                }
            }
            catch
            {
                code = "-100";
                msg = "回复消息解析失败";
            }
        }
    }
    #endregion
}
