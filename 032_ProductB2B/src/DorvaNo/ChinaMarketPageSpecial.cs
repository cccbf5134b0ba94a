/*
 * Overrides the China-market page for this product with a default tab key and an ordered array of
 * enabled second-level keys, matching the DalteNo list entry for entry.
 */
using Weldalio.NanoApps;
using Weldalio.NanoApps.LegacyPages;


namespace Product.B2B.DorvaNo
{
    /// <summary>
    /// 中国市场
    /// </summary>
    internal class ChinaMarketPageSpecial:ChinaMarketPage
    {
        /// <summary>
        /// Read from the constant on each access; it equals the array's first key.
        /// </summary>
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        /// <summary>
        /// An auto-property initializer, so the array exists before the base constructor runs.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } =
        {
            TabNames.ChineseMarketPage.MarketView,
            //指数
            "Product.HsIndex",
            //沪深京
            "Product.HSJ",
            //热点
            "Product.HotBlock",
            //资金
            "Product.CapitalFlow",
            // 新股
            "Product.NewShare",
            // 沪深港通
            "Product.SsHk",
            //科创板
            "Product.KCB",
            //CDR
            "Product.CDR",
            //股指期货
            "Product.StockIndexFuture",
            //B股
            "Product.HsB",
            //基金
            "Product.JalsavanFund",
            //REITs
            "Product.REITs"
        };
    }
}
