/*
 * Customizes the Hong Kong page by replacing the list of tab pages it enables.
 */
using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;

namespace Product.B2B.RalriVik;

public class HkPageSpecial : HkPage
{
    /// <summary>
    /// Seven keys; all but the last come from the tab-name constants, and the last is the blocks
    /// key from the second- and third-level page keys.
    /// </summary>
    protected override List<string> EnabledPages { get; set; } =
    [
        TabNames.HkPage.HkHome,
        TabNames.HkPage.HKIndex,
        TabNames.HkPage.AllHK,
        TabNames.HkPage.SsHk,
        TabNames.HkPage.ChinaHkComparision,
        TabNames.HkPage.HKInfo,
        HongKongSecondAndThirdPageKeys.HongKongBlocks,
    ];
}
