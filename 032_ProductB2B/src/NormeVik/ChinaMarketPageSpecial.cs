using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NormeVik
{
    /// <summary>
    /// 中国市场市场页面。<br />
    /// 1. 几乎以市场页面行为基础展开，只是重新定义了 Key，并更改了变灰行为的应用范围。
    /// </summary>
    internal class ChinaMarketPageSpecial : ChinaMarketPage
    {
        /// <summary>
        /// 如果有需要进行灰掉处理的节点，即会影响非交易级用户体验的节点，需要添加在此.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } = new string[] { TabNames.ChineseMarketPage.MarketView, "Product.HsIndex", "Product.HSJ", "Product.HotBlock", "Product.CapitalFlow", "Product.NewShare", "Product.SsHk", "Product.KCB", "Product.CDR", "Product.StockIndexFuture", "Product.HsB", "Product.JalsavanFund" ,"Product.REITs"};
    }
}
