using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.RalvoVio
{
    /// <summary>
    /// 定制版资讯界面
    /// </summary>
    internal class InfomationPageSpecial : InformationPage
    {
        #region Data Members
        /// <summary>
        /// 界面展示的tag
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } =
            new InfomationPageTabItemData[]
            {
                new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.marketinfo.example/clientinfo/index.html"),
                new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.marketinfo.example/clientinfo/finance.html"),
                new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.marketinfo.example/clientinfo/news.html"),
                new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.marketinfo.example/clientinfo/24hourscroll.html"),
            };

        #endregion
    }
}
