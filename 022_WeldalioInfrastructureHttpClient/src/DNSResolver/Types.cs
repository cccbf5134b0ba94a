namespace Weldalio.Infrastructure.HttpClients.DNSResolver
{
    /// <summary>
    /// Values must match the native return codes exactly, since the enum is marshalled by value.
    /// </summary>
    public enum AcquireHostConfigurationResult
    {
        /// <summary>
        /// 网络获取失败或超时，更新失败
        /// </summary>
        Error = 0,

        /// <summary>
        /// 服务器暂无任何数据，如果本地文件存在，将原本文件删除
        /// </summary>
        NoContent = 1,

        /// <summary>
        /// 服务器与本地版本一致
        /// </summary>
        NothingChanged = 2,

        /// <summary>
        /// 从服务器请求到新配置并更新本地文件完成
        /// </summary>
        Updated = 3,
    }

    /// <summary>
    /// Values are passed to native code as integers, so the numbers must not change.
    /// </summary>
    public enum HostOverrideEnabledState
    {
        /// <summary>
        /// 域名解析模块关闭
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// 域名解析可用并且守护进程手动控制，使用前需要先调用 <seealso cref="IResolver.DNSAcquireHostConfiguration(string, string, string)"/> 接口
        /// </summary>
        EnabledManual = 1,


        /// <summary>
        /// 域名解析可用并且在守护进程监控文件变更时启用，不需要调用 <seealso cref="IResolver.DNSAcquireHostConfiguration(string, string, string)"/> 接口
        /// </summary>
        EnabledAutoDetectionMode = 2
    };
}
