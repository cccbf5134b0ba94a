/*
 * Sets up the mainland market page for this product by overriding which second-level tab opens
 * first and which second-level tab keys are enabled.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;

namespace Product.B2B.DormeRen
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        /// <summary>
        /// The default key is also the first entry of EnableSecondPageKeys, so the tab that opens
        /// first is always one of the enabled ones.
        /// </summary>
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        /// <summary>
        /// Apart from the first entry these are plain string literals, so a misspelled key is not
        /// caught at compile time.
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
