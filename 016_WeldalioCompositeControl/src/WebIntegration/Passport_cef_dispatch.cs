/*
 * Lets JavaScript in a CEF browser read passport values from the current login token and the
 * user's self-selected stocks. Each method reads its arguments through cefWebCenter.instance
 * helpers. It then either returns the result directly or passes it to a JavaScript callback stored
 * under "success". getPassport can close the hosting window on the UI thread before it answers.
 * The name property reports "Passport" as this helper's identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;
using Weldalio.CompositeControl.WebIntegration;
using System.Windows;
using CefSharp;
using Weldalio.Core;
using Weldalio.Util;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Core.Auth.V1;
using System.Net.Http;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Flight.API;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// 外部调用的JS接口类
    /// </summary>
    public class Passport_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="webbrowser">cef browser 对象</param>
        public Passport_cef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser) { }

        /// <summary>
        /// 调用js接口
        /// </summary>
        /// <param name="dic">传入参数字典对象</param>
        /// <returns></returns>
        public string get(dynamic dic = null)// 
        {
            // A bare string argument means a synchronous lookup whose value is returned. Any other
            // argument is read as an object carrying "cefparams" (the key) and a "success"
            // callback, and its answer goes only through the callback.
            if (dic is string str)
            {
                //动态方法不支持大小写，需要解决大小写问题
                if (str == "userid")
                {
                    // "userid" is looked up with its exact lower-case key, without building the
                    // case-insensitive copy below.
                    return NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary["userid"];
                }
                else 
                {
                    // A case-insensitive copy is built on every call, so "UserName" matches a
                    // stored "username". If two stored keys differ only in case, ToDictionary
                    // throws ArgumentException.
                    if (NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary.ToDictionary(it => it.Key, it => it.Value,StringComparer.CurrentCultureIgnoreCase).TryGetValue(str, out string value))//同时忽略大小写
                    {
                        return value;
                    }
                }
                
            }
            else
            {
                string getMethod = cefWebCenter.instance.getStringProperty(dic, "cefparams");
                IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                Dictionary<string, string> ValueDictionary = NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary.ToDictionary(it => it.Key, it => it.Value, StringComparer.CurrentCultureIgnoreCase);
                // If the callback is missing or disposed, or the key is absent, nothing is sent,
                // so the JavaScript side never hears back.
                if (null != successCallback && !successCallback.IsDisposed && ValueDictionary.TryGetValue(getMethod,out string Value))
                {
                    successCallback.ExecuteAsync(Value);
                }
            }
            // Reached when a string key did not match, and always on the callback path.
            return string.Empty;
        }
        public void IsLevel2User(dynamic dic = null)
        {
            // Reads IsLevel2 from DataCenter.Current.UserToken rather than
            // NewProtocol.CurrentToken. Unlike the other methods, it does not check IsDisposed
            // before calling back.
            IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            var res= DataCenter.Current.UserToken.AuthPassport.IsLevel2;
            if (null != successCallback)
            {
                successCallback.ExecuteAsync(res);
            }
            
        }
        public void getPassport(dynamic dic = null)
        {
            IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");

            // The window-closing branch runs only when cefparams is 6 and the passport reports a
            // USA realtime VIP.
            var cefparams = cefWebCenter.instance.getProperty<int>(dic, "cefparams");
            try
            {
                if (cefparams == 6 && NewProtocol.CurrentToken.AuthPassport.IsUSARealtimeVip())
                {
                    // Dispatcher.Invoke blocks until the delegate finishes on the UI thread, so
                    // the close completes before the finally block sends the passport string.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // A direct parent that is a LayoutWindow stays open; any other
                            // WeldalioWindow parent is closed.
                            if (m_CefWinformBrowser.Parent != null && m_CefWinformBrowser.Parent is WeldalioWindow)
                            {
                                if (m_CefWinformBrowser.Parent is LayoutWindow)
                                {
                                    return;
                                }
                                (m_CefWinformBrowser.Parent as WeldalioWindow)?.Close();
                            }
                            else
                            {
                                // Without a direct window parent, the enclosing window is searched
                                // for instead. A null result is skipped by the null-conditional
                                // Close.
                                var win = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                                if (win is LayoutWindow)
                                {
                                    return;
                                }
                                win?.Close();
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors while closing are logged and swallowed, so the callback below
                            // still runs.
                            LogHelper.Quote.LogFatal(e.ToString());
                        }

                    }); //先关闭窗口再返回参数，否则timeid对不上
                }
            }
            finally
            {
                // Because this is in a finally block, the full passport string is sent whatever
                // happened in the window-closing branch.
                if (null!=successCallback)
                {
                    successCallback.ExecuteAsync(NewProtocol.CurrentToken.AuthPassport.PassportValueString);
                }
                
            }
            
        }

        /// <summary>
        /// 调用js接口
        /// </summary>
        /// <param name="params1">传入参数</param>
        /// <returns></returns>
        public void get(object params1, IJavascriptCallback javaCallback)
        {
            // Only "userid" yields a real value; every other key gets an empty string. The using
            // block disposes the callback once ExecuteAsync has been started.
            if (params1.ToString() == "userid")
            {
                if (null != javaCallback && !javaCallback.IsDisposed)
                {
                    using (javaCallback)
                    {
                        javaCallback.ExecuteAsync(NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary["userid"]);
                    }
                }
            }
            else if (null != javaCallback && !javaCallback.IsDisposed)
            {
                using (javaCallback)
                {
                    javaCallback.ExecuteAsync("");
                }
            }
        }

        /// <summary>
        /// 调用js接口
        /// </summary>
        /// <param name="dic">传入参数字典对象</param>
        /// <returns></returns>
        public async void getMarketStock(dynamic dic = null)// 
        {
            // The method is async void, so callers cannot observe exceptions; all failures are
            // caught and logged here.
            try
            {
                string getMethod = cefWebCenter.instance.getStringProperty(dic, "cefparams");
                // The code is sent as a one-item fuzzy security search. The first match's market
                // OldID becomes the answer, and an empty string is sent if nothing matches.
                SearchLikeSecurityReplyData ReplySecurities1 = new SearchLikeSecurityReplyData(await DataCenterWrap.RequestFuzzySecurityV2(new List<string>() { getMethod }));
                IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (null != successCallback && !successCallback.IsDisposed)
                {
                    var itme = ReplySecurities1.securities.FirstOrDefault();
                    string market = string.Empty;
                    if (itme != null)
                    {
                        market = itme.Market.Info.OldID.ToString();
                    }
                    await successCallback.ExecuteAsync(market);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "Passport_cef_dispatch.getMarketStock", "");
            }

        }

        public string selfStocks(object e)
        {
            // Builds a literal such as "(['A','B',])" for codes A and B, trailing comma included.
            // A null Code gives ''.
            string s = "([";
            foreach (var item in (AppService.GetService<ISelfStockFun>()).SelfSecuities)
            {
                s += "'";
                s += item.Code?.ToString();
                s += "',";
            }
            s += "])";
            // The callback is invoked only when the argument is a dictionary with a "success" key.
            // The same string is also returned.
            var el = e as IDictionary<string, object>;
            if (el != null && el.ContainsKey("success"))
            {
                (el["success"] as IJavascriptCallback).ExecuteAsync(s);
            }
            return s;
        }

        public async void selfStocksEx(object e = null)
        {
            // Securities whose Market.Info is null are dropped, so Market.Info.OldID can be read
            // below.
            var list = (AppService.GetService<ISelfStockFun>()).SelfSecuities.Where(it => it.Market.Info != null);
            // Code and ShowCode both receive the same code string.
            string json = JsonParser.Instanse.Serialize(list.Select(it => new ZenveFen.NET.SDK.SelfStockExMode { Code = it.Code.ToString(), Market = it.Market.Info.OldID, ShowCode = it.Code.ToString() }));
            IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(e, "success");
            if (null != successCallback && !successCallback.IsDisposed)
            {
                await successCallback.ExecuteAsync(json);
            }
        }

        #region init
        /// <summary>
        /// 获取帮助类唯一标识名称
        /// </summary>
        public override string name
        {
            get
            {
                return "Passport";
            }
        }
        #endregion
    }
}
