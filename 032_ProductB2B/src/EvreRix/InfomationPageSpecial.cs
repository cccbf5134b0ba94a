/*
 * Defines this edition's information page tabs as four fixed entries, each pairing a
 * TabNames.InformationPage key with a display title and the page address for that tab.
 * InstanceFactory creates this page and gives it the PageNames.InfoPage name.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Product.B2B.EvreRix
{
    internal class InfomationPageSpecial : InformationPage
    {

        protected override InfomationPageTabItemData[] AllTabItems { get; } = new[]
        {
            new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.example/clientinfo/index.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.example/clientinfo/finance.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.example/clientinfo/news.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.example/clientinfo/24hourscroll.html"),
        };
    }
}
