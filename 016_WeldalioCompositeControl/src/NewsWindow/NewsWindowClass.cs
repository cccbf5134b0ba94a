/*
 * Shows a URL in one reusable browser window. The first call builds the window and a
 * CefWPFBrowser, and later calls navigate that browser. The window title either follows the page's
 * title changes or takes the Title property once the window loads. Closing the window disposes the
 * browser and clears both fields, so the next call starts fresh. Failures are logged, and a window
 * that was built but never shown is torn down the same way.
 */
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

namespace Weldalio.CompositeControl.NewsWindow
{
    public class NewsWindowClass
    {
        /// <summary>
        /// These two fields are either both set while the window is open or both cleared by
        /// WebWindow_Closed.
        /// </summary>
        CefWPFBrowser _cefWinform;
        WeldalioWindow _webWindow;
        public string Title { get; set; }
        public void ShowWebDialogue(string url, WeldalioWindow ownerWindow = null, bool isAutoTitle = true)
        {
            try
            {
                // Only the browser field decides whether to build a new window or reuse the
                // current one.
                if (_cefWinform == null)
                {
                    _webWindow = new WeldalioWindow(true, false);
                    _webWindow.EnableEscapeQuit();
                    _cefWinform = new CefWPFBrowser(DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.CefExternal, DispatchType.Passport,
                        DispatchType.Session)
                    {
                        Url = url,
                        Background = Brushes.White
                    };
                    _webWindow.Content = _cefWinform;
                    _webWindow.Width = 500;
                    _webWindow.Height = 700;
                    _webWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    if (ownerWindow != null)
                    {
                        _webWindow.Owner = ownerWindow;
                    }
                    // The title handler is attached to whichever browser implementation
                    // CefWPFBrowser.UseHwnd selects.
                    if (isAutoTitle)
                    {
                        if (CefWPFBrowser.UseHwnd)
                            _cefWinform.CefWebBrowserHwnd.TitleChanged += WebBrowser_TitleChanged;
                        else
                            _cefWinform.CefWebBrowser.TitleChanged += WebBrowser_TitleChanged;
                    }
                    else
                    {
                        // Title has to be set before this method is called, because it is read
                        // when the window loads.
                        _webWindow.Loaded += WebWindow_Loaded;
                    }
                    _webWindow.Closed += WebWindow_Closed;
                    _webWindow.Show();
                }
                else
                {
                    // In the reuse path, the owner and isAutoTitle arguments are ignored and
                    // nagevite is given the new url.
                    _cefWinform.nagevite(url);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "ShowWebDialogue.NewsWindowClass", "url:" + url);
                // A window that was built but never shown is cleaned up through the close handler,
                // so the next call creates a new one.
                if (_webWindow != null && !_webWindow.IsVisible)
                {
                    WebWindow_Closed(_webWindow, EventArgs.Empty);
                }
            }
        }
        private void WebWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty Title leaves the window's default title in place.
            if (!string.IsNullOrEmpty(Title))
            {
                _webWindow.SetTitleContent(Title);
                _webWindow.Title = Title;
            }
        }

        private void WebBrowser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // BeginInvoke queues the update on the UI thread. The window may close before it runs,
            // so _webWindow is checked for null.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    var title = e.NewValue.ToString();
                    if (_webWindow == null)
                    {
                        return;
                    }
                    // The title is applied only when it is non-empty and the window has loaded,
                    // after passing through GetLimitedTitle.
                    if (!string.IsNullOrEmpty(title) && _webWindow.IsLoaded)
                    {
                        title = title.GetLimitedTitle();
                        _webWindow.SetTitleContent(title);
                        _webWindow.Title = title;
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "WebBrowser_TitleChanged.NewsWindowClass", "");
                }
            });
        }

        private void WebWindow_Closed(object sender, EventArgs e)
        {
            // The browser is disposed before the fields are cleared. The next ShowWebDialogue then
            // builds a new window.
            _cefWinform?.CefDisposed();
            _cefWinform = null;
            _webWindow = null;
        }
    }
}
