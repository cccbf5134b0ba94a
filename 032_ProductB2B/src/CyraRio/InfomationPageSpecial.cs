/*
 * Information page for the CyraRio edition whose tab set is a fixed array of four entries, each
 * pairing a tab key with a display label and the page that tab loads.
 */
using static Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.CyraRio
{
    class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// Array order is the order the base page is given the tabs, and the first entry is the
        /// information home tab.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
        {
                    new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.InfoIndex,"资讯首页","http://news.example/clientinfo/index.html"),
                    new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FinancialHeadlines,"财经头条","http://news.example/clientinfo/finance.html"),
                    new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.CompanyNews,"公司新闻","http://news.example/clientinfo/news.html"),
                    new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FullTimeScroll,"24小时滚动","http://news.example/clientinfo/24hourscroll.html"),
        };
    }
}
