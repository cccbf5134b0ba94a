/*
 * Shows one reusable web page window. The first call builds a window that hosts an embedded
 * Chromium browser, sizes and centers it, and shows it without blocking. Later calls made while
 * that window is still open only navigate the existing browser to the new url. When the browser
 * reports a new page title, the title is copied to the window on the UI thread. Closing the window
 * disposes the browser and clears both fields, so the next call builds a fresh window.
 */
using CefSharp;
using Weldalio.UI.Controls;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Util;

namespace Weldalio.Sdk.NewsWindow
{
    public class NewsWindowClass
    {
        private CefWinformBrowser _cefWinform;
        private WeldalioWindow _webWindow;

        public void ShowWebDialogue(string url, WeldalioWindow ownerWindow = null)
        {
            try
            {
                // A new window is built only on the first call or after the previous window has
                // closed. Otherwise the open browser is sent to the new url, and ownerWindow is
                // ignored.
                if (_cefWinform == null)
                {
                    _webWindow = new WeldalioWindow(true, false);
                    WeldalioWindowExtension.EnableEscapeQuit(_webWindow);
                    _cefWinform = new CefWinformBrowser(DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.CefExternal,DispatchType.Passport,DispatchType.Session);
                    _cefWinform.Url = url;
                    _cefWinform.Background = Brushes.White;
                    _webWindow.Content = _cefWinform;
                    _webWindow.Width = 500;
                    _webWindow.Height = 700;
                    _webWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (ownerWindow != null)
                    {
                        _webWindow.Owner = ownerWindow;
                    }
                    _cefWinform.webBrowser.TitleChanged += WebBrowser_TitleChanged;
                    _webWindow.Closed += WebWindow_Closed;
                    _webWindow.Show();
                }
                else
                {
                    _cefWinform.nagevite(url);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "ShowWebDialogue.NewsWindowClass", "url:" + url);
                // If the failure happened before Show, the window is not visible, so its partly
                // built browser is disposed and both fields are reset. A window that is already
                // shown keeps its state and is cleaned up by WebWindow_Closed.
                if (_webWindow != null && !_webWindow.IsVisible)
                {
                    _cefWinform?.CefDisposed();
                    _cefWinform = null;
                    _webWindow = null;
                }
            }
        }

        private void WebBrowser_TitleChanged(object sender, TitleChangedEventArgs e)
        {
            // The title event can be raised on a browser thread, so the update is queued to the
            // WPF dispatcher. By the time the queued action runs, the window may already be
            // closed.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    string title = e.Title.ToString();
                    if (_webWindow == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(title) == false && _webWindow.IsLoaded)
                    {
                        title = title.GetLimitedTitle();
                        _webWindow.SetTitleContent(title);
                        _webWindow.Title = title;
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "WebBrowser_TitleChanged.NewsWindowClass", "WebBroserTitleChangedError");
                }
            }));
        }

        private void WebWindow_Closed(object sender, EventArgs e)
        {
            // This resets the null check in ShowWebDialogue, so the next call creates a new window
            // and browser.
            _cefWinform?.CefDisposed();
            _cefWinform = null;
            _webWindow = null;
        }
    }
}
