/*
 * Binary pack client. It connects to a host and port and reports DNS or connect info. It raises
 * events for disconnection, heartbeat packs and data packs. It sends packs or requests and binds
 * response handlers by type string. It carries an auth token and a session, and it can disconnect,
 * force a disconnect or release.
 */
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Auth;
using System.Net;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols.Base
{
    public interface IBinaryPackClient
    {
        bool IsConnected { get; }

        IAuthToken AuthToken { get; set; }

        Task<DnsOrConnectInfo> ConnectAsync(string host, int port);

        IPEndPoint CurrentEndPoint { get; }

        event DisconnectedEventHandler Disconnected;

        event PackReceivedEventHandler HeartBeatReceived;

        event PackReceivedEventHandler DataPackReceived;

        IDataSession Sesseion { get; set; }

        void Disconnect();

        void ForceDisconnect();

        /// <summary>
        /// Despite the Async suffix, both overloads return PackTimeStamps directly rather than a
        /// Task.
        /// </summary>
        PackTimeStamps SendPackAsync(IBinaryPack pack);

        PackTimeStamps SendPackAsync(DataRequest request);

        void BindEvent(string type, ResponsedEventHandler handler);

        void Release();
    }
}
