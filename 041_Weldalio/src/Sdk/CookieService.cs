/*
 * Gives ICookieService callers the official-site cookie from CookieManager as an already-completed
 * task; the lookup runs synchronously on the calling thread.
 */
using Weldalio.Core.Interfaces;
using System.Threading.Tasks;
using Weldalio.Context;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Cookie服务
    /// </summary>
    public class CookieService : ICookieService
    {
        /// <summary>
        /// 获取请求头cookie
        /// </summary>
        public Task<string> GetCookie()
        {
            return Task.FromResult(CookieManager.GetOfficialSiteCookie());
        }
    }
}
