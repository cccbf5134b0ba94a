/*
 * Per-request CefSharp resource handler; its load-complete override does nothing, and it keeps a
 * shared JSON options object.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using CefSharp;

namespace Weldalio.CompositeControl.WebIntegration {
	internal class ResourceRequestHandler : CefSharp.Handler.ResourceRequestHandler {
		private static JsonSerializerOptions _jsonSerializerOptions;

		/// <summary>
		/// The options are created lazily on first use and then reused; the enum converter writes
		/// enums as their names rather than numbers.
		/// </summary>
		private static JsonSerializerOptions JsonSerializerOptions {
			get {
				if (_jsonSerializerOptions == null) {
					_jsonSerializerOptions = new JsonSerializerOptions();
					_jsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
				}
				return _jsonSerializerOptions;
			}
		}

		protected override void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status,
			Int64 receivedContentLength) {
			


		}
	}
}
