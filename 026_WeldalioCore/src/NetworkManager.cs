using System.Xml.Linq;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Proxy;

namespace Weldalio.Core
{
    /// <summary>
    /// The network settings of the terminal: the proxy the user set, whether HTTP requests to the
    /// servers go over a raw TCP connection, and whether the main quote servers take the green tunnel.
    /// Saved and read back as one XML element (the login box's network settings file).
    /// </summary>
    public class NetworkManager : IConfigable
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
