/*
 * Declares a read-write ProxySetting property for types that carry proxy settings.
 */
using CSharpGMS.Business.Proxy;

namespace CSharpGMS.Business.Auth
{
    public interface IProxyHandler
    {
        ProxySetting ProxyInfo { get; set; }
    }
}
