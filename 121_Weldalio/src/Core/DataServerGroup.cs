using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    /// <summary>
    /// One quote server (host or IP and port) and the services it offers, with its backup
    /// servers. Its addresses are resolved once and then taken in turn, so a failed login moves on
    /// to the next address.
    /// </summary>
    public class DataServerGroup
    {
        private int _next;

        public string HostOrIp { get; set; }

        public ushort Port { get; set; }

        public string[] ServiceTags { get; set; } = new string[0];

        public string TagString { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// The name the network settings show for this group (DataCenter sets it on the groups
        /// that carry no service tags).
        /// </summary>
        public string DisplayName { get; set; }

        public DataServerGroupPriority Priority { get; set; }

        public List<DataServerGroup> ChildrenGroups { get; } = new List<DataServerGroup>();

        public List<IPAddress> AddressList { get; set; } = new List<IPAddress>();

        /// <summary>
        /// The main quote group is the primary group that carries no connection tag.
        /// </summary>
        public bool IsMainHqServerGroup => Priority == DataServerGroupPriority.Primary && string.IsNullOrEmpty(TagString);

        /// <summary>
        /// The markets among the service tags.
        /// </summary>
        public List<Market> SupportedMarkets =>
            (ServiceTags ?? new string[0]).Select(tag => Market.Parse(tag)).Where(Market.IsGood).ToList();

        /// <summary>
        /// The name given to the resolver for a host (surrounding blanks dropped).
        /// </summary>
        public static string DNSResolver(string hostOrIp) => hostOrIp?.Trim();

        public async Task<List<IPAddress>> GetAddressList()
        {
            if (AddressList.Count == 0 && !string.IsNullOrEmpty(HostOrIp))
            {
                AddressList = IPAddress.TryParse(HostOrIp, out var address)
                    ? new List<IPAddress> { address }
                    : (await Dns.GetHostAddressesAsync(DNSResolver(HostOrIp))).ToList();
            }
            return AddressList;
        }

        /// <summary>
        /// The next address in turn with this group's port, or null when none resolves.
        /// </summary>
        public async Task<IPEndPoint> PickLoopNext()
        {
            var addresses = await GetAddressList();
            if (addresses.Count == 0)
            {
                return null;
            }
            var address = addresses[_next++ % addresses.Count];
            return new IPEndPoint(address, Port);
        }
    }
}
