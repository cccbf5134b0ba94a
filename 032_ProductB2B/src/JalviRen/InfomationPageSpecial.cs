using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.JalviRen
{
    /// <summary>
    /// The JalviRen edition's information page, which no file held: the four news tabs every
    /// sibling edition's page lists.
    /// </summary>
    class InfomationPageSpecial : InformationPage
    {
        protected override InfomationPageTabItemData[] AllTabItems { get; } =
        {
            new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.example/clientinfo/index.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.example/clientinfo/finance.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.example/clientinfo/news.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.example/clientinfo/24hourscroll.html"),
        };
    }
}
