/*
 * Configures the business-client Hong Kong page by overriding hooks of the legacy page. The
 * overrides set which sub-pages it offers, what fills its home tab, which main tab it targets and
 * which connect view it creates.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using Weldalio.Plugins;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Core.Interfaces;
using Weldalio.CompositeControl;

namespace Product.B2B
{    
    public class HkPage : Weldalio.NanoApps.LegacyPages.HkPage
    {
        #region Init
        protected override void InitSubPageKeyConfig()
        {
            // Clearing first means the container ends up holding exactly the EnabledPages keys in
            // list order, with no repeats, even if this runs more than once.
            SubPageKeyContainer.Clear();
            SubPageKeyContainer.AddRange(EnabledPages);
        }
        
        /// <summary>
        /// Defaults to nine keys. Subclasses can override or replace it to change which sub-pages
        /// the page offers.
        /// </summary>
        protected virtual List<string> EnabledPages { get; set; } = new List<string>()
        {
            #region common
            TabNames.HkPage.HkHome,
            TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK,

            TabNames.HkPage.SsHk,
            TabNames.HkPage.ChinaHkComparision,

            TabNames.HkPage.HKInfo,
            
            HongKongSecondAndThirdPageKeys.WoLunNiuXiong,
            HongKongSecondAndThirdPageKeys.HongKongETF,
            HongKongSecondAndThirdPageKeys.HongKongBlocks,
            #endregion
        };
        #endregion
        #region Home
        protected override void MakeHkHomeItemContent()
        {
            // Inside this namespace, this name resolves to the B2B HkHomePage subclass, not to the
            // legacy class.
            HkHomePage page = new HkHomePage();
            HkHomeItem.Content = new ModuleGroupContentControl(page) { Name = "港股全景" };
            Logger.PerformanceOutput("港股全景开始加载");
        }
        #endregion
        #region Main Tab Selection       

        protected override string MainTabTargetTab => B2BProduct.TabConfig.HkPageMainTabTargetTab;
        #endregion

        protected override Weldalio.NanoApps.LegacyPages.china_hk_connect MakeChinaHKConnect()
        {
            return new china_hk_connect();
        }
    }


}
