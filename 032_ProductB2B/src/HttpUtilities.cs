using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// The HTTP calls of the B2B product's web requests, which its callers name: a GET of an
    /// address's text goes through the library's shared HTTP client (proxy and logging as everywhere else), and
    /// so do the POSTs of a form or a JSON body.
    /// </summary>
    public static class HttpUtilities
    {
        public static Task<string> HttpGetStringAsync(string url)
        {
            return Weldalio.Core.Globals.HttpGetStringAsync(url);
        }

        /// <summary>
        /// POSTs the fields as a url-encoded form body with the given headers (none when null) and the
        /// time-out in milliseconds; the reply's text, or an empty string when the request failed. A zipped
        /// exchange (<paramref name="isZip"/>) reads the reply as <see cref="PostAsync"/> does.
        /// </summary>
        public static Task<string> HttpPostBodyFormAsync(string url, Dictionary<string, string> headers, IDictionary<string, string> body, int timeOutMilliseconds, bool isZip = false)
        {
            return PostAsync(url, headers, ToQueryString(body), "application/x-www-form-urlencoded", timeOutMilliseconds, isZip);
        }

        /// <summary>
        /// POSTs <paramref name="bodyJson"/> as a JSON body to the address with the query fields after it; else as
        /// <see cref="HttpPostBodyFormAsync"/>.
        /// </summary>
        public static Task<string> HttpPostBodyJsonAsync(string url, Dictionary<string, string> headers, IDictionary<string, string> queryParams, int timeOutMilliseconds, string bodyJson, bool isZip = false)
        {
            var query = ToQueryString(queryParams);
            if (query.Length > 0)
                url += (url.Contains("?") ? "&" : "?") + query;
            return PostAsync(url, headers, bodyJson ?? string.Empty, "application/json", timeOutMilliseconds, isZip);
        }

        private static string ToQueryString(IDictionary<string, string> fields)
        {
            return string.Join("&", (fields ?? new Dictionary<string, string>()).Select(it => Uri.EscapeDataString(it.Key) + "=" + Uri.EscapeDataString(it.Value ?? string.Empty)));
        }

        /// <summary>
        /// The POST behind both forms. A zipped exchange asks for a gzip reply and inflates a reply that comes
        /// gzip-compressed (it starts with the gzip mark) before reading it as UTF-8 text.
        /// </summary>
        private static async Task<string> PostAsync(string url, Dictionary<string, string> headers, string body, string contentType, int timeOutMilliseconds, bool isZip)
        {
            if (!isZip)
                return await Weldalio.Util.HttpHelper.HttpPostStringAsync(url, body, contentType, timeOutMilliseconds, headers: headers) ?? string.Empty;
            var zip_headers = new Dictionary<string, string>(headers ?? new Dictionary<string, string>()) { ["Accept-Encoding"] = "gzip" };
            var reply = await Weldalio.Util.HttpHelper.HttpPostByteWithResponseAsync(url, Encoding.UTF8.GetBytes(body), contentType, timeOutMilliseconds, headers: zip_headers);
            return reply?.Data == null ? string.Empty : ReadZippedReply(reply.Data);
        }

        internal static string ReadZippedReply(byte[] data)
        {
            bool gzipped = data.Length >= 2 && data[0] == 0x1F && data[1] == 0x8B;
            return Encoding.UTF8.GetString(gzipped ? Weldalio.Common.GzipUtil.Decompress(data) : data);
        }
    }
}
