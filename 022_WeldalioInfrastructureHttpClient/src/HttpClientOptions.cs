using System.Collections.Generic;
using System.Net.Http;

namespace Weldalio.Infrastructure.HttpClients
{
    /// <summary>
    /// Values passed to the native resolver when it fetches host configuration.
    /// </summary>
    public class HttpClientFactoryOptions
    {
        /// <summary>
        /// 具体的请求客户端
        /// </summary>
        public IList<HttpClientOptions> Clients { get; set; }

        /// <summary>
        /// 日志分析使用，唯一标识
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 日志分析使用，应用唯一标识
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// 日志分析使用，设备唯一标识，推送可以用push Id代替，一些唯一标记
        /// </summary>
        public string UserId { get; set; }
    }

    /// <summary>
    /// One named client registration; all three properties are optional.
    /// </summary>
    public class HttpClientOptions
    {
        /// <summary>
        /// 使用工厂产生的httpclient时，读取的字段，
        /// How a client is named when when calling <seealso cref="IHttpClientFactory.CreateClient(string)" />.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 处理器，返回消息之前，先对请求内容进行处理，如：添加自定义UA标识，例如添加:4gsdk/人脸识别。可用于服务器端DNS劫持
        /// </summary>
        public HttpClientHandler Handler { get; set; }

        /// <summary>
        /// 请求头
        /// </summary>
        public Dictionary<string, string> Headers { get; set; }
    }
}
