using System;
using System.Threading.Tasks;

namespace Weldalio.Core.Common
{
    /// <summary>
    /// How HTTPS is chosen: None leaves the user's setting in force, On and Off overrule it.
    /// </summary>
    public enum HttpsSwitch
    {
        None,
        On,
        Off,
    }

    /// <summary>
    /// Whether requests go over HTTPS. The user's setting holds until the program overrules it:
    /// the login resets the override (None), and a failed request switches HTTPS off before the
    /// callers retry their backup hosts. While HTTPS is on, ConvertUrl turns http addresses into
    /// https ones.
    /// </summary>
    public static class HttpsManager
    {
        private static volatile HttpsSwitch overrideSwitch = HttpsSwitch.None;

        /// <summary>The user's own setting (reported with the login logs).</summary>
        public static HttpsSwitch UserConfigSwitch { get; set; } = HttpsSwitch.None;

        /// <summary>
        /// Sets the override; with async the change is made on a pool thread, so the caller's
        /// request path does not wait for it.
        /// </summary>
        public static void SetHttpsEnabled(HttpsSwitch value, bool async)
        {
            if (async)
                Task.Run(() => overrideSwitch = value);
            else
                overrideSwitch = value;
        }

        public static bool IsHttpsEnabled()
        {
            var current = overrideSwitch;
            return (current == HttpsSwitch.None ? UserConfigSwitch : current) == HttpsSwitch.On;
        }

        public static string ConvertUrl(string url)
        {
            const string plain = "http://";
            if (url == null || !IsHttpsEnabled() || !url.StartsWith(plain, StringComparison.OrdinalIgnoreCase))
                return url;
            return "https://" + url.Substring(plain.Length);
        }
    }
}
