using System.Net.NetworkInformation;
using System.Threading;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The network helpers of the status bar and the login settings (their `using static` import).
    /// </summary>
    public static class HttpProxyHelper
    {
        /// <summary>
        /// A ping of one server that keeps the address it pings (the completion handler matches a
        /// server's label by it, since a failed reply carries no address) and the server group it
        /// stands for. Send pings once in the background; the completion's UserState is the wait
        /// handle the handlers set.
        /// </summary>
        public class PingEx : Ping
        {
            public readonly string ip;

            public DataServerGroup ServerInfo { get; set; }

            public PingEx(string ip)
            {
                this.ip = ip;
            }

            public void Send()
            {
                SendAsync(ip, new AutoResetEvent(false));
            }
        }
    }
}
