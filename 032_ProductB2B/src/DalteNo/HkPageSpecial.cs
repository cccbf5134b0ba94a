using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;


namespace Product.B2B.DalteNo
{
    /// <summary>
    /// 港股页
    /// </summary>
    public class HkPageSpecial : HkPage
    {
        //启动的页面
        protected override List<string> EnabledPages { get; set; } = new List<string>
        {
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HkHome,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HKIndex,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.AllHK,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.SsHk,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.ChinaHkComparision,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HKInfo,
            HongKongSecondAndThirdPageKeys.HongKongBlocks
        };
    }
}
