using System.Net.Sockets;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Proxy
{
    /// <summary>
    /// Called with each packet that was received and parsed.
    /// </summary>
    public delegate void DataPackHandler(DataPack data);
    /// <summary>
    /// Internal, so proxy failures reach handlers only inside this assembly.
    /// </summary>
    internal delegate void ExceptionHandler(ProxyException proxyException);

    /// <summary>
    /// 与服务器进行TCP通信的代理客户端
    /// </summary>
    public interface IProxyTcpClient : ITcpClient
    {
        /// <summary>
        /// Dittach is part of the proxy client contract on top of ITcpClient.
        /// </summary>
        void Dittach();
    }

    /// <summary>
    /// TCP通信连接接口
    /// </summary>
    /// <remarks>
    /// 内嵌数据包管理、回调注册
    /// 异步
    /// </remarks>
    public interface ITcpClient
    {
        /// <summary>
        /// 异步连接远程主机
        /// </summary>
        /// <param name="hostName">远程主机</param>
        /// <param name="port">端口号</param>
        Task ConnectAsync(string hostName, int port);

        /// <summary>
        /// 启动异步接收(数据接收完成调用DataPackRecieved事件)
        /// </summary>
        void StartAccept();

        /// <summary>
        /// 异步发送数据包
        /// </summary>
        /// <param name="dataPack">要发送的数据包</param>
        Task SendAsync(DataPack dataPack);

        /// <summary>
        /// 断开与远程主机的连接
        /// </summary>
        void DisConnect();

        /// <summary>
        /// 数据接收完成后，代理客户端自动解包，当包解析成功，注册事件
        /// </summary>
        event DataPackHandler DataPackRecieved;
    }
}
