using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace DNSResolve
{
    /// <summary>
    /// Resolves the quote servers' host names before the sessions log in: every name at once
    /// through the system resolver; an address is kept as it is, and a name that does not resolve
    /// is left out of the answer.
    /// </summary>
    public sealed class WeldalioDnsParseProvider
    {
        public static WeldalioDnsParseProvider Instance { get; } = new WeldalioDnsParseProvider();

        public async Task<Dictionary<string, List<IPAddress>>> ResolveDomain(IEnumerable<string> names)
        {
            var distinct = names.Where(name => !string.IsNullOrEmpty(name)).Distinct().ToList();
            var lookups = distinct.Select(async name =>
            {
                if (IPAddress.TryParse(name, out IPAddress address))
                {
                    return new List<IPAddress> { address };
                }
                try
                {
                    return (await Dns.GetHostAddressesAsync(name)).ToList();
                }
                catch (System.Net.Sockets.SocketException)
                {
                    return new List<IPAddress>();
                }
            }).ToList();
            var found = await Task.WhenAll(lookups);
            var result = new Dictionary<string, List<IPAddress>>();
            for (int i = 0; i < distinct.Count; i++)
            {
                if (found[i].Count > 0)
                {
                    result[distinct[i]] = found[i];
                }
            }
            return result;
        }
    }
}
