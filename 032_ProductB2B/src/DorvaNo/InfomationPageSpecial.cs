/*
 * Defines the four information-page tabs for this product, each a tab key, a Chinese caption and a
 * web address, identical to the DalteNo set.
 */
using Weldalio.NanoApps.LegacyPages;


namespace Product.B2B.DorvaNo
{
    internal class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// Captions are info home, finance headlines, company news and 24-hour scroll, in that
        /// order.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } =
        {
            new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex, "资讯首页",
                "http://news.vendor.example/clientinfo/index.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条",
                "http://news.vendor.example/clientinfo/finance.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻",
                "http://news.vendor.example/clientinfo/news.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动",
                "http://news.vendor.example/clientinfo/24hourscroll.html"),
        };
    }
}
