/*
 * Replaces the Hong Kong page's enabled-page list with seven entries: six tab-name constants for
 * that page, plus one key from the second- and third-page key set. The property keeps a setter, so
 * code with access to it can swap the list after construction.
 */
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Windows;

namespace Product.B2B.GarleVo
{
    public class HkPageSpecial : HkPage
    {
        protected override List<string> EnabledPages { get; set; } = new List<string>()
        {
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HkHome,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HKIndex,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.AllHK,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.SsHk,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.ChinaHkComparision,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HKInfo,
            HongKongSecondAndThirdPageKeys.HongKongBlocks,
        };
    }
}
