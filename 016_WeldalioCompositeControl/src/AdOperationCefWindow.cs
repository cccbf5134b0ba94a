/*
 * Shows a web page inside a WinForms-based Cef browser window and reports a close action for the
 * ad operation it was opened for. The constructor stores the URL and the operation's type, key and
 * id, sizes and centres the window, and makes the position browser its content. Once the window
 * has loaded, it navigates that browser to the URL a single time. Title changes are queued onto
 * the window's dispatcher before they update the caption. On close, it detaches the title handler,
 * disposes the position browser and sends an action that carries the stored type, key and id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CefSharp;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Bratenor;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.CompositeControl
{
    public partial class AdOperationCefWindow : WeldalioWindow
    {
        #region Fields
        private CefWinformBrowser _browser;
        /// <summary>
        /// This browser is the window's visible content and the one that is navigated and disposed.
        /// </summary>
        private CefWinformBrowser _positionWebBrowser;
        private string _url;
        private string _adOperationType;
        private string _adOperationKey;
        private string _adOperationId;
        #endregion //Fields

        #region Construct
        /// <summary>
        /// A null owner is allowed and leaves the window without an owner.
        /// </summary>
        public AdOperationCefWindow(Window owerWindow, string url, string adOperationType, string adOperationKey, string adOperationId)
            : base(false, false)
        {
            if (owerWindow != null)
                Owner = owerWindow;
            _url = url;
            _adOperationType = adOperationType;
            _adOperationKey = adOperationKey;
            _adOperationId = adOperationId;

            this.SetResourceReference(Window.StyleProperty, typeof(WeldalioWindow));
            Width = 950;
            Height = 700;
            MinWidth = 480;
            MinHeight = 450;
            SetShowInTaskbar(true);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The browser is created here, before Loaded fires, so NavigateToWeb always has a
            // target.
            _positionWebBrowser = MakeWinformBrowser();
            Content = _positionWebBrowser;

            //WindowLoaded
            Loaded += OnLoaded;

            //WindowClosed
            Closed += OnWindowClosed;

            this.LimitWindowSize();
        }
        #endregion //Construct

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handler unhooks itself so the page is navigated only once, even if Loaded is
            // raised again.
            Loaded -= OnLoaded;
            NavigateToWeb();
        }

        private void NavigateToWeb()
        {
            // A null or empty URL leaves the browser blank instead of navigating.
            if (string.IsNullOrEmpty(_url))
                return;

            _positionWebBrowser.nagevite(_url);
        }

        private void WebBrowser_TitleChanged(object sender, TitleChangedEventArgs e)
        {
            // The event can arrive off the WPF UI thread, so the title update is queued on the
            // window's dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    String title = e.Title.ToString();
                    // Empty titles, and titles that arrive while the window is not loaded, are
                    // ignored.
                    if (!string.IsNullOrEmpty(title) && this.IsLoaded)
                    {
                        title = title.GetLimitedTitle();
                        SetTitleContent(title);
                        //加载的时候设置标题，要用原来的Title，不要用HevoWindow的Title
                        Title = title;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure while setting the title is logged and swallowed so it cannot
                    // break the browser callback.
                    LogHelper.Quote.LogError("AdOperationCefWindow Show WebCefWindowTitle Error :" + ex.ToString());
                }
            }), null);
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // The title handler is detached before the browser is disposed, so no late title event
            // reaches a closed window.
            _browser.webBrowser.TitleChanged -= WebBrowser_TitleChanged;
            _positionWebBrowser?.CefDisposed();
            // The clicktype value of "0" marks this action as coming from closing the window.
            Dictionary<string, string> value = new Dictionary<string, string>();
            //用于标记进入关闭按钮
            value.Add("clicktype", "0");
            BratenorControl.SendActionAnywhere(24834, _adOperationType, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.None, value, _adOperationKey, _adOperationId, "click");
        }
    }
}
