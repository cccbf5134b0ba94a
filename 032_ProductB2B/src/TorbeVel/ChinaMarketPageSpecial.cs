/*
 * Configures the Chinese market page so that the market view tab is the default. It also lists the
 * second-level page keys that are enabled.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.TorbeVel
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        /// <summary>
        /// The default key is repeated as the first entry. The other twelve keys are string
        /// literals rather than TabNames constants.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } = 
            {
            TabNames.ChineseMarketPage.MarketView,
            "Product.HsIndex",
            "Product.HSJ", 
            "Product.HotBlock", 
            "Product.CapitalFlow", 
            "Product.NewShare", 
            "Product.SsHk", 
            "Product.KCB", 
            "Product.CDR", 
            "Product.StockIndexFuture", 
            "Product.HsB", 
            "Product.JalsavanFund", 
            "Product.REITs" 
            };
    }
}
