/*
 * Supplies the proxy settings that GmsInitial applies during SDK initialization.
 */
using CSharpGMS.Business.Proxy;
namespace CSharpGMS.Business.Auth;

public interface IProxyHandler
{
    /// <summary>
    /// 代理信息
    /// </summary>
    ProxySetting ProxyInfo { get; set; }
}
