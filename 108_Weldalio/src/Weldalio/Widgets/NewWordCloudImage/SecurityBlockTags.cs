using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets.NewWordCloudImage
{
    /// <summary>
    /// The word cloud's tags for a security: the blocks it belongs to, from the block-names reply
    /// (DataCenter.RequestSecurityBlockNamesV2, "id,name,indexCode,count,type;..."), each weighted by
    /// its count of member stocks, heaviest first (the cloud places the first ten in order).
    /// </summary>
    public static class SecurityBlockTags
    {
        /// <summary>
        /// Empty entries, "0,,,0", entries without a name or a numeric count, and blocks of one
        /// stock or none (the cloud sizes a word by log10 of its weight, so those get no size) are
        /// left out; a block named twice keeps its larger count.
        /// </summary>
        public static List<TagData> Parse(string reply)
        {
            var tags = new Dictionary<string, double>();
            foreach (var entry in (reply ?? string.Empty).Split(';'))
            {
                if (string.IsNullOrEmpty(entry) || entry == "0,,,0")
                    continue;
                var parts = entry.Split(',');
                if (parts.Length < 4 || string.IsNullOrWhiteSpace(parts[1]) || !int.TryParse(parts[3], out int count) || count <= 1)
                    continue;
                var name = parts[1].Trim();
                if (!tags.TryGetValue(name, out double known) || known < count)
                    tags[name] = count;
            }
            return tags.OrderByDescending(t => t.Value).Select(t => new TagData(t.Key, t.Value)).ToList();
        }
    }
}
