using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A message-center reply as <see cref="NotificationClient"/> reads it: the reply's header fields
    /// (action, errorcode, rettype, ...) and its text lines.
    /// </summary>
    public class NotificationInfoItem
    {
        public Dictionary<string, string> Header { get; set; } = new Dictionary<string, string>();

        public List<string> Infos { get; set; } = new List<string>();

        /// <summary>Whether the header holds <paramref name="key"/> with exactly <paramref name="value"/>.</summary>
        public bool IsValueEqual(string key, string value)
        {
            return Header != null && Header.TryGetValue(key, out var held) && held == value;
        }
    }
}
