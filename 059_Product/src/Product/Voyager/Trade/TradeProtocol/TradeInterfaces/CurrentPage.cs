/*
 * Reports which security and page name the main widget's selected layout tab shows; when that tab
 * is not a QuotationPage, it falls back to Weldalio.Sdk.Helpers._Security and an empty name.
 */
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Widgets;

namespace Product.Voyager.Trade.TradeProtocol.TradeInterfaces
{
    class CurrentPage : ICurrentPage
    {
        VoyagerMainWidget _widget;

        internal CurrentPage(Product.Voyager.VoyagerMainWidget mainWidget)
        {
            _widget = mainWidget;
        }

        public Security GetPageSecurity()
        {
            Security sec;
            if (_widget.TryGetQuotationPageSecurity(out sec))
            {
                return sec;
            }

            return Weldalio.Sdk.Helpers._Security;

        }

        public string GetPageName()
        {
            if (_widget.LayoutTab.SelectedItem is QuotationPage)
            {
                return (_widget.LayoutTab.SelectedItem as QuotationPage).SubPage.page_name;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
