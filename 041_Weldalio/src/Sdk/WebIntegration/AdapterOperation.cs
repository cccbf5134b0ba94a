using System;
using System.IO;
using CefSharp;
using Weldalio.Core.Protocols;
using Weldalio.Util;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The page adapter of one browser: injects the configured scripts into an intercepted page one at
    /// a time (the page's "onClientHook" notice asks for the next), hands intercepted navigations to the
    /// browser's own navigation handling, and answers the client:// scheme with the adapter's files.
    /// </summary>
    internal class AdapterOperation
    {
        private readonly CefWinformBrowser _browser;

        public AdapterOperation(CefWinformBrowser browser)
        {
            _browser = browser;
        }

        /// <summary>Injects script number <paramref name="index"/>; past the last one, every script is in.</summary>
        public JSInjectType InjectJsFile(IFrame frame, int index)
        {
            var files = Singleton<AdapterConfig>.GetInstance().AdapterModel.InjectJsFiles;
            if (frame == null || index < 0 || index >= files.Count)
            {
                return JSInjectType.AFTER_INJECT;
            }
            string path = Path.Combine(AdapterConfig.AdapterDirectory, files[index]);
            if (!File.Exists(path))
            {
                Logger.Error("adapter script missing: " + path);
                return JSInjectType.AFTER_INJECT;
            }
            frame.ExecuteJavaScriptAsync(File.ReadAllText(path), path, 1);
            return JSInjectType.INJECT_WAIT_NOTIFY;
        }

        /// <summary>An intercepted navigation goes through the browser's address handling; true when it was handled there.</summary>
        public bool InterceptUrlCallBack(IWebBrowser webBrowser, IBrowser browser, IFrame frame, string url)
        {
            object address = url;
            return !_browser.Before_Navigate2_deal(ref address);
        }

        /// <summary>client://name answers the text of the adapter folder's file of that name (empty when there is none).</summary>
        public static string InterceptUrlCallBack(string url, int browserId, string postData)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            int start = url.IndexOf("://", StringComparison.Ordinal);
            string name = Uri.UnescapeDataString((start < 0 ? url : url.Substring(start + 3)).Split('?', '#')[0]).Trim('/');
            string path = Path.Combine(AdapterConfig.AdapterDirectory, name);
            return name.Length > 0 && File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }
    }
}
