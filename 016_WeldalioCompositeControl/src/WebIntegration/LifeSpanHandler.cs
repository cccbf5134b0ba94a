using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.Wpf;
using CefSharp.Wpf.Internals;
using CefSharp.Wpf.Rendering;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Util;
using Weldalio.Core;

namespace Weldalio.CompositeControl.WebIntegration
{
    class LifeSpanHandler : ILifeSpanHandler
    {
        public IBrowserNavigationHost parent_module;
        public LifeSpanHandler(IBrowserNavigationHost parent)
        {
            parent_module = parent;
        }

        /// <summary>
        /// Returning false lets the browser close normally.
        /// </summary>
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {

        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {

        }

        /// <summary>
        /// Returning true cancels the popup the browser would open by itself. The target URL goes
        /// to the owning module instead.
        /// </summary>
        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            parent_module.on_new_window(ref newBrowser, targetUrl);
            return true;
        }
    }
}
