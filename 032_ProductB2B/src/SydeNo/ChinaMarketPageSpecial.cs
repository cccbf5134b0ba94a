/*
 * Gives the SydeNo ChinaMarketPage a default of MarketView and twelve second-level tabs, mixing
 * one TabNames constant with literal "Product." keys.
 */
using Weldalio.NanoApps.LegacyPages;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.SydeNo
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        /// <summary>
        /// The default is also the first enabled key, so the opening tab is always one of the
        /// listed tabs.
        /// </summary>
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;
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
             "Product.JalsavanFund"
        };
    }
}
