/*
 * Supplies the information page with tab items, each pairing a tab key, a display title and a
 * fixed page URL.
 */
namespace Product.B2B.EvriZo
{
    using Weldalio.NanoApps.LegacyPages;

    internal class InfomationPageSpecial : B2B.InformationPage
    {
        /// <summary>
        /// Created once per instance and holds exactly three entries, in the order written.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = 
        {
            new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.vendor.example/clientinfo/finance.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.vendor.example/clientinfo/news.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.vendor.example/clientinfo/24hourscroll.html")
        };
    }
}
