/*
 * Limits the Hong Kong page to a fixed list of enabled sub-page keys. Most keys come from the
 * tab-name table, and one block-list key comes from the SDK.
 */
using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.RalvoVio
{
    public class HkPageSpecial : HkPage
    {
        protected override List<string> EnabledPages { get; set; } = new List<string>
        {
            TabNames.HkPage.HkHome,
            TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK,
            TabNames.HkPage.SsHk,
            TabNames.HkPage.ChinaHkComparision,
            TabNames.HkPage.HKInfo,
            Weldalio.Sdk.HongKongSecondAndThirdPageKeys.HongKongBlocks
        };
    }
}
