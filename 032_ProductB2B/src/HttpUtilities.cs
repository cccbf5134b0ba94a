using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// The HTTP calls of the B2B product's web requests, which its callers name and no file held: a GET of an
    /// address's text goes through the library's shared HTTP client (proxy and logging as everywhere else), and
    /// so does a POST of a form.
    /// </summary>
    public static class HttpUtilities
    {
        public static Task<string> HttpGetStringAsync(string url)
        {
            return Weldalio.Core.Globals.HttpGetStringAsync(url);
        }

        /// <summary>
        /// POSTs the fields as a url-encoded form body with the given headers (none when null) and the
        /// time-out in milliseconds; the reply's text, or an empty string when the request failed.
        /// </summary>
        public static async Task<string> HttpPostBodyFormAsync(string url, Dictionary<string, string> headers, Dictionary<string, string> body, int timeOutMilliseconds)
        {
            var form = string.Join("&", (body ?? new Dictionary<string, string>()).Select(it => Uri.EscapeDataString(it.Key) + "=" + Uri.EscapeDataString(it.Value ?? string.Empty)));
            return await Weldalio.Util.HttpHelper.HttpPostStringAsync(url, form, timeout: timeOutMilliseconds, headers: headers) ?? string.Empty;
        }
    }
}
