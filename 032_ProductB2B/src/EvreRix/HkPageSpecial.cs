using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Collections.Generic;

namespace Product.B2B.EvreRix
{
    /// <summary>
    /// Hong Kong page restricted to the tabs listed below.
    /// </summary>
    public class HkPageSpecial : HkPage
    {
        /// <summary>
        /// Same tab set and order as the SyriTro edition; the blocks key comes from
        /// HongKongSecondAndThirdPageKeys.
        /// </summary>
        protected override List<string> EnabledPages { get; set; } = new List<string> { TabNames.HkPage.HkHome, TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK, TabNames.HkPage.SsHk, TabNames.HkPage.ChinaHkComparision , TabNames.HkPage.HKInfo, HongKongSecondAndThirdPageKeys.HongKongBlocks };
    }
}
