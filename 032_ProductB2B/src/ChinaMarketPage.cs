using System.Windows.Controls;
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
            // The connect tab's board is made when the tab is first shown, like the other tabs' widgets.
            Tabs.SelectionChanged += (sender, e) =>
            {
                if (e.Source == Tabs && Tabs.SelectedItem is TabItem item && item.Content == null
                    && Equals(item.Tag, TabNames.ChineseMarketPage.SsHk))
                {
                    item.Content = MakeChinaHKConnect();
                }
            };
            MakeTabs(PageNames.ChineseMarketPage, EnableSecondPageKeys, DefaultPageKey);
        }

        /// <summary>
        /// The Shanghai/Shenzhen-Hong Kong connect board of the connect tab; an edition gives its own.
        /// </summary>
        protected virtual Weldalio.NanoApps.LegacyPages.china_hk_connect MakeChinaHKConnect()
        {
            return new china_hk_connect();
        }
    }
}
