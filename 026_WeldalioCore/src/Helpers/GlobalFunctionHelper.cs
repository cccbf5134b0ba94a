using System.Net.Http;

namespace Weldalio.Core.Helpers
{
    // 全站公共设置
    public static class GlobalFunctionHelper
    {
        /// <summary>
        /// 1.09新增  全站使用此开关来启用 HttpClientFactory 或 新建HttpClient,有可能存在http线程等问题
        /// </summary>
        // 正式开启 使用 HttpClientFactory
        public static bool IsEnableHttpClientFactory { get; set; } = true;
    }
}
