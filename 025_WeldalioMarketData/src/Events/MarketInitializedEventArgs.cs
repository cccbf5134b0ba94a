using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.MarketData.Events
{
    /// <summary>
    /// Published by MarketDataService after a load: the markets whose sub-markets changed, with
    /// the securities each changed sub-market gained.
    /// </summary>
    public class MarketInitializedEventArgs
    {
        public enum InitSourceType
        {
            FromFile,
            FromMarketChanged,
            Manual,
        }

        public class CodeDelta
        {
            public List<Security> Added { get; set; } = new List<Security>();
        }

        public class MarketInitInfo
        {
            public string MarketId { get; set; }

            public string FullName { get; set; }

            public string ShortName { get; set; }

            public List<Market> ChangedSubMarketIds { get; set; } = new List<Market>();

            public Dictionary<Market, CodeDelta> CodeDeltas { get; set; } = new Dictionary<Market, CodeDelta>();
        }

        public InitSourceType Source { get; set; }

        public string IniFilePath { get; set; }

        public string IniContent { get; set; }

        public List<MarketInitInfo> InitializedMarkets { get; set; } = new List<MarketInitInfo>();
    }
}
