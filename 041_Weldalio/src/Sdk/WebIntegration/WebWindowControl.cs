using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.UI.Controls;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The web windows opened by key (news, CME permission, phone binding, ...): one window a key,
    /// made on the first ask and forgotten once it closes; asking again while it is open loads the
    /// new address in it. The caller shows the window. No address, no window.
    /// </summary>
    public static class WebWindowControl
    {
        private static readonly Dictionary<WebKeys, WeldalioWindow> OpenWindows = new Dictionary<WebKeys, WeldalioWindow>();

        public static WeldalioWindow OpenWebWindow(WebKeys key, string url, string title = "", double width = 950, double height = 700)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (OpenWindows.TryGetValue(key, out var open))
            {
                ((CefWPFBrowser)open.Content).Url = url;
                return open;
            }
            var browser = new CefWPFBrowser(DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.CefExternal,
                DispatchType.Passport, DispatchType.Session)
            {
                Url = url,
                Background = Brushes.White
            };
            var window = new WeldalioWindow(is_need_resize_border: true)
            {
                Content = browser,
                Width = width,
                Height = height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.EnableEscapeQuit();
            if (!string.IsNullOrEmpty(title))
            {
                window.SetTitleContent(title);
                window.Title = title;
            }
            else
            {
                // Without a title of its own the window follows the page's.
                DependencyPropertyChangedEventHandler follow = (s, e) => window.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    var pageTitle = e.NewValue?.ToString();
                    if (!string.IsNullOrEmpty(pageTitle) && window.IsLoaded)
                    {
                        pageTitle = pageTitle.GetLimitedTitle();
                        window.SetTitleContent(pageTitle);
                        window.Title = pageTitle;
                    }
                }));
                if (CefWPFBrowser.UseHwnd)
                    browser.CefWebBrowserHwnd.TitleChanged += follow;
                else
                    browser.CefWebBrowser.TitleChanged += follow;
            }
            window.Closed += (s, e) =>
            {
                OpenWindows.Remove(key);
                browser.CefDisposed();
            };
            OpenWindows[key] = window;
            return window;
        }
    }
}
