/*
 * Plain proxy settings (a proxy type, an endpoint and credentials) with no logic of its own.
 */
namespace CSharpGMS.Business.Proxy
{
    public class ProxySetting
    {
        public defines.ProxyType ConnectProxyType { get; set; }
        public string Host { get; set; }
        public ushort Port { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
    }
}
