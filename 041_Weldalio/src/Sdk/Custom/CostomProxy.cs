/*
 * Builds the proxy settings handed to the GMS library from the application's current network
 * proxy. Host, port, account and password are copied once, at construction, so later changes to
 * the network proxy are not picked up. The proxy category is mapped to the library's proxy type.
 */
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Proxy;
using CSharpGMS.defines;
using Weldalio.Core;

namespace Weldalio.Sdk.Custom
{

public class CostomProxy : IProxyHandler
{
    public ProxySetting ProxyInfo { get; set; }

    public CostomProxy() 
    {
        ProxyInfo = new ProxySetting();
        ProxyInfo.ConnectProxyType = this.GetProxyType();
        ProxyInfo.Host = Core.NetworkManager.Current.Proxy.Host;
        ProxyInfo.Port = (ushort)Core.NetworkManager.Current.Proxy.Port;
        ProxyInfo.Account = Core.NetworkManager.Current.Proxy.UserName;
        ProxyInfo.Password = Core.NetworkManager.Current.Proxy.Password;
    }

    /// <summary>
    /// Http and Socket both map to HTTP, Socket5 maps to Socks5, and any other category falls back
    /// to Auto.
    /// </summary>
    private ProxyType GetProxyType()
    {
        if (Core.NetworkManager.Current.Proxy.Category == ProxyCategory.Http || Core.NetworkManager.Current.Proxy.Category == ProxyCategory.Socket)
        {
            return ProxyType.HTTP;
        }
        else if (Core.NetworkManager.Current.Proxy.Category == ProxyCategory.Socket5)
        {
            return ProxyType.Socks5;
        }

        return ProxyType.Auto;
    }
}
}
