/*
 * Acts as a single shared hub between the host WPF application and embedded CefSharp browsers. It
 * translates page-side field names into quote fields, keeps JavaScript callbacks under string
 * keys, and pulls typed values out of dynamic script objects by treating them as string-keyed
 * dictionaries. Browsers are registered under a page name and dropped once they report they are no
 * longer initialized. Named handlers built by regeistSingleExecuteScriptNoParams run script in
 * that page's browser when triggerExecuteHandler is given the page name and handler key, so both
 * the browser and the handler must be registered first.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.Wpf;
using CefSharp.Wpf.Internals;
using CefSharp.Wpf.Rendering;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Util;
using Weldalio.Core;

namespace Weldalio.CompositeControl.WebIntegration
{
    public class cefWebCenter
    {
        private static cefWebCenter _cefWebCenter;
        public volatile int session_id;
        /// <summary>
        /// Static initializers run in textual order, and _cefWebCenter has no initializer, so
        /// get_instance sees null here and builds the one instance that both this field and later
        /// get_instance calls return.
        /// </summary>
        public static readonly cefWebCenter instance = get_instance();

        public static cefWebCenter get_instance()
        {
            if (_cefWebCenter == null)
            {
                _cefWebCenter = new cefWebCenter();
            }
            return _cefWebCenter;
        }
        /// <summary>
        /// Lookups ignore case under the current culture, so "new" finds the same entry as "NEW".
        /// Some quote fields are reachable by more than one key, for example "ZONGSHOU" and "VOL"
        /// both give transaction_volume.
        /// </summary>
        public Dictionary<string, QuoteField> field_dictionary = new Dictionary<string, QuoteField>(StringComparer.CurrentCultureIgnoreCase) {
            {"NEW", QuoteFields.latest},
            {"PRE", QuoteFields.prev_close},
            {"OPEN", QuoteFields.open},
            {"CLOSE", QuoteFields.close},
            {"ZHANGDIEFU", QuoteFields.rise_percentage},
            {"ZQMC", QuoteFields.security_name},
            {"HUANSHOU", QuoteFields.turnover_rate},
            {"ZONGSHOU", QuoteFields.transaction_volume},
            {"LTSZ", QuoteFields.shared_capitalization},
            {"3153",  QuoteFields.price_earnings_ttm},
            {"市净率",QuoteFields.price_to_book_ratio},
            {"VOL", QuoteFields.transaction_volume},
            {"KZHANGDIEFU", QuoteFields.krise_percent},
            {"KZHANGDIE", QuoteFields.kzhangdie},
            {"JUNJIA", QuoteFields.kaverage_price},
            {"money", QuoteFields.transaction_amount},
            {"LOW", QuoteFields.low},
            {"INDUSTRY", QuoteFields.industry},
            {"LIANGBI", QuoteFields.volume_ratio},
            {"SHIYING", QuoteFields.price_to_earning_ratio },
            {"WEIBI", QuoteFields.commission_ratio },
            {"ZHANGSHU", QuoteFields.rise_per_five_minutes },
            {"ZHENGFU", QuoteFields.amplitude},
            {"ZSZ", QuoteFields.market_capitalization },
            {"大单净量实时",QuoteFields.DDE },
            {"MGSY" ,QuoteFields.MGSY},
            {"JZCMG",QuoteFields.JZCMG },
            {"JLR", QuoteFields.JLR},
            {"净利润增长率",QuoteFields.JLRZZL },
            {"JZCSYL" ,QuoteFields.jzcsyl},
            {"CAPITAL",QuoteFields.CAPITAL },
            {"TOTALCAPITAL" ,QuoteFields.TOTALCAPITAL},
            {"ZHANGFU_5D",QuoteFields.ZHANGDIFU_5D },
            {"ZHANGFU_10D",QuoteFields.ZHANGDIFU_10D },
            {"ZHANGFU_20D",QuoteFields.ZHANGDIFU_20D },
            {"DATETIME",QuoteFields.date_time },
            {"DPCHZJ",QuoteFields.DPCHZJ },
            {"DPDHZJ",QuoteFields.DPDHZJ},
            {"DPCHZJ+DPDHZJ",QuoteFields.SZBBD},
            {"2947",QuoteFields.price_to_book_ratio },
            {"JTSYL",QuoteFields.JTPE}

       };
        public Dictionary<CefWPFBrowser, Dictionary<string, SessionContent>> sessionid_dic = new Dictionary<CefWPFBrowser, Dictionary<string, SessionContent>>();
        public Dictionary<string, IJavascriptCallback> callbacktype_dic = new Dictionary<string, IJavascriptCallback>();
        /// <summary>
        /// Indexer assignment in RegisterCefCallback replaces any callback already stored under the
        /// same key instead of throwing.
        /// </summary>
        public Dictionary<string, IJavascriptCallback> EventCallbackRegistors { get; set; } = new Dictionary<string, IJavascriptCallback>();
        /// <summary>
        /// Maps a handler key, such as a WebBrowserExecuteKey value, to the action that
        /// triggerExecuteHandler runs against a registered browser.
        /// </summary>
        public Dictionary<string, WebBrowserExecuteHandler> WebBrowserHandlerDic = new Dictionary<string, WebBrowserExecuteHandler>();
        private Dictionary<string, ChromiumWebBrowser> WebBrowserDic = new Dictionary<string, ChromiumWebBrowser>();

        public delegate void WebBrowserExecuteHandler(ChromiumWebBrowser browser);

        private cefWebCenter()
        {

        }

        public void RegisterCefCallback(string key, IJavascriptCallback callback)
        {
            this.EventCallbackRegistors[key] = callback;
        }

        /// <summary>
        /// Removing a key that was never registered does nothing.
        /// </summary>
        public void UnRegisterCefCallback(string key)
        {
            this.EventCallbackRegistors.Remove(key);
        }

        /// <summary>
        /// Returns an empty string when dic is null, is not a string-keyed dictionary, or lacks the
        /// property.
        /// </summary>
        public string getStringProperty(dynamic dic, string property_name)
        {
            if (dic != null)
            {
                IDictionary<string, object> document = dic as IDictionary<string, object>;
                if (document != null && document.ContainsKey(property_name))
                {
                    return document[property_name].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The stored value is converted with Convert.ChangeType, so a stored string "12" read as
        /// int gives 12. A missing property gives default(T), so for int a missing property and a
        /// stored 0 both return 0.
        /// </summary>
        public T getProperty<T>(dynamic dic, string property_name) where T : IConvertible
        {
            if (dic != null)
            {
                IDictionary<string, object> document = dic as IDictionary<string, object>;
                if (document != null && document.ContainsKey(property_name))
                {
                    return (T)Convert.ChangeType(document[property_name], typeof(T));
                }
            }
            return default(T);
        }

        public T getValue<T>(dynamic OBJECT)
        {
            return (T)Convert.ChangeType(OBJECT, typeof(T));
        }

        /// <summary>
        /// A missing property gives a new empty list, but a present value that is not a
        /// List&lt;object&gt; gives null through the as cast.
        /// </summary>
        public List<object> GetArrayProperty(dynamic dic, string propertyName)
        {
            if (dic != null)
            {
                IDictionary<string, object> document = dic as IDictionary<string, object>;
                if (document != null && document.ContainsKey(propertyName))
                {
                    return document[propertyName] as List<object>;
                }
            }
            return new List<object>();
        }

        /// <summary>
        /// Returns null both when the property is missing and when its value is not a JavaScript
        /// callback.
        /// </summary>
        public IJavascriptCallback GetCallbackProperty(dynamic dic, string propertyName)
        {

            if (dic != null)
            {
                IDictionary<string, object> document = dic as IDictionary<string, object>;
                if (document != null && document.ContainsKey(propertyName))
                {
                    return document[propertyName] as IJavascriptCallback;
                }
            }
            return null;
        }

        /// <summary>
        /// Registering again under the same page name replaces the stored browser. Each call also
        /// adds another event subscription on the browser passed in.
        /// </summary>
        public void regeistWebBrowser(string pageName, ChromiumWebBrowser browser)
        {
            WebBrowserDic[pageName] = browser;
            browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
        }

        /// <summary>
        /// Acts only when the initialized flag turns false, removing every page entry that points
        /// at the sender. Any exception is logged rather than rethrown.
        /// </summary>
        private void Browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (sender is ChromiumWebBrowser browser && browser != null)
                {
                    foreach (string key in WebBrowserDic.Keys)
                    {
                        if (WebBrowserDic[key] == browser && !(bool)e.NewValue)
                        {
                            WebBrowserDic[key] = null;
                            WebBrowserDic.Remove(key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Browser_IsBrowserInitializedChanged.CommonSdk");
            }
        }

        /// <summary>
        /// Does nothing if either the page name or the handler key is unknown. For example,
        /// FinancingPage with OnJYLock runs that handler on the financing browser.
        /// </summary>
        public void triggerExecuteHandler(string pageName, string funcName)
        {
            if (WebBrowserDic.TryGetValue(pageName, out ChromiumWebBrowser browser))
            {
                if (WebBrowserHandlerDic.TryGetValue(funcName, out var handler) && handler != null)
                {
                    handler.Invoke(browser);
                }
            }
        }

        /// <summary>
        /// The lambda captures funcName, so a key "OnJYLock" with no funcName runs the script
        /// "OnJYLock()". A later call with the same key replaces the earlier handler.
        /// </summary>
        public void regeistSingleExecuteScriptNoParams(string funKey, string funcName = "")
        {
            if (string.IsNullOrEmpty(funcName))
                funcName = funKey;
            WebBrowserHandlerDic[funKey] = (browser) =>
            {
                try
                {
                    if (browser != null)
                        browser.ExecuteScriptAsync(funcName + "()");
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "cefWebCenter.regeistSingleExecuteScriptNoParams");
                }
            };
        }
    }

    /// <summary>
    /// Page names used as keys when registering browsers.
    /// </summary>
    public static class WebBrowserName
    {
        public static readonly string FinancingPage = "FinancingPage";
    }

    /// <summary>
    /// Handler keys that double as the script function names when registered without an explicit
    /// funcName.
    /// </summary>
    public static class WebBrowserExecuteKey
    {
        public static readonly string OnJYLock = "OnJYLock";
        public static readonly string OnJYUnLock = "OnJYUnLock";
        public static readonly string OnJYZHSwitch = "OnJYZHSwitch";
        public static readonly string OnJYLogout = "OnJYLogout";
        public static readonly string OnJYLoginCancel = "OnJYLoginCancel";
    }
}
