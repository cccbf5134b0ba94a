/*
 * Builds and sends HttpWebRequest objects through chained extension methods. A request is created
 * from a URL, optionally with a query string. It is then given headers, an HTTP method and either
 * a JSON or a URL-encoded form body, and finally sent by RequestAsync, which races the response
 * against a timeout. The body methods write to the request stream immediately, so headers and the
 * method must be set before them; AddUrlEncodeForm checks the method itself. Responses are read as
 * UTF-8 text and can be deserialized from JSON with Json.NET.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// HttpWebRequest 的链式构造与请求
    /// </summary>
    public static class WeldalioHttp
    {
        /// <summary>
        /// 可用的HTTP方法
        /// </summary>
        public class Method
        {
            public static readonly string POST = "POST";
            public static readonly string GET = "GET";
        }

        public static HttpWebRequest CreatRequest(string baseUrl)
        {
            // A null URL is replaced by an empty string before WebRequest.Create is called.
            return (HttpWebRequest)WebRequest.Create(baseUrl ?? "");
        }

        public static HttpWebRequest CreatRequest(string baseUrl, IDictionary<string, string> queryParams)
        {
            var queryString = Utility.Instance.MakeQueryString(queryParams);
            // The '?' is appended in every case, even when the query string is empty.
            return (HttpWebRequest)WebRequest.Create(baseUrl + "?" + queryString);
        }

        public static HttpWebRequest AddHeaders(this HttpWebRequest request, IDictionary<string, string> headers)
        {
            foreach (var header in headers)
            {
                // Headers are added in dictionary order. Add appends to a header that is already
                // present instead of replacing it.
                request.Headers.Add(header.Key, header.Value);
            }
            return request;
        }

        public static HttpWebRequest AddJsonBody(this HttpWebRequest request, string bodyJson)
        {
            var bytes = Encoding.UTF8.GetBytes(bodyJson);
            request.ContentType = "application/json";
            // ContentLength is the UTF-8 byte count, not the character count; for example, two
            // Chinese characters take 6 bytes.
            request.ContentLength = bytes.Length;
            // Once the request stream has been obtained, the method and headers can no longer be
            // changed, so a body must be the last setup step before RequestAsync.
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            return request;
        }

        public static HttpWebRequest AddUrlEncodeForm(this HttpWebRequest request, IDictionary<string, string> bodyFom)
        {
            if (request.Method != Method.POST)
            {
                throw new Exception("往Body添加表单， 请先调用SetHttpMethod设置为Post方式");
            }
            // Keys are written without any encoding; only the values are passed through the
            // encoding helper.
            EncodingOrEncryptionUtility.UrlEncodeValue(bodyFom);
            var formBuilder = new StringBuilder();
            foreach (var item in bodyFom)
            {
                formBuilder.AppendFormat("&{0}={1}", item.Key, item.Value);
            }
            // Each pair is prefixed with '&' and the leading one is trimmed; for example, {a=1,
            // b=2} becomes a=1&b=2.
            var bytes = Encoding.UTF8.GetBytes(formBuilder.ToString().Trim('&'));
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = bytes.Length;
            var stream = request.GetRequestStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
            return request;
        }

        public static HttpWebRequest SetHttpMethod(this HttpWebRequest request, string webRequestMethods)
        {
            if (!webRequestMethods.Equals(Method.POST, StringComparison.OrdinalIgnoreCase)
                && !webRequestMethods.Equals(Method.GET, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("HTTP Mothod设置有误,可用常量见：Method");
            }
            // The check ignores case, and the method is stored in upper case, so a lowercase
            // "post" also passes the exact comparison in AddUrlEncodeForm.
            request.Method = webRequestMethods.ToUpperInvariant();
            return request;
        }

        public static async Task<string> RequestAsync(this HttpWebRequest request, TimeSpan timeOutSpan)
        {
            var timeOutTask = Task.Delay(timeOutSpan);
            var postTask = RequestCore(request);
            // Whichever task finishes first wins. For example, with a 5 s span and a reply at 7 s,
            // TimeoutException is thrown at 5 s.
            if (await Task.WhenAny(postTask, timeOutTask) == timeOutTask)
            {
                throw new TimeoutException("任务超时");
            }
            // postTask has already completed here. A failed request rethrows the original
            // exception.
            return await postTask;
        }

        public static async Task<T> RequestAsync<T>(this HttpWebRequest request, TimeSpan timeOutSpan)
        {
            var timeOutTask = Task.Delay(timeOutSpan);
            var postTask = RequestCore(request);
            if (await Task.WhenAny(postTask, timeOutTask) == timeOutTask)
            {
                throw new TimeoutException("任务超时");
            }
            // postTask has already completed here. Reading .Result wraps a request failure in
            // AggregateException, unlike the string overload, which rethrows the original
            // exception.
            return JsonConvert.DeserializeObject<T>(postTask.Result);
        }

        private static async Task<string> RequestCore(HttpWebRequest request)
        {
            // A non-success HTTP status surfaces as a WebException from GetResponseAsync. The
            // response is disposed after its body has been read.
            using (var httpResponse = await request.GetResponseAsync())
            {
                return await new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8).ReadToEndAsync();
            }
        }
    }
}
