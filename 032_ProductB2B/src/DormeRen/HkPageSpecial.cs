/*
 * Limits the Hong Kong page of this product to a fixed list of enabled sub-pages by overriding
 * EnabledPages.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.DormeRen
{
    public class HkPageSpecial : HkPage
    {
        /// <summary>
        /// Seven keys: six TabNames.HkPage tabs plus the blocks key from
        /// HongKongSecondAndThirdPageKeys; the property also has a setter, so the list can be
        /// replaced after construction.
        /// </summary>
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
