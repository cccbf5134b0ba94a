/*
 * Limits the LorveRel HkPage to seven enabled sub-pages, in the same order as the SydeNo list.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Collections.Generic;
using HkPageNames = Weldalio.NanoApps.LegacyPages.TabNames.HkPage;

namespace Product.B2B.LorveRel
{
    public class HkPageSpecial : HkPage
    {
        /// <summary>
        /// The last key comes from HongKongSecondAndThirdPageKeys rather than the HkPageNames
        /// constants used above it.
        /// </summary>
        protected override List<string> EnabledPages { get; set; } = new List<string>
            {
                HkPageNames.HkHome,
                HkPageNames.HKIndex,
                HkPageNames.AllHK,
                HkPageNames.SsHk,
                HkPageNames.ChinaHkComparision,
                HkPageNames.HKInfo,
                HongKongSecondAndThirdPageKeys.HongKongBlocks
            };
    }
}
