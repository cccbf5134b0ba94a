/*
 * Configures the CyraRio China market page by overriding the default page key and listing the
 * second-level page keys it enables. EnableTabConfigSpecial adds nothing to EnableTabConfig.
 */
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.CyraRio
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        /// <summary>
        /// MarketView is both the default key above and the first entry of this array.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } = new string[] {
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

    class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
