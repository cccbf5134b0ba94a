/*
 * Reports failed resource loads from the embedded browser. Only responses with status codes 400
 * through 599 are kept. Their request and response details are packed into an anonymous object.
 * That object is serialized to JSON on a background task, with enums written as names, and passed
 * to Web.AddInnerResourceErrorLog along with the browser's address.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.Handler;
using System.Text.Json.Serialization;
using Weldalio.Sdk.ApmReport;

namespace Weldalio.Sdk.WebIntegration
{
    internal class ResourceRequestHandler : CefSharp.Handler.ResourceRequestHandler
    {
        private static JsonSerializerOptions _jsonSerializerOptions;

        /// <summary>
        /// Built lazily and cached; without locking, two first calls may each build an equivalent
        /// instance.
        /// </summary>
        private static JsonSerializerOptions JsonSerializerOptions
        {
            get
            {
                if (_jsonSerializerOptions == null)
                {
                    var options = new JsonSerializerOptions();
                    options.Converters.Add(new JsonStringEnumConverter());
                    _jsonSerializerOptions = options;
                }
                return _jsonSerializerOptions;
            }
        }
        protected override void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
            // A 404 or 500 is logged, while 200, 302 or 600 returns early.
            if (response.StatusCode < 400 || response.StatusCode >= 600)
            {
                return;
            }
            // The address is read on the callback thread, before Task.Run, so the log shows the
            // page at completion time.
            var address = chromiumWebBrowser.Address;
            var extData = new
            {
                status,
                requestMethod = request.Method,
                requestTransitionType = request.TransitionType,
                requestResourceType = request.ResourceType,
                requestUrl = request.Url,
                requestFlags = request.Flags,
                responseCharset = response.Charset,
                responseMimeType = response.MimeType,
                responseErrorCode = response.ErrorCode,
                responseStatusCode = response.StatusCode,
                responseStatusText = response.StatusText
            };

            // Serialization and logging run off the CEF callback thread; the task is not awaited,
            // so its exceptions go unobserved.
            Task.Run(() =>
            {
                var apmExdata = JsonSerializer.Serialize(extData, JsonSerializerOptions);
                Web.AddInnerResourceErrorLog(extData.requestUrl, address, extData.responseStatusCode.ToString(), apmExdata);
            });
        }
    }
}
