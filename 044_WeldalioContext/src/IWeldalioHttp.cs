using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    /// <summary>
    /// Http请求调用接口
    /// </summary>
    public interface IWeldalioHttp : IWeldalioInterface
    {
        /// <summary>
        /// 以Get方式异步发送Http请求
        /// </summary>
        Task<string> HttpGetStringAsync(string url, bool automaticDecompress = false);

        /// <summary>
        /// 以Post方式异步发送Http请求
        /// </summary>
        Task<HttpResponseMessage> HttpPostAsync(string url, HttpContent http_content, bool need_cookie = false);

        /// <summary>
        /// 以Get方式异步发送Http请求
        /// </summary>
        Task<string> HttpGetStringAsync(string url, string cookie_header, string cookie_content);

        /// <summary>
        /// 以Get方式异步发送Http请求
        /// </summary>
        Task<string> HttpGetStringAsync(string url, Dictionary<string, string> head);

        /// <summary>
        /// 以Get方式异步发送Http请求
        /// </summary>
        Task<string> HttpGetStringAsync(string url, string cookie, double timeoutSeconds = 0, Dictionary<string, string> head = null);

        /// <summary>
        /// 以Post方式异步发送Http请求，返回Http.Head
        /// </summary>
        Task<HttpResponseMessage> HttpPostStringAsync(string url, HttpContent http_content, string cookie,
            Dictionary<string, string> head = null);

        /// <summary>
        /// 以Post方式异步发送Http请求,返回Byte[]
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        Task<byte[]> HttpByteArrayAsync(string url);

        /// <summary>
        /// 以Get方式异步发送Http请求，返回gbk_string
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        Task<string> HttpGetGbkStringAsync(string url);
    }
}
