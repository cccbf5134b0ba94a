/*
 * Bridges an embedded Chromium page and the desktop quote client: page script calls the public
 * methods with a dynamic argument, usually a dictionary of parameters plus "success" and "error"
 * JavaScript callbacks. Work on WPF objects is marshalled onto the application dispatcher, while
 * security search, realtime, trend and candle requests are awaited inside async void handlers.
 * Codes from the page are resolved to securities and then either drive page navigation through
 * layout and console commands or become JSON-like text returned through "success". The
 * login-dialog methods share the IsLogining flag: smsorqrcodeLogin sets it and disables the
 * browser, and closeSmsOrQrcodeLoginDlg reads it to decide whether to finish the login in the
 * page.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Window = System.Windows.Window;
using PageNames = Weldalio.Context.Misc.PageNames;
using LoginData = Weldalio.Sdk.Util.LoginHelpers;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// Derives from base_cef_dispatch, whose m_CefWinformBrowser is the browser control this class
    /// disables, re-enables, navigates, calls page functions in and uses to find parent windows.
    /// syncStockList and switchCode return early when that field is null; the other methods use it
    /// directly.
    /// </summary>
    public class Quote_cef_dispatch : base_cef_dispatch
    {

        /// <summary>
        /// Chart periods with explicit, non-contiguous values. parse_old_period maps packed period
        /// codes onto them, and quote_sync_stock_list_data stores the result. kp_day is the
        /// fallback for every code the parser does not recognise.
        /// </summary>
        enum kline_period
        {
		    kp_day = 5,
            kp_week = 11,
            kp_month = 12,
            kp_season = 13,
            kp_year = 14,
            kp_1min = 15,
            kp_5min = 16,
            kp_15min = 17,
            kp_30min = 18,
            kp_60min = 19,
		};

        /// <summary>
        /// Which chart view a sync targets. syncStockList picks kline only when the page id is "65"
        /// and uses fenshi otherwise. It also falls back to fenshi when the period text cannot be
        /// parsed.
        /// </summary>
        enum page_type
        {
	        fenshi,
            kline
	    };

        /// <summary>
        /// How each security key is written in data replies. GetReturnFormat picks a member from
        /// the "withmarket" flag and from whether the request used colon-style codes, and
        /// GetMarketCodeString renders the key to match.
        /// </summary>
        enum ReturnFormat
        {
            WithMarketByComma,
            WithMarketByColon,
            NoMarket
        };

        /// <summary>
        /// Holds the page kind, code and period that syncStockList and switchCode work out for a
        /// sync request.
        /// </summary>
        class quote_sync_stock_list_data
        {
            public page_type page;
            public string code;
            public kline_period period;
        }

        /// <summary>
        /// Packed period units: the high byte names the unit and, for UT_MIN, the low byte carries
        /// the minute count. parse_old_period splits a value with the masks 0xFF00 and 0x00FF and
        /// compares the high part against these constants.
        /// </summary>
        const ushort UT_MIN     = 0x3000;//12288
        const ushort UT_SECOND  = 0x3100;//12544
        const ushort UT_DAY     = 0x4000;//16384
        const ushort UT_WEEK    = 0x5000;//20480
        const ushort UT_MONTH   = 0x6000;//24576
        const ushort UT_YEAR    = 0x7000;//28672

        /// <summary>
        /// True between smsorqrcodeLogin starting a login and a close method finishing it.
        /// closeSmsOrQrcodeLoginDlg reads it to decide whether to tell the page the login
        /// completed, and closeSmsVerificationWindow and the error paths reset it. Every write
        /// happens inside a dispatcher callback, so the flag is touched only on the UI thread.
        /// </summary>
        private bool IsLogining = false;
        /// <summary>
        /// Hands the browser to the base class; no other state is set up here.
        /// </summary>
        public Quote_cef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser)
        {

        }

        public override string name
        {
            get
            {
                return "Quote";
            }
        }

        /// <summary>
        /// Parameterless overload with no side effects that returns "0" every time. The dictionary
        /// overload below returns an empty string after running callbacks instead.
        /// </summary>
        public string getHxCurPageID()
        {
            return "0";
        }

        /// <summary>
        /// Runs synchronously on the UI thread and acts only when the "id" property equals 8180,
        /// switching the product widget to the USA page. Every other id is ignored, and neither the
        /// success nor the error callback is invoked on any path.
        /// </summary>
        public void switchPageByURL(dynamic dic = null)
        {
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if ((int)cefWebCenter.instance.getProperty<int>(dic, "id") == 8180)
                {
                    LayoutWindowManager.GetProductWidget().GotoPage(PageNames.UsaPage, null);
                }
            }));
            return;
        }

        /// <summary>
        /// Dictionary overload: runs on the UI thread, invokes the "success" callback with no
        /// arguments and returns an empty string rather than a page id. If starting the success
        /// callback throws, the "error" callback receives the exception message. A null or
        /// non-dictionary argument makes it a no-op.
        /// </summary>
        public string getHxCurPageID(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {

                try
                {
                    if (dic != null && dic is System.Collections.Generic.IDictionary<string, dynamic>)
                    {
                        var dict = dic as System.Collections.Generic.IDictionary<string, dynamic>;

                        if (dict.ContainsKey("success"))
                        {
                            var callback = dict["success"] as IJavascriptCallback;
                            if (callback != null && !callback.IsDisposed)
                            {
                                callback.ExecuteAsync();
                            }
                        }

                    }
                }
                catch (System.Exception ex)
                {
                    if (dic != null && dic is System.Collections.Generic.IDictionary<string, dynamic>)
                    {
                        var dict = dic as System.Collections.Generic.IDictionary<string, dynamic>;

                        if (dict.ContainsKey("error"))
                        {
                            var errorCallback = dict["error"] as IJavascriptCallback;
                            if (errorCallback != null && !errorCallback.IsDisposed)
                            {
                                errorCallback.ExecuteAsync(ex.Message);
                            }
                        }

                    }

                }
            }));
            return string.Empty;
        }

        /// <summary>
        /// Edits the watch list from page input. "code" and "market" are comma-separated strings
        /// paired by position: the string form of market i is followed by code i and parsed by
        /// Security.FromString. Empty entries are dropped before pairing, so "A,,B" yields two
        /// codes. When the two counts differ no security is built, yet the add or delete branch
        /// still runs on an empty list and success still reports true.
        /// </summary>
        public string setSelfStock(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    var mode = string.Empty;
                    List<Weldalio.Core.Code> code = new List<Weldalio.Core.Code>();
                    List<Weldalio.Core.Market> market = new List<Weldalio.Core.Market>();
                    List<Security> securities = new List<Security>();
                    IJavascriptCallback success_callback = null;

                    if (dic != null && dic is System.Collections.Generic.IDictionary<string, dynamic>)
                    {
                        var dict = dic as System.Collections.Generic.IDictionary<string, dynamic>;

                        if (dict.ContainsKey("mode"))
                        {
                            // "mode" stays the empty string when absent, which matches neither
                            // "add" nor "del", so only the success callback fires.
                            mode = dict["mode"].ToString();
                        }
                        if (dict.ContainsKey("code"))
                        {
                            var s_code = dict["code"].ToString().Split(',');

                            for (int i = 0; i < s_code.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(s_code[i]))
                                {
                                    code.Add(new Core.Code(s_code[i]));
                                }
                            }
                        }
                        if (dict.ContainsKey("market"))
                        {
                            var s_market = dict["market"].ToString().Split(',');

                            for (int i = 0; i < s_market.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(s_market[i]))
                                {
                                    market.Add(Core.Market.Parse(s_market[i]));
                                }
                            }
                        }
                        if (dict.ContainsKey("success"))
                        {
                            success_callback = dict["success"] as IJavascriptCallback;
                        }
                        // Pairing happens only here, after both lists are complete; lists of
                        // different lengths leave securities empty rather than throwing.
                        if (code.Count == market.Count)
                        {
                            for (int i = 0; i < code.Count; i++)
                            {
                                securities.Add(Security.FromString($"{market[i]}{code[i]}"));
                            }
                        }
                    }
                    // Mode names are compared case-sensitively. For "add", if the personal setting
                    // "function_set/myfavourte/up" is exactly "true", each security goes to Add
                    // one by one. Any other value passes the whole list to MoveSecuritiesToEnd in
                    // a single call.
                    if (mode.Equals("add"))
                    {
                        if(personal_center.instance.GetValue("function_set/myfavourte/up")=="true")
                        {
                            foreach (var sec in securities)
                            {
                                Jalsavan.Sdk.AppService.GetService<ISelfStockFun>().Add(sec, true);
                            }
                        }
                        else
                        {
                            Jalsavan.Sdk.AppService.GetService<ISelfStockFun>().MoveSecuritiesToEnd(securities);
                        }
                    }
                    else if (mode.Equals("del"))
                    {
                        // "del" removes all parsed securities in one call.
                        Jalsavan.Sdk.AppService.GetService<ISelfStockFun>().RemoveRange(securities);
                    }

                    // Reported as true for every mode, unknown ones included; failures reach the
                    // page only through the catch below.
                    if (success_callback != null && !success_callback.IsDisposed)
                    {
                        success_callback.ExecuteAsync(true);
                    }
                }
                catch (System.Exception ex)
                {
                    if (dic != null && dic is IDictionary<string, dynamic>)
                    {
                        var dict = dic as System.Collections.Generic.IDictionary<string, dynamic>;

                        if (dict.ContainsKey("error"))
                        {
                            var errorCallback = dict["error"] as IJavascriptCallback;
                            if (errorCallback != null && !errorCallback.IsDisposed)
                            {
                                errorCallback.ExecuteAsync(ex.Message);
                            }
                        }

                    }

                }
            }));
            return string.Empty;
        }

        /// <summary>
        /// Reads the service's server time, converts it with converter.to_timestamp and passes that
        /// value to "success". No dispatcher hop is made and no "error" callback is used.
        /// </summary>
        public async void getServerTime(dynamic dic = null)
        {
            var time = DateTimeService.ServerTime;

            var success_callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            if (success_callback != null && !success_callback.IsDisposed)
            {
                await success_callback.ExecuteAsync(converter.to_timestamp(time));
            }

        }

        /// <summary>
        /// Resolves a code by fuzzy search and hands the results to DoReqplySubReqsecurityHandle on
        /// the UI thread, which uses the id to decide what page to open. The argument may be a bare
        /// id string or a dictionary with "id", "code" and "period". No page callback is called on
        /// any path, and an exception ends the call without reporting to the page.
        /// </summary>
        public async void switchPage(dynamic dic)
        {
            try
            {
                string strId = string.Empty;
                string strCode = string.Empty;
                string strPeriod = string.Empty;
                // A bare string is taken as the id only, so the search below then runs with an
                // empty code.
                if (dic.GetType() == typeof(string))
                {
                    strId = dic.ToString();
                }
                else if (dic is System.Collections.Generic.IDictionary<string, dynamic>)
                {
                    var pageArgs = dic as System.Collections.Generic.IDictionary<string, dynamic>;
                    if (pageArgs.ContainsKey("id"))
                    {
                        strId = pageArgs["id"].ToString();
                    }
                    if (pageArgs.ContainsKey("code"))
                    {
                        strCode = pageArgs["code"].ToString();
                    }
                    if (pageArgs.ContainsKey("period"))
                    {
                        strPeriod = pageArgs["period"].ToString();
                    }
                }
                var rsp = await DataCenterWrap.RequestFuzzySecurityV2(new List<string>() { strCode });
                var reply_data = new Weldalio.Core.SearchLikeSecurityReplyData(rsp);

                // When the search finds nothing, a failure tip is queued only if the local code
                // database also has no model for the code; the tip asks the user to check the
                // network or whether the contract has expired. The log entry and early return
                // happen in both cases, so no navigation follows.
                if (reply_data.securities.Count <= 0)
                {
                    if(AppService.GetService<Weldalio.Interface.Rpc.ICodeDBAccessorService>().GetCodeModel(strCode)==null)
                    {
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            MessageTipWindowShow.GlobalTipShow("合约跳转失败，请检查网络或合约是否过期", TipIconKeys.Fail, null, 3);
                        });
                    }
                    LogHelper.Quote.LogError($"switchPage RequestFuzzySecurityV2: {strCode} rsp empty");
                    return;
                }

                // Invoke blocks this async continuation until the navigation code has run on the
                // UI thread.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    DoReqplySubReqsecurityHandle(reply_data, strId);
                }));

            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Splits a packed period into unit and minute count. Example: 0x3005 gives unit 0x3000
        /// (UT_MIN) and minute 5, so kp_5min. Minutes 0 and 1 both give kp_1min, while an unlisted
        /// minute such as 3 gives kp_day. UT_SECOND, UT_DAY and any unknown unit also give kp_day;
        /// the week, month and year units map directly.
        /// </summary>
        kline_period parse_old_period(ushort period)
        {
            var old_page = (ushort)(period & 0xFF00);
            var old_minute = (ushort)(period & 0x00FF);
            switch (old_page)
            {
                case UT_MIN:
                    switch (old_minute)
                    {
                        case 0: return kline_period.kp_1min;
                        case 1: return kline_period.kp_1min;
                        case 5: return kline_period.kp_5min;
                        case 15: return kline_period.kp_15min;
                        case 30: return kline_period.kp_30min;
                        case 60: return kline_period.kp_60min;
                        default: return kline_period.kp_day;
                    }
                case UT_SECOND:
                    return kline_period.kp_day;
                case UT_DAY: return kline_period.kp_day;
                case UT_WEEK: return kline_period.kp_week;
                case UT_MONTH: return kline_period.kp_month;
                case UT_YEAR: return kline_period.kp_year;
                default: break;
            }
            return kline_period.kp_day;
        }
        /// <summary>
        /// Opens the quotation page for one code taken from a page-supplied stock list. The list
        /// comes from "stocklist" as '|'-separated entries, or from "code" alone when that is
        /// empty. All entries are searched at once, and the results become the browsing list passed
        /// along with the selection. Success fires after navigation; any exception is logged and
        /// forwarded to "error".
        /// </summary>
        public async void syncStockList(dynamic dic)
        {
            try
            {
                string code = cefWebCenter.instance.getProperty<string>(dic, "code");
                string id = cefWebCenter.instance.getProperty<string>(dic, "id");
                string market = cefWebCenter.instance.getProperty<string>(dic, "market");
                string todo = cefWebCenter.instance.getProperty<string>(dic, "period");
                string codes = cefWebCenter.instance.getProperty<string>(dic, "stocklist");//将2149070849007|2149070829006|2149020919005 传过来

                quote_sync_stock_list_data data = new quote_sync_stock_list_data();
                try
                {
                    data.code = code;
                    if (id == "65")
                        data.page = page_type.kline;
                    else
                        data.page = page_type.fenshi;
                }
                catch (Exception) { return; }

                // Page and period are settled before the list is searched; kp_day stands unless
                // the period text parses.
                data.period = kline_period.kp_day;  //老版本的分时周期无法转换
                try
                {
                    // Int16.Parse throws on empty, non-numeric or out-of-range text, and the catch
                    // then keeps kp_day and forces the fenshi page. Example: "12293" parses to
                    // 0x3005 and yields kp_5min, with the page left as chosen by id.
                    var e_todo = Int16.Parse(todo);
                    data.period = parse_old_period((ushort)e_todo);
                }
                catch (Exception) { data.page = page_type.fenshi; }

                if (string.IsNullOrEmpty(codes))
                {
                    codes = data.code;//为空时就取code就行
                }
                var strs = codes.Split('|');     //splits[0] == "2149070849007" else splits[1] == 2149070829006
                var list = new List<string>();
                foreach (var str in strs)
                {
                    list.Add(str);
                }

                // A missing browser ends the call before any request, with neither callback
                // invoked.
                if (m_CefWinformBrowser == null)
                    return;


                var rsp = await DataCenterWrap.RequestFuzzySecurityV2(list);
                var reply_data = new Core.SearchLikeSecurityReplyData(rsp);

                // No search hit ends the call without invoking either callback.
                if (reply_data.securities.Count <= 0)
                    return;

                // The first result is the default; the loop then keeps the last result whose code
                // text contains data.code as a substring. Example: code "600" against results
                // "600000" and "600001" selects "600001". An empty code matches every result, so
                // the last one wins.
                Security sel_code = reply_data.securities[0];
                foreach (var it in reply_data.securities)
                {
                    if (it.Code.ToString().IndexOf(data.code) >= 0)
                    {
                        sel_code = it;
                    }
                }

                // Navigation runs synchronously on the UI thread before success is awaited, so the
                // page gets success only after the switch has been issued.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    goto_quotation_page_cef(sel_code, reply_data.securities);
                }));

                var success_callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (success_callback != null && !success_callback.IsDisposed)
                {
                    await success_callback.ExecuteAsync();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"syncStockList: {ex.Message}");
                IJavascriptCallback error_callback = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                if (error_callback != null && !error_callback.IsDisposed)
                {
                    await error_callback.ExecuteAsync(ex.Message);
                }
            }
        }


        /// <summary>
        /// Navigates to the quotation page with security selected and securities as the browsable
        /// list, tagged with the local securities block and the hx_cef source. Bad or null
        /// securities are ignored. The page switch is issued before the keyboard_elf_result_cast
        /// command that delivers the selection to the primary window.
        /// </summary>
        private void goto_quotation_page_cef(Security security, List<Security> securities)
        {
            if (!Security.IsNullOrBad(security))
            {
                var args = new KeyboardElfResultCastArgs()
                {
                    BlockID = Weldalio.DataModel.Business.Blocks.local_securities,
                    ListSecurity = securities,
                    NewSecurity = security,
                    FromType = WhereFromType.hx_cef,
                    TotalCount = securities.Count
                };
                LayoutWindowManager.GetProductWidget().GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, LayoutWindowManager.PrimaryWindow);
            }
        }

        /// <summary>
        /// Queued on the UI thread without waiting. A "cefparams" value of 30992 only awaits
        /// NewProtocol.DataCenter.UpdatePassPort and returns. Any other value focuses the main
        /// window and raises a synthetic Enter PreviewKeyDown on the product widget. KeyEventArgs
        /// needs a presentation source, so the call stops when the keyboard has no active source.
        /// </summary>
        public void actionCommand(dynamic params0)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(async () =>
            {
                if (cefWebCenter.instance.getProperty<int>(params0, "cefparams") == 30992) //30992 篛刷新token
                {
                    await NewProtocol.DataCenter.UpdatePassPort();
                    return;
                }
                var windows = Application.Current.MainWindow;
                windows.Focus();

                if (Keyboard.PrimaryDevice.ActiveSource == null)
                    return;
                var e = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Enter)
                {
                    RoutedEvent = Keyboard.PreviewKeyDownEvent
                };
                LayoutWindowManager.GetProductWidget().RaiseEvent(e);

            }));

        }

        /// <summary>
        /// Treats "cefparams" as one code, searches it and opens the quotation page on the first
        /// result, with all results as the list. An empty value returns at once. No page callbacks
        /// are used; exceptions are logged at info level.
        /// </summary>
        public async void switchCode(dynamic code)//跳转切换
        {
            dynamic cefparams = string.Empty;
            quote_sync_stock_list_data sync_props;
            try
            {
                cefparams = cefWebCenter.instance.getProperty<string>(code, "cefparams");
                if (string.IsNullOrEmpty(cefparams))
                    return;
                sync_props = new quote_sync_stock_list_data();

                sync_props.code = cefparams;
                sync_props.page = page_type.fenshi;
                sync_props.period = kline_period.kp_day;
                List<string> code_market_pair = new List<string>() { cefparams };


                if (m_CefWinformBrowser == null)
                    return;


                var rsp = await DataCenterWrap.RequestFuzzySecurityV2(code_market_pair);
                var reply_data = new Core.SearchLikeSecurityReplyData(rsp);
                Security sel_code = reply_data.securities[0];
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    goto_quotation_page_cef(sel_code, reply_data.securities);
                }));
            }
            catch(Exception e)
            {
                LogHelper.Quote.LogInfo("switchCode"+e.ToString());
            }

        }

        /// <summary>
        /// Switches the favourites page to a block chosen by numeric "id". An id of zero or below
        /// returns without any callback, and an unknown id reports "BLOCK NOT FOUND" to "error".
        /// The navigation runs on the browser's dispatcher and is awaited, so "success" fires only
        /// after the tab command has run.
        /// </summary>
        public async void switchBlock(dynamic dic)
        {
            LogHelper.Quote.LogInfo("switchBlock start");

            // Looked up before the try so that the catch can still report through it.
            IJavascriptCallback errorCallback = cefWebCenter.instance.GetCallbackProperty(dic, "error");
            try
            {
                var block_id = cefWebCenter.instance.getProperty<int>(dic, "id");
                if (block_id <= 0)
                    return;

                var blocks = AppService.GetService<IBlockStockFun>().Getblocklist();
                // The first block whose id matches is used.
                var block = blocks.FirstOrDefault(it => it.id == block_id);
                if(block == null)
                {
                    if (errorCallback != null && !errorCallback.IsDisposed)
                    {
                        await errorCallback.ExecuteAsync("BLOCK NOT FOUND");
                    }
                    return;
                }
                // ASCII commas in the block's xn text become full-width commas before the text is
                // used as a tab path segment. An empty xn selects the "自选板块" tab named by the
                // block name; any other value selects "策略板块" named by the converted xn.
                var xn = block.xn.Replace(",", "，");

                var args = new KeyboardElfResultCastArgs();
                args.BlockID = new Weldalio.Core.Block(block.id, block.name);
                // BadSecurity marks that no security is chosen; the block itself is the selection.
                args.NewSecurity = Weldalio.Core.Security.BadSecurity;
                args.FromType = WhereFromType.switch_block_cef;

                // Both branches go to the favourites page first and then activate a sub-page tab,
                // passing the args as extra data and switch_block_cef as the source.
                await m_CefWinformBrowser.Dispatcher.BeginInvoke((Delegate)new Action<KeyboardElfResultCastArgs>((args) =>
                {
                    var from_type = WhereFromType.switch_block_cef;
                    if (string.IsNullOrEmpty(xn))
                    {
                        LayoutWindowManager.GetProductWidget().GotoPage(PageNames.FavouritesPage, null);
                        ConsoleCommands.active_sub_page_tabitem.ExecuteCommand(new sub_page_path_args("自选板块", block.name, PageNames.FavouritesPage) { extra_agrs = args, from_type = from_type }, LayoutWindowManager.PrimaryWindow);
                    }
                    else
                    {
                        LayoutWindowManager.GetProductWidget().GotoPage(PageNames.FavouritesPage, null);
                        ConsoleCommands.active_sub_page_tabitem.ExecuteCommand(new sub_page_path_args("策略板块", xn, PageNames.FavouritesPage) { extra_agrs = args, from_type = from_type }, LayoutWindowManager.PrimaryWindow);
                    }
                }), args);

                var success_callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (success_callback != null && !success_callback.IsDisposed)
                {
                    await success_callback.ExecuteAsync();
                }
            }
            catch (Exception ex)
            {
                if (errorCallback != null && !errorCallback.IsDisposed)
                {
                    await errorCallback.ExecuteAsync(ex.Message);
                }
                else
                {
                    LogHelper.Quote.LogInfo("switchblock errorCallback回调为空了 " + ex.Message + "--" + ex.StackTrace);
                }
                return;
            }
        }

        /// <summary>
        /// Records each valid security's code-to-market pair in the trader instance's shared map,
        /// with a later entry for the same code overwriting an earlier one. For ids "541", "-6" and
        /// "65", the first valid security also opens the quotation page and the loop stops, so
        /// later securities are neither opened nor recorded. Any other id only fills the map with
        /// every valid security.
        /// </summary>
        public void DoReqplySubReqsecurityHandle(Core.SearchLikeSecurityReplyData reply, string strId)
        {
            var list = reply.securities;
            foreach (var secu in list)
            {
                var strMarket = secu.Market;
                var code = secu.Code;
                if (!Core.Market.IsNullOrBad(strMarket) && !code.IsBad)
                {
                    trader_instance.instance.m_code_to_market[code.ToString()] = strMarket.ToString();
                    if (strId == "541")
                    {
                        // "541" also sends an F10 URL built from the code, after the selection has
                        // been cast.
                        string url_path = ("http://basic.quotes.example/" + code.ToString());
                        var args = new KeyboardElfResultCastArgs
                        {
                            NewSecurity = secu,
                        };
                        LayoutWindowManager.GetProductWidget().GotoPage(PageNames.QuotationPage, null);
                        ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, LayoutWindowManager.PrimaryWindow);
                        ConsoleCommands.F10_url_change_cast.ExecuteCommand(url_path, LayoutWindowManager.PrimaryWindow);

                        break;
                    }
                    else if (strId == "-6")
                    {
                        // "-6" and "65" differ from a plain selection only by an ExtraParams entry
                        // keyed with the id and holding null.
                        var args = new KeyboardElfResultCastArgs
                        {
                            NewSecurity = secu,
                            ExtraParams = new Dictionary<string, dynamic> { { "-6", null } },
                        };

                        LayoutWindowManager.GetProductWidget().GotoPage(PageNames.QuotationPage, null);
                        ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, LayoutWindowManager.PrimaryWindow);
                        break;
                    }
                    else if (strId == "65")
                    {
                        var args = new KeyboardElfResultCastArgs
                        {
                            NewSecurity = secu,
                            ExtraParams = new Dictionary<string, dynamic> { { "65", null } },
                        };

                        LayoutWindowManager.GetProductWidget().GotoPage(PageNames.QuotationPage, null);
                        ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, LayoutWindowManager.PrimaryWindow);
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Starts a login in the page. expireTime is kept only when present, not "0" and an
        /// integer; parsing normalises it, so "0042" becomes "42", while "abc" leaves "0". The
        /// dispatcher work runs synchronously at Send priority: it disables the browser, stores the
        /// expiry and the password-change cue, sets IsLogining and calls the page function
        /// "new_login_success" with the account and password.
        /// </summary>
        public void smsorqrcodeLogin(IDictionary<string, object> user)
        {
            var account = DispatchHelper.GetValue<string>(user, "account");
            var password = DispatchHelper.GetValue<string>(user, "password");
            var expireTime = 0;
            string expire = "0";
            if (user.ContainsKey("expireTime") && !user["expireTime"].ToString().Equals("0"))
            {
                if (int.TryParse(user["expireTime"].ToString(), out expireTime))
                {
                    expire = expireTime.ToString();
                }
            }

            var newpwd = DispatchHelper.GetValue<string>(user, "newpwd");

            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // The browser stays disabled until closeThirdLoginDlg, closeSmsOrQrcodeLoginDlg or
                // a successful smsVerification re-enables it.
                m_CefWinformBrowser.IsEnabled = false;
                LoginData.ExpireTimestamp = expire;
                // Only an exact "0" clears the cue; any other value sets it.
                if (newpwd == "0")
                {
                    LoginData.ModifyPasswordCue = false;
                }
                else
                {
                    LoginData.ModifyPasswordCue = true;
                }

                IsLogining = true;
                m_CefWinformBrowser.call_function("new_login_success", account, password);
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// 游客用户注册成功刷新页面
        /// </summary>
        /// <param name="paramsInfo"></param>
        public async void SetNewuserInfo(dynamic paramsInfo)
        {
            // "cefparams" is expected as a list whose first item is the account and whose last
            // item is the password; a one-item list supplies the same value for both, and an empty
            // list throws in First and is reported to "error". The page function
            // "free_reg_success" is queued, not awaited, so "success" can reach the page before
            // that function runs. "success" is called even when "cefparams" is absent.
            var dict = paramsInfo as System.Collections.Generic.IDictionary<string, dynamic>;
            try
            {
                if (dict != null && dict.ContainsKey("cefparams"))
                {
                    LogHelper.Quote.LogWhenInnerUser("SetNewuserInfo: cefparams received");
                    var user = dict["cefparams"] as List<dynamic>;
                    LogHelper.Quote.LogWhenInnerUser($"cefparams count:{user?.Count ?? 0}");
                    var account = user?.First();
                    var pwd = user?.Last();
                    LogHelper.Quote.LogWhenInnerUser($"account:{account}");

                    System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        m_CefWinformBrowser.call_function("free_reg_success", account, pwd);
                    }), System.Windows.Threading.DispatcherPriority.Send);
                }
                var success_callback = cefWebCenter.instance.GetCallbackProperty(dict, "success");
                if (success_callback != null && !success_callback.IsDisposed)
                {
                    await success_callback.ExecuteAsync();
                }
            }
            catch (Exception e)
            {
                var error_callback = cefWebCenter.instance.GetCallbackProperty(dict, "error");
                if (error_callback != null && !error_callback.IsDisposed)
                {
                    await error_callback.ExecuteAsync(e.Message);
                }
            }
        }

        /// <summary>
        /// Only acknowledges the call by invoking "success"; no state changes.
        /// </summary>
        public async void setNewUserValidationStatus(dynamic params_account)
        {
            var dict = params_account as System.Collections.Generic.IDictionary<string, dynamic>;
            var success_callback = cefWebCenter.instance.GetCallbackProperty(dict, "success");
            if (success_callback != null && !success_callback.IsDisposed)
                await success_callback.ExecuteAsync();
        }

        /// <summary>
        /// Acts only when the browser's parent window exists and is visible. With an owner, the
        /// owner is activated and this window hidden before it is closed; without one, it is closed
        /// directly.
        /// </summary>
        private void CloseCurrentWindow()
        {
            var window = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
            if (window != null && window.IsVisible)
            {
                if (window.Owner != null)
                {
                    window.Owner.Activate();
                    window.Hide();
                }
                window.Close();
            }
        }
        /// <summary>
        /// Queued at Send priority without waiting. Re-enables the browser and calls the page
        /// function "third_login_uesr_reg_success_and_login" with two empty strings. IsLogining
        /// stays unchanged unless one of those steps throws, in which case it is cleared.
        /// </summary>
        public void closeThirdLoginDlg(dynamic params_account)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    m_CefWinformBrowser.IsEnabled = true;
                    m_CefWinformBrowser.call_function("third_login_uesr_reg_success_and_login", "", "");
                }
                catch (Exception)
                {
                    IsLogining = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Queued at Send priority without waiting. Re-enables the browser and closes its window;
        /// then, only if smsorqrcodeLogin set IsLogining, it marks the login as new and calls
        /// "login_uesr_reg_success_and_login" in the page. The flag is cleared on both the normal
        /// and the exception path.
        /// </summary>
        public void closeSmsOrQrcodeLoginDlg()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    m_CefWinformBrowser.IsEnabled = true;
                    CloseCurrentWindow();
                    if (IsLogining)
                    {
                        LoginData.IsNewLogin = true;
                        m_CefWinformBrowser.call_function("login_uesr_reg_success_and_login", "", "");
                    }

                    IsLogining = false;
                }
                catch (Exception)
                {
                    IsLogining = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Acknowledgement only: invokes "success" with no arguments when present, and forwards an
        /// exception from that call to "error".
        /// </summary>
        public void request(dynamic e)
        {
            var dict = e as System.Collections.Generic.IDictionary<string, dynamic>;
            try
            {
                if (dict != null && dict.ContainsKey("success"))
                {
                    var sucess = dict["success"] as IJavascriptCallback;
                    if (sucess != null)
                    {
                        sucess.ExecuteAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                if (dict != null && dict.ContainsKey("error"))
                {
                    var callback = dict["error"] as IJavascriptCallback;
                    if (callback != null && !callback.IsDisposed)
                    {
                        callback.ExecuteAsync(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Requests candle closes for the sh_index security ending at the "cefparams" date and
        /// reports a trading date to "success". A date that fails to parse becomes 0 in the
        /// request, while the original text is still used for matching. 16384 is the same value as
        /// UT_DAY.
        /// </summary>
        public async void getSHTradeDate(dynamic e)
        {
            var dict = e as System.Collections.Generic.IDictionary<string, dynamic>;
            if (dict != null && dict.ContainsKey("cefparams"))
            {
                var Date = dict["cefparams"].ToString();
                int intDate;
                int.TryParse(Date, out intDate);
                var rsp = await DataCenterWrap.RequestCandleV2(
                    releated_securites.sh_index,
                    16384u,
                    1,
                    intDate,
                    new List<QuoteField>() { QuoteFields.close },
                    string.Empty, string.Empty);
                var reply_data = new CandleReplyDataV2(rsp, Periods.day);

                if (dict.ContainsKey("success"))
                {
                    var callback = dict["success"] as IJavascriptCallback;
                    // No rows reports 0 as a number. A row whose date text equals the request
                    // reports the request unchanged; otherwise the date of the first returned row
                    // is reported as text. Without a "success" key nothing is reported, and there
                    // is no error path.
                    if (reply_data.data == null || reply_data.data.Count == 0)
                    {
                        if (callback != null)
                        {
                            callback.ExecuteAsync(0);
                        }
                        return;
                    }

                    if (callback != null)
                    {
                        foreach (var item in reply_data.data)
                        {
                            if (item[QuoteFields.date_time].ToString() == Date)
                            {
                                if (callback != null)
                                {
                                    callback.ExecuteAsync(Date);
                                }
                                return;
                            }
                        }
                        var lastday = reply_data.data[0][QuoteFields.date_time];
                        if (callback != null)
                        {
                            callback.ExecuteAsync(lastday.ToString());
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches quote fields for one or more securities and returns them as JSON to "success".
        /// Parsing fills parallel key and field lists, the codes are resolved to securities, and
        /// "period" picks realtime ("now"), trend ("min") or daily candles ("day"). Result keys
        /// follow GetMarketCodeString; "withmarket" defaults to false here, so keys are bare codes
        /// unless the page asks otherwise. Any exception, including the explicit ones for empty
        /// code, null type and unknown period, goes to "error".
        /// </summary>
        public async void getData2(dynamic e)
        {
            try
            {
                LogHelper.Quote.LogInfo("Start getData2");
                var dict = e as System.Collections.Generic.IDictionary<string, dynamic>;
                LogHelper.Quote.LogInfo($"getData2: {JsonParser.Instanse.Serialize(dict)}");
                if (dict != null)
                {
                    string period = "now";
                    List<string> code_list = new List<string>();
                    List<string> market_list = new List<string>();
                    int begin_day = 0;
                    string end_day = string.Empty;
                    List<QuoteField> field_list = new List<QuoteField>();
                    List<string> key_list = new List<string>();
                    List<Security> security_list = new List<Security>();
                    IJavascriptCallback success_callback = null;
                    var returnFormat = ReturnFormat.WithMarketByComma;
                    bool withMarket = false;

                    // A missing period, "0", or a value for which TryValueAsString returns false
                    // keeps "now".
                    if (dict.ContainsKey("period"))
                    {
                        if (((object)dict["period"]).TryValueAsString(out var _period) && _period != "0")
                        {
                            period = _period;
                        }
                    }
                    bool returnColon = false;
                    // "code" may be a comma-separated string or a list. A colon in the string, or
                    // in any list item, switches resolution to the market-id:code form for the
                    // whole list. A present "code" that yields no entries throws, while a missing
                    // "code" key leaves the list empty without error.
                    if (dict.ContainsKey("code"))
                    {
                        if (dict["code"] is string code)
                        {
                            if (code.Contains(":"))
                            {
                                returnColon = true;
                            }
                            var _code_list = code.Split(',');
                            foreach (var _code in _code_list)
                            {
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    code_list.Add(_code);
                                }
                            }
                        }
                        else if (dict["code"] is List<dynamic> codeList)
                        {
                            foreach (var it in codeList)
                            {
                                if (it != null && !string.IsNullOrEmpty(it.ToString()))
                                {
                                    var str = it.ToString();
                                    if (!returnColon && str.Contains(":"))
                                    {
                                        returnColon = true;
                                    }
                                    code_list.Add(str);
                                }
                            }
                        }
                        if (!code_list.Any())
                            throw new Exception("code is empty");
                    }
                    // Market ids are accepted only as a list; a string value is ignored here.
                    if (dict.ContainsKey("market"))
                    {
                        var market = dict["market"] as System.Collections.Generic.List<dynamic>;
                        if (market != null)
                        {
                            foreach (var it in market)
                            {
                                market_list.Add(it.ToString());
                            }
                        }
                    }

                    // "type" may be a list or a comma-separated string of field names. Names not
                    // found in field_dictionary are dropped, and each kept name goes into key_list
                    // with its field at the same index in field_list. A null value throws; a value
                    // of any other kind is ignored.
                    if (dict.ContainsKey("type"))
                    {
                        var type = dict["type"] as System.Collections.Generic.List<dynamic>;
                        if (type != null)
                        {
                            foreach (var item in type)
                            {
                                if (cefWebCenter.instance.field_dictionary.ContainsKey(item.ToString()))
                                {
                                    LogHelper.Quote.LogInfo("getData2: TYPE " + item.ToString());
                                    LogHelper.Quote.LogInfo($"getData2: TYPE {cefWebCenter.instance.field_dictionary[item.ToString()]}");
                                    key_list.Add(item.ToString());
                                    field_list.Add(cefWebCenter.instance.field_dictionary[item.ToString()]);
                                }
                            }
                        }
                        else
                        {
                            var singleType = dict["type"] as string;
                            if (singleType != null)
                            {
                                foreach (var item in singleType.Split(','))
                                {
                                    if (cefWebCenter.instance.field_dictionary.ContainsKey(item.ToString()))
                                    {
                                        LogHelper.Quote.LogInfo("getData2: TYPE " + item.ToString());
                                        LogHelper.Quote.LogInfo($"getData2: TYPE {cefWebCenter.instance.field_dictionary[item.ToString()]}");
                                        key_list.Add(item.ToString());
                                        field_list.Add(cefWebCenter.instance.field_dictionary[item.ToString()]);
                                    }
                                }
                            }
                            else if (dict["type"] == null)
                            {
                                throw new Exception("type is empty");
                            }
                        }
                    }
                    if (dict.ContainsKey("time"))
                    {
                        var time = dict["time"] as System.Collections.Generic.IDictionary<string, dynamic>;
                        if (time != null)
                        {
                            // When "time" is a dictionary, both "begin" and "end" must be present.
                            // begin must convert to an integer, while end is kept as text for the
                            // trend date comparison and the candle request.
                            begin_day = Convert.ToInt32(time["begin"].ToString());
                            end_day = time["end"].ToString();
                        }
                    }
                    if (dict.ContainsKey("success"))
                    {
                        var success_logic = dict["success"] as IJavascriptCallback;
                        if (success_logic != null)
                        {
                            success_callback = success_logic;
                        }
                    }
                    if (dict.ContainsKey("withmarket"))
                    {
                        // Convert.ChangeType accepts booleans, numbers (non-zero counts as true)
                        // and the strings "true" or "false" in any case; other strings throw and
                        // are reported to "error".
                        withMarket = (bool)Convert.ChangeType(dict["withmarket"], typeof(bool));
                    }

                    // Colon form: each entry must read "marketId:code", and the market whose
                    // Info.OldID equals the number supplies the prefix. Example: "7:XYZ" looks up
                    // the market with OldID 7 and parses its key followed by "XYZ". An entry
                    // without a colon, or with an unknown id, throws and the message reaches
                    // "error".
                    if (returnColon)
                    {
                        var securities = code_list.Select(it =>
                        {
                            var arrayValue = it.Split(':');
                            return Security.FromString(DataModelConstants.MarketDictionary.First(kv => kv.Value.OldID == Convert.ToInt32(arrayValue[0])).Key + arrayValue[1]);
                        });
                        security_list.AddRange(securities);
                    }
                    else if (market_list.Count != 0)
                    {
                        // With explicit markets, market i pairs with code i through the same OldID
                        // lookup. If the counts differ no security is added, and the reply is
                        // built from an empty list.
                        if (market_list.Count == code_list.Count)
                        {
                            for (int i = 0; i < code_list.Count; i++)
                            {
                                var market = DataModelConstants.MarketDictionary.First(kv => kv.Value.OldID == Convert.ToInt32(market_list[i]));
                                var security = Security.FromString(market.Key + code_list[i]);
                                security_list.Add(security);
                            }
                        }
                    }
                    else
                    {
                        // Without markets, a fuzzy search resolves the codes. Only results whose
                        // code text equals a requested code exactly are kept, first match per
                        // code, and codes with no exact match are dropped.
                        var fuzzy_rsp = await DataCenterWrap.RequestFuzzySecurityV2(code_list);
                        var replyData = new SearchLikeSecurityReplyData(fuzzy_rsp);
                        foreach (var code in code_list)
                        {
                            var security = replyData.securities.FirstOrDefault(rb => rb.Code.ToString() == code);
                            if (!Security.IsNullOrBad(security))
                            {
                                security_list.Add(security);
                            }
                        }
                    }

                    // Duplicate securities collapse here, so each appears once in the reply and in
                    // the trend completion count.
                    security_list = security_list.Distinct().ToList();
                    returnFormat = GetReturnFormat(withMarket, returnColon);

                    List<string> key_list_ex = key_list;
                    // "16384" is accepted as another name for "day"; it equals UT_DAY.
                    period = period == "16384" ? "day" : period;

                    switch (period)
                    {
                        case "now":
                            {
                                // One realtime request covers all securities; realtime_reply_data
                                // is built from the response before rsp.Reset() is called.
                                var rsp = await DataCenterWrap.RequestRealtimeV2(security_list, field_list);
                                RealtimeReplyData realtime_reply_data = new RealtimeReplyData(rsp, security_list, field_list);
                                rsp.Reset();
                                RealTimeRepliedDeal(dict, key_list_ex, realtime_reply_data, success_callback, returnFormat);
                            }
                            break;
                        // Securities are fetched one after another. When end_day equals today's
                        // server date as yyyyMMdd, "0" is requested instead, which makes
                        // BatchRequestTrend take prev_close and pre_settlement from realtime.
                        // TrendRepliedDeal collects each result into trend_reply_dic and calls
                        // "success" once it holds security_list.Count entries, so an empty
                        // security list never reports.
                        case "min":
                            {
                                Dictionary<string, Dictionary<string, Dictionary<string, string>>> trend_reply_dic = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
                                foreach (var security in security_list)
                                {
                                    var date = DateTimeService.ServerTime.ToString("yyyyMMdd");
                                    TrendReplyData trend_replied = null;
                                    if (end_day == date)
                                    {
                                        trend_replied = await BatchRequestTrend(security, "0", field_list);
                                    }
                                    else
                                    {
                                        trend_replied = await BatchRequestTrend(security, end_day, field_list);
                                    }
                                    var code_market = GetMarketCodeString(security.Market, security.Code, returnFormat);
                                    TrendRepliedDeal(dict, trend_replied, code_market, success_callback, key_list_ex, security_list.Count, trend_reply_dic);
                                }
                            }
                            break;
                        case "day":
                            {
                                LogHelper.Quote.LogInfo("getData2: SWITCH TO DAY");
                                Dictionary<string, Dictionary<string, Dictionary<string, string>>> candle_reply_dic = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
                                foreach (var security in security_list)
                                {
                                    // Daily candles requested with begin_day and end_day and
                                    // RightStatus.forward. Each row becomes an entry keyed by its
                                    // date_time value, holding the requested field names, with bad
                                    // values written as "NUL". Example: one code, one row at time
                                    // T and one field give {"XYZ":{"T":{"close":"V"}}}. When two
                                    // securities format to the same key, only the first is kept.
                                    var rsp = await DataCenterWrap.RequestCandleV2(security, Periods.day, begin_day.ToString(), end_day, field_list, new RightArgs() { Status = RightStatus.forward, IsVolumeExclude = false });
                                    var replyData = new CandleReplyDataV2(rsp, Periods.day);
                                    LogHelper.Quote.LogInfo("getData2: GOT DATA");

                                    string code_market = GetMarketCodeString(security.Market, security.Code, returnFormat);
                                    var mini_dic = new Dictionary<string, Dictionary<string, string>>();
                                    foreach (var item in replyData.data)
                                    {
                                        var each_day_dic = new Dictionary<string, string>();
                                        foreach (var key in key_list)
                                        {
                                            QuoteField quoteField = cefWebCenter.instance.field_dictionary[key];
                                            if (item.ContainsKey(quoteField))
                                            {
                                                var value = item[quoteField].IsBad ? "NUL" : $"{item[quoteField].value}";
                                                each_day_dic.Add(key, value);
                                            }
                                        }
                                        // A repeated date_time within one reply makes Add throw,
                                        // which is reported to "error".
                                        mini_dic.Add($"{item[QuoteFields.date_time].value}", each_day_dic);
                                    }
                                    if (!candle_reply_dic.ContainsKey(code_market))
                                    {
                                        candle_reply_dic.Add(code_market, mini_dic);
                                    }

                                    LogHelper.Quote.LogDebug($"getData2: [code dic]{JsonParser.Instanse.Serialize(candle_reply_dic)}");
                                    LogHelper.Quote.LogInfo("getData2: FINISH CTOR");
                                    LogHelper.Quote.LogInfo($"getData2: code_dic.Count == reply_count -- code_dic.Count:{candle_reply_dic.Count} ");
                                }
                                // CandleRepliedDeal serialises the collected map; an empty map
                                // returns without calling either "success" or "error".
                                CandleRepliedDeal(dict, null, success_callback, candle_reply_dic);
                            }
                            break;
                        // Any other period, such as "week", throws and is reported to "error".
                        default:
                            throw new Exception("period is not fit");
                    }


                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogInfo("getData2: ERROR " + ex.Message + "/r/n " + ex.InnerException?.Message);
                var dict = e as System.Collections.Generic.IDictionary<string, dynamic>;
                if (dict != null && dict.ContainsKey("error"))
                {
                    var callback = dict["error"] as IJavascriptCallback;
                    if (callback != null && !callback.IsDisposed)
                    {
                        await callback.ExecuteAsync(ex.Message);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// withMarket with colon input gives WithMarketByColon, and withMarket without colon gives
        /// WithMarketByComma. Without withMarket the result is NoMarket whatever the code form.
        /// </summary>
        ReturnFormat GetReturnFormat(bool withMarket, bool isColon)
        {
            var retrun_format = ReturnFormat.WithMarketByComma;

            if (withMarket && isColon)
            {
                retrun_format = ReturnFormat.WithMarketByColon;
            }
            else if (!withMarket)
            {
                retrun_format = ReturnFormat.NoMarket;
            }

            return retrun_format;
        }

        /// <summary>
        /// Example for code "XYZ" in a market with OldID 7: the comma form gives "XYZ,7", the colon
        /// form "7:XYZ" and no market "XYZ". The colon form therefore echoes a request's "7:XYZ"
        /// input back unchanged.
        /// </summary>
        string GetMarketCodeString(Market market, Code code, ReturnFormat returnFormat)
        {
            return returnFormat switch
            {
                ReturnFormat.WithMarketByComma => $"{code},{market.Info.OldID}",
                ReturnFormat.WithMarketByColon => $"{market.Info.OldID}:{code}",
                ReturnFormat.NoMarket => $"{code}",
                _ => throw new System.ArgumentOutOfRangeException(nameof(returnFormat)),
            };
        }

        /// <summary>
        /// Variant of getData2 with different defaults and output. "withmarket" defaults to true,
        /// so keys carry the market unless the page turns it off. A "type" string is a single field
        /// name, not a list; "time" may be a dictionary, a string or an int giving the end day;
        /// duplicates are not removed. Realtime and trend replies are wrapped in parentheses, and
        /// "day" returns only the last candle per security as hand-built text.
        /// </summary>
        public async void getData(dynamic e)
        {
            try
            {
                LogHelper.Quote.LogInfo("Start getData2");
                var dict = e as System.Collections.Generic.IDictionary<string, dynamic>;
                LogHelper.Quote.LogInfo($"getData2: {JsonParser.Instanse.Serialize(dict)}");
                if (dict != null)
                {
                    string period = "now";
                    List<string> code_list = new List<string>();
                    List<string> market_list = new List<string>();
                    string end_day = string.Empty;
                    List<QuoteField> field_list = new List<QuoteField>();
                    List<string> key_list = new List<string>();
                    List<Security> security_list = new List<Security>();
                    IJavascriptCallback success_callback = null;
                    var returnFormat = ReturnFormat.WithMarketByComma;
                    bool withMarket = true;

                    if (dict.ContainsKey("period"))
                    {
                        if (((object)dict["period"]).TryValueAsString(out var _period) && _period != "0")
                        {
                            period = _period;
                        }
                    }
                    bool returnColon = false;
                    if (dict.ContainsKey("code"))
                    {
                        if (dict["code"] is string code)
                        {
                            if (code.Contains(":"))
                            {
                                returnColon = true;
                            }
                            var _code_list = code.Split(',');
                            foreach (var _code in _code_list)
                            {
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    code_list.Add(_code);
                                }
                            }
                        }
                        else if (dict["code"] is List<dynamic> codeList)
                        {
                            foreach (var it in codeList)
                            {
                                if (it != null && !string.IsNullOrEmpty(it.ToString()))
                                {
                                    var str = it.ToString();
                                    if (!returnColon && str.Contains(":"))
                                    {
                                        returnColon = true;
                                    }
                                    code_list.Add(str);
                                }
                            }
                        }
                        if (!code_list.Any())
                            throw new Exception("code is empty");
                    }
                    if (dict.ContainsKey("market"))
                    {
                        var market = dict["market"] as System.Collections.Generic.List<dynamic>;
                        if (market != null)
                        {
                            foreach (var it in market)
                            {
                                market_list.Add(it.ToString());
                            }
                        }
                    }
                    if (dict.ContainsKey("type"))
                    {
                        // A single name not found in field_dictionary is dropped without error,
                        // leaving no fields.
                        var singleType = dict["type"] as string;
                        if (singleType != null)
                        {
                            if (cefWebCenter.instance.field_dictionary.ContainsKey(singleType))
                            {
                                LogHelper.Quote.LogInfo("getData2: TYPE " + singleType);
                                LogHelper.Quote.LogInfo($"getData2: TYPE {cefWebCenter.instance.field_dictionary[singleType]}");
                                key_list.Add(singleType);
                                field_list.Add(cefWebCenter.instance.field_dictionary[singleType]);
                            }
                        }
                        else if (dict["type"] == null)
                        {
                            throw new Exception("type is empty");
                        }
                        else
                        {
                            try
                            {
                                // In list form every name must be known: an unknown name throws
                                // from the dictionary lookup, and the catch replaces that error
                                // with "unknow type's type". A type that is neither string, null
                                // nor list also lands there, because the cast yields null.
                                var tempList = dict["type"] as System.Collections.Generic.List<dynamic>;
                                foreach (var item in tempList)
                                {
                                    key_list.Add(item.ToString());
                                    field_list.Add(cefWebCenter.instance.field_dictionary[item.ToString()]);
                                }
                            }
                            catch
                            {
                                throw new Exception("unknow type's type");
                            }
                        }
                    }
                    if (dict.ContainsKey("time"))
                    {
                        var time = dict["time"] as System.Collections.Generic.IDictionary<string, dynamic>;
                        if (time != null)
                        {
                            // Only "end" is kept from the dictionary form, but "begin" must still
                            // convert to an integer or the call fails.
                            var begin_day = Convert.ToInt32(time["begin"].ToString());
                            end_day = time["end"].ToString();
                        }
                        else
                        {
                            // A string or a boxed int gives end_day directly; anything else leaves
                            // it empty.
                            var others = dict["time"] as string;
                            if (others != null)
                            {
                                end_day = others;
                            }
                            else
                            {
                                if (dict["time"] is int gg)
                                {
                                    end_day = gg.ToString();
                                }
                            }
                        }
                    }
                    if (dict.ContainsKey("success"))
                    {
                        var success_logic = dict["success"] as IJavascriptCallback;
                        if (success_logic != null)
                        {
                            success_callback = success_logic;
                        }
                    }
                    if (dict.ContainsKey("withmarket"))
                    {
                        withMarket = (bool)Convert.ChangeType(dict["withmarket"], typeof(bool));
                    }

                    if (returnColon)
                    {
                        var securities = code_list.Select(it =>
                        {
                            var arrayValue = it.Split(':');
                            return Security.FromString(DataModelConstants.MarketDictionary.First(kv => kv.Value.OldID == Convert.ToInt32(arrayValue[0])).Key + arrayValue[1]);
                        });
                        security_list.AddRange(securities);
                    }
                    else if (market_list.Count != 0)
                    {
                        if (market_list.Count == code_list.Count)
                        {
                            for (int i = 0; i < code_list.Count; i++)
                            {
                                // Same OldID pairing as in getData2, with the market key's string
                                // form joined to the code explicitly.
                                Weldalio.Core.Market market = DataModelConstants.MarketDictionary.First(kv => kv.Value.OldID == Convert.ToInt32(market_list[i])).Key;
                                Security security = Security.FromString(market.ToString() + code_list[i]);
                                security_list.Add(security);
                            }
                        }
                    }
                    else
                    {
                        // Same exact-match filter as in getData2.
                        var rsp = await DataCenterWrap.RequestFuzzySecurityV2(code_list);
                        var replyData = new SearchLikeSecurityReplyData(rsp);
                        foreach (var code in code_list)
                        {
                            var security = replyData.securities.FirstOrDefault(rb => rb.Code.ToString() == code);
                            if (!Security.IsNullOrBad(security))
                            {
                                security_list.Add(security);
                            }
                        }
                    }
                    // There is no Distinct step here, so a security listed twice stays in the list
                    // twice.
                    returnFormat = GetReturnFormat(withMarket, returnColon);

                    var dictKeyList = key_list;

                    period = period == "16384" ? "day" : period;
                    switch (period)
                    {
                        case "now":
                            {
                                var rsp = await DataCenterWrap.RequestRealtimeV2(security_list, field_list);
                                RealtimeReplyData realtime_reply_data = new RealtimeReplyData(rsp, security_list, field_list);
                                rsp.Reset();
                                // with_cover wraps the JSON in parentheses, for example
                                // ({"XYZ,7":{"close":"V"}}) with the default market-by-comma keys.
                                RealTimeRepliedDeal(dict, dictKeyList, realtime_reply_data, success_callback, returnFormat, true);
                            }
                            break;
                        case "min":
                            {
                                var trend_reply_dic = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
                                foreach (var security in security_list)
                                {
                                    var date = DateTimeService.ServerTime.ToString("yyyyMMdd");
                                    TrendReplyData trend_replied = null;
                                    if (end_day == date)
                                    {
                                        trend_replied = await BatchRequestTrend(security, "0", field_list);
                                    }
                                    else
                                    {
                                        trend_replied = await BatchRequestTrend(security, end_day, field_list);
                                    }
                                    var code_market = GetMarketCodeString(security.Market, security.Code, returnFormat);
                                    // Same shared-map completion rule as in getData2, with the
                                    // final JSON wrapped in parentheses.
                                    TrendRepliedDeal(dict, trend_replied, code_market, success_callback, dictKeyList, security_list.Count, trend_reply_dic, true);
                                }
                            }
                            break;
                        case "day":
                            {
                                LogHelper.Quote.LogInfo("getData2: SWITCH TO DAY");
                                var result = new System.Text.StringBuilder();
                                result.Append("(");
                                foreach (var security in security_list)
                                {
                                    // Candles are requested up to end_day with
                                    // RightStatus.forward, and only the last returned row is used.
                                    // Its date_time becomes "time", and each requested field is
                                    // written under its name from key_list, the two lists sharing
                                    // positions.
                                    var replyData = new CandleReplyDataV2(await DataCenterWrap.RequestCandleV2(security, Periods.day, 1, end_day, field_list, new RightArgs() { Status = RightStatus.forward, IsVolumeExclude=false }), Periods.day);
                                    var item = replyData.data.LastOrDefault();
                                    var line_time = FieldValueExtension.ValueAsInt64(item[QuoteFields.date_time].value);
                                    if (field_list.Count == 1)
                                    {
                                        // The output uses single quotes, not JSON. Example with
                                        // one field: ({'XYZ': {'time': T, 'close': 'V'}}); with
                                        // two securities the objects are separated by ", " inside
                                        // one pair of parentheses. Keys here are bare codes
                                        // whatever returnFormat is.
                                        result.Append($"{{'{security.Code}': {{'time': {line_time}, '{key_list[0]}': '{item[field_list[0]]}'}}}}");
                                    }
                                    else
                                    {
                                        result.Append($"{{'{security.Code}': {{'time': {line_time}");
                                        for (int i = 0; i < field_list.Count; i++)
                                        {
                                            result.Append($", '{key_list[i]}': '{item[field_list[i]]}'");
                                        }
                                        result.Append($"}}}}");
                                    }
                                    if (security_list.Count > 1 && security_list.IndexOf(security) < (security_list.Count - 1))
                                    {
                                        result.Append(", ");
                                    }
                                    LogHelper.Quote.LogInfo("getData2: GOT DATA");
                                }
                                result.Append(")");
                                // fromGetData makes CandleRepliedDeal pass this text through as
                                // is.
                                CandleRepliedDeal(dict, result.ToString(), success_callback, null, true);
                            }
                            break;
                        default:
                            throw new Exception("period is not fit");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogInfo("getData2: ERROR " + ex.Message + "/r/n " + ex.InnerException?.Message);
                var dict = e as System.Collections.Generic.IDictionary<string, dynamic>;
                if (dict != null && dict.ContainsKey("error"))
                {
                    var callback = dict["error"] as IJavascriptCallback;
                    if (callback != null && !callback.IsDisposed)
                    {
                        await callback.ExecuteAsync(ex.Message);
                    }
                }
                return;
            }
        }


        /// <summary>
        /// Builds one entry per security in the realtime reply, keyed by GetMarketCodeString and
        /// holding the requested field names with their values as text, bad values as "NUL".
        /// Nothing happens without a success callback. An empty reply sends an empty string, or
        /// "()" when with_cover is set. Two securities that format to the same key make Add throw,
        /// which is reported to "error".
        /// </summary>
        void RealTimeRepliedDeal(IDictionary<string, dynamic> dic1, List<string> keyList, RealtimeReplyData realtime_replied, IJavascriptCallback successcallback, ReturnFormat returnFormat = ReturnFormat.WithMarketByComma, bool with_cover = false)
        {
            try
            {
                if (successcallback != null)
                {
                    string result = string.Empty;
                    var reply_dic = new Dictionary<string, Dictionary<string, string>>();

                    foreach (var item in realtime_replied.data)
                    {
                        var code_market = GetMarketCodeString(item.Key.Market, item.Key.Code, returnFormat);
                        var mini_dic = new Dictionary<string, string>();
                        foreach (var key in keyList)
                        {
                            QuoteField quoteField = cefWebCenter.instance.field_dictionary[key];
                            if (item.Value.ContainsKey(quoteField))
                            {
                                var value = item.Value[quoteField].IsBad() ? "NUL" : $"{item.Value[quoteField].ValueAsString()}";
                                mini_dic.Add(key, value);
                            }
                        }
                        reply_dic.Add(code_market, mini_dic);
                    }

                    if (reply_dic.Count != 0)
                    {
                        result = JsonParser.Instanse.Serialize(reply_dic);
                    }
                    successcallback?.ExecuteAsync(with_cover ? $"({result})" : $"{result}");
                }
            }
            catch (Exception e)
            {
                var dict = dic1;
                if (dict != null && dict.ContainsKey("error"))
                {
                    var errorcallback = dict["error"] as IJavascriptCallback;
                    if (errorcallback != null && !errorcallback.IsDisposed)
                    {
                        errorcallback.ExecuteAsync(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one security's trend rows to code_dic, which the caller shares across its loop, and
        /// reports only once code_dic holds reply_count keys; it then sends the JSON and clears the
        /// map. Rows are keyed by their date_time value, field names come from field_list (which
        /// holds key names) and bad values read "NUL". A key already present is not replaced, so
        /// the count then stays short of reply_count and nothing is sent.
        /// </summary>
        void TrendRepliedDeal(IDictionary<string, dynamic> dic, TrendReplyData trend_replied, string code_market, IJavascriptCallback successcallback, List<string> field_list, int reply_count, Dictionary<string, Dictionary<string, Dictionary<string, string>>> code_dic, bool with_cover = false)
        {
            try
            {
                var result = string.Empty;
                var mini_dic = new Dictionary<string, Dictionary<string, string>>();
                foreach (var item in trend_replied.data)
                {
                    var each_day_dic = new Dictionary<string, string>();
                    foreach (var key in field_list)
                    {
                        QuoteField quoteField = cefWebCenter.instance.field_dictionary[key];
                        if (item.field_values.ContainsKey(quoteField))
                        {
                            var value = item.field_values[quoteField].IsBad ? "NUL" : $"{item.field_values[quoteField].value}";
                            each_day_dic.Add(key, value);
                        }
                    }
                    // A repeated date_time within one security's rows makes Add throw, which is
                    // reported to "error".
                    mini_dic.Add($"{item.field_values[QuoteFields.date_time].value}", each_day_dic);
                }
                if (!code_dic.ContainsKey(code_market))
                {
                    code_dic.Add(code_market, mini_dic);
                }

                if (code_dic.Count == reply_count)
                {
                    if (code_dic.Count != 0)
                    {
                        result = JsonParser.Instanse.Serialize(code_dic);
                    }
                    successcallback?.ExecuteAsync(with_cover ? $"({result})" : $"{result}");
                    code_dic.Clear();
                }
            }
            catch (Exception e)
            {
                var dict = dic;
                if (dict != null && dict.ContainsKey("error"))
                {
                    var errorcallback = dict["error"] as IJavascriptCallback;
                    if (errorcallback != null && !errorcallback.IsDisposed)
                    {
                        errorcallback.ExecuteAsync(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Works in two modes. With fromGetData, the prebuilt text goes straight to "success".
        /// Otherwise code_dic is serialised to JSON and sent, unless it is empty, in which case
        /// neither callback fires.
        /// </summary>
        void CandleRepliedDeal(IDictionary<string, dynamic> dic, string result, IJavascriptCallback successcallback, Dictionary<string, Dictionary<string, Dictionary<string, string>>> code_dic, bool fromGetData = false)
        {
            try
            {
                LogHelper.Quote.LogInfo("getData2: START CTOR");
                if (fromGetData)
                {
                    successcallback?.ExecuteAsync(result);
                    return;
                }

                var json_result = string.Empty;
                LogHelper.Quote.LogInfo("getData2: START RETRUN ");
                if (code_dic.Count == 0)
                {
                    return;
                }
                if (code_dic.Count != 0)
                {
                    json_result = JsonParser.Instanse.Serialize(code_dic);
                }
                LogHelper.Quote.LogInfo("getData2: START CALL SUCCESS ");
                successcallback?.ExecuteAsync(json_result);
                LogHelper.Quote.LogInfo("getData2: FINISH CALL SUCCESS ");

            }
            catch (Exception e)
            {
                var dict = dic;
                if (dict != null && dict.ContainsKey("error"))
                {
                    var errorcallback = dict["error"] as IJavascriptCallback;
                    if (errorcallback != null && !errorcallback.IsDisposed)
                    {
                        errorcallback.ExecuteAsync(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Only the id "5429" navigates this browser to "url"; "success"
        /// then fires for any dictionary argument that raises no exception, whether or not
        /// navigation happened. A non-dictionary argument makes the call a no-op.
        /// </summary>
        public void changeContainerUrl(dynamic dictionary = null)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (dictionary != null && dictionary is System.Collections.Generic.IDictionary<string, dynamic>)
                {
                    try
                    {
                        var dict = dictionary as System.Collections.Generic.IDictionary<string, dynamic>;
                        IJavascriptCallback successcallback = null;
                        var id = string.Empty;
                        var url = string.Empty;
                        var name = string.Empty;
                        if (dict.ContainsKey("success"))
                        {
                            successcallback = dict["success"] as IJavascriptCallback;
                        }
                        if (dict.ContainsKey("id"))
                        {
                            id = dict["id"].ToString();
                        }
                        if (dict.ContainsKey("url"))
                        {
                            url = dict["url"].ToString();
                        }
                        if (dict.ContainsKey("name"))
                        {
                            name = dict["name"].ToString();
                        }
                        if (!string.IsNullOrEmpty(id) && id == "5429")
                        {
                            m_CefWinformBrowser.nagevite(url);
                        }

                        if (successcallback != null && !successcallback.IsDisposed)
                        {
                            successcallback.ExecuteAsync();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        var dict = dictionary as System.Collections.Generic.IDictionary<string, dynamic>;

                        if (dict != null && dict.ContainsKey("error"))
                        {
                            var callback = dict["error"] as IJavascriptCallback;
                            if (callback != null && !callback.IsDisposed)
                            {
                                callback.ExecuteAsync(ex.Message);
                            }
                        }

                    }
                }
            }));
        }

        /// <summary>
        /// Finds the browser's nearest logical parent of the client's window type, shows it in the
        /// taskbar and minimises it, then calls "success". With no such parent the dereference
        /// throws and the message goes to "error".
        /// </summary>
        public void minimizeWindow(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    var window = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>();
                    window.SetShowInTaskbar(true);
                    window.WindowState = WindowState.Minimized;
                    if (dic != null && dic is IDictionary<string, dynamic>)
                    {
                        var dict = dic as IDictionary<string, dynamic>;

                        if (dict.ContainsKey("success"))
                        {
                            var callback = dict["success"] as IJavascriptCallback;
                            if (callback != null && !callback.IsDisposed)
                            {
                                callback.ExecuteAsync();
                            }
                        }

                    }
                }
                catch (System.Exception ex)
                {
                    var callArgs = dic as System.Collections.Generic.IDictionary<string, dynamic>;

                    if (callArgs != null && callArgs.ContainsKey("error"))
                    {
                        var errorCallback = callArgs["error"] as IJavascriptCallback;
                        if (errorCallback != null && !errorCallback.IsDisposed)
                        {
                            errorCallback.ExecuteAsync(ex.Message);
                        }
                    }
                }
            }));

        }


        /// <summary>
        /// Fetches trend rows for a security on "date" and fills data_ex with prev_close and
        /// pre_settlement. An empty date or "0" (today) reads them from realtime. Any other date reads them from
        /// the original-price daily candle of that date.
        /// </summary>
        async internal Task<TrendReplyData> BatchRequestTrend(Security security, string date, IEnumerable<QuoteField> fields)
        {
            var trend_rsp = await DataCenterWrap.RequestTrendV2(security, date, fields);

            // The trend reply is parsed on a thread-pool thread through Task.Run, and then the
            // date decides where prev_close and pre_settlement come from.
            var reply_data = await Task.Run(() =>
            {
                return new TrendReplyData(trend_rsp);
            });

            if (string.IsNullOrEmpty(date) || date == "0")
            {
                var realtime_rsp = await DataCenterWrap.RequestRealtimeV2(security, new QuoteField[] { QuoteFields.prev_close, QuoteFields.pre_settlement });
                var realtime_data = new RealtimeReplyData(realtime_rsp);
                realtime_rsp.Reset();
                // data_ex is replaced only when the realtime reply contains this security;
                // otherwise it keeps what the trend reply set.
                if (realtime_data.data != null && realtime_data.data.ContainsKey(security))
                {
                    reply_data.data_ex = realtime_data.data[security].ConvertToFieldValueDic();
                }
            }
            else
            {
                //以某天为尺度的拿结算价
                CandleReplyDataV2 result_ex = new CandleReplyDataV2(await DataCenterWrap.RequestCandleV2(security, Periods.day, 1, date, new QuoteField[] { QuoteFields.prev_close, QuoteFields.pre_settlement }, new RightArgs() { Status = RightStatus.original, IsVolumeExclude = false }), Periods.day);
                // Only the row whose date_time text equals date exactly is merged. Every field of
                // that row, date_time included, overwrites the matching key in data_ex. With no
                // matching row, data_ex is left as parsed.
                for (int i = 0; i < result_ex.data.Count; i++)
                {
                    var item = result_ex.data[i];
                    if (item[QuoteFields.date_time].ValueAsString() == date)
                    {
                        foreach (var kv in item)
                        {
                            reply_data.data_ex[kv.Key] = kv.Value;
                        }
                        break;
                    }
                }
            }

            return reply_data;
        }

        /// <summary>
        /// Handles the SMS verification result and returns 0 only when "errorcode" is "0". In that
        /// case the current token's info is reloaded from the response dictionary if a token
        /// exists, and re-enabling the browser plus the page call "risk_verification" are queued
        /// without waiting. A null argument, any other code, a missing key or an exception returns
        /// -1, and exceptions are also logged.
        /// </summary>
        public int smsVerification(dynamic dic)
        {
            try
            {
                if (dic == null)
                {
                    return -1;
                }
                var dict = dic as System.Collections.Generic.IDictionary<string, dynamic>;
                string errorcode = dict["errorcode"].ToString();
                if (errorcode == "0")
                {
                    //顶层维护用户信息（包括ticket）
                    if (NewProtocol.CurrentToken != null)
                    {
                        NewProtocol.CurrentToken.Info = Core.Auth.V1.AuthSessionV1.LoadSmsVerificationResponse(dict);
                    }

                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        m_CefWinformBrowser.IsEnabled = true;
                        m_CefWinformBrowser.call_function("risk_verification", "", "");
                    }), System.Windows.Threading.DispatcherPriority.Send);
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "smsVerification");
            }
            return -1;
        }

        /// <summary>
        /// Queued at Send priority. Closes the window and clears IsLogining but leaves the
        /// browser's enabled state unchanged.
        /// </summary>
        public void closeSmsVerificationWindow()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    CloseCurrentWindow();
                    IsLogining = false;
                }
                catch (Exception)
                {
                    IsLogining = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Builds a security from "market" and "code" and, when it is valid, asks the console event
        /// service to show the small trend window. The browser's hash code is passed as an
        /// identifier, and closeSmallTrendWindow sends the same value with null market and code and
        /// false.
        /// </summary>
        public void openSmallTrendWindow(dynamic dic)
        {
            string market = cefWebCenter.instance.getProperty<string>(dic, "market");
            string code = cefWebCenter.instance.getProperty<string>(dic, "code");
            Security sec = new Security(market, code);
            if (!sec.IsBad())
            {
                Jalsavan.Sdk.AppService.GetService<IConsoleEventService>().InvokeNoticeProductChainsTrendWindow(market, code, true, m_CefWinformBrowser.GetHashCode());
            }
        }

        public void closeSmallTrendWindow(dynamic dic)
        {
            Jalsavan.Sdk.AppService.GetService<IConsoleEventService>().InvokeNoticeProductChainsTrendWindow(null, null, false, m_CefWinformBrowser.GetHashCode());
        }

        /// <summary>
        /// Acts only when "pageIndex" equals "gegu" and both "code" and "market" are non-empty.
        /// Unlike goto_quotation_page_cef it does not switch pages: the selection is cast straight
        /// to the nearest layout window above the browser, on the UI thread and without waiting. A
        /// missing "pageIndex" throws and is only logged.
        /// </summary>
        public void jumpToClientPage(dynamic dic)
        {
            try
            {
                var dict = dic as System.Collections.Generic.IDictionary<string, dynamic>;
                if (dict != null)
                {
                    string pageIndex = dict["pageIndex"].ToString();
                    if (pageIndex != null && pageIndex.Equals("gegu"))
                    {
                        if (dict.TryGetValue("code", out var code) && !string.IsNullOrEmpty((string)code.ToString()) &&
                            dict.TryGetValue("market", out var market) && !string.IsNullOrEmpty((string)market.ToString()))
                        {
                            var newSecurity = new Security(market.ToString(), code.ToString());

                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                var args = new KeyboardElfResultCastArgs
                                {
                                    NewSecurity = newSecurity,
                                };
                                var window = m_CefWinformBrowser.GetNearestLogicalParentWithType<LayoutWindow>();
                                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, window);
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "jumpToClientPage.Quote_cef_dispatch");
            }
        }
    }
}
