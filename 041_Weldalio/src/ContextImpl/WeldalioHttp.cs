/*
 * Exposes the Globals HTTP helpers through IWeldalioHttp: each method passes its arguments
 * unchanged to the same-named Globals method and returns that Task as is. Encodings, cookies,
 * timeouts and error handling are therefore all decided by Globals; nothing is awaited or wrapped
 * here.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Util;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.ContextImpl
{
    class WeldalioHttp : Singleton<WeldalioHttp>, IWeldalioHttp
    {
        public Task<byte[]> HttpByteArrayAsync(string url)
        {
            return Globals.HttpByteArrayAsync(url);
        }
        /// <summary>
        /// 返回gbk格式的string
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public Task<string> HttpGetGbkStringAsync(string url)
        {
            // GBK decoding of the response body is done inside Globals.
            return Globals.HttpGetGbkStringAsync(url);
        }
        /// <summary>
        /// get远程方法
        /// </summary>
        /// <param name="url"></param>
        /// <param name="automaticDecompress">是否自动解压缩</param>
        /// <returns></returns>
        public Task<string> HttpGetStringAsync(string url, bool automaticDecompress = false)
        {
            // automaticDecompress defaults to false and is forwarded as given.
            return Globals.HttpGetStringAsync(url, automaticDecompress);
        }

        /// <summary> Get远程方法,带Cookie
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cookie_header"></param>
        /// <param name="cookie_content"></param>
        /// <returns></returns>
        public Task<string> HttpGetStringAsync(string url, string cookie_header, string cookie_content)
        {
            // The cookie header name and value travel as two separate strings.
            return Globals.HttpGetStringAsync(url, cookie_header, cookie_content);
        }
        /// <summary> Get远程方法
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public Task<string> HttpGetStringAsync(string url, Dictionary<string, string> head)
        {
            // head is forwarded as the request header set; how a null head is handled is up to
            // Globals.
            return Globals.HttpGetStringAsync(url, head);
        }

        /// <summary> Get远程方法,带Cookie
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public Task<string> HttpGetStringAsync(string url, string cookie, double timeoutSeconds = 0, Dictionary<string, string> head = null)
        {
            // A timeoutSeconds of 0 and a null head are the defaults; what 0 means is decided in
            // Globals.
            return Globals.HttpGetStringAsync(url, cookie, timeoutSeconds, head);
        }

        /// <summary>
        /// post访问
        /// </summary>
        /// <param name="url"></param>
        /// <param name="http_content"></param>
        /// <returns></returns>
        public Task<System.Net.Http.HttpResponseMessage> HttpPostAsync(string url, System.Net.Http.HttpContent http_content, bool need_cookie = false)
        {
            // Hands back the raw HttpResponseMessage, so checking its status and disposing it are
            // left to the caller.
            return Globals.HttpPostAsync(url, http_content, need_cookie);
        }

        /// <summary>
        /// post访问
        /// </summary>
        /// <param name="url"></param>
        /// <param name="http_content"></param>
        /// <returns></returns>
        public Task<System.Net.Http.HttpResponseMessage> HttpPostStringAsync(string url, System.Net.Http.HttpContent http_content, string cookie, Dictionary<string, string> head=null)
        {
            // Like HttpPostAsync but with an explicit cookie string and optional headers; head
            // defaults to null.
            return Globals.HttpPostStringAsync(url, http_content, cookie, head);
        }
    }
}
