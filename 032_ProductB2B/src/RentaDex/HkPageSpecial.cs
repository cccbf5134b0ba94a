/*
 * Sets which Hong Kong market pages this product shows.
 */
using Product.B2B.RentaDexLogin;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.RentaDex
{
    public class HkPageSpecial : HkPage
    {
        /// <summary>
        /// Six standard Hong Kong tabs plus the blocks page key from
        /// HongKongSecondAndThirdPageKeys. The protected setter lets the list be replaced from this
        /// class hierarchy.
        /// </summary>
        protected override List<string> EnabledPages
        {
            get;
            set;
        } = new List<string>
        {
            
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HkHome,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HKIndex,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.AllHK,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.SsHk,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.ChinaHkComparision,
            Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HKInfo,
            HongKongSecondAndThirdPageKeys.HongKongBlocks
        };
    }
}
