/*
 * Narrows the Chinese market page to thirteen second-level tabs: the market view key from the
 * legacy tab names, followed by twelve product keys given as literal strings.
 */
using Weldalio.Sdk;

namespace Product.B2B.ZalvoVel;

internal class ChinaMarketPageSpecial : ChinaMarketPage
{
    protected override string[] EnableSecondPageKeys { get; } = new string[]
   {
        Weldalio.NanoApps.LegacyPages.TabNames.ChineseMarketPage.MarketView,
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
