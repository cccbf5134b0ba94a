
/*
 * Defines every tab of the information page as four entries. Each entry pairs a tab-name constant
 * with a Chinese caption and a page address. The last entry is the 24-hour scrolling feed.
 */
namespace Product.B2B.GarleVo
{
    class InfomationPageSpecial : InformationPage
    {
        protected override InfomationPageTabItemData[] AllTabItems { get; } =
        {
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.InfoIndex,         "资讯首页",     @"http://news.example/clientinfo/index.html"),
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FinancialHeadlines,"财经头条",     @"http://news.example/clientinfo/finance.html"),
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.CompanyNews,       "公司新闻",     @"http://news.example/clientinfo/news.html"),
            new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FullTimeScroll,    "24小时滚动",     @"http://news.example/clientinfo/24hourscroll.html"),
        };
    }
}
