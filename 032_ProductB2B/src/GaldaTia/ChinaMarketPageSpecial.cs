/*
 * Sets up the mainland market page for this product: the default second-level tab and the list of
 * enabled second-level tab keys.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;

namespace Product.B2B.GaldaTia
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        /// <summary>
        /// This default is the first entry of EnableSecondPageKeys, so the starting tab is always
        /// an enabled one.
        /// </summary>
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        /// <summary>
        /// Every entry after the first is a string literal, so the compiler cannot catch a typo in
        /// any of these keys.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } = new string[]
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
