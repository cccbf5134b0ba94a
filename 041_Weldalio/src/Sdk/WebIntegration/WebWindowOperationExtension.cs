/*
 * Extension helpers for windows that host a CEF browser. One keeps a window's caption bar
 * visibility in step with its window state. The other closes or hides whatever holds the browser,
 * either a popup or a window, on the WPF UI dispatcher.
 */
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk.WebIntegration
{
    static class WebWindowOperationExtension
    {
        /// <summary>
        /// caption bar 随窗口状态改变而改变
        /// </summary>
        /// <param name="window"></param>
        public static void WindowStateChangedCaptionBar(this WeldalioWindow window)
        {
            // Each call adds another handler, so calling this twice on one window runs the same
            // update twice per state change.
            window.StateChanged += (sender, e) =>
            {
                WeldalioWindow win = sender as WeldalioWindow;

                if (win.CaptionBar != null)
                {
                    // The caption bar is shown only while the window is minimized; in the Normal
                    // and Maximized states it is collapsed.
                    win.CaptionBar.Visibility = win.WindowState == WindowState.Minimized ? Visibility.Visible : Visibility.Collapsed;
                }
            };
        }

        public static void CloseWebWindow(this CefWinformBrowser webBrowser)
        {
            var dispatcher = Application.Current.Dispatcher;
            // BeginInvoke queues the work and returns at once, so this can be called from any
            // thread, and the close happens later on the UI thread.
            dispatcher.BeginInvoke(new Action(() =>
            {
                var popup = WindowHelpers.GetNearestLogicalParentWithType<Popup>(webBrowser);

                Window window = null;
                // When the browser sits in a popup, only the popup is closed; window stays null,
                // so the Hide or Close step below does nothing.
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
                else
                {
                    var parent = webBrowser.Parent as Window;
                    // A window that is the direct parent wins; otherwise the enclosing
                    // WeldalioWindow is looked up, and may be null.
                    window = parent ?? WeldalioWindow.GetParentWindow(webBrowser);
                }

                // isHideWindow decides whether the window is kept alive and hidden or closed for
                // good.
                if (webBrowser.isHideWindow)
                {
                    window?.Hide();
                }
                else
                {
                    window?.Close();
                }
            }));
        }
    }
}
