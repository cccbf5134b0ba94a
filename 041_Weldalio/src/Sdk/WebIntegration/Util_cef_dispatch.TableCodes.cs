/*
 * Handles calls made by web pages hosted in the embedded CEF browser. Each method reads its
 * arguments from the dynamic dictionary through cefWebCenter and replies by running the page's
 * JavaScript callback. setTableCodeFromWeb parses security lists from the page and pushes them, on
 * the UI dispatcher, into widgets under the same TabItem as the browser. The other methods return
 * a block list as JSON, a fixed value or connection info. The methods are async void, so each
 * catches its own exceptions and reports them to APM or to the page's error callback.
 */
using CefSharp;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using static Weldalio.Sdk.NewProtocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Security = Weldalio.Core.Security;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Sdk.WebIntegration
{
    partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Finds the callback stored in DicCefCallback under "RegisterEventExNotify_" plus the
        /// type, so type 3 looks up "RegisterEventExNotify_3", and runs it with true. If no
        /// callback is stored or it is disposed, nothing happens.
        /// </summary>
        public async void eventExNotify(dynamic dic = null)
        {
            try
            {
                dynamic cef = m_CefWinformBrowser.user_data;	//不同widgetgrid唯一（同一个grid相同）
                long type = cefWebCenter.instance.getProperty<long>(dic, "type");
                if (DicCefCallback.TryGetValue($"RegisterEventExNotify_{type}", out var callback))
                {
                    if (callback != null && callback.IsDisposed == false)
                    {
                        await callback.ExecuteAsync(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here go only to APM; the page gets no error callback.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "Util_cef_dispatch",
                    Business = "eventExNotify"
                }, ex);
            }
        }
        /// <summary>
        /// Sets the range securities and the main security for the widgets in the browser's tab,
        /// then signals success to the page.
        /// </summary>
        public async void setTableCodeFromWeb(dynamic dic = null)
        {
            try
            {
                string codesList = cefWebCenter.instance.getProperty<string>(dic, "stockList");
                List<Security> tableSecurities = new List<Security>();
                if (!string.IsNullOrEmpty(codesList))
                {
                    // A list such as "A:B,C:D" yields Security("A","B") and Security("C","D"). An
                    // entry with no colon or more than one colon is logged and skipped, and the
                    // rest are still added.
                    string[] securities = codesList.Split(',');
                    foreach (var sec in securities)
                    {
                        string[] it = sec.Split(':');
                        if (it.Length != 2)
                        {
                            Logger.Error("setTableCodeFromWeb股票数据解析有误");
                            continue;
                        }
                        tableSecurities.Add(new Security(it[0], it[1]));
                    }
                }
                // Dispatcher.Invoke runs synchronously on the UI thread, where the WPF widgets
                // live. An empty or missing stockList still assigns an empty list, which clears
                // earlier securities.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    //设置区间作用域
                    foreach (ILocalSecuritiesSettable widget in WindowHelpers.GetNearestLogicalParentWithType<TabItem>(m_CefWinformBrowser).FindLogicWigetChildren<ILocalSecuritiesSettable>())
                    {
                        widget.local_securities = tableSecurities;
                    }
                });

                string codeAndMarket = cefWebCenter.instance.getProperty<string>(dic, "standardStock");
                // The main security stays BadSecurity unless the value splits into exactly two
                // parts.
                Security stock = Security.BadSecurity;
                if (codeAndMarket != string.Empty)
                {
                    string[] arr = codeAndMarket.Split(':');
                    if (arr.Length == 2)
                    {
                        stock = new Security(arr[0], arr[1]);
                        Logger.Info($"正股票: {stock.Market}{stock.Code}");
                    }
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    //设置所属证券
                    foreach (ISecuritySettable widget in WindowHelpers.GetNearestLogicalParentWithType<TabItem>(m_CefWinformBrowser).FindLogicWigetChildren<ISecuritySettable>())
                    {
                        if (widget is IGroupable)
                        {
                            var group = (widget as IGroupable);

                            // Only widgets in group Number04 are updated, and this dispatcher
                            // itself is skipped. The Equals check leaves widgets that already hold
                            // this security untouched.
                            if (group.CastGroup == WidgetGroups.Number04 && group != this)
                            {
                                if (!stock.Equals(widget.Security))
                                {
                                    widget.Security = stock;
                                }
                            }
                        }
                    }
                });
                // Success is reported only after both UI passes have finished.
                var callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
                if (callback != null && callback.IsDisposed == false)
                {
                    await callback.ExecuteAsync(true);
                }
            }
            catch (Exception ex)
            {
                // The exception message is sent back to the page as the error.
                cefWebCenter.CallError(dic, ex.Message);
            }
        }
        public async void getCustomBlockList(dynamic dic = null)
        {
            try
            {
                var callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
                if (callback != null && callback.IsDisposed == false)
                {
                    // isSelect is 1 when the block's xn is non-empty and 0 otherwise; xn is also
                    // sent as query. num is the block's security count. Null options means the
                    // serializer's default settings.
                    string res = System.Text.Json.JsonSerializer.Serialize<IEnumerable<CustomBlock>>(BlockStock.Getblocklist().Select(it => new CustomBlock { id = it.id, isSelect = string.IsNullOrEmpty(it.xn) ? 0 : 1, name = it.name, num = it.securities.Count, query = it.xn }), (System.Text.Json.JsonSerializerOptions)null);
                    await callback.ExecuteAsync(res);
                }
            }
            catch (Exception ex)
            {
                cefWebCenter.CallError(dic, ex.Message);
            }
        }
        public async void getHxProduct(dynamic dic = null)
        {
            try
            {
                var callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
                if (callback != null && callback.IsDisposed == false)
                {
                    // The page always receives this constant string.
                    await callback.ExecuteAsync("8");
                }
            }
            catch (Exception ex)
            {
                cefWebCenter.CallError(dic, ex.Message);
            }
        }
        public async void getConnectInfo(dynamic dic = null)
        {
            try
            {
                var callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
                if (callback != null && callback.IsDisposed == false)
                {
                    // The result of GetFeedbackSpecialInfo is passed to the page unchanged.
                    await callback.ExecuteAsync(AppHelpers.GetFeedbackSpecialInfo());
                }
            }
            catch (Exception ex)
            {
                cefWebCenter.CallError(dic, ex.Message);
            }
        }
    }
}
