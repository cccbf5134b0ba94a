using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The Shanghai-Shenzhen market page (the main widget's <see cref="PageNames.ChineseMarketPage"/>; the B2B
    /// editions derive their own): one tab for each second-level key it enables, headed by the key's
    /// language text and opening on its default key (else the first). A tab's content is made when the
    /// tab is first shown: the market view is the market overview, the connect tab the Shanghai/Shenzhen-Hong
    /// Kong connect board (<see cref="MakeChinaHKConnect"/>), any other key the widget of the module
    /// registered under it (none: the tab stays empty).
    /// </summary>
    public class ChinaMarketPage : WidgetLayout
    {
        private readonly WidgetContainer tabs = new WidgetContainer { isStop = true };

        /// <summary>Every second-level page of the market, in order (the pages shown unless an edition picks others).</summary>
        public static string[] AllSecondPageKeys => new[]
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

        /// <summary>The second-level pages shown, in order.</summary>
        protected virtual string[] EnableSecondPageKeys { get; } = AllSecondPageKeys;

        /// <summary>The page the market page opens on; null opens the first.</summary>
        protected virtual string DefaultPageKey => null;

        public ChinaMarketPage()
        {
            Name = PageNames.ChineseMarketPage;
            foreach (var key in EnableSecondPageKeys)
            {
                tabs.AddWidget_Animation(null, key, key, key);
            }
            tabs.SelectionChanged += (sender, e) =>
            {
                if (e.Source == tabs)
                {
                    MakeTabContent(tabs.SelectedItem as TabItem);
                }
            };
            var items = tabs.Items.OfType<TabItem>().ToList();
            tabs.SelectedItem = items.FirstOrDefault(item => Equals(item.Tag, DefaultPageKey)) ?? items.FirstOrDefault();
            MakeTabContent(tabs.SelectedItem as TabItem);
            Content = tabs;
        }

        /// <summary>The connect board of the connect tab; an edition gives its own.</summary>
        protected virtual china_hk_connect MakeChinaHKConnect()
        {
            return new china_hk_connect();
        }

        private void MakeTabContent(TabItem item)
        {
            if (item == null || item.Content != null || !(item.Tag is string key))
            {
                return;
            }
            if (key == TabNames.ChineseMarketPage.MarketView)
            {
                item.Content = new MarketViewPage();
            }
            else if (key == TabNames.ChineseMarketPage.SsHk)
            {
                item.Content = MakeChinaHKConnect();
            }
            else
            {
                item.Content = ModuleHost.CreateWidget(key);
            }
        }
    }
}
