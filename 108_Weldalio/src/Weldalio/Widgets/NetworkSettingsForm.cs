using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The values of the network settings form (NetworkSettingsWidget): the proxy kind, address,
    /// port and credentials, read from the program's proxy settings and written back on OK.
    /// </summary>
    public class NetworkSettingsForm
    {
        /// <summary>
        /// The proxy kinds the form offers, with their texts (as the login box's proxy list).
        /// </summary>
        public static IReadOnlyList<KeyValuePair<ProxyCategory, string>> Categories { get; } = new List<KeyValuePair<ProxyCategory, string>>
        {
            new KeyValuePair<ProxyCategory, string>(ProxyCategory.None, "不使用代理"),
            new KeyValuePair<ProxyCategory, string>(ProxyCategory.Socks5, "SOCKS5代理"),
            new KeyValuePair<ProxyCategory, string>(ProxyCategory.Http, "HTTP代理"),
        };

        public ProxyCategory Category { get; set; }
        public string Host { get; set; } = string.Empty;
        public string Port { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// The form as the settings stand; a proxy that is off shows as no proxy.
        /// </summary>
        public static NetworkSettingsForm From(ProxyManager proxy)
        {
            return new NetworkSettingsForm
            {
                Category = proxy.IsEnabled ? proxy.Category : ProxyCategory.None,
                Host = proxy.Host ?? string.Empty,
                Port = proxy.Port > 0 ? proxy.Port.ToString() : string.Empty,
                UserName = proxy.UserName ?? string.Empty,
                Password = proxy.Password ?? string.Empty,
            };
        }

        /// <summary>
        /// The reason the form cannot be taken, or null: a proxy needs an address and a port
        /// from 1 to 65535; with no proxy the other fields are not read.
        /// </summary>
        public string Check()
        {
            if (Category == ProxyCategory.None)
                return null;
            if (string.IsNullOrWhiteSpace(Host))
                return "请输入代理地址";
            if (!int.TryParse(Port?.Trim(), out int port) || port < 1 || port > 65535)
                return "请输入正确的端口";
            return null;
        }

        /// <summary>
        /// Writes the form into the proxy settings when Check passes; returns Check's reason
        /// (and changes nothing) when it does not. No proxy turns the proxy off and keeps the
        /// address that was set.
        /// </summary>
        public string ApplyTo(ProxyManager proxy)
        {
            var error = Check();
            if (error != null)
                return error;
            proxy.IsEnabled = Category != ProxyCategory.None;
            proxy.Category = Category;
            if (proxy.IsEnabled)
            {
                proxy.Host = Host.Trim();
                proxy.Port = int.Parse(Port.Trim());
                proxy.UserName = UserName ?? string.Empty;
                proxy.Password = Password ?? string.Empty;
            }
            return null;
        }
    }
}
