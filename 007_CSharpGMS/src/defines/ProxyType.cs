namespace CSharpGMS.defines;

/// <summary>
/// 代理类型
/// </summary>
public enum ProxyType
{
    /// <summary>
    /// Cast to int for SetProxy.
    /// </summary>
    None = 0,

    HTTP = 1,

    Socks4 = 2,

    Socks5 = 3,

    /// <summary>
    /// The service chooses the proxy type itself (CostomProxy's other categories).
    /// </summary>
    Auto = 4
}
