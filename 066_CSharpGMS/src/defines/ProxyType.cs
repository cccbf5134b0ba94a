/*
 * Names the proxy kinds, numbered 0 to 3, with None first so that it is the default value.
 */
namespace CSharpGMS.defines {
    public enum ProxyType {
        None,
        HTTP,
        Socks4,
        Socks5
    }
}
