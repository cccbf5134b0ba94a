using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The official sites' sign-in cookies of the logged-in user: fetched from the cookie service
    /// with the session of NewProtocol.CurrentToken (user id, session id and its expiry to the
    /// hour), kept as "name=value;" text for the HTTP requests that send them, and put into the
    /// browsers' cookie store.
    /// </summary>
    public static class CookieManager
    {
        /// <summary>
        /// The cookie service (the address the B2B product's cookie manager asks as well); a setting
        /// may point it elsewhere.
        /// </summary>
        public static string DoCookieUrl { get; set; } = "https://auth.example/docookie2.php";

        /// <summary>
        /// The sites whose cookie store gets the cookies (as CefWPFBrowser.setCefCookie sets them).
        /// </summary>
        private static readonly string[] CefCookieSites = { "portal.example", "partner.example" };

        /// <summary>
        /// The cookies are good for four days; CheckAndUpdate renews them once less than one is left.
        /// </summary>
        private static readonly TimeSpan RenewAfter = TimeSpan.FromDays(3);

        private static readonly CookieContainer _cookieContainer = new CookieContainer();
        private static readonly HttpClient _client = new HttpClient(new HttpClientHandler { CookieContainer = _cookieContainer });
        private static string _currentCookies = string.Empty;

        /// <summary>
        /// When the last update ran (DateTime.MinValue before the first).
        /// </summary>
        public static DateTime UpdateTime { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Whether the last update brought cookies.
        /// </summary>
        public static bool LastUpdateCookieSuccessed { get; private set; }

        /// <summary>
        /// Raised after an update brought new cookies.
        /// </summary>
        public static event Action CookieUpdated;

        /// <summary>
        /// The cookies of the last successful update, or an empty string.
        /// </summary>
        public static string GetOfficialSiteCookie()
        {
            return _currentCookies;
        }

        /// <summary>
        /// Asks the cookie service for the current session's cookies and answers them as
        /// "name=value;" text; an empty string without a logged-in session or on failure.
        /// </summary>
        public static async Task<string> ForceGetCookie()
        {
            try
            {
                var session = NewProtocol.CurrentToken?.Info;
                if (session == null || string.IsNullOrEmpty(session.UserID) || string.IsNullOrEmpty(session.SessionID)
                    || !DateTime.TryParseExact(session.Expires, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime expires))
                {
                    return string.Empty;
                }
                string url = DoCookieUrl + "?userid=" + Uri.EscapeDataString(session.UserID) + "&sessionid=" + Uri.EscapeDataString(session.SessionID) + "&signvalid=" + expires.ToString("yyyyMMddHH");
                using (await _client.GetAsyncWithLog(url))
                {
                    var cookies = new StringBuilder();
                    foreach (Cookie cookie in _cookieContainer.GetCookies(new Uri(url)))
                    {
                        cookies.Append(cookie.Name).Append('=').Append(cookie.Value).Append(';');
                    }
                    return cookies.ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Error("ForceGetCookie Error " + e, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Fetches the cookies, keeps them and puts them into the browsers' store; true when cookies
        /// came. A failed fetch keeps the earlier cookies.
        /// </summary>
        public static async Task<bool> DoCookieAndSet()
        {
            string cookies = await ForceGetCookie();
            UpdateTime = DateTime.Now;
            LastUpdateCookieSuccessed = !string.IsNullOrEmpty(cookies);
            if (LastUpdateCookieSuccessed)
            {
                _currentCookies = cookies;
                SetCefCookie();
                CookieUpdated?.Invoke();
            }
            return LastUpdateCookieSuccessed;
        }

        /// <summary>
        /// Renews the cookies when none are kept or they were fetched three days ago or more.
        /// </summary>
        public static async Task CheckAndUpdate()
        {
            if (string.IsNullOrEmpty(_currentCookies) || DateTime.Now - UpdateTime >= RenewAfter)
            {
                await DoCookieAndSet();
            }
        }

        /// <summary>
        /// Puts the kept cookies into the browsers' global cookie store for the official sites,
        /// valid for a month.
        /// </summary>
        public static void SetCefCookie()
        {
            var store = CefSharp.Cef.GetGlobalCookieManager();
            foreach (var pair in ParseCookies(_currentCookies))
            {
                foreach (var site in CefCookieSites)
                {
                    store.SetCookieAsync("http://" + site, new CefSharp.Cookie
                    {
                        Domain = "." + site,
                        Name = pair.Key,
                        Value = pair.Value,
                        Expires = DateTime.Now.AddMonths(1)
                    });
                }
            }
        }

        /// <summary>
        /// The name/value pairs of "name=value;" text; parts without a name are skipped.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ParseCookies(string cookies)
        {
            return (cookies ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split(new[] { '=' }, 2))
                .Where(pair => pair[0].Trim().Length > 0)
                .Select(pair => new KeyValuePair<string, string>(pair[0].Trim(), pair.Length > 1 ? pair[1] : string.Empty));
        }
    }
}
