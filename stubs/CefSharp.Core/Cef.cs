// Stand-in for CefSharp.Core: engine start-up (Cef, CefSettings) and per-browser settings. No web
// engine runs; start-up happens once and the cookie store keeps what is set in it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly CookieManager cookies = new CookieManager();

        private static bool initialized;

        public static bool Initialize(CefSettings settings, bool performDependencyCheck)
        {
            if (initialized)
            {
                return false;
            }
            initialized = true;
            return true;
        }

        public static Task<bool> InitializeAsync(CefSettings settings, bool performDependencyCheck, object browserProcessHandler)
            => Task.FromResult(Initialize(settings, performDependencyCheck));

        public static void EnableHighDPISupport() { }

        public static ICookieManager GetGlobalCookieManager() => cookies;

        /// <summary>Cookies by the address they were set for.</summary>
        private sealed class CookieManager : ICookieManager
        {
            private readonly Dictionary<string, List<Cookie>> byUrl = new Dictionary<string, List<Cookie>>();

            public Task<bool> SetCookieAsync(string url, Cookie cookie)
            {
                lock (byUrl)
                {
                    if (!byUrl.TryGetValue(url, out var list))
                    {
                        byUrl[url] = list = new List<Cookie>();
                    }
                    list.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain);
                    list.Add(cookie);
                }
                return Task.FromResult(true);
            }
        }
    }

    public class CefSettings
    {
        public string CachePath { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
        public void RegisterScheme(CefCustomScheme scheme) { }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public string DomainName { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public class BrowserSettings : IBrowserSettings
    {
        public BrowserSettings(bool autoDispose = false) { }

        public uint BackgroundColor { get; set; }
    }
}
