/*
 * Hong Kong market page for the CyraRio edition that narrows the tabs HkPage may show to a fixed
 * list of tab keys.
 */
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.CyraRio
{
    public class HkPageSpecial : HkPage
    {
        /// <summary>
        /// Tab keys HkPage may show; tabs whose keys are missing from this list are left out, and
        /// the list is set once when the page is created.
        /// </summary>
        protected override List<string> EnabledPages { get; set; } = new List<string>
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
