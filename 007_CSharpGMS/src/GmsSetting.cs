using CSharpGMS.Business.Auth;

namespace CSharpGMS;

/// <summary>
/// GMS的初始配置
/// </summary>
public class GmsSetting
{
    /// <summary>
    /// hxsdk.dll core的文件路径
    /// </summary>
    public string GmsHxSdkPath { get; set; }

    /// <summary>
    /// 授权
    /// </summary>
    public IAuthHandler AuthHandler { get; set; }

    /// <summary>
    /// Optional. Null means no log output and Info level.
    /// </summary>
    public ILoggerHandler LoggerHandler { get; set; }

    /// <summary>
    /// 代理设置
    /// </summary>
    public IProxyHandler ProxyHandler { get; set; }
}
