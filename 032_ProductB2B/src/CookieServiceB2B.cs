/*
 * Runs the cookie fetch once, on the first GetCookie call, and then returns whatever cookie string
 * the manager holds when that task completes.
 */
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Context;

namespace Product.B2B
{
    class CookieServiceB2B : ICookieService
    {
        private LazyTask _lazyCookie = new LazyTask(CookieManagerB2B.DoCookieAndSet);

        public async Task<string> GetCookie()
        {
            await _lazyCookie.GetTask();
            return CookieManagerB2B.GetOfficialSiteCookie();
        }
    }
}
