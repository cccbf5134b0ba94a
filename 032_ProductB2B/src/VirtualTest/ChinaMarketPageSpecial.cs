using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.VirtualTest
{
    /// <summary>
    /// 自定义的行情一级tab
    /// </summary>
    internal class ChinaMarketPageSpecial : ChinaMarketPage
    {
        #region Data Members
        /// <summary>
        /// 进入行情首页时默认展示的page
        /// </summary>
        protected override string DefaultPageKey { get { return TabNames.ChineseMarketPage.MarketView; } }

        /// <summary>
        /// 开放出5级菜单的子页面
        /// 若需在5级菜单中打开该页面，需先在此配置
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

        #endregion
    }
}
