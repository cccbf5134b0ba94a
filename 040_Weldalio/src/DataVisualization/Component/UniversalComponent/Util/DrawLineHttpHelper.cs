/*
 * Sends HTTP requests with HttpWebRequest and returns the body as bytes or text, reporting each
 * request's outcome to the controller's HttpService. DrawlineHttpCommonRequestAsync picks a helper
 * for the verb and passes along the account cookies. POST, PUT and DELETE go through
 * CommonHttpRequestAsync, which encodes the body and converts the URL, while GET goes straight to
 * RequestAsync. Both paths end in Request, which builds, sends and fully reads one request. The
 * static version and changeVersion fields are shared by all instances, so the HTTP/1.0 downgrade
 * made in RequestAsync applies to every later request.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Text;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib.Interfaces;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public class DrawLineHttpHelper : IDrawLineHttpHelper
    {
        /// <summary>
        /// GetDescription turns each value's Description text into the HTTP verb string, so the
        /// verb sent follows the attribute rather than the member name.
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

        /// <summary>
        /// Protocol version set on every new request; null keeps HttpWebRequest's default.
        /// RequestAsync sets it to HTTP/1.0 on the first ConnectionClosed failure.
        /// </summary>
        static System.Version version = null;
        /// <summary>
        /// Set once the downgrade has happened, so the retry path in RequestAsync runs at most once
        /// per process; nothing shown here resets it.
        /// </summary>
        static bool changeVersion = false;
        /// <summary>
        /// Default timeout in milliseconds. Request also uses it as the fixed wait for the request
        /// body stream, whatever timeOut is passed.
        /// </summary>
        private const int TIMEOUT = 4000;
        /// <summary>
        /// Returns the raw body bytes of a GET sent with no content type. If anything throws,
        /// including a timeout, it logs the message and returns null.
        /// </summary>
        public async Task<byte[]> HttpGetByteArrayAsync(string url, int timeout)
        {
            try
            {
                var rsq = await Request(Method.GET, url, null, null, timeout);
                return rsq.GetData();
            }
            catch (System.Exception e)
            {
                ToolSet.Current.Logger?.Error("DrawLineHttpHelper HttpGetByteArrayAsync " + e.Message);
            }
            return null;
        }
        /// <summary>
        /// Returns the body text. An empty url, a null result or a verb the switch does not handle
        /// all give an empty string, and exceptions reach the caller unchanged.
        /// </summary>
        public async Task<string> DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod method, string url,
            string contentType, int timeOut, string data, Dictionary<string, string> headers, string parameters)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return string.Empty;
                }

                // When parameters are given and the url already has a query, the old query is
                // replaced rather than merged: "host/api?a=1" with "b=2" becomes "host/api?b=2". A
                // url without '?' is left as it is.
                if (url.Contains("?")&&!string.IsNullOrEmpty(parameters))
                {
                    var urlSplit = url.Split('?');
                    url = urlSplit[0] + "?" + parameters;
                }
                // The account's cookie string goes with every verb; Request parses it into a
                // CookieContainer.
                var cookie = DrawLineControler.Current.AccountStorage.Cookies;
                var result = string.Empty;
                switch (method)
                {
                    case IDrawLineHttpHelper.HttpMethod.GET:
                        result = await HttpGetStringAsync(url, contentType, HttpContentType.URLENCODED, timeOut, null, cookie, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.POST:
                        result = await HttpPostStringAsync(url, data, contentType, timeOut, null, cookie, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.PUT:
                        result = await HttpPutStringAsync(url, data, contentType, timeOut, null, cookie, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.DELETE:
                        result = await HttpDeleteStringAsync(url, data, contentType, timeOut, null, cookie, headers);
                        break;
                }

                return !string.IsNullOrEmpty(result) ? result : string.Empty;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// GET sends no body, so data is not passed on; the call goes straight to RequestAsync.
        /// </summary>
        public static async Task<string> HttpGetStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED,
            int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await RequestAsync(Method.GET, url, null, contentType, timeout, encoding, cookie, headers);
        }

        /// <summary>
        /// POST, PUT and DELETE differ only in the verb they pass to CommonHttpRequestAsync.
        /// </summary>
        public static async Task<string> HttpPostStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED,
            int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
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
        /// Encodes data with the given encoding, or with UTF-8 when none is given, and converts the
        /// url through HttpService before sending. A WebException is logged and becomes a null
        /// result, while other exceptions propagate.
        /// </summary>
        private static async Task<string> CommonHttpRequestAsync(Method method, string url, string data, string contentType, int timeout = 4000, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                var bytes = encoding == null ? Encoding.UTF8.GetBytes(data) : encoding.GetBytes(data);
                url = DrawLineControler.Current.HttpService?.ConvertUrl(url);
                return await RequestAsync(method, url, bytes, contentType, timeout, encoding, cookie, headers);
            }
            catch (WebException e)
            {
                ToolSet.Current.Logger?.Error("CommonHttpRequestAsync add in httpsFailedHosts, url: " + url + " Error: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Decodes the body with the given encoding, or with UTF-8 when none is given. On the first
        /// ConnectionClosed failure it switches all later requests to HTTP/1.0 and retries once.
        /// Any other WebException, or a ConnectionClosed after the switch, is rethrown.
        /// </summary>
        private static async Task<string> RequestAsync(Method methodType, string url, byte[] data, string contentType, int timeOut = 4000, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                using (var response = await Request(methodType, url, data, contentType, timeOut, cookie, headers))
                {
                    return response?.GetString(encoding);
                }
            }
            catch (WebException e)
            {
                if (e.Status == WebExceptionStatus.ConnectionClosed && !changeVersion)
                {
                    DrawLineHttpHelper.version = HttpVersion.Version10;
                    changeVersion = true;
                    using (var response = await Request(methodType, url, data, contentType, timeOut, cookie, headers))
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

        private static string GetDescription(System.Enum enumValue)
        {
            string str = enumValue.ToString();
            object[] objs = enumValue.GetType().GetField(str).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            if (objs.Length == 0)    //当枚举值没有自定义属性时，默认返回枚举类型的名称
                return str;
            return ((System.ComponentModel.DescriptionAttribute)objs[0]).Description;
        }

        /// <summary>
        /// Sends one request, waits up to timeOut for the response, reads the whole body into
        /// memory and returns it together with the response. The caller owns the result and must
        /// dispose it to release the HttpWebResponse. Success is reported with the elapsed
        /// milliseconds; every failure is reported, logged and rethrown.
        /// </summary>
        private static async Task<HttpResponse> Request(Method methodType, string url, byte[] data, string contentType,
            int timeOut = 4000, string cookie = null, Dictionary<string, string> headers = null)
        {
            // 创建 HTTP 请求实例
            HttpWebRequest request;
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = "http://" + url;
                }

                url = DrawLineControler.Current.HttpService?.ConvertUrl(url);
                DrawLineControler.Current.HttpService.OnRequest(url);
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                request = WebRequest.Create(url) as HttpWebRequest;
                request.ContentType = contentType;

                // NoCacheNoStore makes each call go to the server and keeps responses out of the
                // local cache.
                var cache = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = cache;
                if (version != null)
                {
                    request.ProtocolVersion = version;
                }
                request.Method = GetDescription(methodType);
                request.Timeout = timeOut;
                if (headers != null && headers.Count > 0)
                {
                    foreach (var hKey in headers.Keys)
                    {
                        request.Headers.Add(hKey, headers[hKey]);
                    }
                }
                if (!string.IsNullOrEmpty(cookie))
                {
                    // Splits the cookie string on ';', spaces and line breaks into name=value
                    // pairs, so "a=1; b=2" yields the cookies a=1 and b=2. Each cookie is scoped
                    // to the request host, and names containing "Hm" are left out.
                    var cs = cookie.Split(new[] { ';', ' ', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                    var cc = new CookieCollection();
                    foreach (var c in cs)
                    {
                        var cp = c.Split('=');
                        var name = cp[0];
                        var value = cp[1];
                        if (!name.Contains("Hm"))
                        {
                            cc.Add(new Cookie(name, value) { Domain = new System.Uri(url).Host });
                        }
                    }
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cc);
                }

                // 发送请求
                if (methodType == Method.POST || methodType == Method.DELETE || methodType == Method.PUT)
                {
                    // Without data the ContentLength is set to 0, so the verb goes out with an
                    // empty body.
                    if (data != null)
                    {
                        // Waits at most TIMEOUT (4000 ms) for the request stream. If it has not
                        // opened by then, the request is aborted and a TimeoutException is thrown.
                        var reqTask = request.GetRequestStreamAsync();
                        await Task.WhenAny(reqTask, Task.Delay(TIMEOUT));
                        if (!reqTask.IsCompleted)
                        {
                            request.Abort();
                            throw new System.TimeoutException($"HttpWebRequest Timeout {url}");
                        }

                        var sw = await reqTask;
                        sw.Write(data, 0, data.Length);
                        sw.Close();
                        sw.Dispose();

                    }
                    else
                    {
                        request.ContentLength = 0;
                    }
                }

                HttpWebResponse response = null;
                try
                {
                    // The response wait uses timeOut. When it runs out, the request is aborted and
                    // a TimeoutException is raised, which the outer handler reports with the code
                    // "1001".
                    var resTask = request.GetResponseAsync();
                    await Task.WhenAny(resTask, Task.Delay(timeOut));
                    if (!resTask.IsCompleted)
                    {
                        request.Abort();
                        throw new System.TimeoutException($"HttpWebResponse Timeout {url}");
                    }

                    var res = await resTask;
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

                // 读取响应
                Stream steram;
                // A gzip Content-Encoding is decompressed while reading; any other encoding is
                // read as it is.
                if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    steram = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    steram = response.GetResponseStream();
                }

                // The body is copied in 4096-byte chunks into a MemoryStream, so the whole
                // response ends up in one byte array.
                byte[] buffer = new byte[4096];
                byte[] rData;
                using (var memoryStream = new MemoryStream())
                {
                    int bytesRead = 0;
                    while ((bytesRead = await steram.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await memoryStream.WriteAsync(buffer, 0, bytesRead);
                    }
                    rData = memoryStream.ToArray();
                }

                steram.Close();
                stopWatch.Stop();
                // The elapsed time covers everything from creating the request to reading the last
                // byte, including the body upload.
                var elasped = (int)stopWatch.ElapsedMilliseconds;
                DrawLineControler.Current.HttpService.OnRequestOK(url, elasped);
                return new HttpResponse(response, rData);
            }
            catch (System.Exception e)
            {
                // A WebException is reported as a timeout or an error, with its status name as the
                // code. Timeouts raised in this method use "1001" and any other exception "1002".
                // The exception is then logged and rethrown.
                if (e is WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.Timeout)
                    {
                        DrawLineControler.Current.HttpService.OnRequestTimeout(url, ex.Status.ToString(), ex.Message);
                    }
                    else
                    {
                        DrawLineControler.Current.HttpService.OnRequestError(url, ex.Status.ToString(), ex.Message);
                    }
                }
                else if (e is System.TimeoutException)
                {
                    DrawLineControler.Current.HttpService.OnRequestTimeout(url, "1001", e.Message);
                }
                else
                {
                    DrawLineControler.Current.HttpService.OnRequestError(url, "1002", e.Message);
                }
                ToolSet.Current.Logger?.Error($"HttpClient Request:{e.Message}");
                throw;
            }
        }
    }

    /// <summary>
    /// Content-type strings for the helpers' contentType arguments; URLENCODED is their default.
    /// </summary>
    public class HttpContentType
    {
        /// <summary>
        /// "application/x-www-form-urlencoded"
        /// </summary>
        public const string URLENCODED = "application/x-www-form-urlencoded";

        /// <summary>
        /// "multipart/form-data"
        /// </summary>
        public const string FORMDATA = "multipart/form-data";

        /// <summary>
        /// "application/json"
        /// </summary>
        public const string JSON = "application/json";

        /// <summary>
        /// "text/xml"
        /// </summary>
        public const string TEXT = "text/xml";
    }
}
