/*
 * Contract for a client that connects to a host and port and sends binary packs or data requests.
 * It reports disconnects and heartbeat packs through events, and registers response handlers by
 * type string through BindEvent. It also carries the auth token, session and current endpoint.
 */
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Gms.Wrapper;
using System.Net;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols.Base
{
    public interface IBinaryPackClient
    {
        bool IsConnected { get; }

        IAuthToken AuthToken { get; set; }

        IPEndPoint CurrentEndPoint { get; }

        IDataSession Sesseion { get; set; }

        event DisconnectedEventHandler Disconnected;

        /// <summary>
        /// 心跳包事件
        /// </summary>
        event PackReceivedEventHandler HeartBeatReceived;

        Task<DnsOrConnectInfo> ConnectAsync(string host, int port);

        void Disconnect();

        void ForceDisconnect();

        PackTimeStamps SendPackAsync(BinaryPack pack);

        PackTimeStamps SendPackAsync(DataRequest request);

        void BindEvent(string type, ResponsedEventHandler handler);

        void Release();
    }
}
