/*
 * Limits the Hong Kong page to seven tabs: six legacy tab keys plus the SDK's Hong Kong blocks
 * key. InstanceFactory builds it through the parameterless constructor.
 */
using System.Collections.Generic;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.ZalvoVel;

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

    public HkPageSpecial() { }
}
