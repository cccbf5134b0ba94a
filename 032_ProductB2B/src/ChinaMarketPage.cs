using Weldalio.Context.Misc;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B
{
    /// <summary>
    /// The Shanghai-Shenzhen market page: one tab for each second-level page key the edition
    /// enables, opening on its default key.
    /// </summary>
    public class ChinaMarketPage : TabbedPage
    {
        /// <summary>
        /// The second-level pages shown, in order.
        /// </summary>
        protected virtual string[] EnableSecondPageKeys { get; } =
        {
            TabNames.ChineseMarketPage.MarketView,
            TabNames.ChineseMarketPage.HsIndex,
            TabNames.ChineseMarketPage.HSJ,
            TabNames.ChineseMarketPage.HotBlock,
            TabNames.ChineseMarketPage.NewShare,
            TabNames.ChineseMarketPage.SsHk,
            TabNames.ChineseMarketPage.KCB,
            TabNames.ChineseMarketPage.CDR,
            TabNames.ChineseMarketPage.StockIndexFuture,
            TabNames.ChineseMarketPage.HsB,
            TabNames.ChineseMarketPage.JalsavanFund,
            TabNames.ChineseMarketPage.CapitalFlow,
            TabNames.ChineseMarketPage.OtcFund,
            TabNames.ChineseMarketPage.REITs
        };

        /// <summary>
        /// The page the market page opens on; null opens the first.
        /// </summary>
        protected virtual string DefaultPageKey => null;

        public ChinaMarketPage()
        {
            MakeTabs(PageNames.ChineseMarketPage, EnableSecondPageKeys, DefaultPageKey);
        }
    }
}
