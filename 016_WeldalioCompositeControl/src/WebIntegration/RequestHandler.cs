/*
 * Supplies the Chromium browser's request callbacks through CefSharp's IRequestHandler. Navigation
 * is routed to the owning IBrowserNavigationHost, which can veto it; proxy authentication takes
 * credentials from the current ProxyProvider; each resource request gets a fresh
 * ResourceRequestHandler. The other callbacks return fixed answers or do nothing.
 */
using System;
using System.Net.Http.Headers;
using CefSharp;

namespace Weldalio.CompositeControl.WebIntegration {
	internal class RequestHandler  : IRequestHandler {
		
		/// <summary>
		/// Host that decides whether a navigation may proceed; set once by the constructor.
		/// </summary>
		private IBrowserNavigationHost parent_moudle;

		public RequestHandler(IBrowserNavigationHost parent_control) {
			this.parent_moudle = parent_control;
		}
		
		/// <summary>
		/// Cookies may be read and stored for every request.
		/// </summary>
		public bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request) {
			return true;
		}
		
		public bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, Cookie cookie) {
			return true;
		}
		
		public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, String originUrl, bool isProxy, String host, int port, String realm,
			String scheme, IAuthCallback callback) {
			// Credentials are supplied only for proxy challenges, and only when the current proxy
			// is enabled and has credentials turned on; returning false for any other challenge
			// cancels the authentication.
			if (isProxy && Core.Proxy.ProxyProvider.Current.ProxyEnabled && Core.Proxy.ProxyProvider.Current.CredentialsEnable) {
				callback.Continue(Core.Proxy.ProxyProvider.Current.UserName,Core.Proxy.ProxyProvider.Current.Password);
				return true;
			}
			else
				return false;
		}
		
		public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
			Boolean isNavigation, Boolean isDownload, String requestInitiator, ref Boolean disableDefaultHandling) {
			// A new handler object is created for each request rather than shared.
			return new ResourceRequestHandler();
		}
		
		public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response) {
			return null;
		}
		
		/// <summary>
		/// Returning true cancels the navigation; false lets it proceed.
		/// </summary>
		public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect) {
			// Before the browser is initialised the host is not consulted and navigation is
			// allowed.
			if (!chromiumWebBrowser.IsBrowserInitialized)
				return false;
			
			// The URL is boxed into an Object because a ref argument must match the host method's
			// parameter type exactly.
			Object url = request.Url.ToString();
			// The host answers true to allow the navigation, so its false is inverted into the
			// cancel result.
			if (!parent_moudle.Before_Navigate2_deal(ref url))
				return true; //cancel this jump
			return false;
		}
		
		public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback) {
			return CefReturnValue.Continue;
		}
		
		/// <summary>
		/// Returning false means certificate errors are not overridden, so such requests do not
		/// continue.
		/// </summary>
		public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, String requestUrl, ISslInfo sslInfo, IRequestCallback callback) {
			return false;
		}
		
		public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser) {
		}
		
		public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, String targetUrl, WindowOpenDisposition targetDisposition, bool userGesture) {
			return false;
		}
		
		public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, String pluginPath) {
		}
		
		public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, String url) {
			return false;
		}
		
		public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, String originUrl, Int64 newSize, IRequestCallback callback) {
			return false;
		}
		
		public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status) {
		}
		
		public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser) {
		}
		public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, Int64 receivedContentLength) {
			
		}
		
		public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, ref String newUrl) {
		}
		
		public void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref String newUrl) {
		}
		
		public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response) {
			return false;
		}
		
		public bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, String host, int port, System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates,
			ISelectClientCertificateCallback callback) {
			return false;
		}
	}
}
