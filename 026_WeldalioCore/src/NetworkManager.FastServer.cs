using System.Threading.Tasks;

namespace Weldalio.Core
{
    public partial class NetworkManager
    {
        /// <summary>
        /// Starts the fast domain service in the background: the backup-host table (DNSTest.xml) is
        /// loaded and its refresh started, so that HTTP requests whose main host fails can fall back
        /// to a backup host (HttpClientExtention).
        /// </summary>
        public Task TryFastServer() => Task.Run(() => DnsTestManager.Instance);
    }
}
