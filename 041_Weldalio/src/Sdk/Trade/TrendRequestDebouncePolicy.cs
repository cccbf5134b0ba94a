/*
 * Helps batch trend requests: requests are queued without duplicate keys, and on flush only those
 * for the current market and code are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.Trade
{
    public sealed class TrendRequestEntry
    {
        public string RequestKey { get; set; }
        public int Market { get; set; }
        public string Code { get; set; }
    }

    public static class TrendRequestDebouncePolicy
    {
        /// <summary>
        /// Returns a new list, so the caller must keep the result. A null entry, or one whose
        /// RequestKey equals a queued key by ordinal comparison, leaves the queue unchanged and
        /// keeps the older entry. Two null keys count as equal.
        /// </summary>
        public static List<TrendRequestEntry> Enqueue(
            IEnumerable<TrendRequestEntry> pending,
            TrendRequestEntry entry)
        {
            var result = (pending ?? Enumerable.Empty<TrendRequestEntry>())
                .Where(item => item != null)
                .ToList();
            if (entry == null || result.Any(item => string.Equals(
                    item.RequestKey,
                    entry.RequestKey,
                    StringComparison.Ordinal)))
            {
                return result;
            }

            result.Add(entry);
            return result;
        }

        /// <summary>
        /// Every non-null entry lands in exactly one output list, in the original order.
        /// </summary>
        public static void SelectForFlush(
            IEnumerable<TrendRequestEntry> pending,
            int currentMarket,
            string currentCode,
            out List<TrendRequestEntry> toSend,
            out List<TrendRequestEntry> dropped)
        {
            toSend = new List<TrendRequestEntry>();
            dropped = new List<TrendRequestEntry>();
            // A blank currentCode sends nothing and drops every entry. A null item Code is then
            // read as empty and never matches.
            var hasCurrentCode = !string.IsNullOrWhiteSpace(currentCode);
            foreach (var item in (pending ?? Enumerable.Empty<TrendRequestEntry>()).Where(item => item != null))
            {
                if (hasCurrentCode &&
                    item.Market == currentMarket &&
                    string.Equals(item.Code ?? string.Empty, currentCode ?? string.Empty, StringComparison.Ordinal))
                {
                    toSend.Add(item);
                }
                else
                {
                    dropped.Add(item);
                }
            }
        }
    }
}
