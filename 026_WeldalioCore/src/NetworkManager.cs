using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Proxy;

namespace Weldalio.Core
{
    /// <summary>
    /// The network settings of the terminal: the proxy the user set, whether HTTP requests to the
    /// servers go over a raw TCP connection, and whether the main quote servers take the green tunnel.
    /// Saved and read back as one XML element (the login box's network settings file).
    /// </summary>
    public partial class NetworkManager : IConfigable
    {
        public static NetworkManager Current { get; } = new NetworkManager();

        public ProxyManager Proxy => ProxyManager.Current;

        public bool IsTcp { get; set; }

        public bool UseGreenTunnel { get; set; }

        /// <summary>
        /// Makes ProxyProvider.Current from the proxy settings as they are now.
        /// </summary>
        public void CreateProxyProvider()
        {
            ProxyProvider.Current = new ProxyProvider(Proxy.IsEnabled, Proxy.Category, new Host(Proxy.Host, Proxy.Port), Proxy.UserName, Proxy.Password);
        }

        /// <summary>
        /// When the main V2 server list is new (taken from the passport), times a speed-test login on
        /// each address of the main quote groups and puts the fastest first, so that the sessions,
        /// which take a group's addresses in turn, try it first. Addresses that did not answer go last.
        /// </summary>
        public async Task RefreshMainV2ServerList(bool isNeedRefresh, IEnumerable<DataServerGroup> groups)
        {
            if (!isNeedRefresh || groups == null)
            {
                return;
            }
            foreach (var group in groups.Where(g => g.IsMainHqServerGroup).ToList())
            {
                var addresses = await group.GetAddressList();
                var results = await SpeedSession.SpeedAsync(addresses.Select(a => new IPEndPoint(a, group.Port)).ToList());
                group.AddressList = results.Where(r => r != null).OrderBy(r => r.IntervalSpan).Select(r => r.EndPoint.Address).ToList();
            }
        }

        public XElement ExportConfig()
        {
            var element = new XElement("NetworkManager");
            element.SetAttributeValue("IsTcp", IsTcp ? "true" : "false");
            element.SetAttributeValue("UseGreenTunnel", UseGreenTunnel ? "true" : "false");
            element.Add(Proxy.ExportConfig());
            return element;
        }

        /// <summary>
        /// Attributes that are absent read as false; the proxy settings are read when present.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            IsTcp = (string)xe.Attribute("IsTcp") == "true";
            UseGreenTunnel = (string)xe.Attribute("UseGreenTunnel") == "true";
            var proxy = xe.Element("ProxyManager");
            if (proxy != null)
            {
                Proxy.ImportConfig(proxy);
            }
        }
    }
}
