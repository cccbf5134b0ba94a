/*
 * Shows a position-basis web page for the current security inside a widget, picking one of two
 * hosting paths by product type. Outside the unified terminal, an embedded CEF browser control is
 * created in the constructor and navigated directly. In the unified terminal, the first navigation
 * creates a borderless owned WPF window, requests a CEF window over IPC and reparents it into that
 * window; later navigations reuse the same handle. Navigation runs once on load, after each
 * security change once loaded, and on each theme change, and it rebuilds the URL each time from
 * the security code and the mapped theme name.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk.IntelligenceTrade;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Theming;
using Weldalio.Util;
using CefHwndHost = Weldalio.Widgets.CefHwndHost;
using Grid = System.Windows.Controls.Grid;
using System.Collections.Generic;
using Flight.API;
using Weldalio.Sdk;


namespace Weldalio.Widgets
{
    /// <summary>
    /// 持仓占比分析
    /// </summary>
    public partial class DiyPositionAnalysisWidget : Weldalio.Sdk.ModuleModel.Widget, INewThemeColorChangedInterface, ISecuritySettable
    {
        /// <summary>
        /// Set only when the product is not the unified terminal and stays null otherwise, which is
        /// why only the non-unified branch of NavigateToWeb uses it.
        /// </summary>
        private Weldalio.CompositeControl.WebIntegration.CefWPFBrowser _positionWebBrowser;

        public DiyPositionAnalysisWidget()
        {
            if (ApiController.Instance.ProductType != Flight.API.ProductType.UnifiedTerminal)
            {
                _positionWebBrowser = GetWinformBrowser();
                Child = _positionWebBrowser;
            }

            // The first navigation waits for Loaded because the unified-terminal path sizes its
            // host window from ActualWidth and ActualHeight and looks up the owning window.
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }


        #region private method
        /// <summary>
        /// Handle of the CEF window returned over IPC; zero means none exists yet, so the next
        /// navigation tries to create one.
        /// </summary>
        IntPtr _cefHwnd = IntPtr.Zero;
        private System.Windows.Window _window;
        /// <summary>
        /// True while CreateCefWindow is awaited; a navigation that arrives then stores its URL in
        /// _pendingUrl instead of creating a second window, and only the latest such URL is kept.
        /// </summary>
        private bool _creatingCef;
        private string _pendingUrl;
        private async Task NavigateToWeb(Security securityArg)
        {
            // Does nothing for a null, bad or code-less security, or for one that the helper check
            // rejects.
            if (securityArg != null && !securityArg.IsBad() && securityArg.Code != null)
            {
                //选择否能显示/选择是否能显示
                if (Jalsavan.Sdk.SecurityHelper.IsHomeFuturesWithoutIndex(securityArg))
                {
                    string code = securityArg.Code.ToString();
                    if (!string.IsNullOrEmpty(code))
                    {
                        // Falls back to "dark" when the current theme has no mapping or reading it
                        // throws; for example, ThemeLight maps to "white".
                        var basisThemeName = "dark";
                        try
                        {
                            var curTheme = ResourcesManager.Current.ThemeName;
                            if (PcThemeToBasisThemeName.ContainsKey(curTheme))
                                basisThemeName = PcThemeToBasisThemeName[curTheme];
                        }
                        catch (Exception e)
                        {
                            LogHelper.Quote.LogError(e.ToString());
                            basisThemeName = "dark";
                        }

                        // The URL template receives the security code as argument 0 and the theme
                        // name as argument 1.
                        string goUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.GetPositionBasis), code, basisThemeName);
                        if (ApiController.Instance.ProductType == Flight.API.ProductType.UnifiedTerminal)
                        {
                            if (_cefHwnd == IntPtr.Zero)
                            {
                                if (_creatingCef)
                                {
                                    _pendingUrl = goUrl;
                                    return;
                                }
                                // Clears any stale pending URL first, so only requests made during
                                // this creation can replace goUrl afterwards.
                                _creatingCef = true;
                                _pendingUrl = null;
                                _window = new System.Windows.Window
                                {
                                    WindowStyle = System.Windows.WindowStyle.None,
                                    ResizeMode = System.Windows.ResizeMode.NoResize,
                                    Width = ActualWidth,
                                    Height = ActualHeight,
                                    Owner = System.Windows.Window.GetWindow(this)
                                };
                                // EnsureHandle creates the native handle without showing the
                                // window, so it can be given to the CEF window as its parent
                                // before Show.
                                var hwnd = new System.Windows.Interop.WindowInteropHelper(_window).EnsureHandle();
                                try
                                {
                                    _cefHwnd = await IntelliTradeIPCManager.Instance.CreateCefWindow(hwnd, goUrl, 0, 0, ActualWidth, ActualHeight);
                                }
                                finally
                                {
                                    // Reset in finally so that a thrown IPC call cannot leave
                                    // later navigations queued behind a creation that has already
                                    // ended.
                                    _creatingCef = false;
                                }
                                // On failure the host window is closed and any pending URL is
                                // dropped; _cefHwnd stays zero, so the next call starts over.
                                if (_cefHwnd == IntPtr.Zero)
                                {
                                    _window.Close();
                                    return;
                                }
                                // The CEF window is reparented into the host window's handle, and
                                // a CefHwndHost over that handle replaces the widget's current
                                // child.
                                var cefhwnd = new CefHwndHost(hwnd);
                                WinApi.SetParent(_cefHwnd, hwnd);
                                WinApi.ShowWindow(_cefHwnd, 5);
                                Child = cefhwnd;
                                _window.Show();
                                // If another navigation arrived while the window was being
                                // created, its URL replaces the one the window was created with
                                // and is navigated next.
                                if (_pendingUrl != null)
                                {
                                    goUrl = _pendingUrl;
                                    _pendingUrl = null;
                                }
                            }
                            IntelliTradeIPCManager.Instance.NavigateCefUrl(_cefHwnd, goUrl);
                        }
                        else
                        {
                            _positionWebBrowser.nagevite(goUrl);
                        }
                    }
                }
            }
        }
        #endregion

        #region overrides

        public override bool isLogicSealMember { get; set; }
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unsubscribes first so the initial navigation runs only once, even if the widget is
            // loaded again.
            Loaded -= OnLoaded;
            NavigateToWeb(security);
        }

        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        private Security _security;
        public Security security
        {
            get { return _security; }
            set
            {
                // Assigning an equal security does nothing; before load the value is only stored,
                // and OnLoaded navigates with it.
                if (_security != value)
                {
                    _security = value;
                    if (this.IsLoaded)
                    {
                        NavigateToWeb(_security);
                    }
                }
            }
        }

        private readonly Dictionary<string, string> PcThemeToBasisThemeName = new Dictionary<string, string>()
        {
            {"ThemeClassic", "dark"},
            {"ThemeLight", "white"},
            {"ThemeDark", "dark"}
        };
        #endregion

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
        /// <summary>
        /// Rebuilds the URL for the current security, so the page picks up the newly mapped theme
        /// name.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            NavigateToWeb(security);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The browser exists only outside the unified terminal and the host window only after
            // CEF creation has begun, hence the null-conditional calls.
            _positionWebBrowser?.CefDisposed();
            _window?.Close();
        }
    }
}
