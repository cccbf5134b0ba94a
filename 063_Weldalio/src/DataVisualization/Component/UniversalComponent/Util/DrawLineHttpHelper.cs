/*
 * Sends HTTP requests for the line-drawing feature over HttpWebRequest and returns the body as
 * bytes or a decoded string. DrawlineHttpCommonRequestAsync picks a cookie and routes by verb to
 * the static GET, POST, PUT or DELETE helpers; the body-carrying verbs encode their data in
 * CommonHttpRequestAsync, and all of them reach RequestAsync and then Request, which builds the
 * request, enforces timeouts, reads and un-gzips the body and wraps it in HttpResponse. Two static
 * fields, version and changeVersion, are shared by every call: after one closed-connection
 * failure, all later requests in the process use HTTP/1.0. Request reports each outcome through
 * HttpHandler and rethrows its errors.
 */
using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions.HttpClientLogExtension;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public class DrawLineHttpHelper : IDrawLineHttpHelper
    {
        /// <summary>
        /// Passes no content type and no cookie; any exception, timeouts included, is logged and
        /// turned into a null result.
        /// </summary>
        public async Task<byte[]> HttpGetByteArrayAsync(string url, int timeout)
        {
            try
            {
                HttpResponse response = await Request(Method.GET, url, null, null, timeout);
                return response.GetData();
            }
            catch (Exception ex)
            {
                Logger.Error("DrawLineHttpHelper HttpGetByteArrayAsync " + ex.Message);
            }

            return null;
        }

        public async Task<string> DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod method, string url, string contentType, int timeOut,
            string data, Dictionary<string, string> headers, string parameters)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return string.Empty;
                }

                if (url.Contains("?") && !string.IsNullOrEmpty(parameters))
                {
                    string[] urlArray = url.Split('?');
                    url = urlArray[0] + "?" + parameters;
                }

                // Falls back to a forced cookie fetch only when the site cookie is empty.
                var cookie = CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(cookie))
                {
                    cookie = await CookieManager.ForceGetCookie();
                }

                string str = string.Empty;

                // A verb outside these four leaves str empty, so the method returns an empty
                // string without sending anything.
                switch (method)
                {
                    // GET sends no body and uses URLENCODED as its Content-Type.
                    case IDrawLineHttpHelper.HttpMethod.GET:
                        str = await HttpGetStringAsync(url, contentType, HttpContentType.URLENCODED, timeOut, null, cookie, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.POST:
                        str = await HttpPostStringAsync(url, data, contentType, timeOut, null, cookie, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.PUT:
                        str = await HttpPutStringAsync(url, data, contentType, timeOut, null, cookie, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.DELETE:
                        str = await HttpDeleteStringAsync(url, data, contentType, timeOut, null, cookie, headers);
                        break;
                }

                // A null from a lower helper, such as CommonHttpRequestAsync after a WebException,
                // becomes an empty string here.
                return !string.IsNullOrEmpty(str) ? str : string.Empty;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The data argument is not forwarded; GET reaches RequestAsync with no body.
        /// </summary>
        public static async Task<string> HttpGetStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await RequestAsync(Method.GET, url, null, contentType, timeout, encoding, cookie, headers);
        }

        public static async Task<string> HttpPostStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHttpRequestAsync(Method.POST, url, data, contentType, timeout, encoding, cookie, headers);
        }

        public static async Task<string> HttpPutStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHttpRequestAsync(Method.PUT, url, data, contentType, timeout, encoding, cookie, headers);
        }

        public static async Task<string> HttpDeleteStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHttpRequestAsync(Method.DELETE, url, data, contentType, timeout, encoding, cookie, headers);
        }

        /// <summary>
        /// Encodes data with the given encoding or UTF-8, so data must not be null. A WebException
        /// is logged and yields null; other exceptions, such as TimeoutException, propagate to the
        /// caller.
        /// </summary>
        private static async Task<string> CommonHttpRequestAsync(Method method, string url, string data, string contentType, int timeout = 4000, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                byte[] buffer;
                if (encoding == null)
                {
                    buffer = System.Text.Encoding.UTF8.GetBytes(data);
                }
                else
                {
                    buffer = encoding.GetBytes(data);
                }
                url = HttpsManager.ConvertUrl(url);
                return await RequestAsync(method, url, buffer, contentType, timeout, encoding, cookie, headers);
            }
            catch (WebException ex)
            {
                Logger.Error(string.Format("CommonHttpRequestAsync add in httpsFailedHosts, url: {0} Error: {1}", url, ex.Message));
            }
            return null;
        }

        /// <summary>
        /// 网络请求，返回Task<string></string>对象，异步方法需要执行：string ret = await task;
        /// </summary>
        /// <param name="methodType">请求方法类型，GET,POST,DELETE,PUT</param>
        /// <param name="url">请求完整URL</param>
        /// <param name="data">请求参数</param>
        /// <param name="contentType">请求参数类型，URLENCODED(key/value的&元素值类型),JSON(json串)</param>
        /// <param name="timeOut">超时时间</param>
        /// <param name="encoding">返回解码格式，不指定使用UTF-8</param>
        /// <param name="cookie">cookie</param>
        private static async Task<string> RequestAsync(Method methodType, string url, byte[] data, string contentType, int timeOut = 4000, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            // Decodes with the given encoding, or with the response's UTF-8 when none is given;
            // the using block disposes the wrapped web response once the string is built.
            try
            {
                using (HttpResponse response = await Request(methodType, url, data, contentType, timeOut, cookie, headers))
                {
                    return response?.GetString(encoding);
                }
            }
            catch (WebException ex)
            {
                // conection closed error
                if (ex.Status == WebExceptionStatus.ConnectionClosed && !changeVersion)
                {
                    // Only the first ConnectionClosed failure in the process lands here: it
                    // switches the shared version to HTTP/1.0 for every later request and retries
                    // once. Later failures, or a failing retry, propagate.
                    version = HttpVersion.Version10;
                    changeVersion = true;
                    using (HttpResponse response = await Request(methodType, url, data, contentType, timeOut, cookie, headers))
                    {
                        return response?.GetString(encoding);
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the Description attribute of the enum field and falls back to the member name;
        /// Method.PATCH gives "PATCH". Every Method member's description equals its name.
        /// </summary>
        private static string GetDescription(Enum enumValue)
        {
            string str = enumValue.ToString();
            DescriptionAttribute[] objs = enumValue.GetType().GetField(str).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            return objs.Length == 0 ? str : objs[0].Description;
        }
        /// <summary>
        /// 网络请求的公共方法，Task<HttpResponse>
        /// HttpResponse, 包含状态码、状态描述、response header、返回结果byte[]
        /// </summary>
        /// <param name="methodType">请求方法：get、post、delete、put</param>
        /// <param name="url">url地址</param>
        /// <param name="data">post方法的请求参数</param>
        /// <param name="contentType">Content-type类型，json对应JSON，form对应URLENCODED</param>
        /// <param name="timeOut">超时时间，单位ms</param>
        /// 异步方法，需要执行HttpResponse response =　await Request(methodType, url, data, contentType, timeOut);
        private static async Task<HttpResponse> Request(Method methodType, string url, byte[] data, string contentType, int timeOut = 4000, string cookie = null, System.Collections.Generic.Dictionary<string, string> headers = null)
        {
            HttpWebRequest request;

            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = $"http://{url}";
                }

                url = HttpsManager.ConvertUrl(url);

                HttpHandler.OnRequest(url);

                // Timing starts before the request is created and stops after the body is read, so
                // the reported duration covers connecting, sending, waiting and downloading.
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                request = WebRequest.Create(url) as HttpWebRequest;
                request.ContentType = contentType;
                // NoCacheNoStore sends every call to the server and keeps responses out of the
                // cache.
                HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = policy;

                // Stays null until the RequestAsync retry sets it, so the default protocol version
                // applies until then.
                if (version != null)
                {
                    request.ProtocolVersion = version;
                }

                request.Method = GetDescription(methodType);
                request.Timeout = timeOut;
                if (headers != null && headers.Count > 0)
                {
                    foreach (var key in headers.Keys)
                    {
                        request.Headers.Add(key, headers[key]);
                    }
                }
                if (!String.IsNullOrEmpty(cookie))
                {
                    // The cookie string is split into name=value tokens on semicolons, spaces and
                    // line breaks, so "a=1; b=2" gives "a=1" and "b=2"; each token needs an '='
                    // because its second part is read without a check.
                    string[] cookieTokens = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    CookieCollection cookiesOf3rdParty = new CookieCollection();
                    foreach (string c in cookieTokens)
                    {
                        var ts = c.Split('=');
                        string name = ts[0];
                        string value = ts[1];

                        // 过滤统计类cookie（Hm_lvt_*、Hm_lpvt_*），该cookie会导致某些个股指标新闻页面打开会出现异常
                        if (name.Contains(@"Hm"))
                        {
                            continue;
                        }
                        // Each cookie is scoped to the host of the final URL so that the container
                        // sends it with this request.
                        cookiesOf3rdParty.Add(new Cookie(name, value) { Domain = new Uri(url).Host });
                    }
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookiesOf3rdParty);
                }

                // Only these verbs write a body, and without data they send Content-Length 0; GET
                // and PATCH skip this block.
                if (methodType == Method.POST || methodType == Method.DELETE || methodType == Method.PUT)
                {
                    if (data != null)
                    {
                        Task<Stream> reqTask = request.GetRequestStreamAsync();
                        // The wait for the request stream uses the fixed TIMEOUT of 4000 ms, not
                        // the timeOut argument.
                        await Task.WhenAny(reqTask, Task.Delay(TIMEOUT));
                        if (!reqTask.IsCompleted)
                        {
                            // The pending operation is aborted before the timeout is raised, and
                            // the outer catch reports it with code 1001.
                            request.Abort();
                            throw new TimeoutException("HttpWebRequest Timeout " + url);
                        }

                        Stream stream = await reqTask;
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                        stream.Dispose();
                    }
                    else
                    {
                        request.ContentLength = 0;
                    }
                }

                HttpWebResponse response = null;
                try
                {
                    Task<WebResponse> resTask = request.GetResponseAsync();
                    // The response wait uses the caller's timeOut; on expiry the request is
                    // aborted and a TimeoutException is thrown.
                    await Task.WhenAny(resTask, Task.Delay(timeOut));
                    if (!resTask.IsCompleted)
                    {
                        request.Abort();
                        throw new TimeoutException("HttpWebResponse Timeout " + url);
                    }

                    WebResponse res = await resTask;
                    response = res as HttpWebResponse;
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.Timeout && response != null)
                    {
                        response.Close();
                    }
                    throw;
                }

                byte[] resData;
                Stream steram;
                // Only a Content-Encoding of gzip, in any letter case, is decompressed; other
                // encodings are read as-is.
                if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
                {
                    steram = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    steram = response.GetResponseStream();
                }
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Copies the body in 4096-byte chunks until ReadAsync returns 0.
                    byte[] buffer = new byte[4096];
                    int readBytes;
                    while ((readBytes = await steram.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await memoryStream.WriteAsync(buffer, 0, readBytes);
                    }
                    resData = memoryStream.ToArray();
                }
                steram.Close();

                stopWatch.Stop();
                HttpHandler.OnRequestOK(url, stopWatch.ElapsedMilliseconds);

                // The HttpResponse keeps the HttpWebResponse, so disposing it closes the response.
                return new HttpResponse(response, resData);
            }
            catch (Exception ex)
            {
                #region 日志辅助
                // Reports web errors with their WebExceptionStatus, a TimeoutException with "1001"
                // and anything else with "1002", then logs and rethrows the original exception.
                if (ex is WebException webError)
                {
                    if (webError.Status == WebExceptionStatus.Timeout)
                    {
                        HttpHandler.OnRequestTimeout(url, webError.Status.ToString(), webError.Message);
                    }
                    else
                    {
                        HttpHandler.OnRequestError(url, webError.Status.ToString(), webError.Message);
                    }
                }
                else
                {
                    if (ex is TimeoutException)
                    {
                        HttpHandler.OnRequestTimeout(url, "1001", ex.Message);
                    }
                    else
                    {
                        HttpHandler.OnRequestError(url, "1002", ex.Message);
                    }
                }
                #endregion 日志辅助
                Logger.Error($"HttpClient Request:{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Shared by all calls; null means the framework's default HTTP version.
        /// </summary>
        private static System.Version version;
        /// <summary>
        /// Set once, on the first closed-connection retry, and never reset, so the fallback happens
        /// at most once per process.
        /// </summary>
        private static bool changeVersion;
        /// <summary>
        /// Default timeout in milliseconds, and also the fixed limit for obtaining the request
        /// stream.
        /// </summary>
        private const int TIMEOUT = 4000;

        /// <summary>
        /// Each member's Description supplies the HTTP verb string set on the request.
        /// </summary>
        public enum Method
        {
            [Description("GET")]
            GET,
            [Description("POST")]
            POST,
            [Description("PATCH")]
            PATCH,
            [Description("PUT")]
            PUT,
            [Description("DELETE")]
            DELETE,
        }
    }
}
