using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions;

namespace Product.Voyager.Injection.BusinessServices
{
    /// <summary>
    /// The draw-line library's HTTP service, registered by the main widget: urls go through the
    /// program's https conversion, and each request's events go to the program's HTTP log handler
    /// (HttpClientLogExtension.HttpHandler), as its own requests do.
    /// </summary>
    class WeldalioHttpService : Weldalio.DrawLineLib.Interfaces.IHttpService
    {
        public string ConvertUrl(string url)
        {
            return HttpsManager.ConvertUrl(url);
        }

        public void OnRequest(string url)
        {
            HttpClientLogExtension.HttpHandler?.OnRequest(url);
        }

        public void OnRequestOK(string url, int elapsedMilliseconds)
        {
            HttpClientLogExtension.HttpHandler?.OnRequestOK(url, elapsedMilliseconds);
        }

        public void OnRequestTimeout(string url, string code, string message)
        {
            HttpClientLogExtension.HttpHandler?.OnRequestTimeout(url, code, message);
        }

        public void OnRequestError(string url, string code, string message)
        {
            HttpClientLogExtension.HttpHandler?.OnRequestError(url, code, message);
        }
    }
}
