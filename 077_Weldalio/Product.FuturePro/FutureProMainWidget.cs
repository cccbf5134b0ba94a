using System.Windows;
using System.Windows.Controls;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.FuturePro
{
    /// <summary>
    /// The shell of a FuturePro layout window: its pages are the widgets of the modules, each made
    /// for this window by its widget key and named by it, in a page layout of its own. Its child is a
    /// grid holding the pages, where the pages lay their one-time hints over the window.
    /// </summary>
    public class FutureProMainWidget : ProductWidget
    {
        /// <summary>
        /// The page a new window opens on: the futures list.
        /// </summary>
        public static string StartPage => WidgetKeys.FutureSecurityList;

        public FutureProMainWidget(FutureProProduct product)
            : base(product)
        {
            Child = new Grid { Children = { LayoutTab } };
        }

        public override FrameworkElement FindWidgetLayoutByName(string name)
        {
            var page = FindLayout(name);
            if (page != null)
                return page;
            var widget = ModuleHost.CreateWidget(name, this.GetOwnerWindow());
            return widget == null ? null : new WidgetLayout { Name = name, Content = widget };
        }

        /// <summary>
        /// The security of the quotation page, while that page is the one shown.
        /// </summary>
        public override bool TryGetQuotationPageSecurity(out Security quotationPageSecurity)
        {
            quotationPageSecurity = Security.BadSecurity;
            if (!(LayoutTab.SelectedItem is WidgetLayout page) || page.Name != PageNames.QuotationPage || page.current_security == null)
                return false;
            quotationPageSecurity = page.current_security;
            return true;
        }
    }
}
