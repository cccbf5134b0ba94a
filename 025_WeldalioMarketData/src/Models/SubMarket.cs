using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.MarketData.Models
{
    /// <summary>
    /// A sub-market (section [Market_&lt;id&gt;_&lt;type id&gt;]): how many securities it holds and which
    /// of its market's time tables apply to it. Its code lists are loaded per time table on first
    /// use and kept.
    /// </summary>
    public class SubMarket
    {
        public string TypeId { get; set; }

        public int TotalStock { get; set; }

        public List<int> ValidMarketTimeIndices { get; set; } = new List<int>();

        public ConcurrentDictionary<int, HashSet<string>> CachedCodesByTimeIndex { get; } = new ConcurrentDictionary<int, HashSet<string>>();

        public HashSet<string> GetOrLoadCodes(int marketTimeIndex, Func<HashSet<string>> load)
        {
            return CachedCodesByTimeIndex.GetOrAdd(marketTimeIndex, _ => load());
        }
    }
}
