/*
 * Window that hosts an embedded Chromium browser showing the indicator square page in the current
 * app theme. The first Loaded event navigates. A theme change is pushed into the loaded page by
 * script instead of reloading it. Closing the window disposes the browser.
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
    public class IndicatorSquareWindow : WeldalioWindow, INewThemeColorChangedInterface
    {
        public IndicatorSquareWindow() : base(false, false)
        {
            this.SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            this.Width = 850;
            this.Height = 700;
            MinWidth = 850;
            MinHeight = 700;
            SetShowInTaskbar(true);
            this.SetResourceReference(TitleProperty, "Product.IndicatorSquare");
            this.SetTitleContent(Application.Current.Resources["Product.IndicatorSquare"]);
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // If browser creation fails, Content is null and every later browser call is skipped
            // by the null-conditional operators.
            _indicatorSquareCefBrowser = GetWinformBrowser();
            Content = _indicatorSquareCefBrowser;
            Loaded += OnLoaded;
            Closed += IndicatorSquareWindow_Closed;
            this.LimitWindowSize();
            HideMaxAndMinBtn();//不要最大化按钮
        }

        private readonly Dictionary<string, string> ThemeMap = new Dictionary<string, string>()
        {
            {"ThemeClassic", "dark"},
            {"ThemeLight", "white"},
            {"ThemeDark", "dark"},
        };

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            NavigateToWeb();
        }

        /// <summary>
        /// The IndicatorSquareUrl template takes only the theme, as {0}. Navigation runs at
        /// ApplicationIdle on the window's dispatcher, and a theme lookup error is logged and falls
        /// back to "dark".
        /// </summary>
        private void NavigateToWeb()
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
            Dispatcher.InvokeAsync(() =>
            {
                var url = string.Format(HttpManager.GetReplaceUrl(UrlType.IndicatorSquareUrl), themeName);
                _indicatorSquareCefBrowser?.nagevite(url);
            }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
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
                APMLogger.AddQuoteExceptionAndLocal(ex, "初始化 CefWinformBrowser 错误");
                return null;
            }
        }

        private CefWPFBrowser _indicatorSquareCefBrowser;

        /// <summary>
        /// Resolves the theme the same way as NavigateToWeb, then calls the page's
        /// handleThemeColorChanged function with it; ThemeLight, for example, yields
        /// handleThemeColorChanged('white'). The script goes to the HWND-hosted or WPF browser, as
        /// UseHwnd selects.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            var styleColor = "dark";
            try
            {
                var name = ResourcesManager.Current.ThemeName;
                if (ThemeMap.ContainsKey(name))
                {
                    styleColor = ThemeMap[name];
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                styleColor = "dark";
            }
            if (CefWPFBrowser.UseHwnd)
            {
                _indicatorSquareCefBrowser?.CefWebBrowserHwnd?.ExecuteScriptAsync("handleThemeColorChanged('" + styleColor + "')");
            }
            else
            {
                _indicatorSquareCefBrowser?.CefWebBrowser?.ExecuteScriptAsync("handleThemeColorChanged('" + styleColor + "')");
            }
        }

        private void IndicatorSquareWindow_Closed(object sender, EventArgs e)
        {
            // Each window owns its own browser instance and releases it here.
            _indicatorSquareCefBrowser?.CefDisposed();
        }
    }
}
