/*
 * Customizes the Chinese market page for this product: it sets the page opened by default and
 * lists which second-level page keys are enabled.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.RalriVik;

internal class ChinaMarketPageSpecial : ChinaMarketPage
{
    protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

    /// <summary>
    /// Thirteen keys; the default page key is also the first entry here, so the page shown by
    /// default is one of the enabled ones.
    /// </summary>
    protected override string[] EnableSecondPageKeys { get; } =
    [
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
    ];
}
