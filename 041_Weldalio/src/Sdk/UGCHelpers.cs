using System;
using System.Net;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The signed-in user's web cookies (CookieManager's "name=value;" text) for the HTTP requests
    /// of the user-content and data services.
    /// </summary>
    public static class UGCHelpers
    {
        /// <summary>The cookies kept; fetched from the cookie service first when none are kept yet.</summary>
        public static async Task<string> GetCookies()
        {
            if (string.IsNullOrEmpty(CookieManager.GetOfficialSiteCookie()))
            {
                await CookieManager.DoCookieAndSet();
            }
            return CookieManager.GetOfficialSiteCookie();
        }

        /// <summary>
        /// A cookie container holding each "name=value" pair of cookies for the host of url (a bare
        /// host is taken as it is); empty when there is no host. A value may hold '='.
        /// </summary>
        public static CookieContainer MakeCookieContainer(string cookies, string url)
        {
            var container = new CookieContainer();
            string host = Uri.TryCreate(url ?? string.Empty, UriKind.Absolute, out var uri) ? uri.Host : url;
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(cookies))
            {
                return container;
            }
            foreach (var pair in cookies.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2 && kv[0].Trim().Length > 0)
                {
                    container.Add(new Cookie(kv[0].Trim(), kv[1].Trim(), "/", host));
                }
            }
            return container;
        }
    }
}
