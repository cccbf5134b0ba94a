using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Weldalio.Core.Common.Extensions
{
    /// <summary>Receives the outcome of each HTTP request the client makes (the APM reporter registers one).</summary>
    public interface IHttpHandler
    {
        void OnRequest(string url);

        void OnRequestOK(string url, long timeCost);

        void OnRequestError(string url, string errorCode, string errorInfo);

        void OnRequestError(string url, string errorCode, string subBusiness, string errorInfo);

        void OnRequestTimeout(string url, string errorCode, string errorInfo);
    }

    /// <summary>
    /// HttpClient calls that report to <see cref="HttpHandler"/>: the request, then its time cost
    /// in milliseconds, or its failure ("1001" a timeout, "1002" another error, else the HTTP
    /// status code). Failures are rethrown as the plain call would throw them.
    /// </summary>
    public static class HttpClientLogExtension
    {
        /// <summary>The receiver of the reports; none are made while it is null.</summary>
        public static IHttpHandler HttpHandler { get; set; }

        public static Task<HttpResponseMessage> GetAsyncWithLog(this HttpClient client, string url)
            => WithLog(url, () => client.GetAsync(url), r => CheckStatus(url, r));

        public static Task<HttpResponseMessage> PostAsyncWithLog(this HttpClient client, string url, HttpContent content)
            => WithLog(url, () => client.PostAsync(url, content), r => CheckStatus(url, r));

        public static Task<string> GetStringAsyncWithLog(this HttpClient client, string url)
            => WithLog(url, () => client.GetStringAsync(url), _ => true);

        public static Task<Stream> GetStreamAsyncWithLog(this HttpClient client, string url)
            => WithLog(url, () => client.GetStreamAsync(url), _ => true);

        /// <summary>A response with an error status is returned to the caller, and reported as an error.</summary>
        private static bool CheckStatus(string url, HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return true;
            HttpHandler?.OnRequestError(url, ((int)response.StatusCode).ToString(), response.ReasonPhrase);
            return false;
        }

        private static async Task<T> WithLog<T>(string url, Func<Task<T>> request, Func<T, bool> succeeded)
        {
            HttpHandler?.OnRequest(url);
            var stopwatch = Stopwatch.StartNew();
            try
            {
                T result = await request().ConfigureAwait(false);
                stopwatch.Stop();
                if (succeeded(result))
                    HttpHandler?.OnRequestOK(url, stopwatch.ElapsedMilliseconds);
                return result;
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is TimeoutException)
            {
                // HttpClient ends a request that passes its Timeout with a cancellation.
                HttpHandler?.OnRequestTimeout(url, "1001", ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                HttpHandler?.OnRequestError(url, "1002", ex.Message);
                throw;
            }
        }
    }
}
