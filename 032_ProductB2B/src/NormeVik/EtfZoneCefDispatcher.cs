/*
 * Connects a CefSharp-hosted web page to desktop features: editing the self-stock list, opening
 * the trade window, placing quick orders, switching pages and reading the logged-in account
 * number. Each public handler receives an argument object from the page, reads its fields, and
 * reports back through optional "success" and "error" JavaScript callbacks. A callback is run only
 * when it is present and not disposed. Any exception is caught and sent to "error" as the
 * exception message. The self-stock and page-switching handlers run through
 * Application.Current.Dispatcher.Invoke, which blocks the caller until the UI thread finishes the
 * work; the other handlers run on the calling thread.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Sdk.WebIntegration;
using Product.B2B.NormeVik;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using Weldalio.Sdk;
using System.Text.Json;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.SelfStockExtention;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk.Trade;
using System.Text.Json.Serialization;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.NormeVik
{
    public class EtfZoneCefDispatcher : base_cef_dispatch
    {
        public override string name
        {
            get { return "EtfZone"; }
        }

        private const string JalsavanFundPageId = "1001";

        /// <summary>
        /// The hosting browser is passed unchanged to base_cef_dispatch.
        /// </summary>
        public EtfZoneCefDispatcher(CefWinformBrowser webbrowser) : base(webbrowser)
        {

        }

        /// <summary>
        /// Expects a dictionary holding "mode" ("add" or "del"), "code" and the optional callbacks.
        /// If dic is not a string-keyed dictionary, nothing is parsed, no mode matches and no
        /// callback runs.
        /// </summary>
        public void setSelfStock(object dic = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    string mode = string.Empty;
                    List<Security> codes = new List<Security>();
                    IJavascriptCallback success = null;
                    if (dic is IDictionary<string, object> dics)
                    {
                        if (dics.ContainsKey("success"))
                        {
                            success = dics["success"] as IJavascriptCallback;
                        }

                        // The login check runs before the mode is read. When it fails, both adding
                        // and deleting are refused, and the page gets success(false) rather than
                        // an error.
                        if (!CheckCanAddSelfStock())
                        {
                            if (success != null && !success.IsDisposed)
                            {
                                success.ExecuteAsync(false);
                            }
                            return;
                        }

                        if (dics.ContainsKey("mode")) { mode = dics["mode"].ToString(); }
                        if (dics.ContainsKey("code"))
                        {
                            // "code" is a comma-separated list of market:code pairs. Empty items,
                            // and items that do not split into exactly two parts, are skipped; for
                            // example, "SH:600000,,SZ:000001,bad" yields two securities.
                            var codestr = dics["code"].ToString().Split(',');
                            for (int i = 0; i < codestr.Length; i++)
                            {
                                if (String.IsNullOrEmpty(codestr[i])) { continue; }
                                var code = codestr[i].Split(':');
                                if (code.Length == 2)
                                {
                                    codes.Add(new Security(code[0], code[1]));
                                }
                            }
                        }
                    }
                    // Any other mode value, including the empty default, changes nothing but still
                    // reports success(true).
                    if (mode.Equals("add"))
                    {
                        SelfStockHelper.AddSecurity(codes);
                    }
                    else if (mode.Equals("del"))
                    {
                        NewProtocol.SelfStock.RemoveRange(codes);
                    }

                    if (success != null && !success.IsDisposed)
                    {
                        success.ExecuteAsync(true);
                    }
                }
                catch (Exception e)
                {
                    // The argument is re-read here because the pattern variable from the try block
                    // is out of scope. A non-dictionary argument means the error is dropped
                    // without reaching the page.
                    IDictionary<string, object> dics = dic as IDictionary<string, object>;
                    if (dics != null && dics.ContainsKey("error"))
                    {
                        IJavascriptCallback error = dics["error"] as IJavascriptCallback;
                        if (error != null && !error.IsDisposed)
                        {
                            error.ExecuteAsync(e.Message);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The gate applies only to the V2ServiceNumber watch list version; for any other version
        /// it returns true without checking login.
        /// </summary>
        private bool CheckCanAddSelfStock()
        {
            if (B2BProduct.Config.WatchListVersion == WatchListVersion.V2ServiceNumber)
            {
                // When the user is not logged in and the today-alert flag is set, a modal login
                // window is shown. ShowDialog blocks until the window closes, so the check below
                // sees the result of that login attempt.
                if (!ServiceNumberCenter.Current.IsLogined && ServiceNumberCenter.Current.IsTodayAlertLogin)
                {
                    var window = LoginPhoneControlWindow.MakeLoginPhoneWindow();
                    window.ShowDialog();
                }

                if (!ServiceNumberCenter.Current.IsLogined)
                {
                    return false;
                }
            }

            return true;
        }

        public void CallXiaDan(dynamic dic = null)
        {
            try
            {
                // A stored handle of zero or below, or one that no longer names a live window,
                // means the order window is not open, so it is opened with empty arguments.
                // Otherwise nothing is opened, yet success is still reported.
                var handle = trader_instance.instance.handle_xiadan;
                if (handle <= 0 || !Weldalio.UI.Theming.WinApi.IsWindow((IntPtr)handle))
                {
                    trade_commands.instance.call_xia_dan("", "", "");
                }
                // As in the other handlers, the callback is used only if present and not disposed.
                IJavascriptCallback success = cefWebCenter.instance.getCallbackProperty(dic, "success");
                if (success != null && !success.IsDisposed)
                {
                    success.ExecuteAsync(true);
                }
            }
            catch (Exception e)
            {
                IJavascriptCallback error = cefWebCenter.instance.getCallbackProperty(dic, "error");
                if (error != null && !error.IsDisposed)
                {
                    error.ExecuteAsync(e.Message);
                }
            }
        }

        public void DoFastXiadan(dynamic dic = null)
        {
            try
            {
                // cmd, market, code and field are read from the page argument; market and code are
                // combined into one Security for DoPKXiadan.
                string cmd = cefWebCenter.instance.getProperty<string>(dic, "cmd");
                string market = cefWebCenter.instance.getProperty<string>(dic, "market");
                string code = cefWebCenter.instance.getProperty<string>(dic, "code");
                int field = cefWebCenter.instance.getProperty<int>(dic, "field");
                Security security = new Security(market, code);

                trade_commands.instance.DoPKXiadan(cmd, security, field);
                // success(true) here means only that DoPKXiadan returned without throwing.
                IJavascriptCallback success = cefWebCenter.instance.getCallbackProperty(dic, "success");
                if (success != null && !success.IsDisposed)
                {
                    success.ExecuteAsync(true);
                }
            }
            catch (Exception e)
            {
                IJavascriptCallback error = cefWebCenter.instance.getCallbackProperty(dic, "error");
                if (error != null && !error.IsDisposed)
                {
                    error.ExecuteAsync(e.Message);
                }
            }
        }

        public void GoToPage(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    bool success = false;
                    string pageid = cefWebCenter.instance.getProperty<string>(dic, "pageid");
                    // Only JalsavanFundPageId is recognised. Any other page id skips navigation
                    // and reports success(false) rather than an error.
                    if (pageid == JalsavanFundPageId)
                    {
                        // The target is packed as a Security with BadMarket and a fixed string
                        // code inside KeyboardElfResultCastArgs, and handed to GotoPage for
                        // ChineseMarketPage.
                        var args = new Weldalio.Sdk.KeyboardElfResultCastArgs
                        {
                            new_security = new Weldalio.Core.Security(Weldalio.Core.Market.BadMarket,
                            "Product.JalsavanFund")
                        };
                        ModuleHost.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);

                        success = true;
                    }
                    IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
                    if (callback != null && !callback.IsDisposed)
                    {
                        callback.ExecuteAsync(success);
                    }
                }
                catch (Exception e)
                {
                    // Unlike the success path, this reads the callback from the argument as a
                    // dictionary instead of through getCallbackProperty, so the error reaches the
                    // page only when dic is a string-keyed dictionary.
                    IDictionary<string, object> dics = dic as IDictionary<string, object>;
                    if (dics != null && dics.ContainsKey("error"))
                    {
                        IJavascriptCallback error = dics["error"] as IJavascriptCallback;
                        if (error != null && !error.IsDisposed)
                        {
                            error.ExecuteAsync(e.Message);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Returns the CustomNum entry of the current trade login info. It returns an empty string
        /// when the trader instance is not a TradeInstanceB2B, the info is null, or the key is
        /// absent.
        /// </summary>
        public void GetLoginAccount(dynamic dic = null)
        {
            try
            {
                IJavascriptCallback success = cefWebCenter.instance.getCallbackProperty(dic, "success");
                // Without a usable success callback the login info is never read and the page
                // receives nothing.
                if (success != null && !success.IsDisposed)
                {
                    var loginInfo = (trader_instance.instance as TradeInstanceB2B)?.NowTradeLoginInfoDic;
                    if (loginInfo != null && loginInfo.TryGetValue("CustomNum", out var CustomNum))
                    {
                        success.ExecuteAsync(CustomNum);
                        return;
                    }
                    success.ExecuteAsync(string.Empty);
                }
            }
            catch (Exception e)
            {
                IJavascriptCallback error = cefWebCenter.instance.getCallbackProperty(dic, "error");
                if (error != null && !error.IsDisposed)
                {
                    error.ExecuteAsync(e.Message);
                }
            }
        }

    }
}
