/*
 * Gives the Hong Kong page seven enabled sub-page keys. Six come from TabNames.HkPage and the
 * blocks key comes from HongKongSecondAndThirdPageKeys.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.ZalvoTro
{
    public class HkPageSpecial : HkPage
    {
        protected override List<string> EnabledPages { get; set; } = new List<string>()
        {
            TabNames.HkPage.HkHome,
            TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK,
            TabNames.HkPage.SsHk,
            TabNames.HkPage.ChinaHkComparision,
            TabNames.HkPage.HKInfo,
            HongKongSecondAndThirdPageKeys.HongKongBlocks,
        };
    }
}
