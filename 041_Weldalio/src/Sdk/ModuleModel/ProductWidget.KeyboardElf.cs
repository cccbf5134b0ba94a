using System.Windows;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Page navigation that carries a keyboard assistant result (a security, a block, a sort).
    /// </summary>
    public abstract partial class ProductWidget
    {
        /// <summary>
        /// Shows the page and hands it the keyboard assistant result, so it can switch to the
        /// tab that fits the security.
        /// </summary>
        public FrameworkElement GotoPage(string page_name, KeyboardElfResultCastArgs args)
        {
            var page = GotoPage(page_name);
            if (page is WidgetLayout layout && args != null)
                layout.change_page_show_tab(args);
            return page;
        }

        /// <summary>
        /// Whether the page shown takes a security picked in the keyboard elf itself: the quotation
        /// page does (its list and charts follow the pick); on any other page the elf opens the
        /// quotation page first.
        /// </summary>
        public bool IsKeyBordHandled()
        {
            return IsPageShow(PageNames.QuotationPage);
        }
    }
}
