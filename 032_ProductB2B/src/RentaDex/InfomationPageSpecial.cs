/*
 * Defines the tabs of the information page.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.RentaDex
{
    class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// Each entry gives the tab key, its shown title and its page address. The four entries
        /// cover the index, financial headlines, company news and the 24-hour scroll.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
        {
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.InfoIndex,"资讯首页","http://news.infofeed.example/clientinfo/index.html"),
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FinancialHeadlines,"财经头条","http://news.infofeed.example/clientinfo/finance.html"),
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.CompanyNews,"公司新闻","http://news.infofeed.example/clientinfo/news.html"),
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FullTimeScroll,"24小时滚动","http://news.infofeed.example/clientinfo/24hourscroll.html")
        };

    }
}
