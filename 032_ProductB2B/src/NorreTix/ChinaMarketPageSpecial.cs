/*
 * Customises the Chinese market page so it opens on the market view. Its Stock Connect section
 * comes from ChinaHkConnectSpecial, which carries the custom tab bar. Only the listed tab keys are
 * enabled as second-level pages.
 */
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NorreTix;

internal class ChinaMarketPageSpecial : ChinaMarketPage
{
    protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

    protected override Weldalio.NanoApps.LegacyPages.china_hk_connect MakeChinaHKConnect()
    {
        return new ChinaHkConnectSpecial();
    }

    protected override string[] EnableSecondPageKeys { get; } = new[]
    {
        TabNames.ChineseMarketPage.MarketView,

        "Product.HsIndex", //沪深指数
        "Product.HSJ", // A股
        "Product.HotBlock",
        "Product.CapitalFlow",
        "Product.NewShare",
        "Product.SsHk",
        "Product.KCB",
        "Product.CDR",
        "Product.StockIndexFuture",
        "Product.HsB", //非A股
        "Product.JalsavanFund",
        "Product.REITs"
    };
}
