/*
 * Sets up this edition's Chinese market page so it opens on the market view tab and enables a
 * fixed set of thirteen second-level page keys, the market view key first and the rest given as
 * literal Product strings.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.EvreRix
{
    internal class ChinaMarketPageSpecial : ChinaMarketPage
    {
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        protected override string[] EnableSecondPageKeys { get; } = new[]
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
            "Product.REITs",
           };
    }
}
