/*
 * Resolves a security's name, first from the in-memory DataPool and otherwise through one
 * real-time request for just the security_name field.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Threading.Tasks;

namespace Weldalio.Sdk.SecurityName
{
    public static class SecurityNameHelper
    {
        /// <summary>
        /// 获取证券的证券名称
        /// 先从内存缓存获取，如果没有拿到再请求HTTP
        /// 返回空字符串说明没有数据
        /// </summary>
        public static async Task<string> GetSecurityName(Core.Security selectedSecurity)
        {
            // The type pattern also rejects null or non-string cached values, which then fall
            // through to the request.
            if (DataPool.GetValue(selectedSecurity, QuoteFields.security_name) is string name)
            {
                //拉到值，直接返回
                return name;
            }

            // The request is awaited without a timeout or catch, so a failed request reaches the
            // caller as an exception.
            RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new[] { selectedSecurity }, new QuoteField[] { QuoteFields.security_name }));

            if (reply.Data != null && reply.Data.TryGetValue(selectedSecurity, out var dic)
                && dic.TryGetValue(QuoteFields.security_name, out var securityName))
            {
                return securityName.ValueAsString();
            }
            return string.Empty;
        }
    }
}
