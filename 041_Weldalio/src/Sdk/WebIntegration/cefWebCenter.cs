/*
 * Acts as one shared hub between the host application and Chromium pages hosted with CefSharp. It
 * reads fields from the dynamic parameter objects that pages pass in, invokes JavaScript
 * callbacks, and keeps lookup tables of browsers, script handlers and per-page event callbacks.
 * Parameters are read by casting them to IDictionary<string, object>, so expando-style objects
 * work and anything else falls back to each getter's default. Callbacks live in four separate
 * stores: event_callback, callbacktype_dic, EventCallbackRegistors and _pageCallbacks.
 * triggerExecuteHandler only acts after both a browser and a handler have been registered.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections;
using System.Dynamic;
using CefSharp;
using CefSharp.WinForms;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using SessionContent = Weldalio.CompositeControl.WebIntegration.SessionContent;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// Reached through get_instance or the static instance field, which both end up holding the
    /// same object.
    /// </summary>
    public class cefWebCenter
    {
        /// <summary>
        /// Volatile, so a thread reading the id sees the latest write rather than a cached copy.
        /// </summary>
        public volatile int session_id = 0;

        private static cefWebCenter _cefWebCenter = null;

        /// <summary>
        /// Static initializers run in textual order. _cefWebCenter is set to null first, then the
        /// initializer of instance calls this method and creates the object, so later calls return
        /// that same object.
        /// </summary>
        public static cefWebCenter get_instance()
        {
            if (_cefWebCenter == null)
                _cefWebCenter = new cefWebCenter();
            return _cefWebCenter;
        }

        public static readonly cefWebCenter instance = get_instance();


        /// <summary>
        /// A null dic, an object that is not an IDictionary&lt;string, object&gt;, a missing key
        /// and a null value all give string.Empty. Otherwise the value's ToString is returned, so a
        /// stored double 12.5 comes back as text formatted by the current culture.
        /// </summary>
        public string getStringProperty(dynamic dic, string property_name)
        {
            if (dic != null)
            {
                var temp = dic as IDictionary<string, object>;
                object value;
                if (temp != null && temp.TryGetValue(property_name, out value) && (value != null))
                {
                    return value.ToString();
                }
            }

            return string.Empty;
        }


        /// <summary>
        /// Looks up the list registered under "ColorChanged" and passes the current theme name only
        /// to the first callback in it. If no list is registered under that name, nothing runs.
        /// </summary>
        public void ChangedColor()
        {
            string name = "ColorChanged";

            List<IJavascriptCallback> funList;

            // get_instance() returns this same singleton, so this reads the instance's own
            // registry.
            get_instance().EventCallbackRegistors.TryGetValue(name, out funList);
            if (funList != null)
            {
                funList.First()?.ExecuteAsync(Weldalio.UI.Theme.LastThemeName);
            }
        }

        /// <summary>
        /// The single callback used by the one-argument CallBackJs. Assigning a new one replaces
        /// the old.
        /// </summary>
        public CefSharp.IJavascriptCallback event_callback;


        /// <summary>
        /// The command is sent only when a callback is set and reports CanExecute. Otherwise it is
        /// dropped without notice.
        /// </summary>
        public void CallBackJs(string Cmd)
        {
            if (event_callback != null)
            {
                if (event_callback.CanExecute)
                {
                    event_callback.ExecuteAsync(Cmd);
                }
            }
        }

        /// <summary>
        /// Keyed form of CallBackJs. An empty table, a missing key or a callback that cannot
        /// execute all drop the command silently.
        /// </summary>
        public void CallBackJs(string Key, string Cmd)
        {
            if (callbacktype_dic.Count > 0)
            {
                if (callbacktype_dic.ContainsKey(Key))
                {
                    if (callbacktype_dic[Key].CanExecute)
                    {
                        callbacktype_dic[Key].ExecuteAsync(Cmd);
                    }
                }
            }
        }


        /// <summary>
        /// Converts the stored value with Convert.ChangeType. For example, a stored double 3.7 read
        /// as int becomes 4, and a string "abc" read as int throws FormatException. A missing key
        /// or null dic returns default(T), such as 0 for int, which callers cannot tell apart from
        /// a real zero.
        /// </summary>
        public T getProperty<T>(dynamic dic, string property_name) where T : IConvertible
        {
            if (dic != null)
            {
                var temp = dic as IDictionary<string, object>;
                if (temp != null && temp.ContainsKey(property_name))
                {
                    return (T)Convert.ChangeType(temp[property_name], typeof(T));
                }
            }
            return default(T);
        }

        /// <summary>
        /// True whenever the key exists, even if its value is null.
        /// </summary>
        public bool ContainsProperty(dynamic dic, string key)
        {
            if (dic != null)
            {
                var temp = dic as IDictionary<string, object>;
                if (temp != null && temp.ContainsKey(key))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same conversion as getProperty, but with no missing-key fallback. Convert.ChangeType
        /// throws InvalidCastException when a null is converted to a value type.
        /// </summary>
        public T getValue<T>(object OBJECT)
        {
            return (T)Convert.ChangeType(OBJECT, typeof(T));
        }


        /// <summary>
        /// A missing key gives a new empty list. A present value that is not a List&lt;object&gt;
        /// gives null, so callers must handle both results.
        /// </summary>
        public List<object> getArrayProperty(dynamic dic, string property_name)
        {
            if (dic != null)
            {
                var temp = dic as IDictionary<string, object>;
                if (temp != null && temp.ContainsKey(property_name))
                {
                    return temp[property_name] as List<object>;
                }
            }
            return new List<object>();
        }


        /// <summary>
        /// Same pattern as getArrayProperty. A missing key gives an empty ExpandoObject, and a
        /// present value of another type gives null.
        /// </summary>
        public ExpandoObject getExpandoProperty(dynamic dic, string property_name)
        {
            if (dic != null)
            {
                var temp = dic as IDictionary<string, object>;
                if (temp != null && temp.ContainsKey(property_name))
                {
                    return temp[property_name] as ExpandoObject;
                }
            }
            return new ExpandoObject();
        }

        /// <summary>
        /// Returns null for a missing key or for a value that is not a JavaScript callback.
        /// </summary>
        public IJavascriptCallback getCallbackProperty(dynamic dic, string property_name)
        {
            if (dic != null)
            {
                var temp = dic as IDictionary<string, object>;
                if (temp != null && temp.ContainsKey(property_name))
                {
                    return temp[property_name] as IJavascriptCallback; ;
                }
            }
            return null;
        }

        /// <summary>
        /// callback?.success
        /// </summary>
        public static void CallSuccess(dynamic dic, params object[] parms)
        {
            // ExecuteAsync takes params object[], so parms is spread into separate JavaScript
            // arguments. A disposed or absent callback is skipped.
            IJavascriptCallback callback = get_instance().getCallbackProperty(dic, "success");
            if (callback?.IsDisposed == false && callback != null)
            {
                callback.ExecuteAsync(parms);
            }
        }
        /// <summary>
        /// callback?.failure
        /// </summary>
        public static void CallFailure(object jsParam, int errorCode, string errorMessage)
        {
            // jsParam is typed as object but passed into the dynamic parameter, so any
            // dictionary-shaped object works. The page's failure callback receives the code and
            // the message as two arguments.
            var callback = get_instance().getCallbackProperty(jsParam, "failure");
            if (callback?.IsDisposed == false && callback != null)
            {
                callback.ExecuteAsync(errorCode, errorMessage);
            }
        }
        /// <summary>
        /// callback?.error
        /// </summary>
        public static void CallError(object jsParam, string errorMessage)
        {
            // Sends only the message to the page's error callback, under the same disposed and
            // absent checks.
            var callback = get_instance().getCallbackProperty(jsParam, "error");
            if (callback?.IsDisposed == false && callback != null)
            {
                callback.ExecuteAsync(errorMessage);
            }
        }

        /// <summary>
        /// Keys are compared with CurrentCultureIgnoreCase, so "new" and "NEW" find the same entry.
        /// Several keys share one field, such as ZONGSHOU and VOL both mapping to
        /// transaction_volume. Adding a key that differs from an existing one only by case makes
        /// the initializer throw a duplicate-key error when the object is built.
        /// </summary>
        public Dictionary<string, Weldalio.Core.QuoteField> field_dictionary = new Dictionary<string, Weldalio.Core.QuoteField>(StringComparer.CurrentCultureIgnoreCase)
                                                            {
                                                                {"NEW",  Weldalio.Core.QuoteFields.latest},
                                                                {"PRE",  Weldalio.Core.QuoteFields.prev_close},
                                                                {"OPEN",  Weldalio.Core.QuoteFields.open},
                                                                {"CLOSE",  Weldalio.Core.QuoteFields.close},
                                                                {"ZHANGDIEFU",  Weldalio.Core.QuoteFields.rise_percentage},
                                                                {"ZQMC", Weldalio.Core.QuoteFields.security_name},
                                                                {"HUANSHOU", Weldalio.Core.QuoteFields.turnover_rate },
                                                                {"ZONGSHOU", Weldalio.Core.QuoteFields.transaction_volume },
                                                                {"LTSZ", Weldalio.Core.QuoteFields.shared_capitalization },
                                                                {"3153", Weldalio.Core.QuoteFields.price_earnings_ttm },      //市盈率
                                                                {"市净率", Weldalio.Core.QuoteFields.price_to_book_ratio },
                                                                {"VOL", Weldalio.Core.QuoteFields.transaction_volume },
                                                                {"KZHANGDIEFU", Weldalio.Core.QuoteFields.krise_percent },    //	涨跌幅
                                                                {"KZHANGDIE",  Weldalio.Core.QuoteFields.kzhangdie},         //  涨跌额
                                                                {"JUNJIA",  Weldalio.Core.QuoteFields.kaverage_price},
                                                                {"money",  Weldalio.Core.QuoteFields.transaction_amount},
                                                                {"LOW", Weldalio.Core.QuoteFields.low},
                                                                {"INDUSTRY", Weldalio.Core.QuoteFields.industry},                //所属行业
                                                                {"LIANGBI" ,Weldalio.Core.QuoteFields.volume_ratio},
                                                                {"SHIYING" ,Weldalio.Core.QuoteFields.price_to_earning_ratio},
                                                                {"WEIBI", Weldalio.Core.QuoteFields.commission_ratio},
                                                                {"ZHANGSHU", Weldalio.Core.QuoteFields.rise_per_five_minutes},
                                                                {"ZHENGFU", Weldalio.Core.QuoteFields.amplitude},
                                                                {"ZSZ", Weldalio.Core.QuoteFields.market_capitalization},
                                                                {"大单净量实时", Weldalio.Core.QuoteFields.DDE },                 //全  大单净量
                                                                {"MGSY", Weldalio.Core.QuoteFields.MGSY },                        //全  市盈率（静态）
                                                                {"JZCMG", Weldalio.Core.QuoteFields.JZCMG },                      //全  每股净资产
                                                                {"JLR", Weldalio.Core.QuoteFields.JLR },                          //全  净利润
                                                                {"净利润增长率", Weldalio.Core.QuoteFields.JLRZZL },              //全  净利润增长率
                                                                {"JZCSYL", Weldalio.Core.QuoteFields.jzcsyl },                    //全  净资产收益率
                                                                {"CAPITAL", Weldalio.Core.QuoteFields.CAPITAL },                  //全  流通股本
                                                                {"TOTALCAPITAL", Weldalio.Core.QuoteFields.TOTALCAPITAL },        //全  总股本
                                                                {"ZHANGFU_5D", Weldalio.Core.QuoteFields.ZHANGDIFU_5D },          // 仅指数用  5日涨幅
                                                                {"ZHANGFU_10D", Weldalio.Core.QuoteFields.ZHANGDIFU_10D },        // 仅指数用   10日涨幅
                                                                {"ZHANGFU_20D", Weldalio.Core.QuoteFields.ZHANGDIFU_20D },        // 仅指数用   20日涨幅
                                                                {"DATETIME", Weldalio.Core.QuoteFields.date_time },               // 日期时间
                                                                {"DPCHZJ", Weldalio.Core.QuoteFields.DPCHZJ},                     // 流入资金
                                                                {"DPDHZJ", Weldalio.Core.QuoteFields.DPDHZJ},                     // 流出资金
                                                                {"DPCHZJ+DPDHZJ", Weldalio.Core.QuoteFields.SZBBD},               // 上证盘前笔单
                                                                {"2947",Weldalio.Core.QuoteFields.price_to_book_ratio},
                                                                {"JTSYL",Weldalio.Core.QuoteFields.JTPE},
                                                                {"HIGH",Weldalio.Core.QuoteFields.high},
                                                            };

        /// <summary>
        /// For each browser, holds a map from string keys to that browser's session contents.
        /// </summary>
        internal Dictionary<CefWinformBrowser, Dictionary<string, SessionContent>> sessionid_dic = new Dictionary<CefWinformBrowser, Dictionary<string, SessionContent>>();

        /// <summary>
        /// Maps a page id to its event names and then to a callback. Registering the same page and
        /// event again replaces the earlier callback.
        /// </summary>
        private Dictionary<string, Dictionary<string, IJavascriptCallback>> _pageCallbacks = new Dictionary<string, Dictionary<string, IJavascriptCallback>>();

        /// <summary>
        /// Each event name holds a list, but ChangedColor invokes only the first entry of the
        /// "ColorChanged" list.
        /// </summary>
        public Dictionary<string, List<IJavascriptCallback>> EventCallbackRegistors { get; set; } = new Dictionary<string, List<IJavascriptCallback>>();

        /// <summary>
        /// 区分小窗 标识，用于 jump popup, jump showwindow
        /// </summary>
        public string type = string.Empty;

        /// <summary>
        /// Read by the keyed CallBackJs. A key holds one callback, and assigning the key again
        /// replaces it.
        /// </summary>
        public Dictionary<string, CefSharp.IJavascriptCallback> callbacktype_dic = new Dictionary<string, CefSharp.IJavascriptCallback>();

        public delegate void WebBrowserExecuteHandler(ChromiumWebBrowser browser);

        /// <summary>
        /// Filled by regeistSingleExecuteScriptNoParams and keyed by funKey, so registering a key a
        /// second time replaces its handler.
        /// </summary>
        public Dictionary<string, WebBrowserExecuteHandler> WebBrowserHandlerDic = new Dictionary<string, WebBrowserExecuteHandler>();

        /// <summary>
        /// Maps a page name to the browser that triggerExecuteHandler runs scripts in.
        /// </summary>
        private Dictionary<string, ChromiumWebBrowser> WebBrowserDic = new Dictionary<string, ChromiumWebBrowser>();

        /// <summary>
        /// The indexer overwrites silently, so the last browser registered for a page name wins.
        /// </summary>
        public void regeistWebBrowser(string pageName, ChromiumWebBrowser browser)
        {
            WebBrowserDic[pageName] = browser;
        }

        /// <summary>
        /// Stores the inner ChromiumWebBrowser of the wrapper, because handlers receive that type.
        /// </summary>
        public void RegisterWebBrowser(string pageName, CefWinformBrowser browser)
        {
            regeistWebBrowser(pageName, browser.webBrowser);
        }

        /// <summary>
        /// Both lookups must succeed and the handler must be non-null. For example, page "main"
        /// registered with a browser plus handler "refresh" registered runs the script. If either
        /// is missing, the call does nothing.
        /// </summary>
        public void triggerExecuteHandler(string pageName, string funcName)
        {
            ChromiumWebBrowser browser = null;
            WebBrowserExecuteHandler handler = null;
            if (WebBrowserDic.TryGetValue(pageName, out browser) && WebBrowserHandlerDic.TryGetValue(funcName, out handler) && handler != null)
            {
                handler(browser);
            }
        }

        /// <summary>
        /// Stores a closure that captures funcName. When funcName is empty, funKey is used instead.
        /// </summary>
        public void regeistSingleExecuteScriptNoParams(string funKey, string funcName = "")
        {
            if (string.IsNullOrEmpty(funcName))
            {
                funcName = funKey;
            }
            WebBrowserHandlerDic[funKey] = delegate (ChromiumWebBrowser browser)
            {
                try
                {
                    // Text with both parentheses is run unchanged, and anything else gets "()"
                    // appended. For example, "load(1)" stays as it is, while "refresh" becomes
                    // "refresh()".
                    if (funcName.Contains("(") && funcName.Contains(")"))
                    {
                        if (browser != null)
                        {
                            browser.ExecuteScriptAsync(funcName);
                        }
                    }
                    else
                    {
                        if (browser != null)
                        {
                            browser.ExecuteScriptAsync(funcName + "()");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions thrown by the call itself are logged instead of propagating to
                    // triggerExecuteHandler.
                    Weldalio.Core.Protocols.Logger.Error("ChromiumWebBrowser ExecuteScriptAsync Error : " + ex.ToString(), true);
                }
            };
        }

        /// <summary>
        /// 注册事件回调函数
        /// </summary>
        internal void RegisterEventCallback(string pageId, string eventName, IJavascriptCallback callback)
        {
            // Creates the inner table the first time a page registers any event.
            if (!_pageCallbacks.ContainsKey(pageId))
                _pageCallbacks[pageId] = new Dictionary<string, IJavascriptCallback>();
            _pageCallbacks[pageId][eventName] = callback;
        }

        /// <summary>
        /// 获取事件回调函数
        /// </summary>
        public IJavascriptCallback getEventCallback(string pageId, string eventName)
        {
            // Returns null when either the page or the event name is unknown.
            if (_pageCallbacks.TryGetValue(pageId, out var events) &&
                events.TryGetValue(eventName, out var callback))
            {
                return callback;
            }
            return null;
        }
    }
}
