/*
 * Product-specific versions of the standard and Level2 China-market stock sub-pages. Each passes
 * its key to the base page, lets the base build the root layouter, then collapses btn_lgt before
 * returning the same root, so the page layout is otherwise unchanged.
 */
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes;
using Weldalio.Sdk;
using System.Xml.Serialization;

namespace Product.B2B
{
    public class NewChinaMarketStockSubPage : Weldalio.NanoApps.LegacyPages.NewChinaMarketStockSubPage
    {
        public NewChinaMarketStockSubPage(string key)
            : base(key)
        {
        }

        public override RecursiveLayouter MakeRootLayouter()
        {
            var root = base.MakeRootLayouter();

            this.btn_lgt.Visibility = System.Windows.Visibility.Collapsed; // 预约打新页签取消
            return root;
        }
    }

    public class NewLevel2ChinaMarketStockSubPage : Weldalio.NanoApps.LegacyPages.NewLevel2ChinaMarketStockSubPage
    {
        public NewLevel2ChinaMarketStockSubPage(string key)
            : base(key)
        {

        }

        /// <summary>
        /// Makes the same change as the non-Level2 page, applied to the Level2 variant.
        /// </summary>
        public override RecursiveLayouter MakeRootLayouter()
        {
            var root = base.MakeRootLayouter();

            this.btn_lgt.Visibility = System.Windows.Visibility.Collapsed; // 预约打新页签取消
            return root;
        }
    }
}
