/*
 * Handles a login-success report from a registered Xiadan window. The sender must already be in
 * the handle list, where CopyDataHwndHandler adds it, and must still be a live window. It is then
 * marked logged in, becomes trader_instance's handle_xiadan, and receives the requests that were
 * waiting in m_list_xiadan_queue. After that, multi-day trend requests are sent, chart data is
 * refreshed on the UI thread, the current page is announced to the trading side, and the web layer
 * is notified through a JavaScript callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Theming;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using Product.Voyager.Trade.Legacy;

namespace Product.Voyager.Trade.TradeProtocol
{
    class CopyDataLoginPass : IBatchProtocolHandler
    {
        public async Task ProcessBatchAsync(CopyDataMessage context)
        {
            // Returns null when the handle was never registered under "Xiadan"; in that case the
            // message is ignored without logging.
            XiaDanHelper.hwndLoginClass obj_xiadan_login = TradeProtocolHelper.GetDataByHandle("Xiadan", context.SourceHwnd);
            
            if (obj_xiadan_login != null)
            {
                if (WinApi.IsWindow((IntPtr)context.SourceHwnd))
                {
                    context.ProtocalName = "CopyDataLoginPass";

                    obj_xiadan_login.is_login = true;

                    String TradeCode = string.Empty;
                    Dictionary<string, string> dic_cmd = TradeProtocolHelper.ParseCommand(context.TradeMessage);
                    // A missing TradeCode leaves the previously stored account_trade_code in
                    // place, and that value is later embedded in the web callback.
                    if (dic_cmd.TryGetValue("TradeCode", out TradeCode))
                    {
                        trader_instance.instance.account_trade_code = TradeCode;
                    }

                    trader_instance.instance.handle_xiadan = context.SourceHwnd;
                    
                    // The UI-bound refresh goes through the WPF dispatcher, and awaiting it makes
                    // the refresh finish before the queued requests are sent.
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        TradePointManager.instance.RefreshDataReply();
                    });
                    
                    // The whole queue is drained here, including items that CopyDataHwndHandler
                    // put back, and each is addressed to this window. zyy_btnclicked entries are
                    // dequeued and discarded rather than sent.
                    while (trader_instance.instance.m_list_xiadan_queue.TryDequeue(out var queryData))
                    {
                        var str_cmd = queryData.str_cmd;

                        if (str_cmd != "zyy_btnclicked")
                        {
                            var str_StockCode = queryData.str_StockCode;

                            var str_XMLData = queryData.str_XMLData;

                            trade_commands.instance.FastCallXiadanSingle(str_cmd, str_StockCode, str_XMLData, false, true, true, false, context.SourceHwnd, queryData.HqCallway);
                        }
                    }

                    trader_instance.instance.is_loging = true;

                    // One get_mulday_bst request is created for each entry of _multipleDateList,
                    // all for the current Helpers._Security.
                    for (var i = 0; i < TradePointManager.instance._multipleDateList.Count; ++i)
                    {
                        Singleton<TradeProtocolFactory>.GetInstance().ShowTrendDate.CreateNotifyTrendProtocol(Helpers._Security, TradePointManager.instance._multipleDateList[i], "get_mulday_bst");
                    }

                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        TradePointManager.instance.RefreshBTSTrendDataReply();

                        TradePointManager.instance.RefreshBTSCandleDataReply();

                        // The page notification is sent only when GetFirstHandle returns something
                        // other than -1 for xidanName. A null or bad current security falls back
                        // to sh_index.
                        if (XiaDanHelper.GetFirstHandle(XiaDanHelper.xidanName) != -1)
                        {
                            var security = Helpers._Security;

                            if (Security.IsNullOrBad(security))
                            {
                                security = releated_securites.sh_index;
                            }

                            var str_pagename = TradeCopyDataReceiver.Current.CurrentPage.GetPageName();

                            if (str_pagename != null && !string.IsNullOrEmpty(str_pagename))
                            {
                                Singleton<TradeProtocolFactory>.GetInstance().LadingTrading.CreateNotifyPageProtocol(str_pagename, security, ((object)DataPool.GetValue(security, QuoteFields.security_name)).ToString());
                            }
                        }

                        // Example: with account_trade_code ABC the first element becomes
                        // "ABC|cmd=xd_login". cefWebCenter.instance.type is inserted without
                        // quotes as the second array element.
                        var json = $"[\"{trader_instance.instance.account_trade_code}|cmd=xd_login\",{cefWebCenter.instance.type}]";

                        cefWebCenter.instance.CallBackJs(json);
                    });
                }
                else
                {
                    Logger.Error("CopyDataLoginPass:窗口不存在");
                }
            }
        }
    }
}
