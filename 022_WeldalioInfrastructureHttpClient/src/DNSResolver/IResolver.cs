namespace Weldalio.Infrastructure.HttpClients.DNSResolver
{
    /// <summary>
    /// Wraps the native resolver; Init must run before override URLs return address-based links.
    /// </summary>
    public interface IResolver
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="appId">AppId,唯一标识，可以放应用包名</param>
        /// <param name="appVersion">App版本，应用唯一标识，建议commit_id</param>
        /// <param name="userId">userId设备唯一标记，Android使用IMEI，或者MD5后的IMEI</param>
        void Init(string appId,string appVersion,string userId);

        /// <summary>
        /// 域名解析，返回域名对应请求的ip
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        string DNSGetOverrideURL(string url);

        /// <summary>
        /// 域名更新
        /// </summary>
        /// <param name="appId">AppId,唯一标识，可以放应用包名</param>
        /// <param name="appVersion">App版本，应用唯一标识，建议commit_id</param>
        /// <param name="userId">userId设备唯一标记，Android使用IMEI，或者MD5后的IMEI</param>
        void DNSAcquireHostConfiguration(string appId,string appVersion,string userId);
    }
}
