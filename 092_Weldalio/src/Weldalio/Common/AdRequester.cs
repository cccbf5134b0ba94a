/*
 * Fetches operations configuration from a remote ad service and turns it into client behaviour.
 * InitFuturesQuitData runs on a background task and refills the quit-profile list. GetProfile
 * copies that list out, and both hold profiles_locker while they touch it. HandleWebApiUrl reads a
 * list of host entries, picks one at random and writes it to OperationWeb.baseUri, so it must
 * finish before OperationWeb builds request addresses from it. Each profile carries an action
 * chosen by filter. Func.DoAction runs that action through function_todo_dic, whose openUrl
 * handler opens a browser window; show_operation_window keeps one such browser per key in cef_dic.
 */
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Jalsavan.Sdk;
using Weldalio.Context.Misc;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;

namespace Weldalio.Common
{
    public partial class AdRequester : Singleton<AdRequester>
    {
        /// <summary>
        /// Guards L2_intro reads and the two dictionaries below; it is static, so every instance
        /// shares it.
        /// </summary>
        private static object supertrans_locker = new object( );
        public string L2_intro = "https://product.broker.example/l2/index.html?bfid=weldalio_per.level2";
        /// <summary>
        /// Visibility flags per operation; only "supertrans" is listed and it is false.
        /// </summary>
        private Dictionary<string, bool> function_show_dic = new Dictionary<string, bool> {
            {"supertrans",false}
        };
        /// <summary>
        /// Payment page per operation; get_url_to_pay looks entries up here.
        /// </summary>
        private Dictionary<string, string> function_to_pay = new Dictionary<string, string> {
            {"supertrans","https://product.broker.example/l2/index.html?bfid=weldalio_per.level2"}
        };
        public event HttpGetEventHandler AdCallBack;
        public event HttpGetEventHandler QuitCallBack;
        /// <summary>
        /// A local variable in InitFuturesQuitData reuses this name and hides it there; that local
        /// takes its value from the ad entry, not from this constant.
        /// </summary>
        private const string ad_url = "http://basic.broker.example/";
        private const string ad_url_web_url_control = "https://sp.broker.example/ads/api/get/adinfo/179";
        /// <summary>
        /// Endpoint that HandleWebApiUrl reads its host list from.
        /// </summary>
        private const string ad_url_web_url_connect_to_service = "https://sp.broker.example/ads/api/get/adinfo/188";
        /// <summary>
        /// Handler for action.openUrl; url is the Param that filter read from the entry's
        /// Params.url. A Live call records a tracking action and a Quit call records a quit action;
        /// any other Function value records nothing. Every call then opens the page.
        /// </summary>
        static void show_ad_web_window(string url, PassToFunction function)
        {
            if (function.function == Function.Live)
            {
                // Tracking needs extra_data to hold a string under URLTEXT. A null dictionary, a
                // missing key or a non-string value skips the tracking, but the window below still
                // opens.
                if (function.extra_data != null && function.extra_data.TryGetValue(ParamName.URLTEXT, out var value))
                {
                    if (value is string str)
                    {
                        BratenorControl.SendActionAnywhere(BratenorType.go_ad_home, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, new Dictionary<string, string>() { { "运营标题", str } }, "点击", "运营标题", "右下运营位");
                    }

                }
            }
            else if (function.function == Function.Quit)
            {
                BratenorControl.SendActionAnywhere(BratenorType.quit_ad, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "点击", "退出框");
            }
            // All ad pages share the key "Operation.AD". While that window is open, a further call
            // navigates its browser instead of opening a second window.
            show_operation_window("Operation.AD", url);
        }
        static void ad_switch_page(string url, PassToFunction function)
        {
        }
        /// <summary>
        /// One browser per window key. An entry is removed when its window closes, and a disposed
        /// browser found here is treated as absent.
        /// </summary>
        static ConcurrentDictionary<string, CefWinformBrowser> cef_dic = new ConcurrentDictionary<string, CefWinformBrowser>( );
        /// <summary>
        /// Fire-and-forget: the method returns before the request completes. Until the task
        /// finishes, GetProfile returns whatever the list held before.
        /// </summary>
        public void InitFuturesQuitData()
        {
            Task.Run(async ( ) =>
            {
                const string ad_url_web_url = "https://sp.broker.example/ads/api/get/adinfo/229";
                string responseString = string.Empty;
                responseString = await HttpHelper.HttpGetStringAsync(ad_url_web_url);
                // An empty response returns before the lock, so the previous profiles stay in
                // place.
                if (string.IsNullOrEmpty(responseString))
                {
                    return;
                }
                try
                {
                    var tmpjson = JsonHelper.GetJObjectByString(responseString);
                    // errorcode is compared as text, so a numeric 0 and the string "0" both pass.
                    // A missing errorcode makes ToString throw, and the outer catch ends the task.
                    if (((object)tmpjson["errorcode"]).ToString( ) == "0")
                    {
                        JToken tokens = null;
                        const string send_id = "1376";
                        // Reads result → "229-1376" → data → ad. A missing key before "ad" throws
                        // into the outer catch; the null check covers only a missing "ad".
                        tokens = tmpjson["result"]["229-" + send_id]["data"]["ad"];
                        if (tokens != null)
                        {
                            lock (profiles_locker)
                            {
                                // The list is emptied before the scan, so if the wanted entry is
                                // absent or invalid, GetProfile returns an empty list.
                                profiles.Clear();
                                foreach (JToken token in tokens.Children())
                                {
                                    try
                                    {
                                        // Only the entry with id "1675" is used. Fields read from
                                        // it are optional and default to empty strings.
                                        if (((object)token["id"]) != null && ((object)token["id"]).ToString() == "1675")
                                        {

                                            if (((object)token["isvalid"]) != null && ((object)token["isvalid"]).ToString() == "1")
                                            {
                                                string ImageUrl = string.Empty;
                                                if (((object)token["image"]) != null)
                                                {
                                                    ImageUrl = ((object)token["image"]).ToString();
                                                }
                                                string style = string.Empty;
                                                // style.color becomes ForeColor; without a style
                                                // object the colour stays empty.
                                                if (((object)token["style"]) != null && ((object)token["style"]["color"]) != null)
                                                {
                                                    style = ((object)token["style"]["color"]).ToString();
                                                }
                                                string ad_url = string.Empty;
                                                if (((object)token["ad_url"]) != null)
                                                {
                                                    ad_url = ((object)token["ad_url"]).ToString();
                                                }
                                                action func_name = action.nothing;
                                                string param = string.Empty;
                                                // Sets the action and its parameter from
                                                // openstyle_client; when that cannot be read they
                                                // stay nothing and empty.
                                                filter(token as JToken, out func_name, out param);
                                                QuitProfile link = new QuitProfile
                                                {
                                                    FuncName = func_name,
                                                    Param = param,
                                                    ImageUrl = ImageUrl,
                                                    ForeColor = style,
                                                    AdUrl = ad_url
                                                };
                                                profiles.Add(link);
                                            }
                                            // Leaves the whole task as soon as id 1675 is found,
                                            // valid or not, so the list holds at most one profile.
                                            // The lock is released on the way out.
                                            return;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Static lock shared by the background refill and GetProfile.
        /// </summary>
        static object profiles_locker = new object();

        private List<Link> links = new List<Link>();

        private List<QuitProfile> profiles = new List<QuitProfile>();

        /// <summary>
        /// Candidate hosts, rebuilt on each HandleWebApiUrl call.
        /// </summary>
        private List<string> Urls = new List<string>();
        /// <summary>
        /// Sets the base address OperationWeb sends to. In debug mode it parses a fixed sample
        /// response of the same shape instead of calling the service. A failed or empty fetch, an
        /// error code, or no usable entry leaves OperationWeb.baseUri unchanged.
        /// </summary>
        public async Task HandleWebApiUrl( )
        {
            string responseString = string.Empty;
            if (NewProtocol.IsDebugMode)
            {
                responseString = "{\"errorcode\":0,\"errormsg\":\"\",\"result\":{\"188-1330\":{\"id\":32879943,\"ctime\":\"2018 - 09 - 07 13:55:12\",\"mtime\":\"2018 - 09 - 07 13:55:12\",\"pos_id\":188,\"name\":\"远航版云服务端口转换\",\"project_id\":45,\"stat_id\":\"0\",\"show_id\":130,\"tpl_id\":0,\"case_id\":1330,\"data\":{\"pro\":{\"name\":\"新版客户端\",\"id\":45},\"case\":{\"name\":\"远航版云服务端口转换\",\"desc\":\"替换远航版云服务IP\",\"id\":1330,\"stat_id\":null},\"ad\":[{\"id\":1357,\"ctime\":\"2018 - 09 - 07 13:50:59\",\"mtime\":\"2018 - 09 - 07 13:50:59\",\"name\":\"5000端口\",\"text\":\"203.0.113.10:5000\",\"image\":\"\",\"description\":\"default\",\"isvalid\":1,\"interaction_id\":1,\"style\":{\"color\":\"#000000\",\"size\":12},\"openstyle_web\":\"\",\"ad_url\":\"\",\"openstyle_client\":{\"FuncName\":\"noOpen\",\"Params\":[]}},{\"id\":1356,\"ctime\":\"2018-09-07 13:50:34\",\"mtime\":\"2018-09-07 13:50:34\",\"name\":\"8080端口\",\"text\":\"203.0.113.10:8080\",\"image\":\"\",\"description\":\"default\",\"isvalid\":1,\"interaction_id\":1,\"style\":{\"color\":\"#000000\",\"size\":12},\"openstyle_web\":\"\",\"ad_url\":\"\",\"openstyle_client\":{\"FuncName\":\"noOpen\",\"Params\":[]}}],\"show\":{\"name\":\"远航版云服务端口转换\",\"width\":\"100\",\"height\":\"100\",\"style_type\":1,\"content_type\":2,\"id\":130}},\"is_default\":1,\"is_group\":1,\"isvalid\":1,\"start_date\":\"2018-05-16\",\"end_date\":\"2023-10-11\"}}}";
            }
            else
            {
                try
                {
                    responseString = await HttpHelper.HttpGetStringAsync(ad_url_web_url_connect_to_service);
                    if (string.IsNullOrEmpty(responseString))
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    return;
                }
            }

            if (string.IsNullOrEmpty(responseString))
            {
                return;
            }
            try
            {
                var tmpjson = JsonHelper.GetJObjectByString(responseString);
                if (((object)tmpjson["errorcode"]).ToString() == "0")
                {
                    JToken tokens = null;
                    const string send_id = "1330";
                    // Reads result → "188-1330" → data → ad. A missing key before "ad" throws into
                    // the catch at the end, and the address stays as it was.
                    tokens = tmpjson["result"]["188-" + send_id]["data"]["ad"];
                    if (tokens != null)
                    {
                        // Entries with a missing or empty "text" are skipped; an exception in one
                        // entry skips only that entry.
                        Urls.Clear();
                        foreach (JToken token in tokens.Children())
                        {
                            try
                            {
                                if (((object)token["text"]) != null)
                                {
                                    string target = ((object)token["text"]).ToString();
                                    if (!string.IsNullOrEmpty(target))
                                    {
                                        Urls.Add(target);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // With no entries the current baseUri is kept.
                        if (Urls.Any( ))
                        {
                            // The seed comes from a fresh Guid's hash. Next(0, Count) yields 0 to
                            // Count-1, so with two entries index is 0 or 1.
                            var random = new Random(Guid.NewGuid( ).GetHashCode( ));
                            int index = random.Next(0, Urls.Count);
                            var uri = Urls[index];
                            if (!uri.StartsWith("http://") && !uri.StartsWith("https://"))
                            {
                                uri = "http://" + uri;
                            }
                            // baseUri is static, so every later OperationWeb request is built from
                            // this value.
                            OperationWeb.baseUri = uri;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        public async Task InitWebApiUrl( )
        {
            await HandleWebApiUrl();
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate while the background task
        /// clears and refills the list.
        /// </summary>
        public List<QuitProfile> GetProfile( )
        {
            lock (profiles_locker)
            {
                return new List<QuitProfile>(profiles);
            }
        }

        public string get_l2_url()
        {
            lock (supertrans_locker)
            {
                return L2_intro;
            }
        }
        /// <summary>Whether the operation entry is shown: its flag in function_show_dic, false when it has none.</summary>
        public bool get_visiblity_by_opertion(string function)
        {
            bool visible = false;
            lock (supertrans_locker)
            {
                function_show_dic.TryGetValue(function, out visible);
            }
            return visible;
        }

        /// <summary>
        /// url starts empty, but TryGetValue sets it to null on a miss, so an unknown function
        /// yields null rather than an empty string.
        /// </summary>
        public string get_url_to_pay(string function)
        {
            string url = string.Empty;
            lock (supertrans_locker)
            {
                function_to_pay.TryGetValue(function, out url);
            }
            return url;
        }
        /// <summary>
        /// Maps each action to its handler; Func.DoAction looks the action up here and runs nothing
        /// when it is missing. The handlers are static methods, while the dictionary belongs to the
        /// instance.
        /// </summary>
        public Dictionary<action, System.Action<string, PassToFunction>> function_todo_dic = new Dictionary<action, System.Action<string, PassToFunction>>( ) {
            {action.openUrl,show_ad_web_window},
            {action.switchPage,ad_switch_page},
            {action.nothing,(_,__)=>{ } }
        };
        /// <summary>
        /// The FuncName match ignores case. "switchpage" takes Params.id as the parameter and
        /// "openurl" takes Params.url; any other name, such as "noOpen", keeps nothing. The action
        /// is set before the parameter is read. If reading the parameter throws, the action stays
        /// set and the parameter stays empty, and the exception is swallowed.
        /// </summary>
        void filter(JToken item, out action func_name, out string param)
        {
            func_name = action.nothing;
            param = string.Empty;
            try
            {
                var children = item["openstyle_client"];
                switch (((object)children["FuncName"]).ToString().ToLower())
                {
                    case "switchpage":
                        {
                            func_name = action.switchPage;
                            param = ((object)children["Params"]["id"]).ToString();
                        }
                        break;
                    case "openurl":
                        {
                            func_name = action.openUrl;
                            param = ((object)children["Params"]["url"]).ToString();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns null for an empty url before creating anything. A new window is built on every
        /// call, but it is used only when the key has no live browser. Otherwise the existing
        /// browser navigates, and the method returns the window that hosts it.
        /// </summary>
        public static WeldalioWindow show_operation_window(string key,string url, bool bFixedTitle = false)
        {
            CefWinformBrowser browser;
            cef_dic.TryGetValue(key, out browser);
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            WeldalioWindow web_window = new WeldalioWindow(true, false);
            // A browser whose inner control is disposed counts as absent, and a new window and
            // browser are built.
            if (browser == null || browser.webBrowser.IsDisposed)
            {
                web_window.EnableEscapeQuit( );
                
                browser = new CefWinformBrowser
                {
                    Url = url,
                    Background = System.Windows.Media.Brushes.White
                };
                // TryAdd leaves any existing entry under the key in place, including a disposed
                // browser still stored there.
                cef_dic.TryAdd(key, browser);
                web_window.Content = browser;
                // Fixed 950×700 size, centred on screen and owned by the layout window under the
                // cursor.
                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = LayoutWindowManager.GetWindowWithInCursor( );
                // Each page title change is applied as the window title after GetLimitedTitle
                // shortens it. It is skipped when bFixedTitle is set, when the title is empty,
                // when the window has not loaded, or after close has set web_window to null.
                // Errors are swallowed.
                browser.webBrowser.TitleChanged += (sender1, e1) =>
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(( ) =>
                    {
                        try
                        {
                            var title = e1.Title.ToString( );
                            if (web_window == null)
                            {
                                return;
                            }
                            if (!bFixedTitle && !string.IsNullOrEmpty(title) && web_window.IsLoaded)
                            {
                                title = title.GetLimitedTitle( );
                                web_window.SetTitleContent(title);
                                web_window.Title = title;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }), null);
                };
                // Closing disposes the browser and nulls the captured window, so later title
                // events return early. TryUpdate replaces the entry only if its current value is
                // null. The stored value is normally the browser, so that fails and TryRemove
                // drops the key.
                web_window.Closed += (sender3, e3) =>
                {
                    var browser1 = (sender3 as WeldalioWindow).Content as CefWinformBrowser;
                    browser1?.CefDisposed();
                    browser1 = null;
                    web_window = null;
                    if (!cef_dic.TryUpdate(key, browser1, null))
                    {
                        cef_dic.TryRemove(key, out browser1);
                    }
                };
                // Show is not modal, so the method returns while the window stays open.
                web_window.Show( );
            }
            else
            {
                // The browser is reused and its window is looked up. The window built above is
                // discarded unless that lookup finds no WeldalioWindow.
                browser.nagevite(url);
                web_window = Window.GetWindow(browser) as WeldalioWindow ?? web_window;
            }
            return web_window;
        }
        public AdRequester( )
        {
        }
    }
}
