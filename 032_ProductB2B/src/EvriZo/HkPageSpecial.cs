/*
 * Restricts the Hong Kong page to a fixed list of enabled sub-pages through the EnabledPages
 * override.
 */
namespace Product.B2B.EvriZo
{
    using System.Collections.Generic;

    using Weldalio.NanoApps.LegacyPages;
    using Weldalio.Sdk;

    public class HkPageSpecial : B2B.HkPage
    {
        /// <summary>
        /// Seven keys: six come from TabNames.HkPage and the last comes from
        /// HongKongSecondAndThirdPageKeys. The property has a setter, so the list is built once per
        /// instance and can later be replaced as a whole.
        /// </summary>
        protected override List<string> EnabledPages { get; set; } = new List<string>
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
