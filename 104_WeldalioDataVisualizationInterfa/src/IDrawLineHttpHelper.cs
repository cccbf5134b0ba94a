using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Abstracts the HTTP transport used by drawing features, so callers do not depend on a
    /// concrete client.
    /// </summary>
    public interface IDrawLineHttpHelper
    {
        /// <summary>
        /// HttpGet请求 返回ByteArray数据
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="timeout">连接超时时间</param>
        /// <returns></returns>
        Task<byte[]> HttpGetByteArrayAsync(string url, int timeout);

        /// <summary>
        /// 以post,put,patch方式请求URL
        /// </summary>
        /// <param name="method">HttpRquest方法类型枚举</param>
        /// <param name="url">完整URL地址</param>
        /// <param name="contentType">请求数据类型</param>
        /// <param name="timeOut">超时时间(单位为毫秒)</param>
        /// <param name="data">请求数据内容</param>
        /// <param name="headers">自定义Http报文头属性集</param>
        /// <param name="parameters">URL参数</param>
        /// <returns>返回响应字符流</returns>
        Task<string> DrawlineHttpCommonRequestAsync(HttpMethod method, string url, string contentType, int timeOut, string data, Dictionary<string, string> headers, string parameters);

        /// <summary>
        ///     HttpMethod Enum
        /// </summary>
        public enum HttpMethod
        {
            /// <summary>
            /// Each Description holds the exact verb text, so a member can be mapped to a request
            /// method by its attribute.
            /// </summary>
            [Description("GET")]
            GET,

            [Description("POST")]
            POST,

            [Description("PATCH")]
            PATCH,

            [Description("PUT")]
            PUT,

            [Description("DELETE")]
            DELETE
        }
    }
}
