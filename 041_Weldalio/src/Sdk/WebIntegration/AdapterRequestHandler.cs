/*
 * Adjusts CefSharp request handling for an embedded browser. Before each resource request it
 * builds a User-Agent from the request's own header, a theme marker and a configured extra string.
 * It pushes that string to the browser through a short-lived DevTools client, then hands back a
 * fresh ResourceRequestHandler. Navigations whose URL matches one of the browser's registered
 * regexes go to that regex's callback and are cancelled. The remaining callbacks return false or
 * do nothing, which keeps CefSharp's default behaviour.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ApmReport;
using Weldalio.Util;
using CefSharp;
using CefSharp.DevTools;
using CefSharp.DevTools.Page;
using CefSharp.Handler;
using IRequest = CefSharp.IRequest;

namespace Weldalio.Sdk.WebIntegration
{
    internal class AdapterRequestHandler : IRequestHandler
    {
        private CefWinformBrowser _winformBrowser;
        /// <summary>
        /// Marker for every theme except "ThemeLight"; SetFixedUA swaps it with the light marker
        /// below so only one of the two stays in the string.
        /// </summary>
        private const string _themeDarkFixedUA = " hxPC/weldalio hxtheme/1";
        private const string _themeWhiteFixedUA = " hxPC/weldalio hxtheme/0";


        internal AdapterRequestHandler(CefWinformBrowser cefWinformBrowser)
        {
            this._winformBrowser = cefWinformBrowser;
        }

        /// <summary>
        /// Returning false lets CefSharp handle authentication prompts in its default way.
        /// </summary>
        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy,
            string host, int port,
            string realm, string scheme, IAuthCallback callback)
        {
            // 不做处理
            return false;
        }

        // 确定User-Agent是否要添加固定ua
        private bool GetFixedUA()
        {
            // The comparison is case-sensitive, so any theme name other than exactly "ThemeLight"
            // selects the hxtheme/1 marker.
            if (!Weldalio.UI.Theme.LastThemeName.Equals("ThemeLight"))
            {
                return true;
            }
            return false;
        }

        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            string extraUA = Singleton<AdapterConfig>.GetInstance().AdapterModel.ExtraUa;
            // A missing header gives an empty builder, so the result can be just the markers.
            StringBuilder sb = new StringBuilder(request.GetHeaderByName("User-Agent"));
            sb = SetFixedUA(sb);
            // The extra string is appended with no separator and only once. For example,
            // "Mozilla/5.0" in a dark theme with extra " X" becomes "Mozilla/5.0 hxPC/weldalio
            // hxtheme/1 X".
            if (!string.IsNullOrEmpty(extraUA))
            {
                if (string.IsNullOrEmpty(sb.ToString()) // 情况1：sb为空
                    || !sb.ToString().Contains(extraUA))  //情况2：sb不为空，但是不包含extraUA
                {
                    sb.Append(extraUA);
                }
            }

            // The override is sent browser-wide through DevTools and is not awaited, so this
            // method returns before the override is applied. The client is disposed once the call
            // finishes, whether it succeeded or failed.
            var devToolsClient = chromiumWebBrowser.GetDevToolsClient();
            devToolsClient.Network.SetUserAgentOverrideAsync(sb.ToString(), acceptLanguage: null, platform: null, userAgentMetadata: null)
                .ContinueWith(t => devToolsClient.Dispose());

            // A new instance per request; it only logs error responses after the load completes.
            return new ResourceRequestHandler();
        }

        private StringBuilder SetFixedUA(StringBuilder builder)
        {
            bool flag = GetFixedUA();

            string ua_add = flag ? _themeWhiteFixedUA : _themeDarkFixedUA;

            string ua_replace = flag ? _themeDarkFixedUA : _themeWhiteFixedUA;

            // If the marker for the other theme is present, it is replaced in place. For example,
            // under "ThemeLight" the flag is false, so " hxtheme/1" becomes " hxtheme/0".
            if (builder.ToString().Contains(ua_add))
            {
                return new StringBuilder(builder.ToString().Replace(ua_add, ua_replace));
            }

            // The marker is appended only when it is absent, so repeated requests don't stack
            // copies.
            if (!builder.ToString().Contains(ua_replace))
            {
                builder.Append(ua_replace);
            }
            return builder;
        }

        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool userGesture, bool isRedirect)
        {
            // The first matching entry in enumeration order wins, and later regexes are not tried.
            foreach (var item in _winformBrowser.RegexsToCallbacks)
            {
                var regex = item.Key;
                var callback = item.Value;
                if (regex.IsMatch(request.Url))
                {
                    Logger.Info("On BeforeBrose Intercept Url:" + request.Url, true);
                    callback(chromiumWebBrowser, browser, frame, request.Url);
                    // Returning true cancels the navigation, leaving the URL to the callback
                    // alone.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// False lets the certificate error take its default course.
        /// </summary>
        public bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode,
            string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            return false;
        }

        public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        public void OnPluginCrashed(IWebBrowser chromiumWebBrowser, IBrowser browser, string pluginPath)
        {
        }

        public bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
        }

        public void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host,
            int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            return false;
        }
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
    IRequestCallback callback)
        {
            // Every request proceeds unchanged; the User-Agent is set elsewhere, in
            // GetResourceRequestHandler.
            return CefReturnValue.Continue;
        }
    }
}
