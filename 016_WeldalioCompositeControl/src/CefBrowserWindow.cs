/*
 * A fixed-size owned window that hosts a CefSharp browser for one URL. A static list shared by all
 * instances records URLs that have a window open, and IsRepeatOpenUrlWindow lets callers check it
 * first. Closing removes the URL from that list and disposes the browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Win32;
using Weldalio.UI; using Weldalio.UI.Controls;
using CefSharp;
using CefSharp.WinForms;
using Weldalio.Sdk.WebIntegration;

namespace Weldalio.CompositeControl
{
    public class CefBrowserWindow : WeldalioWindow
    {
        private static List<String> _listUrl = new List<string>();
        private CefWinformBrowser _cefWinform;
        private string _url;

        public CefBrowserWindow(string url, string title) : base(false, false)
        {
            Focus();
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            _cefWinform = new CefWinformBrowser(new DispatchType[0])
            {
                Url = url,
                Background = Brushes.White
            };
            // A URL already in the list, or a null URL, leaves _url null. Closing that window then
            // removes nothing.
            if (url != null && !_listUrl.Contains(url))
            {
                _listUrl.Add(url);
                _url = url;
            }
            Title = title;
            Content = _cefWinform;
            Width = 950;
            Height = 700;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Owned by the application's main window.
            Owner = Application.Current.MainWindow;
            Closed += CefBrowserWindow_Closed;
        }

        public static bool IsRepeatOpenUrlWindow(string url)
        {
            if (_listUrl.Contains(url))
            {
                return true;
            }
            return false;
        }

        private void CefBrowserWindow_Closed(object sender, EventArgs e)
        {
            if (_listUrl.Contains(_url))
            {
               _listUrl.Remove(_url);
            }
            // The browser is disposed after the URL is released.
            _cefWinform?.CefDisposed();
        }
    }
}
