/*
 * Sets this client's Hong Kong market tabs and news tabs by overriding the tab lists of the base
 * HkPage and InformationPage classes.
 */
using Weldalio.NanoApps.LegacyPages;
using static Weldalio.NanoApps.LegacyPages.TabNames;
using System.Collections.Generic;

namespace Product.B2B.MelleTor
{
    public class HkPageSpecial : HkPage
    {
        /// <summary>
        /// Seven keys: six from TabNames.HkPage and a blocks page from the SDK's Hong Kong page
        /// keys. The QuameNo client lists the same seven, so change both together.
        /// </summary>
        protected override List<string> EnabledPages { get; set; } = new List<string> {
            TabNames.HkPage.HkHome,
            TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK,
            TabNames.HkPage.SsHk,
            TabNames.HkPage.ChinaHkComparision,
            TabNames.HkPage.HKInfo,
            Weldalio.Sdk.HongKongSecondAndThirdPageKeys.HongKongBlocks,
        };
    }

    /// <summary>
    /// Internal, unlike the public HkPageSpecial above.
    /// </summary>
    class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// Each entry pairs a tab key with its displayed caption and the page address it loads. The
        /// QuameNo client repeats these four entries exactly.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[] {
                new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex                 , "资讯首页"   ,"http://news.10jqka.com.cn/clientinfo/index.html"        ),
                new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines       , "财经头条"   ,"http://news.10jqka.com.cn/clientinfo/finance.html"      ),
                new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews              , "公司新闻"   ,"http://news.10jqka.com.cn/clientinfo/news.html"         ),
                new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll           , "24小时滚动" ,"http://news.10jqka.com.cn/clientinfo/24hourscroll.html"   ),
            };
    }

}
