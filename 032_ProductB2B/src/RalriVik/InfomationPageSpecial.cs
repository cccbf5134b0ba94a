/*
 * Customizes the information page by defining the full set of tabs it offers, each tied to a key
 * and a web page.
 */
using Weldalio.NanoApps.LegacyPages;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.RalriVik
{
    class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// Four entries, each built from a tab-name key, the label shown on the tab, and the
        /// address of the page it loads; the array is created once per instance.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
        {
            new(TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.vendor.example/clientinfo/index.html"),
            new(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.vendor.example/clientinfo/finance.html"),
            new(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.vendor.example/clientinfo/news.html"),
            new(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.vendor.example/clientinfo/24hourscroll.html")
        };
    }
}
