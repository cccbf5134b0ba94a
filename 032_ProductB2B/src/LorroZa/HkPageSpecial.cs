/*
 * Limits the Hong Kong page to seven listed entries: six from TabNames.HkPage and one from
 * HongKongSecondAndThirdPageKeys. The property has a setter, so the list can be replaced.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.LorroZa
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
            HongKongSecondAndThirdPageKeys.HongKongBlocks
        };
    }
}
