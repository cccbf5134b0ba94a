/*
 * Hosts a CefSharp WPF browser inside a user control, attaches request, life-span, keyboard and
 * download handlers, and exposes .NET dispatch objects to page script. The inner browser is
 * rebuilt on demand: the Url setter and becoming visible again create it when it is missing, while
 * staying hidden for the timer interval tears it down through CefDisposed. InitBrowser records the
 * instance in CefManager.CefWinformBrowserList so the exit handler can close it, and CefDisposed
 * removes it. Requests from pages arrive as intercepted navigation URLs handled by
 * Before_Navigate2_deal, as call_function calls raising WebControlCallEvent, and as popups that
 * open in a new window hosting another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CefSharp;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using DownloadHandler = Weldalio.CompositeControl.WebIntegration.DownloadHandler;
using KeyBoardHander = Weldalio.CompositeControl.WebIntegration.KeyBoardHander;
using LifeSpanHandler = Weldalio.CompositeControl.WebIntegration.LifeSpanHandler;
using RequestHandler = Weldalio.CompositeControl.WebIntegration.RequestHandler;

namespace Weldalio.Sdk.WebIntegration {
    public class CefWPFBrowser : System.Windows.Controls.UserControl, Weldalio.UI.INewThemeColorChangedInterface, Weldalio.CompositeControl.WebIntegration.IBrowserNavigationHost
    {
        /// <summary>
        /// Operation codes read from the opt= value of intercepted navigation URLs;
        /// Before_Navigate2_deal acts only on OPT_SERVER_SELECT and OPT_STOCKCODE_SYN, and the
        /// other codes are not read in this class.
        /// </summary>
        private const int OPT_REG_SUCC = 1;
        private const int OPT_MON_SUCC = 2;
        private const int OPT_CLOSE_WEB = 3;
        private const int OPT_EXECUTE_CMD = 4;
        private const int OPT_SERVER_SELECT = 8;
        private const int OPT_MNXIADAN = 9;
        private const int OPT_LOCAL_REG = 10;
        private const int OPT_JYJH_ADD = 12;
        private const int OPT_STOCKCODE_SYN = 13;
        private const int OPT_EXTERN_REGISTER_HANDLER = 15;
        /// <summary>
        /// Maps each dispatch kind to the type that get_dispatch_object instantiates; being static,
        /// one mapping is shared by all instances.
        /// </summary>
        private static System.Collections.Generic.Dictionary<DispatchType, System.Type> DicDispatchInstance = null;

        /// <summary>
        /// Public and replaceable: InitBrowser assigns a fresh instance and CefDisposed sets it to
        /// null, so anyone holding a reference must re-read it after a rebuild.
        /// </summary>
        public CefSharp.Wpf.ChromiumWebBrowser CefWebBrowser;

        #region Timer

        /// <summary>
        /// Pending teardown timer; non-null means a teardown is scheduled, and DisposeTimer_Elapsed
        /// compares against it to ignore stale ticks.
        /// </summary>
        private System.Timers.Timer _disposeTimer;
        /// <summary>
        /// Milliseconds, as System.Timers.Timer expects: 3 × 60 × 1000 = 180000.
        /// </summary>
        private static readonly double DISPOSETIME = 3 * 60 * 1000; //3分钟

        #endregion

        public event delegate_web_control_call WebControlCallEvent;
        public delegate void delegate_web_control_call(string type, object params1, object params2);
        public object user_data;

        /// <summary>
        /// Dispatch kinds RegistJSObject adds to every instance, on top of those passed to the
        /// constructor.
        /// </summary>
        public static DispatchType[] DefaultType { get; private set; } = { DispatchType.Session, DispatchType.Passport, DispatchType.RunTime, DispatchType.Plugin };

        /// <summary>
        /// Shared by all instances: the next constructor that runs while the user is logged in
        /// clears it and pushes cookies once.
        /// </summary>
        public static bool NeedResetCookie = false;

        private Weldalio.UI.Controls.WeldalioWindow _parentWindow;

        private string url = string.Empty;
        public string Url
        {
            get => url;
            set
            {
                // The stored value is the DNS-overridden URL, so the getter returns what was
                // actually loaded; a missing or disposed browser is first rebuilt on about:blank
                // and then sent to this URL.
                url = Weldalio.Util.DnsManager.Instance.GetSDKOverrideURL(value);
                if (CefWebBrowser == null || CefWebBrowser.IsDisposed)
                {
                    InitBrowser();
                }
                CefWebBrowser.Load(url);
            }
        }
        public string ColorProfileName
        {
            get;
            set;
        }
        
        public Weldalio.UI.Controls.WeldalioWindow ParentWindow
        { 
            get
            {
                return _parentWindow;
            }
            set
            {
                _parentWindow = value;
            } 
        }

        /// <summary>
        /// When true, HandleThemeColorChanged reloads the page on a theme change; otherwise the
        /// page is left as it is.
        /// </summary>
        public bool isNeedThemeColorChangedReload = false;

        List<DispatchType> _currentDispatchList = new List<DispatchType>();

        /// <summary>
        /// One-shot flag consumed by the next title change, which then sizes the parent window from
        /// the page source.
        /// </summary>
        public bool isSetWebSize = false; //是否设置窗口大小

        /// <summary>
        /// Passing no dispatch kinds still registers DefaultType, because RegistJSObject merges
        /// them in. The cookie push runs on a background task that is not awaited, so construction
        /// continues while cookies are being set.
        /// </summary>
        public CefWPFBrowser(params DispatchType[] list)
        {
            try
            {
                if (Weldalio.Sdk.NewProtocol.DataCenter.IsLogined() && NeedResetCookie)
                {
                    NeedResetCookie = false;
                    SetCookie();
                }
                this._currentDispatchList = list.ToList();
                InitBrowser();
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        #region BrowserEventFun
        /// <summary>
        /// Hiding starts a new teardown countdown. Showing again cancels a pending countdown, or,
        /// if it already fired and the browser is gone, rebuilds the browser on the last stored
        /// URL. Showing while the browser is alive and no countdown is pending changes nothing.
        /// </summary>
        private void CefWinformBrowser_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (!this.IsVisible)
            {
                this._disposeTimer = new System.Timers.Timer(DISPOSETIME);
                this._disposeTimer.Start();
                this._disposeTimer.Elapsed += this.DisposeTimer_Elapsed;
            }
            else
            {
                if (this._disposeTimer != null)
                {
                    this._disposeTimer.Stop();
                    this._disposeTimer.Dispose();
                    this._disposeTimer = null;
                }
                else if (CefWebBrowser == null || CefWebBrowser.IsDisposed)
                {
                    this.InitBrowser(url);
                }
            }
        }
        /// <summary>
        /// Elapsed fires on a thread-pool thread, so the work is queued to the UI dispatcher. If
        /// the field no longer holds this sender, the control was shown or hidden again after the
        /// tick was raised, and the tick is ignored.
        /// </summary>
        private void DisposeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            base.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!ReferenceEquals(this._disposeTimer, sender))
                {
                    return;
                }
                this._disposeTimer.Stop();
                this._disposeTimer.Dispose();
                this._disposeTimer = null;
                this.CefDisposed();
            }));
        }

        private void WebBrowser_IsBrowserInitializedChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            CefSharp.Wpf.ChromiumWebBrowser web = sender as CefSharp.Wpf.ChromiumWebBrowser;
            // Opens the developer tools once the native browser exists, and only when
            // Helpers.IsOpenCefConsole is set.
            if (web != null && web.IsBrowserInitialized)
            {
                if (Helpers.IsOpenCefConsole)
                {
                    CefSharp.WebBrowserExtensions.ShowDevTools(this.CefWebBrowser.GetBrowser());
                }
            }
        }

        private void WebBrowser_TitleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // 在title方法里处理，是原逻辑，这里是因为添加设置大小不成功客户端显示异常所以将响应顺序调整
            if (isSetWebSize)
            {
                // Cleared before the async work so later title changes do not resize again; the
                // source is fetched, then reload_window_size runs back on the UI thread with it.
                isSetWebSize = false;
                base.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.CefWebBrowser.GetSourceAsync().ContinueWith(taskHtml =>
                    {
                        var html = taskHtml.Result;
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            this.reload_window_size(html);
                        }));
                    });
                }));
            }

            // 原逻辑
            base.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    // Without a parent window the title has nowhere to go; empty titles and
                    // windows not yet loaded are skipped too, keeping the previous title.
                    if (this._parentWindow == null)
                    {
                        return;
                    }
                    string title = string.Empty;
                    if (!string.IsNullOrEmpty(e.NewValue.ToString()) && this._parentWindow.IsLoaded)
                    {
                        title = Weldalio.UI.Controls.WebBrowserExtension.GetLimitedTitle(e.NewValue.ToString());
                        this._parentWindow.SetTitleContent(title);
                        this._parentWindow.Title = title;
                    }
                }
                catch (System.Exception e)
                {
                    Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(e, "WebBrowser_TitleChanged.CefWPFBrowser");
                }
            }));
        }
        private void OnFrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            // Only valid main-frame loads get the scrollbar style, so it is injected once for each
            // new page document, not for each iframe.
            if (!e.Frame.IsValid)
            {
                return;
            }
            if (e.Frame.IsMain)
            {
                this.ChangeScrollBar();
            }
        }
        /// <summary>
        /// Force-closes each initialized browser recorded in CefManager.CefWinformBrowserList;
        /// exceptions are logged rather than thrown, so exit proceeds.
        /// </summary>
        private static void Application_ApplicationExit(object sender, System.EventArgs e)
        {
            try
            {
                Weldalio.Util.LogHelper.Quote.LogInfo("Application_ApplicationExit Start Count:" + CefManager.CefWinformBrowserList.Count);
                if (CefManager.CefWinformBrowserList.Count != 0)
                {
                    foreach (var item in CefManager.CefWinformBrowserList)
                    {
                        Weldalio.Util.LogHelper.Quote.LogInfo("Application_ApplicationExit webBrowser==null:" + (item.CefWebBrowser == null) + " IsBrowserInitialized" + item.CefWebBrowser.IsBrowserInitialized);
                        if (item.CefWebBrowser != null && item.CefWebBrowser.IsBrowserInitialized)
                        {
                            item.CefWebBrowser.GetBrowser().CloseBrowser(true);
                            Weldalio.Util.LogHelper.Quote.LogInfo("CloseBrowser(true)");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Weldalio.Util.LogHelper.Quote.LogError("Application Exit Cefwinform Error: " + ex);
            }
        }
        #endregion

        public void HandleThemeColorChanged()
        {
            if (this.isNeedThemeColorChangedReload)
            {
                this.CefWebBrowser.Reload();
            }
        }

        #region Fun
        private void InitBrowser(string url = "about:blank")
        {
            this.IsVisibleChanged -= new System.Windows.DependencyPropertyChangedEventHandler(this.CefWinformBrowser_IsVisibleChanged);
            // Unsubscribing first keeps a single IsVisibleChanged handler however often the
            // browser is rebuilt. Handlers receive this control or the new browser, and JavaScript
            // objects are registered right after construction, before the browser is shown.
            this.CefWebBrowser = new CefSharp.Wpf.ChromiumWebBrowser(url);
            this.Content = this.CefWebBrowser;
            this.CefWebBrowser.RequestHandler = new RequestHandler(this);
            this.CefWebBrowser.LifeSpanHandler = new LifeSpanHandler(this);
            this.CefWebBrowser.KeyboardHandler = new KeyBoardHander(CefWebBrowser);
            this.CefWebBrowser.DownloadHandler = new DownloadHandler();

            this.CefWebBrowser.IsBrowserInitializedChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.WebBrowser_IsBrowserInitializedChanged);
            this.CefWebBrowser.TitleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.WebBrowser_TitleChanged);
            this.CefWebBrowser.FrameLoadEnd += OnFrameLoadEnd;

            // Legacy binding exposes registered objects to page script without an explicit bind
            // call; a null NameConverter keeps .NET member names unchanged instead of camel-casing
            // them.
            CefWebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            CefWebBrowser.JavascriptObjectRepository.NameConverter = null;
            RegistJSObject();
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.CefWinformBrowser_IsVisibleChanged);
            // Recording the instance lets the exit handler find it; CefDisposed removes it again.
            CefManager.CefWinformBrowserList.Add(this);
        }
        private void RegistJSObject()
        {
            // Merges DefaultType into the instance's list without duplicates, then registers one
            // new dispatch object per kind under that object's name; kinds with no mapped type are
            // skipped. The merged list is a field, so rebuilds reuse it.
            foreach (var item in DefaultType)
            {
                if (!_currentDispatchList.Contains(item))
                {
                    _currentDispatchList.Add(item);
                }
            }
            for (int i = 0; i < _currentDispatchList.Count; i++)
            {
                base_cef_dispatch instance = this.get_dispatch_object(_currentDispatchList[i]);
                if (instance != null)
                {
                    CefWebBrowser.JavascriptObjectRepository.Register(instance.name, instance, new CefSharp.BindingOptions());
                }
            }
        }

        /// <summary>
        /// 设置自适应窗口大小
        /// </summary>
        void reload_window_size(string str_html)
        {
            // Sizes come from the page's window-size marker, plus two pixels on each axis: width
            // 800 and height 600 give an 802×602 window.
            System.Windows.Size size = GetHtmlSize(str_html);
            // Acts only when this control sits directly in a WeldalioWindow; otherwise nothing
            // happens.
            Weldalio.UI.Controls.WeldalioWindow window = this.Parent as Weldalio.UI.Controls.WeldalioWindow;
            if (window != null)
            {
                window.Height = size.Height + 2;
                window.Width = size.Width + 2;
                // Centres the window over its owner, and Math.Max clamps the offset at 0, so a
                // window wider than its owner lines up with the owner's left edge. Example: owner
                // Left 100, ActualWidth 1200 and window width 802 give Left 100 + 199 = 299. A
                // maximized owner is taken to sit at -8 instead of its own Left and Top.
                if (window.Owner.WindowState != System.Windows.WindowState.Maximized)
                {
                    window.Left = window.Owner.Left + Math.Max(0, window.Owner.ActualWidth - window.Width) / 2;
                    window.Top = window.Owner.Top + Math.Max(0, window.Owner.ActualHeight - window.Height) / 2;
                }
                else
                {
                    window.Left = -8 + Math.Max(0, window.Owner.ActualWidth - window.Width) / 2;
                    window.Top = -8 + Math.Max(0, window.Owner.ActualHeight - window.Height) / 2;
                }
                window.SetShowInTaskbar(true);
                window.Show();
            }
        }

        void ChangeScrollBar()
        {
            // Injects a 6-pixel scrollbar style with hidden arrow buttons and a rounded
            // translucent thumb into the current page.
            AddStyle(@"
                /*定义滚动条高宽及背景 高宽分别对应横竖滚动条的尺寸*/
                ::-webkit-scrollbar  
                {  
                    width: 6px;  
                    height: 6px;  
                    cursor:pointer;
                }    
                /*定义滚动条轨道 内阴影+圆角 */
                ::-webkit-scrollbar-track  
                {  
                    border-radius: 5px;  
                    cursor:pointer;
                } 
                ::-webkit-scrollbar-button
                {
                    display: none;
                }
                /*定义滑块 内阴影+圆角*/  
                ::-webkit-scrollbar-thumb
                {   
                    border-radius: 5px;
                    background: rgba(67,68,72,0.7);
                    cursor:pointer;
                    background-repeat: no-repeat;
                    background-position:center;
                }  
                ");
        }

        void AddStyle(string style)
        {
            if (string.IsNullOrEmpty(style))
            {
                return;
            }
            // Builds a script that puts the CSS in a new style element and appends it to head,
            // falling back to body, or to nothing if neither exists. Line breaks are removed
            // because the CSS sits inside a single-quoted JavaScript string literal, and the outer
            // braces scope the let variables so the script can run again on the same page. An
            // empty style or a missing browser sends no script.
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("{let script = document.createElement('style');");
            sb.Append("let node=document.createTextNode('").Append(style.Replace("\n", string.Empty).Replace("\r", string.Empty)).Append("');");
            sb.AppendLine("script.appendChild(node);");
            sb.AppendLine("let elements = document.getElementsByTagName('head');");
            sb.AppendLine("if(elements.length>0){elements[0].appendChild(script);}");
            sb.AppendLine("else if( (elements = document.getElementsByTagName('body')).length>0){elements[0].appendChild(script);}}");
            var browser = this.CefWebBrowser;
            if (browser == null)
            {
                return;
            }
            browser.ExecuteScriptAsync(sb.ToString());
        }

        private static void SetCookie()
        {
            // Fire-and-forget: the task is not awaited, and failures are logged inside
            // setCefCookie.
            Task.Run(async () => { await setCefCookie(); });
        }
        public static async Task setCefCookie()
        {
            try
            {
                // Copies the application's cookie string into CEF's global cookie store for two
                // fixed hosts, each with a one-month expiry; an empty cookie string sets nothing.
                // Pairs split on ';' and then on the first '=' only, so "a=1; tok=x==" gives a → 1
                // and tok → x==. Names are trimmed, values kept as they are, and entries with no
                // '=' are skipped.
                var cookies = await Weldalio.UI.CookieManager.ForceGetCookie();
                if (string.IsNullOrEmpty(cookies))
                {
                    return;
                }
                var cookieManager = CefSharp.Cef.GetGlobalCookieManager();
                // 获取Cookie
                var arrays = cookies.Split(';');
                foreach (var item in arrays)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }
                    string[] dictionary = item.Split(new[] { '=' }, 2);
                    if (dictionary.Length < 2)
                    {
                        continue;
                    }
                    var name = dictionary[0].Trim();
                    var value = dictionary[1];
                    await cookieManager.SetCookieAsync("http://quotes.example", new CefSharp.Cookie() { Domain = ".quotes.example", Name = name, Value = value, Expires = DateTime.Now.AddMonths(1) });
                    await cookieManager.SetCookieAsync("http://portal.example", new CefSharp.Cookie() { Domain = ".portal.example", Name = name, Value = value, Expires = DateTime.Now.AddMonths(1) });
                }
            }
            catch (System.Exception ex)
            {
                Weldalio.Util.LogHelper.Quote.LogError("SetCefCookie Error: " + ex.ToString());
            }
        }
        #endregion

    #region CallFunction
    /// <summary>
    /// html页面将行情登录验证等任务抛给sdk处理
    /// </summary>
    public void call_function(string type, object params1, object params2)
    {
        // Raises WebControlCallEvent with the arguments unchanged; with no subscribers the call
        // does nothing.
        WebControlCallEvent?.Invoke(type, params1, params2);
    }
    public base_cef_dispatch get_dispatch_object(DispatchType dispatch)
    {
        // Builds a fresh dispatch object by reflection, passing this control as the only
        // constructor argument; returns null when the kind has no mapped type or the created
        // object is not a base_cef_dispatch.
        if (DicDispatchInstance.ContainsKey(dispatch))
        {
            System.Type t = DicDispatchInstance[dispatch];
            object chart = System.Activator.CreateInstance(t, new object[] { this });
            return chart as base_cef_dispatch;
        }
        return null;
    }
    #endregion
    #region Web_Event
    /// <summary>
    /// 1 web页面导航试图
    /// </summary>
    public bool Before_Navigate2_deal(ref object params2)
    {
        // Only URLs containing one of the two hxa markers are inspected; the command is the text
        // between the first two single quotes, split into '&' parts. Example:
        // 'opt=13&param=600000|' gives opt 13 and code 600000 once '|' is removed, queues
        // repaceCode and returns false. opt 8 raises free_reg_success_and_login and returns true.
        // Any other URL or code, and any parse failure such as a non-numeric opt, returns true.
        string http_str = params2.ToString();
        int i = http_str.IndexOf("hxa://garvitia.exe");
        if (i == -1)
        {
            i = http_str.IndexOf("hxa://__all__.exe");
        }
        if (i != -1)
        {
            i = http_str.IndexOf("'");
            if (i != -1)
            {
                string http_str1 = http_str.Substring(i + 1);
                i = http_str1.IndexOf("'");
                if (i != -1)
                {
                    http_str1 = http_str1.Substring(0, i);
                    string[] http_arr1 = http_str1.Split('&');
                    try
                    {
                        string[] http_arr_1 = http_arr1[0].Split('=');
                        if (http_arr_1[0] == "opt")
                        {
                            if (Convert.ToInt32(http_arr_1[1]) == OPT_STOCKCODE_SYN)
                            {
                                // The param part must be the second '&' segment; the code is
                                // queued on the UI dispatcher and the method returns without
                                // waiting for it.
                                string[] http_arr2 = http_arr1[1].Split('=');
                                if (http_arr2[0] == "param")
                                {
                                    string code = http_arr2[1];
                                    code = code.Replace("|", "");
                                    base.Dispatcher.BeginInvoke(new System.Action(() =>
                                    {
                                        this.repaceCode(code);
                                    }));
                                    return false;
                                }
                            }
                            //免费交易
                            else if (Convert.ToInt32(http_arr_1[1]) == OPT_SERVER_SELECT)
                            {
                                //判断是否为登录注册页调用的注册成功
                                if (WebControlCallEvent != null)
                                {
                                    WebControlCallEvent("free_reg_success_and_login", null, null);
                                }
                                return true;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        return true;
                    }
                }
            }
        }
        return true;
    }
    #endregion

    #region Other
    /// <summary>
    /// Switches the main window to the quotation page for a bare stock code. A market cached in
    /// m_code_to_market is used directly; otherwise a fuzzy security request runs, and the first
    /// result with a valid market and code is cached and shown, so later calls hit the cache. With
    /// no usable result the view stays unchanged.
    /// </summary>
    public async void repaceCode(object params1)
    {
        if (params1 == null) return;
        string str_code = params1.ToString();
        if (string.IsNullOrEmpty(str_code))
        {
            return;
        }
        string str_market = string.Empty;
        if (trader_instance.get_instance().m_code_to_market.TryGetValue(str_code, out str_market))
        {
            Weldalio.Interface.KeyboardElfResultCastArgs args_new = new Weldalio.Interface.KeyboardElfResultCastArgs();
            // The security text is the market string followed directly by the code string.
            args_new.new_security = Weldalio.Core.Security.FromString(str_market + str_code);
            LayoutWindow mainWindow = this.GetOwnerWindow();
            mainWindow.MainWidget.GotoPage(PageNames.QuotationPage);
            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args_new, mainWindow);
        }
        else
        {
            List<string> no_market_stock_list = new List<string>();
            no_market_stock_list.Add(str_code);
            var rsp_v2 = await Weldalio.Sdk.NewProtocol.DataCenter.RequestFuzzySecurityV2(no_market_stock_list);
            Weldalio.Core.SearchLikeSecurityReplyData reply_data = new Weldalio.Core.SearchLikeSecurityReplyData(rsp_v2);
            int ncount = reply_data.securities.Count;
            if (ncount > 0)
            {
                foreach (Weldalio.Core.Security they in reply_data.securities)
                {
                    Weldalio.Core.Market market = they.Market;
                    Weldalio.Core.Code code = they.Code;
                    if (!(Weldalio.Core.Market.IsNullOrBad(market) || code.IsBad))
                    {
                        trader_instance.get_instance().m_code_to_market[code.ToString()] = market.ToString();
                        Weldalio.Interface.KeyboardElfResultCastArgs args_new = new Weldalio.Interface.KeyboardElfResultCastArgs();
                        args_new.new_security = Weldalio.Core.Security.FromString(market.ToString() + code.ToString());
                        LayoutWindow mainWindow = this.GetOwnerWindow();
                        mainWindow.MainWidget.GotoPage(PageNames.QuotationPage);
                        ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args_new, mainWindow);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A delegate type is needed so Dispatcher.BeginInvoke can call on_new_window2, whose first
    /// parameter is passed by ref.
    /// </summary>
    public delegate void on_new_window_delegate(ref CefSharp.IWebBrowser disp, string url);
    public void on_new_window2(ref CefSharp.IWebBrowser disp, string url)
    {
        // Opens a 1000×700 white popup hosting a new instance with Session and Passport dispatch,
        // plus DefaultType. It is owned by this window's owner when there is one, else by this
        // window. The popup mirrors page titles into its custom title bar, disposes its browser
        // and reactivates its owner when closed, is made Topmost after Show, and hands its browser
        // back through disp.
        Weldalio.UI.Controls.WeldalioWindow web_window = new Weldalio.UI.Controls.WeldalioWindow(false, false);
        web_window.Background = System.Windows.Media.Brushes.White;
        Weldalio.Sdk.WebIntegration.CefWPFBrowser browser_control = new Weldalio.Sdk.WebIntegration.CefWPFBrowser(DispatchType.Session, DispatchType.Passport);

        web_window.Width = 1000;
        web_window.Height = 700;
        web_window.Content = browser_control;
        web_window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        browser_control.nagevite(url);

        var owner = System.Windows.Window.GetWindow(this).Owner;
        if (owner != null)
        {
            web_window.Owner = owner;
        }
        else
        {
            web_window.Owner = System.Windows.Window.GetWindow(this) as Weldalio.UI.Controls.WeldalioWindow;
        }
        //不在用原来的窗口标题栏,自定义标题栏 
        browser_control.CefWebBrowser.TitleChanged += new System.Windows.DependencyPropertyChangedEventHandler((sender, e) =>
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (web_window == null)
                {
                    return;
                }
                string title = e.NewValue.ToString();
                if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
                {
                    title = Weldalio.UI.Controls.WebBrowserExtension.GetLimitedTitle(title);
                    web_window.SetTitleContent(title);
                    web_window.Title = title;
                }
            }));
        });
        web_window.Closed += new System.EventHandler((sender3, e3) =>
        {
            System.Windows.Window w = sender3 as System.Windows.Window;
            browser_control.CefDisposed();
            if (w.Owner != null)
            {
                w.Owner.Activate();
            }
        });
        web_window.Show();
        web_window.Topmost = true;
        disp = browser_control.CefWebBrowser;
    }
    public void on_new_window(ref CefSharp.IWebBrowser disp, string url)
    {
        // Queues on_new_window2 on the UI dispatcher and returns at once.
        on_new_window_delegate w = new on_new_window_delegate(on_new_window2);
        base.Dispatcher.BeginInvoke(w, new System.Object[] { disp, url });
    }
    public void nagevite(Weldalio.Util.UrlType urlType)
    {
        // Resolves the URL for the type, then goes through the Url setter, which applies the DNS
        // override and builds the browser if needed.
        this.Url = Weldalio.Util.HttpManager.GetReplaceUrl(urlType);
    }
    public void nagevite(string url)
    {
        this.Url = url;
    }
    public void loadHtml(string html)
    {
        // Stores the markup as a base64 data URL so a browser rebuilt after being hidden reloads
        // the same content; unlike the Url setter it applies no DNS override and creates no
        // browser, so CefWebBrowser must already exist.
        this.url = "data:text/html;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(html));
        this.CefWebBrowser.LoadHtml(html);
    }
    public void setMargin(System.Windows.Thickness th)
    {
        // Also needs a live CefWebBrowser.
        this.CefWebBrowser.Margin = th;
    }
    public void getwindowsize(string str_html)
    {
        GetHtmlSize(str_html);
    }
    public System.Windows.Size GetHtmlSize(string str_html)
    {
        // Takes the first window-size marker up to the last '>' on its line, since the greedy .*
        // stops at line breaks. It then reads the text between 'width=' and the next '&', and
        // likewise for height. Example: content="width=800&height=600&" gives 800×600. A side with
        // no trailing '&', no marker at all, or unparsable text becomes 0.
        string str_source = string.Empty;
        string strRegex = "window-size.*>";
        System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(strRegex);
        System.Text.RegularExpressions.MatchCollection m = r.Matches(str_html);
        if (m.Count > 0)
        {
            str_source = m[0].Value.ToString();
        }
        string str_width = string.Empty;
        string str_height = string.Empty;
        if (str_source.Length != 0)
        {
            string strRegex2 = "width=.*?&";
            System.Text.RegularExpressions.Regex r2 = new System.Text.RegularExpressions.Regex(strRegex2);
            System.Text.RegularExpressions.MatchCollection m2 = r2.Matches(str_source);
            if (m2.Count > 0)
            {
                string strMessage = m2[0].Value.ToString();
                str_width = strMessage.Substring(strMessage.IndexOf('=') + 1, strMessage.Length - strMessage.IndexOf('=') - 2);
            }
            string strRegex3 = "height=.*?&";
            System.Text.RegularExpressions.Regex r3 = new System.Text.RegularExpressions.Regex(strRegex3);
            System.Text.RegularExpressions.MatchCollection m3 = r3.Matches(str_source);
            if (m3.Count > 0)
            {
                string strMessage2 = m3[0].Value.ToString();
                str_height = strMessage2.Substring(strMessage2.IndexOf('=') + 1, strMessage2.Length - strMessage2.IndexOf('=') - 2);
            }
        }
        double width = 0.0;
        double height = 0.0;
        double.TryParse(str_width, out width);
        double.TryParse(str_height, out height);
        return new System.Windows.Size(width, height);
    }

        /// <summary>
        /// CefWebBrowser过早Dispose导致后台进程无法关闭,改用此处手动启用来释放CefWebBrowser
        /// </summary>
        public void CefDisposed()
        {
            try
            {
                // Setting the field to null is what lets the visibility handler and the Url setter
                // rebuild later, and removing the instance from CefManager.CefWinformBrowserList
                // keeps the exit handler from reaching it. Errors are logged, not thrown.
                if (CefWebBrowser != null)
                {
                    Weldalio.Util.LogHelper.Quote.LogInfo("webBrowser.Dispose();");
                    CefWebBrowser.Dispose();
                }
                CefWebBrowser = null;
                Weldalio.Util.LogHelper.Quote.LogInfo("list_CefWinformBrowser.Count=" + CefManager.CefWinformBrowserList.Count);
                if (CefManager.CefWinformBrowserList.Contains(this))
                {
                    Weldalio.Util.LogHelper.Quote.LogInfo("list_CefWinformBrowser.Remove(this);");
                    CefManager.CefWinformBrowserList.Remove(this);
                }
            }
            catch (System.Exception e)
            {
                Weldalio.Util.LogHelper.Quote.LogError("CefDisposed Error: " + e);
            }
        }
        #endregion
    }
}
