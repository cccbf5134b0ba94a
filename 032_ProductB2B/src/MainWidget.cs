using System.Windows;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    /// <summary>
    /// The shell of a B2B edition: it holds the pages and makes each on its first visit, the
    /// edition's own pages through the product's instance factory, the quotation page and the global
    /// market, expand and discovery pages of the title bar as the B2B's own, every other page through the module registered
    /// under the page's name.
    /// </summary>
    public class MainWidget : ProductWidget
    {
        public MainWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = LayoutTab;
        }

        public override FrameworkElement FindWidgetLayoutByName(string name)
        {
            var page = FindLayout(name) ?? CreatePage(name);
            if (page != null && string.IsNullOrEmpty(page.Name))
                page.Name = name;
            return page;
        }

        /// <summary>
        /// The security of the quotation page, while that page is the one shown.
        /// </summary>
        public override bool TryGetQuotationPageSecurity(out Security quotationPageSecurity)
        {
            quotationPageSecurity = Security.BadSecurity;
            if (!(LayoutTab.SelectedItem is FrameworkElement page) || page.Name != PageNames.QuotationPage || !(page is ISecuritySettable settable))
                return false;
            quotationPageSecurity = settable.Security;
            return true;
        }

        /// <summary>
        /// A new page of this name, or null when neither the factory nor a module makes it.
        /// </summary>
        protected virtual FrameworkElement CreatePage(string name)
        {
            var factory = B2BProduct.InstanceFactory;
            if (name == PageNames.FavouritesPage) return factory.CreateFavouritePageInstance();
            if (name == PageNames.ChineseMarketPage) return factory.CreateChineseMarketPageInstance();
            if (name == PageNames.QuotationPage) return new QuotationPage();
            if (name == PageNames.IwencaiPage) return factory.CreateIwencaiTagPagesInstance();
            if (name == PageNames.InfoPage) return factory.CreateInformationPageInstance();
            if (name == PageNames.HkPage) return factory.CreateHkPageInstance();
            if (name == PageNames.FuturesPage) return factory.CreateFuturePageInstance();
            if (name == PageNames.OptionPage) return factory.CreateOptionPageInstance();
            if (name == PageNames.FinancingPage) return factory.CreateFinancingPageInstance();
            if (name == PageNames.NetHallPage) return factory.CreateNetHallPageInstance();
            if (name == PageNames.CustomerServicePage) return factory.CreateCustomerServicePageInstance();
            if (name == PageNames.GlobalMarketPage) return new GlobalMarketPage();
            if (name == PageNames.ExpandPage) return new ExpandPage();
            if (name == PageNames.DiscoveryPage) return new DiscoveryPage();
            if (name == PageNames.UsaPage) return new UsaPage();
            if (name == PageNames.EtfZonePage) return factory.CreateEtfZonePageInstance();
            if (name == PageNames.BusinessPage) return factory.CreateBusinessPageInstance();
            if (name == PageNames.ShangHaiGoldPage) return new ShangHaiGoldPage();
            return ModuleHost.CreateObject(name) as FrameworkElement;
        }
    }
}
