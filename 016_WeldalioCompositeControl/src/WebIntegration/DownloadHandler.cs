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
    class DownloadHandler : IDownloadHandler
    {
        public DownloadHandler()
        {
        }

        /// <summary>
        /// Every download request is allowed.
        /// </summary>
        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            return true;
        }

        /// <summary>
        /// showDialog lets the user choose where to save, starting from the suggested name. The
        /// using block disposes the callback after Continue. The IsDisposed check skips a callback
        /// that is already gone.
        /// </summary>
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            if (!callback.IsDisposed)
            {
                using (callback)
                {

                    callback.Continue(downloadItem.SuggestedFileName, showDialog: true);

                }
            }
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
        }
    }
}
