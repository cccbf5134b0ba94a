using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The A-share sub-pages' market rules for their bottom tabs.
    /// </summary>
    public static class MarketSubPageExtention
    {
        /// <summary>
        /// Whether the pages hide the part of their bottom tabs that only Shanghai and Shenzhen A shares have data for
        /// (research reports, industry, related quotes, AI similarity): every other market, and none known.
        /// </summary>
        public static bool IsHideBottomPartialTag(this Market market)
        {
            return market == null || !market.IsOneOfShanghaiShenzhenStockA();
        }
    }
}
