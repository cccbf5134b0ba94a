/*
 * Configures the Chinese market page with the market view tab as its default page. It also
 * supplies the second-level page keys that the page enables.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.ZalvoTro
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        /// <summary>
        /// The first entry repeats the default key, and the remaining twelve keys are plain string
        /// literals.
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
