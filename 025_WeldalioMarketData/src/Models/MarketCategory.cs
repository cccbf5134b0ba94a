using System.Collections.Generic;

namespace Weldalio.MarketData.Models
{
    /// <summary>
    /// One market of the market configuration (section [Market_&lt;id&gt;]): its names, minute
    /// rule, trading-time tables and sub-markets. IniFilePath or IniContent is the source that
    /// code lists are loaded from on first use.
    /// </summary>
    public class MarketCategory
    {
        public string MarketId { get; set; }

        public string FullName { get; set; }

        public string ShortName { get; set; }

        /// <summary>
        /// "1" when a minute is stamped with its end (09:30:01 belongs to 09:31), else "0".
        /// </summary>
        public string NewMinute { get; set; }

        public List<MarketTime> MarketTimes { get; set; } = new List<MarketTime>();

        /// <summary>
        /// Sub-markets by type id, in the order the configuration lists them.
        /// </summary>
        public Dictionary<string, SubMarket> SubMarkets { get; set; } = new Dictionary<string, SubMarket>();

        public IEnumerable<string> SubMarketIds => SubMarkets.Keys;

        public string IniFilePath { get; set; }

        public string IniContent { get; set; }
    }
}
