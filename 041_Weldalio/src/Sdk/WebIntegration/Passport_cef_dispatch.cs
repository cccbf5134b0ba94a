/*
 * Exposes passport, session and watchlist data to JavaScript running in an embedded CefSharp
 * browser, and its name property reports "Passport". Most methods read the current token from
 * NewProtocol, look up a value, and return it directly or through a JavaScript callback taken from
 * the argument object the page passed in, usually via cefWebCenter.CallSuccess. Passport lookups
 * build a case-insensitive copy of the passport dictionary on each call, except the "userid"
 * shortcut, which indexes the original dictionary directly. getPassport can also close the hosting
 * window on the UI thread, and getMarketStock awaits a fuzzy security search before answering.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;

namespace Weldalio.Sdk.WebIntegration
{
    class Passport_cef_dispatch: base_cef_dispatch
    {
        public Passport_cef_dispatch(CefWinformBrowser webbrowser):base(webbrowser)
        {
        }
        
        /// <summary>
        /// A plain string argument is answered synchronously through the return value; any other
        /// argument is read for its "cefparams" key and answered through its success callback,
        /// while the method itself returns an empty string.
        /// </summary>
        public string get(dynamic dic=null)
        {
            if(dic is string parameters)
            {
                if (parameters == "userid")
                {
                    return NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary["userid"];
                }
                else
                {
                    // The copy lets "UserID" or "USERID" match a stored "userid" key; keys that
                    // differ only by case would make ToDictionary throw ArgumentException.
                    var passportValueDic = NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary.ToDictionary(it => it.Key, it => it.Value, StringComparer.CurrentCultureIgnoreCase);
                    
                  
                    if (passportValueDic.TryGetValue(parameters, out var returnValue))
                    {
                        return returnValue;
                    }
                }
            }
            else
            {
                string cefParamsValue = cefWebCenter.instance.getStringProperty(dic, "cefparams");
                var passportValueDic = NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary.ToDictionary(it => it.Key, it => it.Value, StringComparer.CurrentCultureIgnoreCase);
                // When the key is missing, no callback is invoked, so the page gets no reply.
                if(passportValueDic.TryGetValue(cefParamsValue,out var passrtValue))
                {
                    cefWebCenter.CallSuccess(dic, passrtValue);
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Reads DataCenter.Current.UserToken rather than NewProtocol.CurrentToken, and passes the
        /// boolean to the success callback only if the page supplied one.
        /// </summary>
        public void IsLevel2User(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
            bool isTrueOrFalse = Weldalio.Core.DataCenter.Current.UserToken.AuthPassport.IsLevel2();
            if(callback is not null)
            {
                callback.ExecuteAsync(isTrueOrFalse);
            }

        }

        /// <summary>
        /// Returns without replying when the argument is null, no session info exists, or the
        /// argument is not a string-keyed dictionary.
        /// </summary>
        public void getSessionid( dynamic dictionary)
        {
            if(dictionary == null)
            {
                return;
            }
            if (NewProtocol.CurrentToken == null || NewProtocol.CurrentToken.Info == null)
            {
                return;
            }
            IDictionary<string, object> paramsDic = null;
            if (dictionary is IDictionary<string,object>)
            {
                try
                {
                    paramsDic = dictionary as IDictionary<string, object>;
                    // The reply is built only when the page supplied a "success" entry to receive
                    // it.
                    if (paramsDic.ContainsKey("success"))
                    {
                        // Produces text such as {"sessionid":"abc","userid":"42"} by string
                        // concatenation rather than a JSON serializer.
                        var sessionValue = $"\"sessionid\":\"{NewProtocol.CurrentToken.Info.SessionID}\",\"userid\":\"{NewProtocol.CurrentToken.Info.UserID}\"";
                        var jsonResultString = "{" + sessionValue + "}";
                        cefWebCenter.CallSuccess(paramsDic, jsonResultString);
                    }
                }
                catch(Exception ex)
                {
                    // Failures are reported to APM with this class and method name instead of
                    // reaching the page.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(Passport_cef_dispatch), Business = nameof(getSessionid) }, ex);
                }
               
            }
        }
        public void getPassport(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
            // Value 6 is the only cefparams value that triggers the window-closing branch below.
            var cefParamsvalue = cefWebCenter.instance.getProperty<int>(dic, "cefparams");
            try
            {
                if (cefParamsvalue == 6)
                {
                    if (NewProtocol.CurrentToken.AuthPassport.IsUSARealtimeVip())
                    {
                        // BeginInvoke queues the close on the WPF dispatcher, so the callback in
                        // finally normally runs before the window closes.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                // Uses the direct parent when it is a WeldalioWindow, otherwise
                                // searches upward with GetParentWindow; an InstanceWindow is left
                                // open in both paths.
                                if (m_CefWinformBrowser.Parent != null && m_CefWinformBrowser.Parent is WeldalioWindow)
                                {
                                    if (m_CefWinformBrowser.Parent is InstanceWindow)
                                    {
                                        return;
                                    }
                                    (m_CefWinformBrowser.Parent as WeldalioWindow).Close();
                                }
                                else
                                {
                                    var parentWindow = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);

                                    if (parentWindow is InstanceWindow)
                                    {
                                        return;
                                    }
                                    parentWindow?.Close();
                                }

                            }
                            catch (Exception ex)
                            {
                                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(Passport_cef_dispatch), Business = nameof(getPassport),Message="Js" }, ex);
                            }


                        }));
                    }

                }

            }
            finally
            {
                // Placed in finally so the page receives PassportValueString whether or not the
                // branch above throws.
                if (callback is not null)
                {
                    callback.ExecuteAsync(NewProtocol.CurrentToken.AuthPassport.PassportValueString);
                }
            }

        }

        /// <summary>
        /// This overload only answers "userid"; every other key gets an empty string, and the
        /// callback is disposed after it is called.
        /// </summary>
        public void get(object params1, IJavascriptCallback javaCallback)
        {
            if (params1.ToString() == "userid")
            {
                if (javaCallback != null && !javaCallback.IsDisposed)
                {
                    using (javaCallback)
                    {
                        javaCallback.ExecuteAsync(NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary["userid"]);
                    }
                }
                return;
            }
            if (javaCallback != null && !javaCallback.IsDisposed)
            {
                using (javaCallback)
                {
                    javaCallback.ExecuteAsync("");
                }
            }
        }

        /// <summary>
        /// Being async void, exceptions are caught and logged here because the caller cannot
        /// observe them.
        /// </summary>
        async public void getMarketStock(dynamic dic = null)
        {
            try
            {
                string cefParamsValue = cefWebCenter.instance.getStringProperty(dic, "cefparams");
                var result = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(new string[] { cefParamsValue }));
                var security = result.securities.FirstOrDefault();
                var marketIDValue = string.Empty;
                if (security != null)
                {
                    // Only the first match is used, and its market's OldID is sent; no match sends
                    // an empty string.
                    marketIDValue = security.Market.Info.OldID.ToString();
                }
                cefWebCenter.CallSuccess(dic, marketIDValue);

            }
            catch (Exception ex)
            {
                Logger.Error("getMarketStock " + ex.Message, true);
            }
        }

        /// <summary>
        /// Builds text such as (['600000','000001',]) with a trailing comma, sends it to the
        /// callback, and also returns it.
        /// </summary>
        public string selfStocks(dynamic e)
        {
            var text = "([";
            foreach (var item in NewProtocol.SelfStock.SelfSecuities)
            {
                text += "'";
                text += $"{item.Code}";
                text += "',";
            }
            text += "])";

            cefWebCenter.CallSuccess(e, text);
            return text;
        }
        async public void selfStocksEx(dynamic e=null)
        {
            // Securities whose market has no Info are dropped; each remaining one becomes an
            // object whose Code and ShowCode are both the security code.
            var result = JsonSerializer.Serialize(NewProtocol.SelfStock.SelfSecuities.Where(it=>it.Market.Info!=null).Select(it => new ZenveFen.NET.SDK.SelfStockExMode { Code = it.Code.ToString(), Market = it.Market.Info.OldID, ShowCode = it.Code.ToString() }));
            cefWebCenter.CallSuccess(e, result);
        }

        public override string name{get { return "Passport"; }}
    }
}
