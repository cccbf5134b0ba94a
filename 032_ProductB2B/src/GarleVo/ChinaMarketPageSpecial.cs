
/*
 * Overrides the China market page's enabled second-page keys with an eleven-entry array: one
 * shared tab-name constant, then ten product keys written as literal strings.
 */
namespace Product.B2B.GarleVo
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        protected override string[] EnableSecondPageKeys { get; } = {
                Weldalio.NanoApps.LegacyPages.TabNames.ChineseMarketPage.MarketView,
                "Product.HsIndex",
                "Product.HSJ",
                "Product.HotBlock",
                "Product.NewShare",
                "Product.SsHk",
                "Product.KCB",
                "Product.StockIndexFuture",
                "Product.HsB",
                "Product.JalsavanFund",
                "Product.REITs"
            };
    }
}
