/*
 * Fetches and caches a cookie string for the signed-in Level2 user. A GET request sent through a
 * shared HttpClient fills a CookieContainer, and the container's cookies for that address are
 * joined into one string. DoCookieAndSet runs the fetch and keeps the result in current_cookies
 * only when its userid cookie matches the current user. GetOfficialSiteCookie returns that kept
 * value. After a login whose server tags include MainTag, the fetch runs again once more than 24
 * hours have passed since the last attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;
using System.Net;
using System.Net.Http;

namespace Product.B2B
{
    internal static class CookieManagerB2B
    {
        const string MainTag = "16";

        static DateTime _updateTime = DateTime.Now;
        static string current_cookies = "";
        static List<System.Net.Cookie>? list_cookie = null;
        static HttpClient _client; 
        static CookieContainer _cookieContainer = new CookieContainer();
        static HttpClientHandler _httpClientHandler = new HttpClientHandler();

        static CookieManagerB2B()
        {
            _httpClientHandler.CookieContainer = _cookieContainer;
            _client = new HttpClient(_httpClientHandler);

            // _updateTime starts at type load, so this handler skips the refresh for the first 24
            // hours after that.
            DataCenter.Current.LoginSuccessed += async (servertags) =>
            {
                if (servertags.Contains(MainTag))
                {
                    if ((DateTime.Now - _updateTime).TotalHours > 24)
                        await DoCookieAndSet();
                }
            };
        }

        public static async Task DoCookieAndSet()
        {
            // The time is stamped before the fetch, so a failed attempt also restarts the 24-hour
            // wait.
            _updateTime = DateTime.Now;
            var cookie = await ForceGetCookie();
            
            // This request produced no cookies, so the previous value is kept.
            if (list_cookie == null || string.IsNullOrEmpty(cookie))
                return;

            var cookie_userid = list_cookie.FirstOrDefault(cookie => cookie.Name == "userid");
            // A cookie set for a different user is not kept.
            if (cookie_userid != null && cookie_userid.Value == Level2UserInfo.Instanse.Level2UserId)
                current_cookies = cookie;
        }

        public static string GetOfficialSiteCookie()
        {
            return current_cookies;
        }


        private static async Task<string> ForceGetCookie()
        {
            try
            {
                string userId = Level2UserInfo.Instanse.Level2UserId;
                string sessionid = Level2UserInfo.Instanse.Level2SessionId;
                string expires = Level2UserInfo.Instanse.Level2Expires;
                // If any of the three values is missing, no request is sent and the result is
                // empty.
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(sessionid) || string.IsNullOrEmpty(expires))
                    return string.Empty;

                StringBuilder cur_cookie = new StringBuilder();

				//字符串转datetime
				if (DateTime.TryParseExact(expires, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateTime))
				{
					string signvalid = dateTime.ToString("yyyyMMddHH");

					string UrlString = "https://auth.example/docookie2.php?userid=" + userId + "&sessionid=" + sessionid + "&signvalid=" + signvalid;
					var _uri = new Uri(UrlString);

                    using (var res = await _client.GetAsyncWithLog(UrlString))
                    {
						// Reads every cookie the shared container holds for this address, from
						// this response and earlier ones. The response status is not checked.
						list_cookie = _cookieContainer.GetCookies(_uri).Cast<System.Net.Cookie>().ToList();

						//遍历list_cookie
						foreach (var list in list_cookie)
						{
							// Each cookie adds name=value; so cookies a=1 and b=2 give a=1;b=2;.
							cur_cookie.Append(list.Name);
							cur_cookie.Append("=");
							cur_cookie.Append(list.Value);
							cur_cookie.Append(";");
						}

						return cur_cookie.ToString();
					}
				}
            }
            catch (Exception e) 
            {
                // Errors are logged and end in an empty string.
                Logger.Error("ForceGetCookie Error "+e.ToString(),true);
            }
            return string.Empty;
        }
    }
}
