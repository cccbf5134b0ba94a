using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Snappy;
using Weldalio.Core.Protocols;
using Weldalio.Util;

namespace Weldalio.Core
{
    /// <summary>
    /// Process-wide HTTP entry points, the shared cookie-keeping client and the shared snappy
    /// decompressor. The requests hand on to HttpHelper; a failed request gives null.
    /// </summary>
    public static class Globals
    {
        /// <summary>Shared client that keeps the cookies its replies set (need_cookie posts use it).</summary>
        public static readonly HttpClient global_client = new HttpClient(new HttpClientHandler
        {
            UseCookies = true,
            CookieContainer = new CookieContainer(),
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        });

        public static SnappyDecompressor PublicSnappyDecompressor { get; } = new SnappyDecompressor();

        public static string GetMacAddress()
        {
            return HardWareHelper.GetMacAddress();
        }

        /// <param name="automaticDecompress">gzip/deflate replies are always decompressed by HttpHelper's client</param>
        /// <param name="bCloseConnection">ask the server to close the connection after the reply</param>
        public static Task<string> HttpGetStringAsync(string url, bool automaticDecompress = false, bool bCloseConnection = true)
        {
            return HttpHelper.HttpGetStringAsync(url, headers: bCloseConnection ? new Dictionary<string, string> { { "Connection", "close" } } : null);
        }

        public static Task<string> HttpGetStringAsync(string url, string cookie_header, string cookie_content)
        {
            return HttpHelper.HttpGetStringAsync(url, headers: new Dictionary<string, string> { { cookie_header, cookie_content } });
        }

        public static Task<string> HttpGetStringAsync(string url, Dictionary<string, string> head)
        {
            return HttpHelper.HttpGetStringAsync(url, headers: head);
        }

        public static Task<string> HttpGetStringAsync(string url, string cookie, double timeoutSeconds = 0, Dictionary<string, string> head = null)
        {
            return HttpHelper.HttpGetStringAsync(url, timeout: Milliseconds(timeoutSeconds), cookie: cookie, headers: head);
        }

        public static Task<string> HttpGetGbkStringAsync(string url)
        {
            return HttpHelper.HttpGetStringAsync(url, encoding: WeldalioHelper.GbkEncoding);
        }

        /// <summary>GET whose status is wanted as well as the body; a failed request throws.</summary>
        public static async Task<HttpGetResult> HttpGetResultAsync(string url, string cookie, double timeoutSeconds, Dictionary<string, string> head)
        {
            using (var response = await HttpHelper.SendHttpClientRequestAsync(HttpMethod.Get, url, timeout: Milliseconds(timeoutSeconds), cookie: cookie, headers: head))
            {
                return new HttpGetResult { StatusCode = response.StatusCode.ToString(), Content = await response.Content.ReadAsStringAsync() };
            }
        }

        public static Task<byte[]> HttpByteArrayAsync(string url)
        {
            return HttpHelper.HttpByteArrayAsync(url);
        }

        /// <summary>Text of a reply whose body is a gzip file (gunzipped when gzip is true), UTF-8; null on failure.</summary>
        public static async Task<string> HttpByteArrayAsyncByGZip(string url, bool gzip)
        {
            var bytes = await HttpHelper.HttpByteArrayAsync(url);
            if (bytes == null)
            {
                return null;
            }
            if (!gzip)
            {
                return Encoding.UTF8.GetString(bytes);
            }
            using (var reader = new StreamReader(new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress), Encoding.UTF8))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public static async Task<HttpResponseMessage> HttpPostAsync(string url, HttpContent http_content, bool need_cookie = false)
        {
            if (need_cookie)
            {
                try
                {
                    return await global_client.PostAsync(url, http_content);
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "HttpPostAsync.Globals", $"url: {url}");
                    return null;
                }
            }
            return await HttpPostStringAsync(url, http_content, null);
        }

        public static async Task<HttpResponseMessage> HttpPostStringAsync(string url, HttpContent http_content, string cookie, Dictionary<string, string> head = null)
        {
            try
            {
                return await HttpHelper.SendHttpClientRequestAsync(HttpMethod.Post, url, cookie: cookie, headers: head, content: http_content);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpPostStringAsync.Globals", $"url: {url}");
                return null;
            }
        }

        private static int Milliseconds(double seconds)
        {
            return seconds > 0 ? (int)(seconds * 1000) : HttpHelper.TIMEOUT;
        }
    }

    /// <summary>Status (as HttpStatusCode's name) and body of a GET.</summary>
    public class HttpGetResult
    {
        public string StatusCode { get; set; }
        public string Content { get; set; }
    }
}
