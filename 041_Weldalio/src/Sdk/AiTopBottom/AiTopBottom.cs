/*
 * Opens one shared, owned window that hosts an embedded browser page, building it on the first
 * call and reusing it until the window is closed. Closing it disposes the browser and clears the
 * static field, so the next call builds a new window.
 */
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using System.Windows;

namespace Weldalio.Sdk.AiTopBottom
{
    public static class AiTopBottom
    {
        public static void ShowDetailsWindow(bool isFirstBuy = true)
        {
            // The service value only reaches the page URL when a new window is built; if one is
            // already open, its page stays as it was.
            string service = isFirstBuy ? "pchevo" : "pchevoxufei";

            if (_detailsWindow == null)
            {
                CefWinformBrowser cefBrowser = new(DispatchType.Session, DispatchType.Passport)
                {
                    // 屏蔽新手榜后，悬浮窗对应的ac页面没变
                    Url = $"http://activity.promo.example/acmake/cache/1761.html?enter_sign={service}"
                };
                _detailsWindow = new WeldalioWindow(false, false)
                {
                    Width = 1280,
                    Height = 720,
                    Content = cefBrowser,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Title = "AI分时顶底",
                    Owner = Application.Current.MainWindow
                };
                _detailsWindow.SetTitleContent("AI分时顶底");
                _detailsWindow.Focus();
                _detailsWindow.Closed += (sender, e) =>
                {
                    cefBrowser.CefDisposed();
                    _detailsWindow = null;
                };
            }
            // Restoring a minimized window before Show makes it visible again.
            if (_detailsWindow.WindowState == WindowState.Minimized)
            {
                _detailsWindow.WindowState = WindowState.Normal;
            }
            _detailsWindow.Show();
        }

        private static WeldalioWindow? _detailsWindow;
    }
}
