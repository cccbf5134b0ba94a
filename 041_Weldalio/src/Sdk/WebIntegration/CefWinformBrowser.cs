/*
 * Hosts a CefSharp ChromiumWebBrowser inside a WPF UserControl through a WindowsFormsHost and
 * exposes a chosen set of .NET dispatch objects to page JavaScript. The static constructor
 * configures and starts CEF once per process, and each instance builds its browser, attaches
 * handlers and load events, and adds itself to CefManger.list_CefWinformBrowser. A URL set before
 * the browser is initialized is only stored in url, and the IsBrowserInitializedChanged handler
 * loads it later; once initialized, loads go straight through WebBrowserLoadUrl, which may switch
 * the request handler to adapter interception. Main-frame load ends inject adapter or hook
 * scripts, and theme changes are forwarded to dispatchers and may reload the page. CefDisposed
 * schedules a timer whose callback, TimerElapedCallBack, disposes the WindowsFormsHost.
 */
using CefSharp;
using CefSharp.JavascriptBinding;
using CefSharp.WinForms;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using DownloadHandler = Weldalio.CompositeControl.WebIntegration.DownloadHandler;
using KeyBoardHander = Weldalio.CompositeControl.WebIntegration.KeyBoardHander;
using LifeSpanHandler = Weldalio.CompositeControl.WebIntegration.LifeSpanHandler;
using RequestHandler = Weldalio.CompositeControl.WebIntegration.RequestHandler;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.WebIntegration
{
    public class CefWinformBrowser : UserControl, INewThemeColorChangedInterface,ITimerCallBackSettable, Weldalio.CompositeControl.WebIntegration.IBrowserNavigationHost
    {
        #region Information

        /// <summary>
        /// Signature of web_control_call_event, which call_function raises with its arguments
        /// unchanged and Before_Navigate2_deal raises with "free_reg_success_and_login" and two
        /// nulls.
        /// </summary>
        public delegate void delegate_web_control_call(string type, object params1, object params2);

        public event delegate_web_control_call web_control_call_event;
        /// <summary>
        /// Only request_chartdata_function raises web_call_event, passing windowId and dic straight
        /// through; with no subscriber the call does nothing.
        /// </summary>
        public delegate void delegate_web_call(string windowId, object dic);
        public event delegate_web_call web_call_event;

         public WebBrowserStatus WebBrowserStatus { get; set; }
        /// <summary>
        /// Dispatch types added whenever RegisterDispatch runs with isAddDefaultType true, which
        /// every params constructor does; the types not listed here, such as Session or
        /// WindowOperation, are bound only when a caller asks for them.
        /// </summary>
        public static DispatchType[] DefaultType { get; private set; } = new DispatchType[] {
                    DispatchType.WeldalioCef, DispatchType.Quote,DispatchType.Util,
                    DispatchType.CefExternal, DispatchType.external, DispatchType.Passport, DispatchType.Info };

        /// <summary>
        /// Values of the opt parameter in special navigation URLs; Before_Navigate2_deal compares
        /// the parsed opt value only against 13 and 8.
        /// </summary>
        private const int OPT_REG_SUCC = 1;				    //开户成功
        private const int OPT_MON_SUCC = 2;				    //立即入金
        private const int OPT_CLOSE_WEB = 3;				//关闭网页
        private const int OPT_EXECUTE_CMD = 4;				//执行软件的命令
        private const int OPT_SERVER_SELECT = 8;		    //选择新服务器之后，切换到行情界面，重新登录
        private const int OPT_MNXIADAN = 9;					//我要下单
        private const int OPT_LOCAL_REG = 10;				//本地选择开户地区

        private const int OPT_JYJH_ADD = 12;				//交易见证申请
        private const int OPT_STOCKCODE_SYN = 13;           //选择个股同步

        private const int OPT_EXTERN_REGISTER_HANDLER = 15;       //扩展的Request处理

        //注册对应的JSObject到Cef
        protected static Dictionary<DispatchType, Type> dispatchList = new Dictionary<DispatchType, Type>()
        {
            {DispatchType.WeldalioCef, typeof(WeldalioCef_dispatch)},
        {DispatchType.Quote, typeof(Quote_cef_dispatch)},
        {DispatchType.Passport, typeof(Passport_cef_dispatch)},

        {DispatchType.Util, typeof(Util_cef_dispatch)},
        {DispatchType.CefExternal, typeof(cefsharp_dispacth)},
        {DispatchType.external, typeof(cefexternal_dispacth)},
        {DispatchType.WindowOperation, typeof(window_operation_dispatch)},
        {DispatchType.JsObj, typeof(Jsobj_cef_dispatch)},
        {DispatchType.Session, typeof(Session_dispacth)},
        {DispatchType.XdMgr, typeof(XdMgr_dispatch)},
        {DispatchType.Info, typeof(InfoDispatch)},
        {DispatchType.Cache,typeof (cache_cef_dispatch)},
        {DispatchType.fileReader,typeof (fileReader_cef_dispatch)},
        {DispatchType.fileWriter,typeof (fileWriter_cef_dispatch)},
        {DispatchType.EscReceipt,typeof (EscReceiptDispatch)},
        };

         public static readonly List<string> LogWebKeys = new List<string>() { "lgt" };

        /// <summary>
        /// Adds or replaces an entry in the map shared by all instances; it affects only later
        /// RegisterDispatch and GetDispatchObject calls. The type must derive from
        /// base_cef_dispatch and have a constructor taking this control, because GetDispatchObject
        /// builds it with Activator.CreateInstance(type, this) and casts with as.
        /// </summary>
        public static void RegisterNewDispatch(DispatchType type, Type dispatcher)
        {
            dispatchList[type] = dispatcher;
        }



        #endregion

        /// <summary>
        /// Created in CreateCefWinformBrowser and never replaced; on_new_window2 hands the popup's
        /// instance back through its ref parameter.
        /// </summary>
        public ChromiumWebBrowser webBrowser = null;

        public object user_data { get; set; }

        public bool IsNavigateToUrl { get; set; }

        /// <summary>
        /// Raised from TitleChanged on the dispatcher thread, only for non-empty titles, with the
        /// title shortened by get_limited_title.
        /// </summary>
        public EventHandler<CefBrowser.TitileChangedEventArgs> WebBrowserTitleChanged;

        private WindowsFormsHost winform_host;
        /// <summary>
        /// Holds at most one object per dispatcher type, because RegisterDispatch compares runtime
        /// types before adding; HandleThemeColorChanged walks this list.
        /// </summary>
        public List<base_cef_dispatch> CefDispatchList = new List<base_cef_dispatch>();
        private CefEventLog CefEventLog = new CefEventLog();
        public bool isHideWindow = false;
        /// <summary>
        /// Set by pages whose colours come from the page itself (community post and details, 041
        /// CommunityManager/CommunityNavigate): a theme change reloads the page, as CefWPFBrowser's
        /// field of the same name does.
        /// </summary>
        public bool isNeedThemeColorChangedReload = false;
        /// <summary>
        /// When true, both the Url setter and WebBrowserLoadUrl pass the address through
        /// HttpsManager.ConvertUrl, so an address set through Url is converted twice before
        /// loading.
        /// </summary>
        public bool EnableHttps { get; set; } = true;
        /// <summary>
        /// Main-frame URL at which adapter scripts were last injected; WebBrowser_AddressChanged
        /// compares new addresses against it.
        /// </summary>
        private string _injectUrl = string.Empty;
        /// <summary>
        /// Set to INJECT_WAIT_NOTIFY once adapter injection starts on a main-frame load, and back
        /// to BEFORE_INJECT when the address moves to a URL other than _injectUrl.
        /// </summary>
        private JSInjectType _jsInjectStatus;
        internal JSInjectType JSInjectStatus
        {
            get { return _jsInjectStatus; }
            set { _jsInjectStatus = value; }
        }
        /// <summary>
        /// Built in CreateCefWinformBrowser with this control; used to inject adapter scripts and
        /// as the interception callback in WebBrowserLoadUrl.
        /// </summary>
        internal AdapterOperation AdapterOperation;
        public ConcurrentDictionary<System.Text.RegularExpressions.Regex, Func<IWebBrowser, IBrowser, IFrame, string, bool>> RegexsToCallbacks = new ConcurrentDictionary<System.Text.RegularExpressions.Regex, Func<IWebBrowser, IBrowser, IFrame, string, bool>>();
        /// <summary>
        /// Target address read by the initialization handler and Reload; written by Url, Navigate
        /// and LoadLastUrl, of which only Url applies DNS resolution.
        /// </summary>
        private string url = String.Empty;

        /// <summary>
        /// 新打开之前的Url，主要用来打开资讯刷新后，可以返回新闻列表页面
        /// </summary>
        private string last_url = "";

        //是否设置宽高，只设置一次
        public bool isSetWebSize = false;
        /// <summary>
        /// The form XAML creates (089's TClawDownload names one): a browser with no dispatchers.
        /// </summary>
        public CefWinformBrowser() : this(new DispatchType[0])
        {
        }

        /// <summary>
        /// Every params constructor creates the browser first and then binds the requested plus
        /// default dispatchers; the parameterless constructor chains here with an empty array, so
        /// it still gets all DefaultType dispatchers. Example: (Session, Passport) binds Session,
        /// Passport and the other defaults, with Passport added once.
        /// </summary>
        public CefWinformBrowser(params DispatchType[] list)
        {
            CreateCefWinformBrowser(true, null);
            RegisterDispatch(list.ToList(), true);
        }

        /// <summary>
        /// Same as the params constructor, but the brush colours the browser and its host before
        /// the first page paints.
        /// </summary>
        public CefWinformBrowser(SolidColorBrush preLoadBackgroundBrush, params DispatchType[] list)
        {
            CreateCefWinformBrowser(true, preLoadBackgroundBrush);
            RegisterDispatch(list.ToList(), true);
        }

        /// <summary>
        /// With loadAboutBlank false the browser starts on an empty address instead of about:blank.
        /// </summary>
        public CefWinformBrowser(bool loadAboutBlank, params DispatchType[] list)
        {
            CreateCefWinformBrowser(loadAboutBlank, null);
            RegisterDispatch(list.ToList(), true);
        }

        /// <summary>
        /// strDes is not used, and no dispatchers are registered at all, not even DefaultType.
        /// </summary>
        public CefWinformBrowser(string strDes)
        {
            CreateCefWinformBrowser(true, null);
        }

        /// <summary>
        /// Builds the browser, wraps it in a WindowsFormsHost that becomes this control's Content,
        /// and wires handlers and events; it must run before RegisterDispatch, which uses
        /// webBrowser.
        /// </summary>
        private void CreateCefWinformBrowser(bool LoadAboutBlank, SolidColorBrush preLoadBackgroundBrush)
        {
            try
            {
                CefEventLog.StartInitBrowser();
                this.webBrowser = LoadAboutBlank ? new ChromiumWebBrowser("about:blank") : new ChromiumWebBrowser("");

                this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
                this.webBrowser.Size = new System.Drawing.Size(0, 0);
                this.AdapterOperation = new AdapterOperation(this);
                this.winform_host = new WindowsFormsHost();
                // The WinForms browser can only sit in WPF through the host, so the host, not the
                // browser, is set as Content.
                this.winform_host.Child = webBrowser;//cef加载到host中
                this.Content = winform_host;

                //RequestHandler，处理重定向，取消等网络请求
                webBrowser.RequestHandler = new RequestHandler(this);
                // The first real load is deferred to this handler, which fires once CEF has
                // created the native browser.
                webBrowser.IsBrowserInitializedChanged += WebBrowser_IsBrowserInitializedChanged;
                webBrowser.LifeSpanHandler = new LifeSpanHandler(this);
                // The keyboard handler gets the WindowsFormsHost rather than the browser.
                webBrowser.KeyboardHandler = new KeyBoardHander(this.winform_host);

                webBrowser.DialogHandler = new CefDialogHandler();
                webBrowser.MenuHandler = new MenuHeadler();
                webBrowser.TitleChanged += TitleChanged;

                //指定不绑定，函数名属性将是原始的函数名，而不是camelCase (默认原有逻辑转化第一个字母为小写）
                webBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;

                webBrowser.DownloadHandler = new DownloadHandler();
                webBrowser.JavascriptObjectRepository.NameConverter = null;

                webBrowser.FrameLoadStart += WebBrowser_FrameLoadStart;
                webBrowser.FrameLoadEnd += WebBrowser_FrameLoadEnd;
                webBrowser.LoadingStateChanged += WebBrowser_LoadingStateChanged;
                webBrowser.LoadError += WebBrowser_LoadError;
                webBrowser.AddressChanged += WebBrowser_AddressChanged;

                // With a brush, the CEF background colour and both WPF backgrounds are set to the
                // same colour, so the area looks the same before and after the page paints.
                if (preLoadBackgroundBrush != null)
                {
                    webBrowser.BrowserSettings = new BrowserSettings(false)
                    {
                        BackgroundColor = ColorToUInt(preLoadBackgroundBrush.Color)
                    };

                    winform_host.Background = preLoadBackgroundBrush;
                    Background = preLoadBackgroundBrush;
                }

                // Used to move keyboard focus to the main window when this control is hidden.
                this.IsVisibleChanged += CefWinformBrowser_IsVisibleChanged;


                // Kept in the shared list so Application_ApplicationExit can close this browser;
                // CefDisposed takes it out again.
                CefManger.list_CefWinformBrowser.Add(this);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void WebBrowser_LoadError(object sender, LoadErrorEventArgs e)
        {
            CefEventLog.HandleLoadError(e);
        }
        private void WebBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            // A change to any address other than the injected one marks adapter injection as not
            // yet done; reporting the same address keeps the current status.
            if (!_injectUrl.Equals(e.Address))
            {
                JSInjectStatus = JSInjectType.BEFORE_INJECT;
            }
            CefEventLog.HandleAddressChanged(e);
        }

        private void WebBrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            CefEventLog.HandleLoadingStateChanged((IWebBrowser)sender, e);
        }

        /// <summary>
        /// Mutates the passed list by appending DefaultType entries not already in it. Each type is
        /// looked up in the static map first, so a type with no map entry throws
        /// KeyNotFoundException from that lookup; a type whose dispatcher class is already in
        /// CefDispatchList is skipped.
        /// </summary>
        internal void RegisterDispatch(List<DispatchType> dispatchList, bool isAddDefaultType)
        {
            if (isAddDefaultType)
            {
                dispatchList.TryAddWithoutDuplicates(DefaultType);
            }
            for (int i = 0; i < dispatchList.Count; i++)
            {

                DispatchType dispatch = dispatchList[i];
                if (!CefDispatchList.Any(d => d.GetType() == CefWinformBrowser.dispatchList[dispatch]))
                {
                    var dispatchObject = GetDispatchObject(dispatch);
                    if (dispatchObject != null)
                    {
                        CefDispatchList.Add(dispatchObject);
                        // Bound under the object's own name property, which is the global name
                        // page scripts use to reach it.
                        webBrowser.JavascriptObjectRepository.Register(dispatchObject.name, dispatchObject, new BindingOptions() { });
                    }
                }
            }
        }

        /// <summary>
        /// Clears the CEF repository and the local list together, so a later RegisterDispatch can
        /// bind the same types again.
        /// </summary>
        internal void UnRegisterDispatch()
        {
            webBrowser.JavascriptObjectRepository.UnRegisterAll();
            CefDispatchList.Clear();
        }

        /// <summary>
        /// Packs the WPF colour into CEF's ARGB integer. Example: A=0xFF, R=0x12, G=0x34, B=0x56
        /// gives 0xFF123456.
        /// </summary>
        public static uint ColorToUInt(Color color)
        {
            return (uint)((color.A << 24) | (color.R << 16) | (color.G << 8) | (color.B << 0));
        }

        //加载失败的处理
        public void AddLoadErrorHandler()
        {

            // Each call attaches another pair of handlers, so calling it twice logs every error
            // twice.
            webBrowser.LoadError += HandleLoadError;
            webBrowser.FrameLoadEnd += (sender, e) =>
            {
                // Only HTTP error responses (status 400 and above) are logged here; successful and
                // redirect loads are ignored.
                if (e.HttpStatusCode >= 400)
                {
                    Logger.Error(string.Format("Cef报错Type:HttpStatusCode:[{0}],Url:{1}", e.HttpStatusCode, e.Url));
                }
            };
        }

        //加载失败的处理
        private void HandleLoadError(object sender, LoadErrorEventArgs e)
        {
            // The failed URL is logged for every error that carries one, before the code filter
            // below.
            if (!string.IsNullOrEmpty(e.FailedUrl))
            {
                Logger.Error("Cef报错url:[" + e.FailedUrl + "]");
            }

            // CEF error codes are negative, so this returns early for codes above ConnectionClosed
            // (-100), such as Aborted (-3), and logs the type and text for lower codes, such as
            // NameNotResolved (-105).
            if (e.ErrorCode > CefErrorCode.ConnectionClosed)
            {
                return;
            }

            Logger.Error(string.Format("Cef报错Type:[{0}]:{1}", e.ErrorCode, e.ErrorText));
        }

        //使用后端代理的情景下，数据加载完毕才会拿到Title变更事件
        private void TitleChanged(object sender, TitleChangedEventArgs e)
        {
            // CEF raises this off the UI thread, so the work is queued onto the WPF dispatcher.
            Dispatcher.BeginInvoke(
                new Action(async () =>
                {
                    // One-shot: the flag is cleared before the awaits, so later title changes
                    // during the delay do not trigger another resize.
                    if (isSetWebSize)
                    {
                        isSetWebSize = false;

                        // Waits 200 ms before reading the source, then checks disposal, since the
                        // window may have closed during the wait.
                        await Task.Delay(200);

                        //如果对象被释放就不处理
                        if (webBrowser.IsDisposed)
                        {
                            return;
                        }

                        // If the source is empty, returning here also skips the title notification
                        // below for this event.
                        string html = await this.webBrowser.GetSourceAsync();
                        if (string.IsNullOrEmpty(html))
                        {
                            return;
                        }
                        // Logs the current browser size and resizes the parent window from the
                        // page's markup.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Logger.Info(string.Format("TitleChanged, 宽：{0}  高：{1}", this.webBrowser.Width, this.webBrowser.Height));
                            reload_window_size(html);
                        }));
                    }

                    if (!string.IsNullOrEmpty(e.Title))
                    {
                        //内部通知窗体切换标题
                        this.WebBrowserTitleChanged?.Invoke(this, new CefBrowser.TitileChangedEventArgs() { Title = e.Title.get_limited_title() });
                    }
                }));
        }

        private void WebBrowser_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            if (webBrowser.IsBrowserInitialized)
            {
                CefEventLog.EndInitBrowser();
                // Loads whatever url was stored while the browser was still initializing.
                WebBrowserLoadUrl(url);
                // On Windows 7, and only when the control is taller than CefConst.CefMinHeight,
                // keyboard focus is moved into the browser after initialization; a refusal is
                // logged.
                if (SystemInfosHelper.GetWindowsVersion() == WinVersion.Windows7 && this.ActualHeight > CefConst.CefMinHeight)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!webBrowser.Focus())
                        {
                            Logger.Error(string.Format("CEF设置焦点失败,当前是否获取焦点：{0}", webBrowser.Focused));
                        }
                    }));
                }
            }
        }

        public void request_chartdata_function(string windowId, object dic)
        {
            web_call_event?.Invoke(windowId, dic);
        }

        public void call_function(string type, object params1, object params2)
        {
            web_control_call_event?.Invoke(type, params1, params2);
        }

        /// <summary>
        /// Setter order: remember the previous address, resolve, convert to https, load if ready,
        /// record loadUrl, log the navigation. Example: with url A, setting B makes last_url A,
        /// except when the current url contains default_refresh.html, where last_url keeps its
        /// older value.
        /// </summary>
        public string Url
        {
            get { return url; }
            set
            {
                //同一个类型的再次加载最后4次内容页面有报文，所以不记录。目前只会固定两个地址循环来回切换
                if (url.IndexOf("default_refresh.html") < 0)
                {
                    last_url = url;
                }
                // A null value stays null; anything else goes through DNSResolver before any https
                // conversion.
                url = value == null ? null : value.DNSResolver();
                if (EnableHttps)
                {
                    url = HttpsManager.ConvertUrl(url);
                }
                if (webBrowser.IsBrowserInitialized)
                {
                    WebBrowserLoadUrl(url);
                }

                // Recorded even before initialization, so HandleThemeColorChanged has an address
                // to reload in adapter mode.
                this.loadUrl = url;
                Web.AddNavigateCountLog(url);
            }
        }

        /// <summary>
        /// 跳前一个页面（比如打开新闻详情后调用这个方法返回新闻列表页面）
        /// </summary>
        public void LoadLastUrl()
        {
            // Sets url directly, bypassing the Url setter, so last_url does not change and DNS
            // resolution is skipped. Example: after Url=A then Url=B, this loads A, and calling it
            // again loads A again.
            if (!string.IsNullOrEmpty(last_url))
            {
                url = last_url;
                if (webBrowser.IsBrowserInitialized)
                {
                    WebBrowserLoadUrl(url);
                }
            }
        }

        private void WebBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            CefEventLog.StartLoadFrame(e);
        }
        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Only a valid main frame gets scripts; EndLoadFrame below is logged for every frame.
            if (e.Frame.IsValid && e.Frame.IsMain)
            {
                // NeedInjectAdapter is never cleared in this class, so after one intercepted
                // main-frame URL every later main-frame load also injects adapter scripts.
                if (Singleton<AdapterConfig>.GetInstance().ShouldBeInterCept(e.Url)
                    || NeedInjectAdapter)
                {
                    NeedInjectAdapter = true;
                    _injectUrl = e.Url;
                    // Injection restarts from the first script on each main-frame load; status
                    // then waits for the page to notify.
                    InjectIndex = 0;
                    AdapterOperation.InjectJsFile(e.Frame, InjectIndex);
                    JSInjectStatus = JSInjectType.INJECT_WAIT_NOTIFY;
                }
                else if (Helpers.IsIndicatorLogEnabled && e.Url.StartsWith("https://eq.vendor.example/ai/webapp/?source=pc_yuanhang&llm=1"))
                {
                    //处理右侧
                    string script = $"window.store.dispatch('agentModule/talkWithAgentByAgentUuid', {{ agentUuid: '8856' }})";
                    // Runs the store dispatch in the main frame only when indicator logging is on
                    // and the URL has that prefix, and only if the adapter branch did not apply.
                    e.Frame.ExecuteJavaScriptAsync(script, "about:blank", 1);
                }
                else if (CefHooks.IsManagedPrimary)
                {
                    // Cef 子窗模式(spec-062 D8)下对齐托管 Browser：注入 ESC 回执脚本，
                    // 让 CEF 子窗里按 ESC 也能回到 App，避免焦点锁死。
                    // 独立进程模式(spec-101)不注入，行为不变（CefHooks.IsManagedPrimary=false）。
                    string escHook = @"(function(){
                        if (window.__weldalioEscHook) return;
                        window.__weldalioEscHook = true;
                        var seq = 0;
                        window.addEventListener('keydown', function(ev){
                            if (ev && (ev.key === 'Escape' || ev.keyCode === 27)) {
                                seq++;
                                var declined = true;
                                var ae = document.activeElement;
                                if (ae && (ae.isContentEditable || /^(input|textarea|select)$/i.test(ae.tagName || ''))) {
                                    declined = false;
                                }
                                try {
                                    window.EscReceipt.report({ declined: declined, kind: 'page', sequence: seq, capturedAt: Date.now() });
                                } catch (err) {}
                            }
                        }, true);
                    })();";
                    // The injected script guards with a window flag so one document gets a single
                    // capture-phase keydown listener. Each Escape press increments a per-page
                    // sequence and reports through window.EscReceipt; declined is false when focus
                    // is in an input, textarea, select or editable element. A missing EscReceipt
                    // object is swallowed by the try.
                    e.Frame.ExecuteJavaScriptAsync(escHook, "about:blank", 1);
                }
            }
            CefEventLog.EndLoadFrame(e);
        }

        /// <summary>
        /// Returns false only for a stock-sync request, true otherwise. Parsing takes the text
        /// between the first two single quotes of the whole URL and splits it on &amp;. Example:
        /// "...'opt=13&amp;param=12|34'" gives opt 13 and param "12|34", so "1234" is queued for
        /// replaceCode and false is returned. opt=8 raises the login event and returns true; a
        /// non-numeric opt or missing second pair hits the catch and returns true.
        /// </summary>
        public bool Before_Navigate2_deal(ref object params2)
        {
            string url = params2.ToString();
            int index = url.IndexOf("hxa://garvitia.exe");
            if (index == -1)
                index = url.IndexOf("hxa://__all__.exe");
            if (index != -1)
            {
                index = url.IndexOf("'");
                if (index != -1)
                {
                    string url_params = url.Substring(index + 1);
                    index = url_params.IndexOf("'");
                    if (index != -1)
                    {
                        url_params = url_params.Substring(0, index);
                        string[] url_params_arr = url_params.Split('&');
                        try
                        {
                            string[] params0 = url_params_arr[0].Split('=');
                            if (params0[0] == "opt")
                            {
                                if (Convert.ToInt32(params0[1]) == OPT_STOCKCODE_SYN)
                                {
                                    string[] params1 = url_params_arr[1].Split('=');
                                    if (params1[0] == "param")
                                    {
                                        //选股
                                        var stock_code = params1[1];
                                        stock_code = stock_code.Replace("|", "");
                                        this.Dispatcher.BeginInvoke(
                                             new Action(() =>
                                             {
                                                 this.replaceCode(stock_code);
                                             }));
                                        return false;
                                    }
                                }
                                else if (Convert.ToInt32(params0[1]) == OPT_SERVER_SELECT)
                                {
                                    //开户登陆
                                    web_control_call_event?.Invoke("free_reg_success_and_login", null, null);
                                    return true;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            return true;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// async void, so failures are not seen by the caller. A code already cached in
        /// m_code_to_market is opened directly; otherwise a fuzzy server search runs, and the first
        /// result whose market and code are both valid is cached and opened. No valid result means
        /// nothing happens.
        /// </summary>
        public async void replaceCode(object params1)
        {
            if (params1 == null)
            {
                return;
            }
            string stock_code = params1.ToString();
            if (string.IsNullOrEmpty(stock_code))
            {
                return;
            }
            string market = string.Empty;
            // Both paths do the same three steps: record the click, switch the main widget to the
            // quotation page, and run the keyboard-elf command against the main window.
            if (trader_instance.get_instance().m_code_to_market.TryGetValue(stock_code, out market))
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                args.new_security = Security.FromString(market + stock_code);
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.click);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, System.Windows.Application.Current.MainWindow);
            }
            else
            {
                List<string> list = new List<string>();
                list.Add(stock_code);
                // Awaits a server reply; the UI work below continues after it.
                SearchLikeSecurityReplyData data = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(list));
                if (data.securities.Count <= 0)
                {
                    return;
                }
                foreach (Security security in data.securities)
                {
                    Market market1 = security.Market;
                    Code code = security.Code;

                    if (!market1.IsBad && !code.IsBad)
                    {
                        // Caching the market makes the next request for this code take the direct
                        // path above.
                        trader_instance.get_instance().m_code_to_market[code.ToString()] = market1.ToString();
                        KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                        args.new_security = Security.FromString(market1.ToString() + code.ToString());
                        BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.click);
                        ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, System.Windows.Application.Current.MainWindow);
                        return;
                    }
                }
            }
        }

        public delegate void on_new_window_delegate(ref IWebBrowser disp, string url);
        /// <summary>
        /// Builds a popup window holding a new browser bound to Session and Passport plus the
        /// defaults, starts navigation before showing it, keeps its title in sync, and on close
        /// calls CefDisposed and reactivates the owner. The new browser is stored into disp at the
        /// end.
        /// </summary>
        public void on_new_window2(ref IWebBrowser disp, string url)
        {
            //典型例子：风险披露弹窗
            var web_window = new WeldalioWindow(false, false);
            var browser_control = new CefWinformBrowser(DispatchType.Session, DispatchType.Passport);
            web_window.Content = browser_control;
            web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            browser_control.Navigate(url);
            // Owner is this window's own owner when it has one, otherwise this window itself if it
            // is the app's own window type.
            web_window.Owner = Window.GetWindow(this).Owner ?? Window.GetWindow(this) as WeldalioWindow;
            browser_control.webBrowser.TitleChanged += (sender, e) =>
            {
                this.Dispatcher.BeginInvoke(
                     new Action(() =>
                     {
                         // The title handler may fire after the window is closed, so it only
                         // updates a window that is still loaded.
                         if (web_window == null)
                         {
                             return;
                         }
                         string title = e.Title;
                         if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
                         {
                             //标题长度处理
                             title = title.get_limited_title();
                             web_window.SetTitleContent(title);
                             web_window.Title = title;
                         }
                     }));
            };

            web_window.Closed += (sender3, e3) =>
            {
                var win = sender3 as Window;
                // Starts the delayed host disposal for the popup browser and removes it from the
                // exit list.
                browser_control.CefDisposed();
                if (win.Owner != null)
                {
                    win.Owner.Activate();
                }
            };
            PrimaryNativeWindowDpi.ShowPrimaryCompatible(web_window);
            disp = browser_control.webBrowser;
        }
        public void on_new_window(ref IWebBrowser disp, string url)
        {
            Logger.Info("on_new_window  url=" + url);
            on_new_window_delegate d = new CefWinformBrowser.on_new_window_delegate(on_new_window2);
            // Queues on_new_window2 on this control's dispatcher, so the popup is created on the
            // UI thread.
            Dispatcher.BeginInvoke(d, disp, url);
        }


        /// <summary>Shows the page (through <see cref="Url"/>), under the name the WPF browser gives it.</summary>
        public void nagevite(string url)
        {
            // Goes through the Url setter, so last_url, DNS resolution, https conversion and the
            // navigation log all apply, unlike Navigate.
            Url = url;
        }

        /// <summary>
        /// Sets url directly: no last_url update, no DNS resolution and no navigation log; https
        /// conversion still happens in WebBrowserLoadUrl.
        /// </summary>
        public void Navigate(string urlNavigate)
        {
            url = urlNavigate;
            if (webBrowser.IsBrowserInitialized)
            {
                WebBrowserLoadUrl(url);
            }
        }

        /// <summary>
        /// The first intercepted address switches this browser to AdapterRequestHandler and
        /// registers the configured interception patterns; _haveUseAdapterRequest keeps this to
        /// once per instance, and nothing switches the handler back. loadUrl records the converted
        /// address actually loaded.
        /// </summary>
        public void WebBrowserLoadUrl(string loadUrl)
        {
            if (EnableHttps)
            {
                loadUrl = HttpsManager.ConvertUrl(loadUrl);
            }
            if (!_haveUseAdapterRequest && Singleton<AdapterConfig>.GetInstance().ShouldBeInterCept(loadUrl))
            {
                this.webBrowser.RequestHandler = new AdapterRequestHandler(this);
                CefBrowserHelper.RegisterInterceptBeforeBrowser(this, this.webBrowser,
                    Singleton<AdapterConfig>.GetInstance().AdapterModel.InterceptionRegexs,
                    this.AdapterOperation.InterceptUrlCallBack
                    );
                _haveUseAdapterRequest = true;
            }
            this.loadUrl = loadUrl;
            webBrowser.Load(loadUrl);
        }
        private string loadUrl = string.Empty;
        private bool _haveUseAdapterRequest = false;
        /// <summary>
        /// Reloads url through WebBrowserLoadUrl rather than CEF's own reload, so https conversion
        /// and the adapter check run again.
        /// </summary>
        public void Reload()
        {
            WebBrowserLoadUrl(url);
        }

        /// <summary>
        /// Loads markup without touching url or loadUrl, so a later Reload loads url, not this
        /// markup.
        /// </summary>
        public void loadHtml(string html)
        {
            this.webBrowser.LoadHtml(html);
        }

        /// <summary>
        /// Passes the size from GetHtmlSize as strings to SetSourcePopWindowRect, if that delegate
        /// is set; a missing size arrives as "0".
        /// </summary>
        public void getwindowsize(string str_html)
        {
            Size window_size = GetHtmlSize(str_html);

            command_delegate_class.SetSourcePopWindowRect?.Invoke(window_size.Width.ToString(), window_size.Height.ToString(), true);
        }

        /// <summary>
        /// Reads the size from a window-size marker in the markup. Example: a line containing
        /// window-size content="width=600&amp;height=400&amp;" yields first "width=600&amp;" and
        /// then "600" after dropping the trailing &amp;; height gives 400. A value without a
        /// following &amp; is not matched and stays 0, as do values that fail to parse.
        /// </summary>
        public Size GetHtmlSize(String str_html)
        {
            string content = String.Empty;
            // The dot does not match line breaks, so the marker and its values must be on one
            // line; the greedy match runs to the last > on that line.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("window-size.*>");
            System.Text.RegularExpressions.MatchCollection mc = reg.Matches(str_html);
            if (mc.Count > 0)
                content = mc[0].Value.ToString();

            string width = string.Empty;
            string height = string.Empty;
            if (content.Length != 0)
            {
                reg = new System.Text.RegularExpressions.Regex("width=.*?&");
                mc = reg.Matches(content);
                if (mc.Count > 0)
                {
                    String mcWidth = mc[0].Value.ToString();
                    width = mcWidth.Substring(mcWidth.IndexOf('=') + 1, mcWidth.Length - mcWidth.IndexOf('=') - 2);
                }
                reg = new System.Text.RegularExpressions.Regex("height=.*?&");
                mc = reg.Matches(content);
                if (mc.Count > 0)
                {
                    String mcHeight = mc[0].Value.ToString();
                    height = mcHeight.Substring(mcHeight.IndexOf('=') + 1, mcHeight.Length - mcHeight.IndexOf('=') - 2);
                }
            }

            double res_width = 0.0;
            double res_height = 0.0;
            Double.TryParse(width, out res_width);
            Double.TryParse(height, out res_height);
            return new Size(res_width, res_height);
        }

        /// <summary>
        /// Sizes and centres the parent popup from the page's markup, then shows it; nothing
        /// happens unless the Parent is the app's own window type and visible.
        /// </summary>
        private void reload_window_size(String str_html)
        {
            Size windoSize = GetHtmlSize(str_html);

            Logger.Info(string.Format("reload_window_size！GetHtmlSize（str_html） 宽：{0} 高：{1}", windoSize.Width, windoSize.Height));
            // A zero parse result means no size was found, so the browser's current WinForms size
            // is used instead.
            if (windoSize.Width < 0.1 || windoSize.Height < 0.1)
            {
                //说明没有取到，用窗口的宽进行替代
                windoSize.Width = this.webBrowser.Width;
                windoSize.Height = this.webBrowser.Height;
                Logger.Info(string.Format("reload_window_size！webBrowser 宽：{0} 高：{1}", windoSize.Width, windoSize.Height));
            }
            WeldalioWindow current_window = this.Parent as WeldalioWindow;
            if (current_window != null && current_window.IsVisible)
            {
                current_window.Height = windoSize.Height + 2;//多错了两个像素，让宽度正常一点
                current_window.Width = windoSize.Width + 2;
                current_window.ShowInTaskbar = true;
                if (current_window.Owner.WindowState != WindowState.Maximized)
                {
                    // Centred over the owner. Example: owner Left 100 and width 1000, window width
                    // 602: Left = 100 + (1000 - 602) / 2 = 299; Math.Max keeps a window wider than
                    // its owner from moving left of the owner's edge.
                    current_window.Left = current_window.Owner.Left + Math.Max(0.0, current_window.Owner.ActualWidth - current_window.Width) / 2;
                    current_window.Top = (current_window.Owner.Top + Math.Max(0.0, current_window.Owner.ActualHeight - current_window.Height) / 2);
                }
                else
                {
                    // A maximized owner is treated as starting at 0 with an 8-pixel shift.
                    // Example: owner width 1920, window 602: Left = -8 + 659 = 651.
                    current_window.Left = -3-5 + Math.Max(0.0, (double)current_window.Owner.ActualWidth - current_window.Width) / 2;//-8 调整浏览器内容中心为弹窗的中心
                    current_window.Top = -3-5 + Math.Max(0.0, (double)current_window.Owner.ActualHeight - current_window.Height) / 2;
                }
                current_window.Show();
                Logger.Info(string.Format("reload_window_size！window 宽：{0} 高：{1}", current_window.Width, current_window.Height));
            }
        }


        /// <summary>
        /// Hooked in the static constructor; force-closes every initialized browser still in the
        /// shared list, and any exception is swallowed so exit goes on.
        /// </summary>
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            try
            {
                if (CefManger.list_CefWinformBrowser.Count != 0)
                {
                    foreach (CefWinformBrowser item in CefManger.list_CefWinformBrowser)
                    {
                        if (item.webBrowser != null)
                        {
                            if (item.webBrowser.IsBrowserInitialized)
                            {
                                item.webBrowser.GetBrowser().CloseBrowser(true);
                            }
                        }
                    }
                }

                //不调用Cef.Shutdown(); 解决多线程程序隐患闪退问题
            }
            catch (Exception exp)
            {
            }
        }
        
        /// <summary>
        /// Creates the dispatcher with this control as its constructor argument; an unmapped type,
        /// or a mapped type that does not derive from base_cef_dispatch, yields null, which
        /// RegisterDispatch skips.
        /// </summary>
        public base_cef_dispatch GetDispatchObject(DispatchType dispatch)
        {
            if (dispatchList.ContainsKey(dispatch))
            {
                return Activator.CreateInstance(dispatchList[dispatch], this) as base_cef_dispatch;
            }
            return null;
        }

        //调用时机应该是App的加载
        public static void Initial()
        {
            // Only logs, but calling it runs the static constructor, so CEF initialization starts
            // before any instance exists.
            Logger.Info("start CefWinformBrowser Initial");
        }

        /// <summary>
        /// Runs once per AppDomain before the first use of this class. It sets ComSpec, hooks
        /// application exit, and builds CefSettings with command-line switches, a cache folder
        /// under the base directory, and a client scheme routed to the adapter interception
        /// callback. Any exception is only logged, so type initialization itself does not fail.
        /// </summary>
        static CefWinformBrowser()
        {
            try
            {
                var bin = AppDomain.CurrentDomain.BaseDirectory;
                Environment.SetEnvironmentVariable("ComSpec", bin + "\\dummy_cmd.exe");

                System.Windows.Forms.Application.ApplicationExit += Application_ApplicationExit;
                CefSharp.Cef.EnableHighDPISupport();
                CefSettings settings = new CefSettings();
                settings.CefCommandLineArgs.Add("--disable-web-security", "");
                settings.CefCommandLineArgs.Add("--disable-site-isolation-trials", "");
                settings.CefCommandLineArgs.Add("--ignore-certificate-errorss", "1");
                settings.CachePath = AppDomain.CurrentDomain.BaseDirectory + "\\CefSharp\\cache";
                CefBrowserHelper.RegisterCustomScheme(ref settings, "client", "", AdapterOperation.InterceptUrlCallBack);

                // Path.GetFullPath resolves against the current directory, not the base directory.
                // If the renamed subprocess copy is missing, happ.exe is copied to that name; if
                // copying fails, happ.exe itself is used.
                string subprocesspath = Path.GetFullPath("CefSharp.HxBrowserSubprocess.exe");
                string sourcepath = Path.GetFullPath("happ.exe");
                if (!File.Exists(subprocesspath))
                {
                    try
                    {
                        File.Copy(sourcepath, subprocesspath);
                    }
                    catch
                    {
                        subprocesspath = sourcepath;
                    }
                }
                settings.BrowserSubprocessPath = subprocesspath;
                settings.LogSeverity = LogSeverity.Disable;
                var initTask = CefSharp.Cef.InitializeAsync(settings, true, null);
                // In that mode the initialization task is only handed to CefBrowserCache to
                // observe; otherwise cookies are set and the browser cache preloaded on the UI
                // dispatcher once initialization finishes.
                if (PrimaryModeRuntime.IsLumiChild)
                {
                    // 独立进程模式：只观测初始化结果，成功则预加载 CEF 缓存。
                    PrimaryModeRuntime lumiRuntimeRef = PrimaryModeRuntime.Current;
                    var dispatcherRef = System.Windows.Application.Current?.Dispatcher;
                    CefBrowserCache.ObservePrimaryCefInitializationAsync(initTask, lumiRuntimeRef, dispatcherRef);
                }
                else
                {
                    initTask.ContinueWith(async task =>
                    {
                        //设置Cookie(注册Cookies交易）
                        CookieManager.SetCefCookie();
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { CefBrowserCache.PreLoadBrowserCache(); }));
                        return true;
                    });
                }
                // CefSharp will not shut CEF down on exit; the exit handler closes browsers
                // instead.
                CefSharpSettings.ShutdownOnExit = false;
            }
            catch (Exception ex)
            {
                Logger.Info("Cef Load error！" + ex.Message);
            }

        }
        /// <summary>
        /// Index of the adapter script being injected; reset to 0 on each adapter main-frame load.
        /// </summary>
        public int InjectIndex = 0;
        public bool NeedInjectAdapter = false;

        /// <summary>
        /// 关闭窗口时dispose
        /// </summary>
        public void CefDisposed()
        {
            // Disposal is deferred: the timer calls TimerElapedCallBack after its 10.0 delay.
            // Leaving the list means application exit no longer closes this browser.
            GlobalTimers.Instance.Registry(this, 10.0);
            CefManger.list_CefWinformBrowser.Remove(this);
        }


        /// <summary>
        /// Forwards the change to each bound dispatcher that implements the interface. Adapter mode
        /// then reloads loadUrl, the last converted address; otherwise the page reloads only when
        /// isNeedThemeColorChangedReload is set.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            foreach (var dispatch in CefDispatchList)
            {
                if (dispatch is INewThemeColorChangedInterface)
                {
                    (dispatch as INewThemeColorChangedInterface).HandleThemeColorChanged();
                }
            }

            if (webBrowser.RequestHandler is AdapterRequestHandler)
            {
                WebBrowserLoadUrl(loadUrl);
            }
            else if (isNeedThemeColorChangedReload)
            {
                Reload();
            }
        }

        /// <summary>
        /// Disposes the host once and unregisters from the timer, so it does not run again; the
        /// null check makes a repeated call harmless.
        /// </summary>
        public void TimerElapedCallBack()
        {
            if (winform_host != null)
            {
                this.winform_host.Dispose();
            }
            this.winform_host = null;
            GlobalTimers.Instance.UnRegistry(this);
        }

        /// <summary>
        /// When this control becomes hidden and no element has keyboard focus, focus goes to the
        /// main window, if there is one.
        /// </summary>
        private void CefWinformBrowser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                return;
            }
            Window window = Application.Current?.MainWindow;
            if (window == null)
            {
                return;
            }

            if (System.Windows.Input.Keyboard.FocusedElement == null)
            {
                window.Focus();
            }
        }
    }
}
