/*
 * Dialog that hosts an embedded Chromium browser showing the publish page for one indicator. The
 * page is chosen by the type and indicator id passed in, and the theme comes from the current app
 * theme. The constructor builds the browser and hooks its title changes, the first Loaded event
 * navigates, a theme change reloads the page, and closing disposes the browser.
 */
using CefSharp;
using CefSharp.Wpf;
using CefSharp.Wpf.HwndHost;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

namespace Weldalio.CompositeControl
{
    public class IndicatorPublishWindow : WeldalioWindow, INewThemeColorChangedInterface
    {
        private readonly string _type;//指标广场-editor 指标广场-index
        private readonly string _indicatorId;
        public IndicatorPublishWindow(string type, string indicatorId) : base(false, false)
        {
            this.SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            this.Width = 850;
            this.Height = 700;
            MinWidth = 850;
            MinHeight = 700;
            SetShowInTaskbar(true);
            this.SetResourceReference(TitleProperty, "Product.IndicatorPublishToSquare");
            this.SetTitleContent(Application.Current.Resources["Product.IndicatorPublishToSquare"]);
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _indicatorSquareCefBrowser = GetWinformBrowser();
            Content = _indicatorSquareCefBrowser;
            Loaded += OnLoaded;
            Closed += IndicatorSquareWindow_Closed;
            this.LimitWindowSize();
            HideMaxAndMinBtn();//不要最大化按钮
            _type = type;
            _indicatorId = indicatorId;
            // The browser is null when creation failed, leaving an empty window. Otherwise the
            // title handler goes on whichever control UseHwnd selects, the HWND-hosted one or the
            // WPF one.
            if (_indicatorSquareCefBrowser != null)
            {
                if (CefWPFBrowser.UseHwnd)
                {
                    _indicatorSquareCefBrowser.CefWebBrowserHwnd.TitleChanged += CefWebBrowser_TitleChanged;
                }
                else
                {
                    _indicatorSquareCefBrowser.CefWebBrowser.TitleChanged += CefWebBrowser_TitleChanged;
                }
            }
        }

        /// <summary>
        /// Maps app theme names to the page's theme parameter. ThemeClassic and ThemeDark both give
        /// "dark", and unknown names fall back to "dark" in NavigateToWeb.
        /// </summary>
        private readonly Dictionary<string, string> ThemeMap = new Dictionary<string, string>()
        {
            {"ThemeClassic", "dark"},
            {"ThemeLight", "white"},
            {"ThemeDark", "dark"},
        };

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so that navigation from Loaded happens only once per window.
            Loaded -= OnLoaded;
            NavigateToWeb(_type, _indicatorId);
        }

        /// <summary>
        /// Builds the URL from the IndicatorPublishToSquareUrl template, with indicatorId as {0},
        /// type as {1} and the theme as {2}. A theme lookup error is logged and "dark" is used.
        /// </summary>
        public void NavigateToWeb(string type, string indicatorId)
        {
            var themeName = "dark";
            try
            {
                var name = ResourcesManager.Current.ThemeName;
                if (ThemeMap.ContainsKey(name))
                {
                    themeName = ThemeMap[name];
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                themeName = "dark";
            }

            // Navigation is queued at ApplicationIdle, so it runs after pending higher-priority
            // work on the window's dispatcher.
            Dispatcher.InvokeAsync(() =>
            {
                var url = String.Format(HttpManager.GetReplaceUrl(UrlType.IndicatorPublishToSquareUrl), indicatorId, type, themeName);
                _indicatorSquareCefBrowser?.nagevite(url);
            }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void CefWebBrowser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Passes this window and the new title text to UpdateSquareWindowTitle through the
            // application dispatcher.
            Application.Current.Dispatcher.BeginInvoke(
                new Action<WeldalioWindow, string>(UpdateSquareWindowTitle), this, e.NewValue.ToString());
        }

        private CefWPFBrowser GetWinformBrowser()
        {
            try
            {
                return new CefWPFBrowser(DispatchType.WeldalioCef,
                    DispatchType.Util, DispatchType.Quote, DispatchType.CefExternal,
                    DispatchType.external, DispatchType.Passport);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"初始化 CefWinformBrowser 错误：{ex}");
                return null;
            }
        }

        /// <summary>
        /// Ignores empty titles and windows that are not loaded. Other titles are shortened by
        /// GetLimitedTitle and set on both the custom title bar and Title. Exceptions are swallowed
        /// so a bad title cannot escape the browser event.
        /// </summary>
        private void UpdateSquareWindowTitle(WeldalioWindow webWindow, string title)
        {
            try
            {
                if (webWindow == null)
                    return;
                if (!string.IsNullOrEmpty(title) && webWindow.IsLoaded)
                {
                    title = WebBrowserExtension.GetLimitedTitle(title);
                    webWindow.SetTitleContent(title);
                    webWindow.Title = title;
                }
            }
            catch { }
        }

        private CefWPFBrowser _indicatorSquareCefBrowser;

        /// <summary>
        /// Reloads the whole page so the new theme name reaches it through the URL.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            NavigateToWeb(_type, _indicatorId);
        }

        private void IndicatorSquareWindow_Closed(object sender, EventArgs e)
        {
            _indicatorSquareCefBrowser?.CefDisposed();
        }
    }
}
