using CSharpGMS.defines;

namespace CSharpGMS.Business.Proxy;

/// <summary>
/// Strings are sent GB2312-encoded and NUL-terminated. Null fields become zero pointers.
/// </summary>
public class ProxySetting
{
    /// <summary>
    /// 代理类型
    /// </summary>
    public ProxyType ConnectProxyType { get; set; }

    /// <summary>
    /// 主机地址
    /// </summary>
    public string Host { get; set; }

    /// <summary>
    /// 端口
    /// </summary>
    public ushort Port { get; set; }

    public string Account { get; set; } //账号

    public string Password { get; set; } //密码
}
