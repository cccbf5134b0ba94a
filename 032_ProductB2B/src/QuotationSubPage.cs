/*
 * Subclasses the legacy quotation sub-page and collapses the btn_lgt button once the base class
 * has built the root layout.
 */
using Weldalio.Sdk;
using System.Windows;

namespace Product.B2B
{
    public class QuotationSubPage : Weldalio.NanoApps.LegacyPages.QuotationSubPage
    {
        public FuturesLayout MakeRootLayouter()
        {
            var grid = base.MakeRootLayouter();
            btn_lgt.Visibility = Visibility.Collapsed;
            return grid;
        }
    }
}
