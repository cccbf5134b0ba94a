using System;
using System.ComponentModel;

namespace Weldalio.Core
{
    /// <summary>
    /// These numeric values are the SOCKS5 command codes, so they must not be renumbered.
    /// </summary>
    public enum Socks5Cmd { Connect = 1, Bind = 2, Udp = 3 }

    /// <summary>
    /// SOCKS5 address type codes; Domain is 3 and Ipv6 is 4, so the order here is not the wire
    /// order.
    /// </summary>
    public enum AddrType { Ipv4 = 1, Ipv6 = 4, Domain = 3 }

    /// <summary>
    /// 代理类型
    /// </summary>
    public enum ProxyCategory
    {
        /// <summary>
        /// The Description text is the short name of each proxy kind, so changing it changes that
        /// name.
        /// </summary>
        [Description("none")]
        None = 0,
        [Description("socks")]
        Socks5 = 1,
        [Description("http")]
        Http = 2,
        /// <summary>
        /// IE is a proxy kind of its own, kept apart from Http.
        /// </summary>
        [Description("ie")]
        IE = 3,
        /// <summary>
        /// The names the newer settings use: SOCKS4 and a plain socket proxy, reached like an HTTP
        /// one; Socket5 is the same SOCKS5 proxy as Socks5.
        /// </summary>
        [Description("socks4")]
        Socket4 = 4,
        [Description("socket")]
        Socket = 5,
        Socket5 = Socks5,
    }

    /// <summary>
    /// 代理服务器期望到达的目标计算机信息和数据
    /// </summary>    
    public interface IProxy : IDisposable
    {
        /// <summary>
        /// 代理服务器中转TCP数据
        /// </summary>
        /// <param name="to">目标计算机Host</param>
        /// <param name="in">传入已有socket对象，默认为null，自动创建。</param>        
        /// <returns>套接字Socket对象</returns>
        System.Net.Sockets.Socket TcpTunnel(Host to, System.Net.Sockets.Socket @in = null, int internalServerPort = 0, System.Threading.CancellationToken token = default(System.Threading.CancellationToken));

        /// <summary>
        /// 代理服务器中转Http数据（Http请求 == System.Net.Http.HttpClient）
        /// </summary>
        /// <returns>System.Net.Http.HttpClient对象</returns>
        System.Net.Http.HttpClient HttpTunnel(System.Threading.CancellationToken token = default(System.Threading.CancellationToken));

        /// <summary>
        /// 连接代理，执行系统HttpClient代理功能
        /// </summary>
        void HttpGlobalProxy();
    }
}
