/*
 * Narrows the Chinese market page to a fixed set of enabled second-level page keys.
 */
namespace Product.B2B.EvriZo
{
    using Weldalio.NanoApps.LegacyPages;

    /// <summary>
    /// 二级页配置
    /// </summary>
    internal class ChinaMarketPageSpecial : global::Product.B2B.ChinaMarketPage
    {
        /// <summary>
        /// Thirteen keys, created once per instance: the first comes from a TabNames constant and
        /// the other twelve are string literals.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } = {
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
