/*
 * Defines three information page tabs: financial headlines, company news and the 24-hour scroll.
 * Each tab pairs a TabNames key with a display title and the web page it loads.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.TorbeVel
{
    class InfomationPageSpecial : InformationPage
    {
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
        {
          new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.example/clientinfo/finance.html"),
          new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.example/clientinfo/news.html"),
          new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.example/clientinfo/24hourscroll.html")
        };
    }
}
