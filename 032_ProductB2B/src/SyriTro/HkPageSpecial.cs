/*
 * Enables seven Hong Kong tabs in a fixed order: six TabNames.HkPage keys, then the blocks key
 * from HongKongSecondAndThirdPageKeys. The setter lets the list be replaced later.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.SyriTro
{
    public class HkPageSpecial : HkPage
    {
        protected override List<string> EnabledPages { get; set; } = new List<string> { TabNames.HkPage.HkHome, TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK, TabNames.HkPage.SsHk, TabNames.HkPage.ChinaHkComparision, TabNames.HkPage.HKInfo, HongKongSecondAndThirdPageKeys.HongKongBlocks };
    }
}
