/*
 * Forwards cookie reads and refreshes to the SDK's static CookieManager. It also supplies a fixed
 * list of site hosts.
 */
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    public class CookieManager : ICookieManager
    {
        public string OfficialSiteCookies => Sdk.CookieManager.GetOfficialSiteCookie();

        /// <summary>
        /// Each read builds a new list, so callers can change it without affecting later reads.
        /// </summary>
        public IReadOnlyCollection<string> OfficialSiteUrls =>
        new List<string>(){ "official-site.example",  "community-site.example",  "search-site.example",     "lookup-site.example",   "registry-site.example" };

        public Task<bool> UpdateCookie()
        {
            return Sdk.CookieManager.DoCookieAndSet();
        }
    }
}
