/*
 * Limits the Hong Kong page to seven entries: six tab names from TabNames.HkPage plus the
 * HongKongBlocks key, as a settable list filled once per instance.
 */
namespace Product.B2B.NormeVik;

using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;

public class HkPageSpecial : B2B.HkPage {
    protected override List<string> EnabledPages { get; set; } = new List<string> {
        TabNames.HkPage.HkHome,
        TabNames.HkPage.HKIndex,
        TabNames.HkPage.AllHK,
        TabNames.HkPage.SsHk,
        TabNames.HkPage.ChinaHkComparision,
        TabNames.HkPage.HKInfo,
        HongKongSecondAndThirdPageKeys.HongKongBlocks,
    };
}
