/*
 * Sends proxy work to ProxyProvider.Current: one method applies the global HTTP proxy, and two
 * open a TCP tunnel to a host, returning either the TcpClient or its socket.
 */
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;


namespace Weldalio.Core.Proxy
{
    public static class ProxyAgent
    {
        public static void ApplyToGlobalHttp()
        {
            ProxyProvider.Current.HttpGlobalProxy();
        }

        public static Socket CreateSocket(Host to, int internalServerPort = 0, CancellationToken token = default)
        {
            // Only the client's Socket is handed back, so the caller owns the connection through
            // the socket alone.
            var tcpClient = ProxyProvider.Current.TcpTunnel(to, null, internalServerPort, token);
            return tcpClient.Client;
        }

        public static TcpClient CreateTcpClient(Host to, int internalServerPort = 0, CancellationToken token = default)
        {
            return ProxyProvider.Current.TcpTunnel(to, null, internalServerPort, token);
        }
    }

}
