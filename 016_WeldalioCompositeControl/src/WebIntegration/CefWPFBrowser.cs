/*
 * Hosts a Chromium page inside a WPF UserControl, using either the HwndHost-based CefSharp browser
 * or the WPF-rendered one depending on whether a marker file exists under the users folder; every
 * member branches on UseHwnd to reach whichever of the two browser fields is live. The static
 * constructor initializes CEF and pushes login cookies, and each instance builds its browser in
 * InitBrowser, attaches handlers and registers dispatch objects that page scripts call back into.
 * Hiding the control starts a timer that disposes the browser, and showing it again rebuilds it
 * from the stored url. Special navigation URLs can jump to a quotation page, and new-window
 * requests open a separate window with its own CefWPFBrowser.
 */
using CefSharp;
using CefSharp.JavascriptBinding;
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Interface;
using HwndHost = CefSharp.Wpf.HwndHost;
using System.Timers;
using System.IO;
using Weldalio.UI;
using System.Text.RegularExpressions;
using System.Threading;
using Weldalio.Core;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class CefWPFBrowser : UserControl, INewThemeColorChangedInterface, IBrowserNavigationHost
    {
        /// <summary>
        /// Top bar showing the current address with an open-in-default-browser button; InitBrowser
        /// recreates it on every call, so it always belongs to the current browser instance.
        /// </summary>
        private Border _tipBorder;

        /// <summary>
        /// Read only by HandleThemeColorChanged: when true, a theme change reloads the page.
        /// </summary>
        public bool isNeedThemeColorChangedReload = false;

        /// <summary>
        /// Operation codes compared against the number in the opt= parameter that
        /// Before_Navigate2_deal extracts from special navigation URLs.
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
        /// Live browser when UseHwnd is false; set to null by CefDisposed, so callers re-check it
        /// before use.
        /// </summary>
        public ChromiumWebBrowser? CefWebBrowser = null;
        /// <summary>
        /// Live browser when UseHwnd is true; the other field stays unused in that mode.
        /// </summary>
        public HwndHost.ChromiumWebBrowser? CefWebBrowserHwnd = null;

        /// <summary>
        /// Created when the control becomes hidden and cleared when it becomes visible again or
        /// fires; its presence tells CefWinformBrowser_IsVisibleChanged that the browser has not
        /// yet been disposed.
        /// </summary>
        private System.Timers.Timer _disposeTimer;
        /// <summary>
        /// Milliseconds the control may stay hidden before its browser is disposed: 60000 ms is one
        /// minute.
        /// </summary>
        private static readonly double DISPOSETIME = 60000;
        /// <summary>
        /// One-shot flag: when set, the next title change reads the page source and resizes the
        /// host window from its window-size marker, then clears the flag.
        /// </summary>
        public bool isSetWebSize = false;

        public object user_data = null; //为了存储某次请求的上下文数据

        private WeldalioWindow _parentWindow;

        #region 动态注册 首页pageLesson Datacontext 背景色变化的时候 也得更新 页面 所以通过动态加载 绑定事件来完成
        /// <summary>
        /// Invoked at the end of RegistJSObject; because the constructor already runs InitBrowser,
        /// a handler assigned after construction only runs on later re-initializations.
        /// </summary>
        public Action RegisterExtraDispatchEvent;
        #endregion

        #region 调用JS函数
        public delegate void delegate_web_control_call(string type, object params1, object params2);
        public event delegate_web_control_call WebControlCallEvent;
        #endregion

        /// <summary>
        /// Re-checks the marker file on every access, so the choice between the two browser
        /// variants is made by the file's presence at the moment of each call.
        /// </summary>
        public static bool UseHwnd => File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"users\cefhwnd.txt");

        private string url= string.Empty;
        public string Url
        {
            get { return url; }
            set
            {
                // The assigned address first passes through the DNS manager, which may return a
                // rewritten URL; the stored url is what later re-initializations reload.
                url = DnsManager.Instance.GetSDKOverrideURL(value);

                if (UseHwnd)
                {
                    // A disposed or never-created browser is rebuilt blank first, so the Load
                    // below has a target.
                    if (CefWebBrowserHwnd == null || CefWebBrowserHwnd.IsDisposed)
                    {
                        this.InitBrowser("about:blank");
                    }

                    // An Hwnd browser that is not initialized yet is not loaded here; its
                    // IsBrowserInitializedChanged handler loads the stored url once initialization
                    // finishes and no Address is set.
                    if (CefWebBrowserHwnd.IsBrowserInitialized)
                    {
                        CefWebBrowserHwnd.Load(url);
                    }
                }
                else
                {
                    if (CefWebBrowser == null || CefWebBrowser.IsDisposed)
                    {
                        this.InitBrowser("about:blank");
                    }
                    // Null-conditional because InitBrowser can leave the field unset if
                    // construction threw.
                    CefWebBrowser?.Load(url);
                }
            }
        }

        /// <summary>
        /// 皮肤切换时cef页面的含皮肤信息的url.
        /// </summary>
        public string ColorProfileName { get; set; }

        /// <summary>
        /// 获取或者更改该cef浏览器窗口的ParentWindow.
        /// </summary>
        public WeldalioWindow ParentWindow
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
        /// Maps each dispatch kind to the class instantiated by get_dispatch_object; every listed
        /// class is created through a constructor that takes this browser control.
        /// </summary>
        static Dictionary<DispatchType, Type> DicDispatchInstance = new Dictionary<DispatchType, Type>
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
            {DispatchType.Cache, typeof(cache_cef_dispatch)},
            {DispatchType.fileReader, typeof(fileReader_cef_dispatch)},
            {DispatchType.fileWriter, typeof(fileWriter_cef_dispatch)},
        };

        /// <summary>
        /// Dispatch kinds to register for this instance: the constructor arguments, later extended
        /// with DefaultType in RegistJSObject.
        /// </summary>
        private List<DispatchType> _currentDispatchList = new List<DispatchType>();

        /// <summary>
        /// Dispatch kinds every instance registers in addition to those passed to the constructor.
        /// </summary>
        public static DispatchType[] DefaultType { get; private set; } = new DispatchType[]
        {
            DispatchType.WeldalioCef,
            DispatchType.Quote,
            DispatchType.Util,
            DispatchType.CefExternal,
            DispatchType.external,
            DispatchType.Passport,
        };

        /// <summary>
        /// True when the global CEF cookies may be stale; the cookie-updated event sets it, and the
        /// next instance constructed while logged in pushes cookies again and clears it.
        /// </summary>
        public static bool NeedResetCookie = true;

        /// <summary>
        /// Runs once before the first instance: pushes cookies in the background, configures and
        /// initializes CEF, and subscribes to application exit and cookie updates. Any failure is
        /// only logged, so the type still loads.
        /// </summary>
        static CefWPFBrowser()
        {
            try
            {
                // Cookie upload is fire-and-forget on the thread pool, so it may finish after CEF
                // initializes.
                SetCookie();
                // Logged in already means the cookies just pushed are current; otherwise the first
                // instance after login pushes them again.
                if (NewProtocol.DataCenter.IsLogined())
                {
                    NeedResetCookie = false;
                }

                string baseDir = AppDomain.CurrentDomain.BaseDirectory;

                CefSettings set = new CefSettings();

                CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
                double dpiScale = OS.dpi_scale;
                // Renders pages at the operating system's DPI scale, passed as a command-line
                // switch to Chromium.
                set.CefCommandLineArgs.Add("force-device-scale-factor", dpiScale.ToString());
                // An optional marker file under the users folder turns GPU acceleration off.
                if (File.Exists(baseDir + @"\users\cefDisGPU.txt"))
                {
                    set.CefCommandLineArgs.Add("disable-gpu", "1");
                    LogHelper.Quote.LogInfo("Cef GPU Close");
                }

                set.CachePath = AppDomain.CurrentDomain.BaseDirectory + @"\CefSharp\cache";

                set.BrowserSubprocessPath = baseDir + @"\CefSharp.BrowserSubprocess.exe";
                // The second argument is false, so CefSharp does not install its default
                // dependency check; settings must be complete before this call because CEF reads
                // them only once.
                CefSharp.Cef.Initialize(set, false);
                // High-DPI support is opt-in through another marker file and is enabled after
                // initialization.
                if (File.Exists(baseDir + @"\users\cefHighDPI.txt"))
                {
                    CefSharp.Cef.EnableHighDPISupport();
                    LogHelper.Quote.LogInfo("Cef High Dpi Open");
                }

                CefSharpSettings.ShutdownOnExit = true;

                // Closes all open browsers when the WinForms application exits; see
                // Application_ApplicationExit.
                System.Windows.Forms.Application.ApplicationExit += Application_ApplicationExit;

                Weldalio.Sdk.CookieManager.CookieUpdated += CookieManager_CookieUpdated;
            }
            catch (System.Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Takes the extra dispatch kinds to register; DefaultType is always added. Cookies are
        /// re-pushed only when logged in and the shared flag says they are stale, and the flag is
        /// cleared before the push so concurrent constructions do not repeat it.
        /// </summary>
        public CefWPFBrowser(params DispatchType[] list)
        {
            try
            {
                if (NewProtocol.DataCenter.IsLogined())
                {
                    if (NeedResetCookie)
                    {
                        NeedResetCookie = false;
                        SetCookie();
                    }
                }

                _currentDispatchList = list.ToList();

                InitBrowser();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Hidden: arms a one-shot timer that disposes the browser after DISPOSETIME. Shown again
        /// before it fires: the timer is cancelled and the browser kept. Shown with no timer
        /// pending and the browser already disposed: the browser is rebuilt from the stored url.
        /// </summary>
        private void CefWinformBrowser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == false)
            {
                // A new timer replaces any earlier reference; DisposeTimer_Elapsed ignores timers
                // that are no longer the current one.
                _disposeTimer = new System.Timers.Timer(DISPOSETIME);
                _disposeTimer.Start();
                _disposeTimer.Elapsed += DisposeTimer_Elapsed;
            }
            else
            {
                if (_disposeTimer != null)
                {
                    _disposeTimer.Stop();
                    _disposeTimer.Dispose();
                    _disposeTimer = null;
                }
                else
                {
                    if ((!UseHwnd && (CefWebBrowser == null || CefWebBrowser.IsDisposed)) || (UseHwnd && (CefWebBrowserHwnd == null || CefWebBrowserHwnd.IsDisposed)))
                    {
                        this.InitBrowser(url); //其它的情况就要重新初始化
                    }
                }
            }
        }

        /// <summary>
        /// Timer callbacks arrive on a thread-pool thread, so the work is marshalled to the UI
        /// dispatcher before touching the browser.
        /// </summary>
        private void DisposeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A timer that was cancelled or replaced while this callback was queued must not
                // dispose a browser that is visible again.
                if (!ReferenceEquals(_disposeTimer, sender))
                {
                    return;
                }
                _disposeTimer.Stop();
                _disposeTimer.Dispose();
                _disposeTimer = null;

                CefDisposed();  //释放cef
            }));
        }

        /// <summary>
        /// Opens Chromium developer tools once the WPF-rendered browser has initialized, if the
        /// console option is on.
        /// </summary>
        private void WebBrowser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var browser = sender as ChromiumWebBrowser;
            if (browser != null && browser.IsBrowserInitialized)
            {
                if (Helpers.IsOpenCefConsole)
                {
                    CefWebBrowser.GetBrowser().ShowDevTools();
                }
            }
        }

        /// <summary>
        /// Same developer-tools step for the Hwnd browser, plus loading the stored url when the Url
        /// setter ran before initialization finished.
        /// </summary>
        private void CefWebBrowserHwnd_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            var browser = sender as HwndHost.ChromiumWebBrowser;
            if (browser != null && browser.IsBrowserInitialized)
            {
                if (Helpers.IsOpenCefConsole)
                {
                    CefWebBrowserHwnd.GetBrowser().ShowDevTools();
                }
            }

            if (browser != null && browser.IsBrowserInitialized)
            {
                // A null Address means nothing has been loaded yet, so the deferred url from the
                // Url setter is loaded here.
                if(CefWebBrowserHwnd.Address == null)
                {
                    CefWebBrowserHwnd.Load(url);
                }
            }
        }
        
        /// <summary>
        /// Title changes serve two jobs: a pending isSetWebSize request resizes the host window
        /// from the page source, and every change copies the shortened title onto ParentWindow.
        /// </summary>
        private void WebBrowser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (isSetWebSize)
            {
                isSetWebSize = false;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (UseHwnd)
                    {
                        // GetSourceAsync completes off the UI thread, so the resize is invoked
                        // back on the dispatcher.
                        CefWebBrowserHwnd.GetSourceAsync().ContinueWith(taskHtml =>
                        {
                            var html = taskHtml.Result;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                reload_window_size(html);
                            }));
                        });

                    }
                    else
                    {
                        CefWebBrowser.GetSourceAsync().ContinueWith(taskHtml =>
                        {
                            var html = taskHtml.Result;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                reload_window_size(html);
                            }));
                        });
                    }
                }));
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Browsers without an assigned ParentWindow, such as those in new-window
                    // popups that set their own title, skip this step.
                    if (_parentWindow is null)
                    {
                        return;
                    }
                    var limtitle = string.Empty;
                    // Only non-empty titles are applied, and only after the parent window is
                    // loaded; GetLimitedTitle shortens the text before it is shown in both the
                    // custom title area and Window.Title.
                    if (!string.IsNullOrEmpty(e.NewValue.ToString()) && _parentWindow.IsLoaded == true)
                    {
                        limtitle = e.NewValue.ToString().GetLimitedTitle();

                        _parentWindow.SetTitleContent(limtitle);
                        _parentWindow.Title = limtitle;
                    }
                }
                catch (Exception err)
                {
                    APMLogger.AddQuoteExceptionAndLocal(err, "WebBrowser_TitleChanged.CefWPFBrowser", "");
                }
            }));
        }

        /// <summary>
        /// Injects the custom scrollbar style after each main-frame load; subframe loads and frames
        /// that are no longer valid are skipped.
        /// </summary>
        private void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (!e.Frame.IsValid)
                return;

            if (e.Frame.IsMain)
            {
                ChangeScrollBar();
            }
        }

        /// <summary>
        /// For every tracked instance, force-closes the live browser variant if it has initialized,
        /// logging each step; an exception stops the loop and is logged.
        /// </summary>
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            try
            {
                LogHelper.Quote.LogInfo($"Application_ApplicationExit Start Count:{CefManager.CefWinformBrowserList.Count.ToString()}");
                if (CefManager.CefWinformBrowserList.Count != 0)
                {
                    foreach (var webBrowser in CefManager.CefWinformBrowserList)
                    {
                        if (UseHwnd)
                        {
                            LogHelper.Quote.LogInfo($"Application_ApplicationExit webBrowser==null:{(webBrowser.CefWebBrowserHwnd == null).ToString()} IsBrowserInitialized{webBrowser.CefWebBrowserHwnd?.IsBrowserInitialized.ToString()}");
                            if (webBrowser.CefWebBrowserHwnd != null && webBrowser.CefWebBrowserHwnd.IsBrowserInitialized)
                            {
                                webBrowser.CefWebBrowserHwnd.GetBrowser().CloseBrowser(true);
                                LogHelper.Quote.LogInfo($"CloseBrowser(true)");
                            }
                        }
                        else
                        {
                            LogHelper.Quote.LogInfo($"Application_ApplicationExit webBrowser==null:{(webBrowser.CefWebBrowser == null).ToString()} IsBrowserInitialized{webBrowser.CefWebBrowser?.IsBrowserInitialized.ToString()}");
                            if (webBrowser.CefWebBrowser != null && webBrowser.CefWebBrowser.IsBrowserInitialized)
                            {
                                webBrowser.CefWebBrowser.GetBrowser().CloseBrowser(true);
                                LogHelper.Quote.LogInfo($"CloseBrowser(true)");
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"Application Exit Cefwinform Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Reload picks up the new color profile only because the page's relative resource paths
        /// depend on it, so pages without this flag are left as they are.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            //底部cef区域不会随着皮肤的切换而切换，故需要做如下处理以做到color切换的时候js/css/img的相对路径可以切换.
            if (isNeedThemeColorChangedReload)
            {
                if (UseHwnd)
                {
                    CefWebBrowserHwnd.Reload();
                }
                else
                {
                    CefWebBrowser.Reload();
                }
            }
        }

        /// <summary>
        /// Marks cookies stale so the next instance constructed while logged in pushes them to CEF
        /// again.
        /// </summary>
        private static void CookieManager_CookieUpdated()
        {
            NeedResetCookie = true;
        }

        /// <summary>
        /// 创建浏览器控件并挂载处理器和JS对象
        /// </summary>
        /// <param name="url">初始加载地址</param>
        private void InitBrowser(string url = "about:blank")
        {
            // Unsubscribed first so repeated calls from the Url setter or a visibility rebuild
            // never leave more than one visibility handler attached.
            this.IsVisibleChanged -= CefWinformBrowser_IsVisibleChanged;

            // The content is replaced with a fresh panel, dropping the previous browser and tip
            // bar from the visual tree; LastChildFill lets the browser, added last, take the space
            // below the tip bar.
            var rootPanel = new DockPanel { LastChildFill = true };
            this.Content = rootPanel;

            if (UseHwnd)
            {
                CefWebBrowserHwnd = new HwndHost.ChromiumWebBrowser(url);
                // Must run after the browser field is assigned, because the tip bar binds its
                // address text to that browser.
                InitThirdPageTip();
                DockPanel.SetDock(CefWebBrowserHwnd, Dock.Top);
                DockPanel.SetDock(_tipBorder, Dock.Top);
                rootPanel.Children.Add(_tipBorder);
                rootPanel.Children.Add(CefWebBrowserHwnd);

                CefWebBrowserHwnd.RequestHandler = new RequestHandler(this);
                CefWebBrowserHwnd.LifeSpanHandler = new LifeSpanHandler(this);
                CefWebBrowserHwnd.KeyboardHandler = new KeyBoardHander(CefWebBrowserHwnd);
                CefWebBrowserHwnd.DownloadHandler = new DownloadHandler();
                CefWebBrowserHwnd.IsBrowserInitializedChanged += CefWebBrowserHwnd_IsBrowserInitializedChanged;
                CefWebBrowserHwnd.TitleChanged += WebBrowser_TitleChanged;
                CefWebBrowserHwnd.FrameLoadEnd += OnFrameLoadEnd;
                // Legacy binding makes registered objects available to page script without an
                // explicit bind call, and a null name converter keeps the .NET member names
                // exactly as declared.
                CefWebBrowserHwnd.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
                CefWebBrowserHwnd.JavascriptObjectRepository.NameConverter = null;
            }
            else
            {
                CefWebBrowser = new ChromiumWebBrowser(url);
                InitThirdPageTip();
                DockPanel.SetDock(CefWebBrowser, Dock.Top);
                DockPanel.SetDock(_tipBorder, Dock.Top);
                rootPanel.Children.Add(_tipBorder);
                rootPanel.Children.Add(CefWebBrowser);

                CefWebBrowser.RequestHandler = new RequestHandler(this);
                CefWebBrowser.LifeSpanHandler = new LifeSpanHandler(this);
                CefWebBrowser.KeyboardHandler = new KeyBoardHander(CefWebBrowser);
                CefWebBrowser.DownloadHandler = new DownloadHandler();
                CefWebBrowser.IsBrowserInitializedChanged += WebBrowser_IsBrowserInitializedChanged;
                CefWebBrowser.TitleChanged += WebBrowser_TitleChanged;
                CefWebBrowser.FrameLoadEnd += OnFrameLoadEnd;
                CefWebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
                CefWebBrowser.JavascriptObjectRepository.NameConverter = null;
            }

            // Registration happens after the handlers are attached and before the control is
            // tracked in CefManager's list, which Application_ApplicationExit and CefDisposed use.
            RegistJSObject();
            this.IsVisibleChanged += CefWinformBrowser_IsVisibleChanged;
            CefManager.CefWinformBrowserList.Add(this);
        }

        /// <summary>
        /// 第三方页面顶部提示栏：显示原网址并可在默认浏览器中打开
        /// </summary>
        private void InitThirdPageTip()
        {
            var brushConverter = new BrushConverter();

            // Starts collapsed; SetThridPageTipVisiable shows it for third-party pages.
            _tipBorder = new Border
            {
                VerticalAlignment = VerticalAlignment.Top,
                Height = 30,
                Background = (Brush)brushConverter.ConvertFrom("#F5F5F5"),
                Visibility = Visibility.Collapsed
            };

            var tipGrid = new Grid();
            tipGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            tipGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            tipGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var labelText = new TextBlock
            {
                Text = "原网址链接：",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 8, 0, 8)
            };
            Grid.SetColumn(labelText, 0);
            tipGrid.Children.Add(labelText);

            var addressText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // One-way binding to the browser's Address keeps the displayed link current on every
            // navigation, with long addresses trimmed by an ellipsis.
            var addressBinding = new Binding("Address")
            {
                Source = UseHwnd ? (object)CefWebBrowserHwnd : CefWebBrowser,
                Mode = BindingMode.OneWay
            };
            addressText.SetBinding(TextBlock.TextProperty, addressBinding);
            Grid.SetColumn(addressText, 1);
            tipGrid.Children.Add(addressText);

            var openButton = new Button
            {
                Content = "在默认浏览器中打开",
                VerticalAlignment = VerticalAlignment.Center,
                Cursor = Cursors.Hand,
                Margin = new Thickness(0, 0, 4, 0),
                Background = (Brush)brushConverter.ConvertFrom("#EBEBEB")
            };
            openButton.Click += OpenButton_Click;
            Grid.SetColumn(openButton, 2);
            tipGrid.Children.Add(openButton);

            _tipBorder.Child = tipGrid;
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the current page externally; nothing happens while the browser has no address
            // yet.
            string address = UseHwnd ? CefWebBrowserHwnd.Address : CefWebBrowser.Address;
            if (!string.IsNullOrEmpty(address))
            {
                ExplorerHelper.OpenHttp(address);
            }
        }

        /// <summary>
        /// 注册默认及指定的JS交互对象
        /// </summary>
        private void RegistJSObject()
        {
            // Merges DefaultType into the list without duplicates, so a list of Session and
            // Passport becomes seven kinds: those two plus the five defaults not already present;
            // a rebuild finds them all present and adds nothing.
            foreach (var type in DefaultType)
            {
                if (!_currentDispatchList.Contains(type))
                {
                    _currentDispatchList.Add(type);
                }
            }

            foreach (var type in _currentDispatchList)
            {
                // Kinds with no mapping return null and are skipped; each registered object is
                // exposed to script under its own name property.
                var dispatch = get_dispatch_object(type);
                if (dispatch == null)
                {
                    continue;
                }

                if (UseHwnd)
                {
                    CefWebBrowserHwnd.JavascriptObjectRepository.Register(dispatch.name, dispatch, new BindingOptions());
                }
                else
                {
                    CefWebBrowser.JavascriptObjectRepository.Register(dispatch.name, dispatch, new BindingOptions());
                }
            }

            // Runs after the built-in objects so extra registrations can depend on them.
            RegisterExtraDispatchEvent?.Invoke();
        }

        /// <summary>
        /// 根据页面中的window-size调整所在窗口大小并居中显示
        /// </summary>
        /// <param name="str_html"></param>
        private void reload_window_size(string str_html)
        {
            // Reads the window-size marker from the page source; for width=400 and height=300 the
            // host window becomes 402 by 302.
            Size htmlSize = GetHtmlSize(str_html);
            // Only works when this control is the direct content of a WeldalioWindow; otherwise
            // nothing is resized or shown.
            var hostWindow = this.Parent as WeldalioWindow;
            if (hostWindow == null)
            {
                return;
            }

            hostWindow.Height = htmlSize.Height + 2;
            hostWindow.Width = htmlSize.Width + 2;

            var owner = hostWindow.Owner;
            // Centers on the owner: an owner 1200 wide at Left 100 and a 402-wide window give Left
            // = 100 + 798 / 2 = 499. Math.Max keeps the offset at zero when the window is larger
            // than the owner.
            if (owner.WindowState != WindowState.Maximized)
            {
                hostWindow.Left = owner.Left + Math.Max(0, owner.ActualWidth - hostWindow.Width) / 2;
                hostWindow.Top = owner.Top + Math.Max(0, owner.ActualHeight - hostWindow.Height) / 2;
            }
            else
            {
                // For a maximized owner the fixed -8 origin is used instead of the owner's Left
                // and Top.
                hostWindow.Left = -8 + Math.Max(0, owner.ActualWidth - hostWindow.Width) / 2;
                hostWindow.Top = -8 + Math.Max(0, owner.ActualHeight - hostWindow.Height) / 2;
            }

            hostWindow.SetShowInTaskbar(true);
            hostWindow.Show();
        }

        private void ChangeScrollBar()
        {
            // Styles all WebKit scrollbars: 6 px wide and high, rounded semi-transparent thumbs,
            // no arrow buttons.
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

        /// <summary>
        /// 向页面注入样式
        /// </summary>
        /// <param name="style"></param>
        private void AddStyle(string style)
        {
            if (string.IsNullOrEmpty(style))
            {
                return;
            }

            // The CSS is placed inside a single-quoted JavaScript string, so newlines are stripped
            // first; the outer braces make the let declarations block-scoped so repeated
            // injections into one page do not collide.
            var script = new StringBuilder();
            script.AppendLine("{let script = document.createElement('style');");
            script.Append("let node=document.createTextNode('").Append(style.Replace("\n", string.Empty).Replace("\r", string.Empty)).Append("');");
            script.AppendLine("script.appendChild(node);");
            script.AppendLine("let elements = document.getElementsByTagName('head');");
            // Appends to head when present, else to body; a document with neither gets no style.
            script.AppendLine("if(elements.length>0){elements[0].appendChild(script);}");
            script.AppendLine("else if( (elements = document.getElementsByTagName('body')).length>0){elements[0].appendChild(script);}}");

            // ExecuteScriptAsync does not wait for the script, and a disposed browser makes this a
            // no-op through the null checks.
            if (UseHwnd)
            {
                CefWebBrowserHwnd?.ExecuteScriptAsync(script.ToString());
            }
            else
            {
                CefWebBrowser?.ExecuteScriptAsync(script.ToString());
            }
        }
    }
    /// <summary>
    /// 
    /// </summary>
    public partial class CefWPFBrowser
    {
        #region public member
        /// <summary>
        /// 绽放函数使用的委托
        /// </summary>
        /// <param name="disp">当前打开新窗口的网页对象</param>
        public delegate void on_new_window_delegate(ref IWebBrowser disp, string url);

        /// <summary>
        /// Fetches the cookie string and sets each pair on the global CEF cookie manager for two
        /// fixed domains, expiring one month from now. An empty string does nothing, and any error
        /// is logged rather than thrown.
        /// </summary>
        public static async Task setCefCookie()
        {
            try
            {
                string cookies = await Weldalio.Sdk.CookieManager.ForceGetCookie();
                if (string.IsNullOrEmpty(cookies))
                {
                    return;
                }
                ICookieManager cookieManager = CefSharp.Cef.GetGlobalCookieManager();
                var cookieArr = cookies.Split(';');
                foreach (string cookie in cookieArr)
                {
                    if (!String.IsNullOrEmpty(cookie))
                    {
                        // Splits on the first '=' only: "a=1; b=x=y" gives the pairs ("a", "1")
                        // and ("b", "x=y"). Names are trimmed, values kept as they are, and a
                        // piece without '=' gets an empty value.
                        var strs = cookie.Split(new[] { '=' }, 2);
                        string key = strs[0].Trim();
                        string value = strs.Length > 1 ? strs[1] : string.Empty;
                        await cookieManager.SetCookieAsync("http://portal.example", new CefSharp.Cookie()
                        {
                            Domain = ".portal.example",
                            Name = key,
                            Value = value,
                            Expires = DateTime.Now.AddMonths(1)
                        });

                        await cookieManager.SetCookieAsync("http://partner.example", new CefSharp.Cookie()
                        {
                            Domain = ".partner.example",
                            Name = key,
                            Value = value,
                            Expires = DateTime.Now.AddMonths(1)
                        });
                    }
                }

            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("SetCefCookie Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper so the static and instance constructors never block on the
        /// cookie fetch.
        /// </summary>
        public static void SetCookie()
        {
            _ = System.Threading.Tasks.Task.Run(async () =>
              {
                  await setCefCookie();
              });
        }

        /// <summary>
        /// 调用相关函数 这里主要是通知给实际面板 需要根据类型调用不同函数 （用来通知handler收到请求 然后做不同响应）
        /// </summary>
        /// <param name="type"></param>
        /// <param name="params1"></param>
        /// <param name="params2"></param>
        public void call_function(string type, object params1, object params2)
        {
            // Forwards page requests to whichever panel subscribed; with no subscriber the call is
            // dropped.
            if (WebControlCallEvent != null)
                WebControlCallEvent(type, params1, params2);
        }

        /// <summary>
        /// 外部设置提醒状态背景
        /// </summary>
        /// <param name="isShow">true显示，否则隐藏</param>
        public void SetThridPageTipVisiable(bool isShow)
        {
            // _tipBorder exists from the constructor onward because InitBrowser always creates it.
            this._tipBorder.Visibility = isShow?Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 创建一个标识符对应的dispatch类
        /// </summary>
        /// <param name="dispatch"></param>
        /// <returns></returns>
        public base_cef_dispatch get_dispatch_object(DispatchType dispatch)
        {
            if (DicDispatchInstance.ContainsKey(dispatch))
            {
                // Creates a new instance on each call, passing this control to the dispatch class
                // constructor.
                return Activator.CreateInstance(DicDispatchInstance[dispatch], this) as base_cef_dispatch;
            }
            return null;
        }


        /// <summary>
        /// 处理加载地址
        /// </summary>
        /// <param name="params2"></param>
        public bool Before_Navigate2_deal(ref Object params2)
        {
            // Returns true to let navigation continue and false when the URL was consumed here.
            // Only URLs containing one of the two special prefixes are parsed; the text between
            // the first pair of single quotes is split on '&'.
            string code;
            string url = params2.ToString();
            int pos = url.IndexOf("hxa://garvitia.exe");
            if (-1 == pos)
            {
                pos = url.IndexOf("hxa://__all__.exe");
            }
            if (-1 != pos)
            {
                pos = url.IndexOf("'");
                if (-1 != pos)
                {
                    string substr = url.Substring(pos + 1);
                    pos = substr.IndexOf("'");
                    if (-1 != pos)
                    {
                        substr = substr.Substring(0, pos);
                        string[] param = substr.Split('&');
                        try
                        {
                            // Example: a quoted part "opt=13&param=123456|" yields opt 13, so the
                            // code becomes "123456" after '|' is removed and is opened
                            // asynchronously on the dispatcher.
                            string[] opt = param[0].Split('=');
                            if ("opt" == opt[0])
                            {
                                if (OPT_STOCKCODE_SYN == Convert.ToInt32(opt[1]))
                                {
                                    string[] srcParam = param[1].Split('=');
                                    if ("param" == srcParam[0])
                                    {
                                        code = srcParam[1];
                                        code = code.Replace("|", "");
                                        this.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            repaceCode(code);
                                        }));
                                        return false;
                                    }
                                }
                                else if (OPT_SERVER_SELECT == Convert.ToInt32(opt[1]))//注册成功 调用登录
                                {
                                    call_function("free_reg_success_and_login", null, null);
                                    return true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            return true;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 代码处理
        /// </summary>
        /// <param name="params1"></param>
        public async void repaceCode(object params1)
        {
            if (params1 is null)
            {
                return;
            }
            string code = params1.ToString();
            if (string.IsNullOrEmpty(code))
            {
                return;
            }
            string strMarket = string.Empty;
            // Market prefix plus code forms the security string; the owner window switches to the
            // quotation page before the result command is executed against it.
            if (trader_instance.instance.m_code_to_market.TryGetValue(code, out strMarket))
            {
                var co_cast_arg = new KeyboardElfResultCastArgs();
                co_cast_arg.NewSecurity = Security.FromString(strMarket + code);
                var qw = this.GetOwnerWindow();
                qw.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(co_cast_arg, qw);
                return;
            }
            else
            {
                var secs = new SearchLikeSecurityReplyData(await DataCenterWrap.RequestFuzzySecurityV2(new List<string> { code }));
                if (secs.securities.Count > 0)
                {
                    foreach (var sec in secs.securities)
                    {
                        var sec_Market = sec.Market;
                        var sec_Code = sec.Code;
                        if (Market.IsNullOrBad(sec_Market) == false && sec_Code.IsBad == false)
                        {
                            // Caches the match so the next request for this code takes the fast
                            // path above.
                            trader_instance.instance.m_code_to_market[sec_Code.ToString()] = sec_Market.ToString();
                            var co_cast_arg = new KeyboardElfResultCastArgs();
                            co_cast_arg.NewSecurity = Security.FromString(sec_Market.ToString() + sec_Code.ToString());
                            var window = this.GetOwnerWindow();
                            window.MainWidget.GotoPage(PageNames.QuotationPage, null);
                            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(co_cast_arg, window);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理弹出新窗口 各个弹出窗口的设置可以在此处设置 访问的链接都会到这里 所以一些逻辑可以写在成后面 跳转到指定窗口
        /// </summary>
        /// <param name="disp">返回新窗口中的网页对象</param>
        /// <param name="url">新窗口需要打开的地址</param>
        public void on_new_window2(ref IWebBrowser disp, String url)
        {
            var web_window = new WeldalioWindow(false, false);
            
            web_window.Background = System.Windows.Media.Brushes.White;
            var browser_control = new CefWPFBrowser(
                DispatchType.Session,
                DispatchType.Passport
                );

            web_window.Width = 1000;
            web_window.Height = 700;
            web_window.Content = browser_control;
            web_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            browser_control.nagevite(url);
            // Prefers the owner of this control's window so the popup sits beside the current
            // window rather than on top of it.
            Window parentWind = Window.GetWindow(this).Owner;

            if (parentWind != null)
            {
                web_window.Owner = parentWind;
            }
            else
            {
                web_window.Owner = Window.GetWindow(this) as WeldalioWindow;
            }

            if (UseHwnd)
            {
                // The popup browser has no ParentWindow, so its titles are copied onto the popup
                // window here instead.
                browser_control.CefWebBrowserHwnd.TitleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (web_window == null)
                        {
                            return;
                        }
                        var limtitle = e.NewValue.ToString();
                        if (!string.IsNullOrEmpty(limtitle) && web_window.IsLoaded == true)
                        {
                            limtitle = limtitle.GetLimitedTitle();
                            web_window.SetTitleContent(limtitle);
                            web_window.Title = limtitle;
                        }
                    }));
                };
            }
            else
            {
                browser_control.CefWebBrowser.TitleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (web_window == null)
                        {
                            return;
                        }
                        var limtitle = e.NewValue.ToString();
                        if (!string.IsNullOrEmpty(limtitle) && web_window.IsLoaded == true)
                        {
                            limtitle = limtitle.GetLimitedTitle();
                            web_window.SetTitleContent(limtitle);
                            web_window.Title = limtitle;
                        }
                    }));
                };
            }


            // Disposing on close releases the CEF browser and removes it from CefManager's list;
            // focus then returns to the owner.
            web_window.Closed += (object sender3, EventArgs e3) =>
            {
                Window closedWindow = sender3 as Window;
                browser_control.CefDisposed();  //释放cef
                if (closedWindow.Owner != null)
                {
                    closedWindow.Owner.Activate();
                }
            };
            web_window.Show();
            // Set after Show so the popup appears above its owner.
            web_window.Topmost = true;

            if (UseHwnd)
            {
                disp = browser_control.CefWebBrowserHwnd;
            }
            else
            {
                disp = browser_control.CefWebBrowser;
            }
        }



        /// <summary>
        /// 窗口绽放函数 当网站内需要跳转到第三方的时候这个函数会被调用
        /// </summary>
        /// <param name="disp">The disp.</param>
        /// <param name="url">新窗口需要打开的地址</param>
        public void on_new_window(ref IWebBrowser disp, string url)
        {
            // Queued on the dispatcher because new-window requests arrive from CEF threads while
            // window creation needs the UI thread.
            this.Dispatcher.BeginInvoke(new on_new_window_delegate(on_new_window2), disp, url);
        }
        #endregion

        /// <summary>
        /// 跳转链接
        /// </summary>
        /// <param name="urlType"></param>
        public void nagevite(UrlType urlType)
        {
            // Resolves the URL type to an address and loads it through the Url setter.
            Url = HttpManager.GetReplaceUrl(urlType);
        }

        /// <summary>
        /// 跳转链接
        /// </summary>
        /// <param name="url"></param>
        public void nagevite(string url)
        {
            Url = url;
        }
        public void loadHtml(string html)
        {
            // Stores the page as a base64 data URL so a later rebuild through InitBrowser(url) can
            // show the same content; the browser itself loads the raw HTML.
            url = "data:text/html;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(html));

            if (UseHwnd)
            {
                CefWebBrowserHwnd.LoadHtml(html);
            }
            else
            {
                CefWebBrowser.LoadHtml(html);
            }
        }
        /// <summary>
        /// 设置边距
        /// </summary>
        /// <param name="th"></param>
        public void setMargin(Thickness th)
        {
            // Throws if the active browser has been disposed, since the field is then null.
            if (UseHwnd)
            {
                CefWebBrowserHwnd.Margin = th;
            }
            else
            {
                CefWebBrowser.Margin = th;
            }
        }

        /// <summary>
        /// 请求字符串 获取window-size
        /// </summary>
        /// <param name="str_html"></param>
        public void getwindowsize(string str_html)
        {
            // Computes the size from the given HTML; the result is not kept.
            GetHtmlSize(str_html);
        }

        /// <summary>
        /// 获取url页面的大小
        /// </summary>
        /// <param name="str_html"></param>
        /// <returns></returns>
        public Size GetHtmlSize(string str_html)
        {
            string strSize = string.Empty;
            // Without single-line mode '.' stops at line breaks, so the match runs from
            // "window-size" to the last '>' on that line.
            Regex re = new Regex("window-size.*>");
            MatchCollection mc = re.Matches(str_html);

            if (mc.Count > 0)
            {
                strSize = mc[0].Value.ToString();
            }

            string width = string.Empty;
            string height = string.Empty;

            if (strSize.Length != 0)
            {
                // Each value must be followed by '&'; the lazy match stops at the first one, and
                // the substring drops the name, '=' and trailing '&': "width=400&" becomes "400".
                Regex re1 = new Regex("width=.*?&");
                MatchCollection mc1 = re1.Matches(strSize);
                if (mc1.Count > 0)
                {
                    string w = mc1[0].Value.ToString();
                    width = w.Substring(w.IndexOf('=') + 1, w.Length - (w.IndexOf('=') + 1) - 1);
                }

                Regex re2 = new Regex("height=.*?&");
                MatchCollection mc2 = re2.Matches(strSize);
                if (mc2.Count > 0)
                {
                    string h = mc2[0].Value.ToString();
                    height = h.Substring(h.IndexOf('=') + 1, h.Length - (h.IndexOf('=') + 1) - 1);
                }
            }
            double window_width = 0;
            double window_height = 0;
            // A missing or non-numeric value leaves the dimension at 0, so a page without the
            // marker yields a 0 by 0 size.
            double.TryParse(width, out window_width);
            double.TryParse(height, out window_height);

            return new Size(window_width, window_height);

        }

        /// <summary>
        /// cef释放后需要主动执行的
        /// </summary>
        public void CefDisposed()
        {
            // Disposes whichever variant is live, clears its field and removes this control from
            // CefManager's list; setting Url or making the control visible again rebuilds the
            // browser. Errors are logged rather than thrown.
            try
            {
                if (UseHwnd)
                {
                    if (CefWebBrowserHwnd != null)
                    {
                        LogHelper.Quote.LogInfo($"webBrowser.Dispose();");
                        CefWebBrowserHwnd.Dispose();
                    }

                    CefWebBrowserHwnd = null;
                }
                else
                {
                    if (CefWebBrowser != null)
                    {
                        LogHelper.Quote.LogInfo($"webBrowser.Dispose();");
                        CefWebBrowser.Dispose();
                    }

                    CefWebBrowser = null;
                }

                LogHelper.Quote.LogInfo($"list_CefWinformBrowser.Count={CefManager.CefWinformBrowserList.Count}");
                // The Contains check keeps repeated calls from failing once this control has been
                // removed.
                if (CefManager.CefWinformBrowserList.Contains(this))
                {
                    LogHelper.Quote.LogInfo($"list_CefWinformBrowser.Remove(this);");
                    CefManager.CefWinformBrowserList.Remove(this);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"CefDisposed Error: {ex.ToString()}");
            }
        }
    }
}
