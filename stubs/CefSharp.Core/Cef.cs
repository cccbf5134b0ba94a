// Stand-in for CefSharp.Core: engine start-up (Cef, CefSettings) and per-browser settings. No web
// engine runs; start-up records the settings and the cookie store keeps what is set in it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly CookieManager cookies = new CookieManager();

        public static bool IsInitialized { get; private set; }
        public static CefSettings Settings { get; private set; }
        public static bool HighDpiSupport { get; private set; }

        public static bool Initialize(CefSettings settings, bool performDependencyCheck)
        {
            if (IsInitialized)
            {
                return false;
            }
            Settings = settings;
            IsInitialized = true;
            return true;
        }

        public static Task<bool> InitializeAsync(CefSettings settings, bool performDependencyCheck, object browserProcessHandler)
            => Task.FromResult(Initialize(settings, performDependencyCheck));

        public static void EnableHighDPISupport() => HighDpiSupport = true;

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
        public IList<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme) => CefCustomSchemes.Add(scheme);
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
