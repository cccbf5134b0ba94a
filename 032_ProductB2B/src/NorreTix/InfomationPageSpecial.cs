/*
 * Defines the four tabs of the information page. Each tab pairs a tab key with its displayed
 * Chinese title and the page it loads.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NorreTix;

internal class InfomationPageSpecial : InformationPage
{
    protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
    {
        new(TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.quotes.example/clientinfo/index.html"),
        new(TabNames.InformationPage.FinancialHeadlines, "财经头条",
            "http://news.quotes.example/clientinfo/finance.html"),
        new(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.quotes.example/clientinfo/news.html"),
        new(TabNames.InformationPage.FullTimeScroll, "24小时滚动",
            "http://news.quotes.example/clientinfo/24hourscroll.html")
    };
}
