/*
 * Wraps a native domain resolver library through P/Invoke. Init switches the native module to
 * manual host-override mode and then fetches the host configuration. DNSGetOverrideURL passes a
 * URL to the native side, copies the returned text into a managed string and frees the native
 * buffer. Every import uses the Cdecl convention and sets no CharSet, so string arguments go out
 * as Ansi, which matches the Ansi read of the result.
 */
using System.Runtime.InteropServices;

namespace Weldalio.Infrastructure.HttpClients.DNSResolver
{
    internal class Resolver : IResolver
    {

        /// <summary>
        /// 设置域名替换模块的启用状态
        /// </summary>
        /// <param name="hostOverrideEnabledState">启用状态</param>
        [DllImport(dllName: "JalsavanDomainResolver.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetHostOverrideEnabledState(HostOverrideEnabledState hostOverrideEnabledState);

        /// <summary>
        /// 获取当前环境下的url域名对应的ip，返回格式为：scheme://ip[:port] + path + [ ? + query ]。如果要在HTTP请求中使用转发链接，必须设置了host强制重写为原始域名。
        /// </summary>
        /// <param name="originalURL">原始待替换的链接URL，如：http://www.baidu.com:8086/app/test?a=1&amp;b=x#anchor</param>
        /// <returns>优先返回IP地址格式的链接，如果抓取配置失败，则返回原始url。</returns>
        [DllImport(dllName: "JalsavanDomainResolver.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetOverrideURL(string originalURL);

        /// <summary>
        /// 抓取域名配置。若抓取成功，将写入文件。调用本接口一般不需要主动处理文件锁问题，请勿在外围加锁，除非有特殊需求。
        /// </summary>
        /// <param name="appId">AppId,唯一标识，可以放应用包名</param>
        /// <param name="appVersion">App版本，应用唯一标识，建议commit_id</param>
        /// <param name="userId">userId设备唯一标记，Android使用IMEI，或者MD5后的IMEI</param>
        [DllImport(dllName: "JalsavanDomainResolver.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern AcquireHostConfigurationResult AcquireHostConfiguration(string appId, string appVersion, string userId);

        /// <summary>
        /// 释放本组件中创建的动态内存空间。目前内存在创建时是硬编码为1024字节，所以直接释放对应字节的空间
        /// </summary>
        /// <paramref name="data"/> 内存指针
        [DllImport(dllName: "JalsavanDomainResolver.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void FreeReturnedData(System.IntPtr data);




        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="appId">AppId,唯一标识，可以放应用包名</param>
        /// <param name="appVersion">App版本，应用唯一标识，建议commit_id</param>
        /// <param name="userId">userId设备唯一标记，Android使用IMEI，或者MD5后的IMEI</param>
        public void Init(string appId, string appVersion, string userId)
        {
            // This runs before the fetch below because in EnabledManual mode the native module
            // relies on an explicit configuration fetch, which the next call supplies.
            SetHostOverrideEnabledState(HostOverrideEnabledState.EnabledManual);

            DNSAcquireHostConfiguration(appId, appVersion, userId);
        }

        /// <summary>
        /// DNS解析
        /// </summary>
        /// <param name="url"></param>
        public string DNSGetOverrideURL(string url)
        {
            System.IntPtr dstIPUrlPtr = GetOverrideURL(url);

            // The text is copied before the buffer is freed. A zero pointer yields null, which
            // ResolverHttpMessageHandler treats as no rewrite.
            url = Marshal.PtrToStringAnsi(dstIPUrlPtr);

            // This must come after the copy, because reading after the free would touch released
            // memory. Each pointer from GetOverrideURL is freed exactly once here.
            FreeReturnedData(dstIPUrlPtr);

            // Per the native contract, this is the IP-based URL, or the original URL when fetching
            // the configuration failed.
            return url;
        }

        /// <summary>
        /// 域名替换功能开启
        /// </summary>
        /// <param name="appId">AppId,唯一标识，可以放应用包名</param>
        /// <param name="appVersion">App版本，应用唯一标识，建议commit_id</param>
        /// <param name="userId">userId设备唯一标记，Android使用IMEI，或者MD5后的IMEI</param>
        public void DNSAcquireHostConfiguration(string appId, string appVersion, string userId)
        {
            // The AcquireHostConfigurationResult is discarded, so callers cannot tell Error from
            // Updated or NothingChanged.
            AcquireHostConfiguration(appId, appVersion, userId);
        }
    }
}
