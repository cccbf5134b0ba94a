using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Util;

namespace Weldalio.Util
{
    public class HttpHelper
    {
        internal const int TIMEOUT = 4000;
        private static readonly ConcurrentDictionary<string, byte> _httpsFailedHosts;

        static HttpHelper()
        {
            _httpsFailedHosts = new ConcurrentDictionary<string, byte>();
        }

        /// <summary>
        /// Unified HTTP request method using HttpClient best practices
        /// </summary>
        internal static async Task<HttpResponseMessage> SendHttpClientRequestAsync(
            HttpMethod method, string url, byte[] data = null, 
            string contentType = "application/x-www-form-urlencoded", int timeout = TIMEOUT, 
            string cookie = null, Dictionary<string, string> headers = null, HttpContent content = null)
        {
            var normalizedUrl = DnsManager.Instance.GetSDKOverrideURL(url);

            while (true)
            {
                var requestUrl = TryChangeHttpsUrl(normalizedUrl);
                Stopwatch stopWatch = Stopwatch.StartNew();
                HttpRequestMessage request = null;
                bool requestOwnershipTransferred = false;
                try
                {
                    LogHelper.Quote.LogDebug($"HTTP {method} {requestUrl}");
            
                    // HTTP request count statistics
                    APMLogger.HTTP.AddHttpCount(requestUrl);
                    
                    request = new HttpRequestMessage(method, requestUrl);
                    
                    // Add request body if data is provided
                    if (data != null && data.Length > 0)
                    {
                        request.Content = new ByteArrayContent(data);
                        request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(contentType);
                    }
                    else if (content != null)
                    {
                        request.Content = content;
                    }
                    
                    // Add cookies if provided
                    if (!string.IsNullOrEmpty(cookie))
                    {
                        request.Headers.Add("Cookie", cookie);
                    }
                    
                    // Add custom headers if provided
                    if (headers != null)
                    {
                        foreach (var header in headers)
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }

                    var response = await HttpClientFactory.GetOrCreateClient(timeout).SendAsync(request);
                    
                    // Log HTTP time cost
                    var uri = new Uri(requestUrl);
                    APMLogger.HTTP.AddHttpTimeCost(requestUrl, (int)stopWatch.ElapsedMilliseconds, uri.Host, "", "", "");
                    requestOwnershipTransferred = true;
                    return response;
                }
                catch (HttpRequestException ex)
                {
                    APMLogger.HTTP.AddHttpErrorLog(requestUrl, "-1", ex.Message, request, "", timeout);
                    if (TryScheduleHttpsDowngrade(ex, requestUrl))
                    {
                        continue;
                    }

                    throw;
                }
                catch (TaskCanceledException canceledEx)
                {
                    APMLogger.HTTP.AddHttpTimeout(requestUrl, canceledEx.Message, request, "", timeout);
                    if (TryScheduleHttpsDowngrade(canceledEx.InnerException ?? canceledEx, requestUrl))
                    {
                        continue;
                    }

                    throw new TimeoutException($"HTTP request timeout: {requestUrl}", canceledEx);
                }
                catch (Exception ex)
                {
                    APMLogger.HTTP.AddHttpErrorLog(requestUrl, "-1", ex.Message, request, "", timeout);
                    if (TryScheduleHttpsDowngrade(ex, requestUrl))
                    {
                        continue;
                    }

                    throw;
                }
                finally
                {
                    if (!requestOwnershipTransferred)
                    {
                        // The caller's content is kept for the retry over HTTP.
                        if (request != null && content != null) request.Content = null;
                        request?.Dispose();
                    }
                    stopWatch.Stop();
                }

            }
        }

        private static bool TryScheduleHttpsDowngrade(Exception ex, string url)
        {
            if (
                string.IsNullOrEmpty(url) ||
                !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            
            if (!IsSslTlsError(ex))
            {
                return false;
            }
            
            Uri uriHost = new Uri(url);
            _httpsFailedHosts.TryAdd(uriHost.Host, 0);
            LogHelper.Quote.LogError("HTTPS failed for " + uriHost.Host + ", retrying with HTTP: " + ex.Message);
            return true;
        }

        /// <summary>
        /// Send GET HTTP request using HttpClient
        /// </summary>
        private static async Task<string> GetStringWithHttpClientAsync(
            string url, string contentType = "application/x-www-form-urlencoded", 
            int timeout = TIMEOUT, Encoding encoding = null, 
            string cookie = null, Dictionary<string, string> headers = null)
        {
            var response = await SendHttpClientRequestAsync(
                HttpMethod.Get, url, null, contentType, timeout, cookie, headers);
            
            using (response)
            {
                response.EnsureSuccessStatusCode();
                
                if (encoding != null)
                {
                    // Use custom encoding
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    return encoding.GetString(bytes);
                }
                else
                {
                    // Use default encoding detection
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        /// <summary>
        /// Send POST HTTP request using HttpClient
        /// </summary>
        private static async Task<string> PostStringWithHttpClientAsync(
            string url, byte[] data, string contentType = "application/x-www-form-urlencoded", 
            int timeout = TIMEOUT, Encoding encoding = null, 
            string cookie = null, Dictionary<string, string> headers = null)
        {
            var response = await SendHttpClientRequestAsync(
                HttpMethod.Post, url, data, contentType, timeout, cookie, headers);
            
            using (response)
            {
                response.EnsureSuccessStatusCode();
                
                if (encoding != null)
                {
                    // Use custom encoding
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    return encoding.GetString(bytes);
                }
                else
                {
                    // Use default encoding detection
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        /// <summary>
        /// Send PUT HTTP request using HttpClient
        /// </summary>
        private static async Task<string> PutStringWithHttpClientAsync(
            string url, byte[] data, string contentType = "application/x-www-form-urlencoded", 
            int timeout = TIMEOUT, Encoding encoding = null, 
            string cookie = null, Dictionary<string, string> headers = null)
        {
            var response = await SendHttpClientRequestAsync(
                HttpMethod.Put, url, data, contentType, timeout, cookie, headers);

            using (response)
            {
                response.EnsureSuccessStatusCode();
                
                if (encoding != null)
                {
                    // Use custom encoding
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    return encoding.GetString(bytes);
                }
                else
                {
                    // Use default encoding detection
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }
        private static async Task<string> DeleteStringWithHttpClientAsync(
            string url,  byte[] data, string contentType = "application/x-www-form-urlencoded", 
            int timeout = TIMEOUT, Encoding encoding = null, 
            string cookie = null, Dictionary<string, string> headers = null)
        {
            var response = await SendHttpClientRequestAsync(
                HttpMethod.Delete, url, data, contentType, timeout, cookie, headers);
            
            using (response)
            {
                response.EnsureSuccessStatusCode();
                
                if (encoding != null)
                {
                    // Use custom encoding
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    return encoding.GetString(bytes);
                }
                else
                {
                    // Use default encoding detection
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        /// <summary>
        /// Extract cookies from HTTP response headers
        /// </summary>
        private static Dictionary<string, string> ExtractCookiesFromResponse(HttpResponseMessage response)
        {
            var cookies = new Dictionary<string, string>();
            
            if (response.Headers.TryGetValues("Set-Cookie", out var setCookieHeaders))
            {
                foreach (var setCookie in setCookieHeaders)
                {
                    // Simple cookie parsing - extract name=value part before first semicolon
                    var cookiePart = setCookie.Split(';')[0].Trim();
                    var parts = cookiePart.Split(new[] { '=' }, 2);
                    
                    if (parts.Length == 2)
                    {
                        var name = parts[0].Trim();
                        var value = parts[1].Trim();
                        cookies[name] = value;
                    }
                }
            }
            
            return cookies;
        }
        
        /// <summary>
        /// Checks for SSL/TLS handshake failures including inside inner exceptions.
        /// Checks for keywords SSL, TLS, certificate,
        /// handshake, secure channel or an AuthenticationException instance.
        /// </summary>
        /// <param name="ex">The exception to inspect.</param>
        /// <returns>True if an SSL/TLS handshake failure was detected; false otherwise.</returns>
        private static bool IsSslTlsError(Exception ex)
        {
            if (ex == null) return false;
            
            var message = ex.Message;
            
            if (message.Contains("SSL", StringComparison.OrdinalIgnoreCase) ||
                message.Contains("TLS", StringComparison.OrdinalIgnoreCase) ||
                message.Contains("certificate", StringComparison.OrdinalIgnoreCase) ||
                message.Contains("handshake", StringComparison.OrdinalIgnoreCase) ||
                message.Contains("secure channel", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            
            if (ex.InnerException is AuthenticationException)
                return true;
            
            return IsSslTlsError(ex.InnerException);
        }

        /// <summary>
        /// CommonHttpRequestAsync with explicit encoding
        /// </summary>
        private static async Task<string> CommonHttpRequestAsync(HttpMethod method, string url, string data, 
            string contentType, int timeout = TIMEOUT, Encoding encoding = null, 
            string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                byte[] requestData = encoding != null ? encoding.GetBytes(data) : Encoding.UTF8.GetBytes(data);
                
                if (method == HttpMethod.Post)
                {
                    return await PostStringWithHttpClientAsync(url, requestData, contentType, timeout, encoding, cookie, headers);
                }
                else if (method == HttpMethod.Put)
                {
                    return await PutStringWithHttpClientAsync(url, requestData, contentType, timeout, encoding, cookie, headers);

                }
                else if (method == HttpMethod.Delete)
                {
                    return await DeleteStringWithHttpClientAsync(url, requestData, contentType, timeout, encoding, cookie,
                        headers);
                }
                else
                {
                    throw new NotSupportedException($"HTTP method {method} not supported");
                }
            }
            catch (HttpRequestException ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CommonHttpRequestAsync.HttpHelper", $"HTTP {method} Error, url: {url}");
                return null;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CommonHttpRequestAsync.HttpHelper", $"Unexpected error, url: {url}");
                return null;
            }
        }
        
        private static string TryChangeHttpsUrl(string url)
        {
            Uri uriHost = new Uri(url);
            if (_httpsFailedHosts.ContainsKey(uriHost.Host))
            {
                url = url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? "http://" + url.Substring("https://".Length) : url;
                LogHelper.Quote.LogError("begin http request: " + url);
                APMBussinessLog.HttpsToHttp(uriHost.Host, url);
            }
            return url;
        }
        #region Get Methods

        /// <summary>
        /// HTTP GET request, returns a string response.
        /// </summary>
        /// <param name="url">URL（GET parameters are already appended）</param>
        /// <param name="contentType">Content-Type（Optional. Defaults to "application/x-www-form-urlencoded".）</param>
        /// <param name="timeout">Timeout in milliseconds (positive for seconds)</param>
        /// <param name="encoding">Encoding（null, auto-detection）</param>
        /// <param name="cookie">Custom request cookie (all cookies combined into one string)</param>
        /// <param name="headers">Custom request headers</param>
        /// <returns>String response or null(when error occurs)</returns>
        public static async Task<string> HttpGetStringAsync(string url, string contentType = "application/x-www-form-urlencoded", 
            int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                return await GetStringWithHttpClientAsync(url, contentType, timeout, encoding, cookie, headers);
            }
            catch (HttpRequestException ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpGetStringAsync.HttpHelper", $"HTTP GET Error, url: {url}");
                return null;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpGetStringAsync.HttpHelper", $"Unexpected error, url: {url}");
                return null;
            }
        }

        /// <summary>
        /// HTTP GET request, returns a byte array response.
        /// </summary>
        /// <param name="url">URL（GET parameters are already appended）</param>
        /// <param name="timeout">Timeout in milliseconds (positive for seconds)</param>
        /// <returns>Byte array response or null(when error occurs)</returns>
        /// <summary>
        /// An address as a browser takes it: trimmed, and with http:// before one that names no
        /// scheme (a notice's link may come without it).
        /// </summary>
        public static string FormatUrl(string url)
        {
            url = (url ?? string.Empty).Trim();
            return url.Length == 0 || url.Contains("://") ? url : "http://" + url;
        }

        public static Task<byte[]> HttpByteArrayAsync(string url, int timeout = TIMEOUT)
        {
            return HttpByteArrayAsync(url, null, "application/x-www-form-urlencoded", timeout);
        }

        /// <summary>
        /// HTTP request returning a byte array: GET when data is null, else POST of data; asked up to
        /// tryCount times while it fails.
        /// </summary>
        /// <returns>Byte array response or null(when every try fails)</returns>
        public static async Task<byte[]> HttpByteArrayAsync(string url, string data, string contentType, int timeout = TIMEOUT, int tryCount = 1)
        {
            for (int tried = 1; ; tried++)
            {
                try
                {
                    using (var response = await SendHttpClientRequestAsync(data == null ? HttpMethod.Get : HttpMethod.Post, url,
                        data == null ? null : Encoding.UTF8.GetBytes(data), contentType, timeout))
                    {
                        response.EnsureSuccessStatusCode();
                        return await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (HttpRequestException ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "HttpByteArrayAsync.HttpHelper", $"HTTP {(data == null ? "GET" : "POST")} (byte[]) Error, url: {url}");
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "HttpByteArrayAsync.HttpHelper", $"Unexpected error, url: {url}");
                }
                if (tried >= tryCount)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// HTTP GET request, returns string response and extracts cookies from response headers.
        /// </summary>
        /// <param name="url">URL（GET parameters are already appended）</param>
        /// <param name="timeout">Timeout in milliseconds (positive for seconds)</param>
        /// <returns>Tuple of (response content, response cookies) or null(when error occurs)</returns>
        public static async Task<(string content, Dictionary<string, string> cookies)?> HttpGetWithCookiesAsync(string url, int timeout = TIMEOUT)
        {
            try
            {
                using (var response = await SendHttpClientRequestAsync(HttpMethod.Get, url, null, "application/x-www-form-urlencoded", timeout))
                {
                    response.EnsureSuccessStatusCode();
                    var cookies = ExtractCookiesFromResponse(response);
                    var content = await response.Content.ReadAsStringAsync();
                    return (content, cookies);
                }
            }
            catch (HttpRequestException ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpGetWithCookiesAsync.HttpHelper", $"HTTP GET (with cookies) Error, url: {url}");
                return null;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpGetWithCookiesAsync.HttpHelper", $"Unexpected error, url: {url}");
                return null;
            }
        }
        #endregion
        #region Post Methods

        /// <summary>
        /// HTTP POST request to send a string to the server, returns a string response.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">字典类型（键值对）</param>
        /// <returns>String response or null(when error occurs)</returns>
        public static async Task<string> PostStringAsync(string url, Dictionary<string, string> data)
        {
            var sb = new StringBuilder();
            foreach (var item in data)
            {
                sb.Append(item.Key).Append("=").Append(item.Value).Append(";");
            }
            return await HttpPostStringAsync(url, sb.ToString(), "application/x-www-form-urlencoded");
        }
        /// <summary>
        /// HTTP POST, post a string to server, get a string as a return value.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">Data</param>
        /// <param name="contentType">内容Content-Type</param>
        /// <param name="timeout">超时时间（ms，正数为秒）</param>
        /// <param name="encoding">编码方式</param>
        /// <param name="cookie">Custom request cookie (all cookies combined into one string)</param>
        /// <param name="headers">Custom request headers</param>
        /// <returns>String response or null(when error occurs)</returns>
        public static async Task<string> HttpPostStringAsync(string url, string data, 
            string contentType = "application/x-www-form-urlencoded", int timeout = HttpHelper.TIMEOUT, 
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHttpRequestAsync(HttpMethod.Post, url, data, contentType, timeout, encoding, cookie, headers);
        }

        /// <summary>
        /// HTTP POST 发送字符串到服务器，并获取一个字符串的返回值。
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">POST数据</param>
        /// <param name="contentType">内容Content-Type</param>
        /// <param name="timeout">超时时间（ms，正数为秒）</param>
        /// <param name="encoding">编码方式</param>
        /// <param name="cookie">Custom request cookie (all cookies combined into one string)</param>
        /// <param name="headers">Custom request headers</param>
        /// <returns>String response or null(when error occurs)</returns>
        [Obsolete("HttpHelper.HttpPostString is obsolete, use HttpHelper.HttpPostStringAsync instead")]
        public static string HttpPostString(string url, string data, 
            string contentType = "application/x-www-form-urlencoded", int timeout = HttpHelper.TIMEOUT, 
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return Task.Run(() => HttpPostStringAsync(url, data, contentType, timeout, encoding, cookie, headers))
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Post a byte array to server via HTTP POST, return a string response.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">Byte array</param>
        /// <param name="contentType">Content-Type</param>
        /// <param name="timeout">Timeout in milliseconds (positive for seconds)</param>
        /// <param name="encoding">Encoding</param>
        /// <param name="cookie">Custom request cookie (all cookies combined into one string)</param>
        /// <param name="headers">Custom request headers</param>
        /// <returns>String response or null(when error occurs)</returns>
        public static async Task<string> HttpPostByteAsync(string url, byte[] data, 
            string contentType = "application/x-www-form-urlencoded", int timeout = HttpHelper.TIMEOUT, 
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                return await PostStringWithHttpClientAsync(url, data, contentType, timeout, encoding, cookie, headers);
            }
            catch (HttpRequestException ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpPostByteAsync.HttpHelper", $"HTTP POST (byte[]) Error, url: {url}");
                return null;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpPostByteAsync.HttpHelper", $"Unexpected error, url: {url}");
                return null;
            }
        }

        /// <summary>
        /// HTTP POST byte array and return full response data (status code, body, headers).
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">Byte array to send</param>
        /// <param name="contentType">Content-Type</param>
        /// <param name="timeout">Timeout in milliseconds (positive for seconds)</param>
        /// <param name="encoding">Encoding</param>
        /// <param name="cookie">Custom request cookie (all cookies combined into one string)</param>
        /// <param name="headers">Custom request headers</param>
        /// <returns>HttpResponseData or null(when error occurs)</returns>
        public static async Task<HttpResponseData> HttpPostByteWithResponseAsync(string url, byte[] data, 
            string contentType = "application/x-www-form-urlencoded", int timeout = HttpHelper.TIMEOUT, 
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                using (var response = await SendHttpClientRequestAsync(HttpMethod.Post, url, data, contentType, timeout, cookie, headers))
                {
                    var responseBytes = await response.Content.ReadAsByteArrayAsync();
                    var responseHeaders = new Dictionary<string, string>();
                    
                    foreach (var header in response.Headers)
                    {
                        responseHeaders[header.Key] = string.Join(",", header.Value);
                    }
                    
                    foreach (var header in response.Content.Headers)
                    {
                        responseHeaders[header.Key] = string.Join(",", header.Value);
                    }
                    
                    return new HttpResponseData
                    {
                        StatusCode = response.StatusCode,
                        Data = responseBytes,
                        Headers = responseHeaders
                    };
                }
            }
            catch (HttpRequestException ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpPostByteWithResponseAsync.HttpHelper", $"HTTP POST Error, url: {url}");
                return null;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HttpPostByteWithResponseAsync.HttpHelper", $"Unexpected error, url: {url}");
                return null;
            }
        }

        /// <summary>
        /// Execute HTTP PUT, send a string to the server, and get a string as a return value.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">Data</param>
        /// <param name="contentType">Content-Type</param>
        /// <param name="timeout">Timeout in milliseconds (positive for seconds)</param>
        /// <param name="encoding">Encoding</param>
        /// <param name="cookie">Custom request cookie (all cookies combined into one string)</param>
        /// <param name="headers">Custom request headers</param>
        /// <returns>String response or null(when error occurs)</returns>
        public static async Task<string> HttpPutStringAsync(string url, string data, 
            string contentType = "application/x-www-form-urlencoded", int timeout = HttpHelper.TIMEOUT, 
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHttpRequestAsync(HttpMethod.Put, url, data, contentType, timeout, encoding, cookie, headers);
        }

        public static async Task<string> HttpDeleteStringAsync(string url, string data, 
            string contentType = "application/x-www-form-urlencoded", int timeout = HttpHelper.TIMEOUT, 
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHttpRequestAsync(HttpMethod.Delete, url, data, contentType, timeout, encoding, cookie, headers);
        }
        
        #endregion
    }
}
