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
        protected virtual string[] EnableSecondPageKeys { get; } = Weldalio.NanoApps.LegacyPages.ChinaMarketPage.AllSecondPageKeys;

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
