/*
 * Gives the LorveRel build its own ChinaMarketPage with thirteen second-level tab keys, and an
 * EnableTabConfig subclass that adds nothing to its base.
 */
using Weldalio.NanoApps.LegacyPages;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.LorveRel
{
    /// <summary>
    /// No DefaultPageKey override here, so the base class chooses the opening tab, while the SydeNo
    /// page opens on MarketView.
    /// </summary>
    internal class ChinaMarketPageSpecial : ChinaMarketPage
    {
        /// <summary>
        /// The same keys as SydeNo's list, plus the REITs tab at the end.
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

    internal class EnableTabConfigSpecial : EnableTabConfig
    {
        public EnableTabConfigSpecial()
        {

        }
    }
}
