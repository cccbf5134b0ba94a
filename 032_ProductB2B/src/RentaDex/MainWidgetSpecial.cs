/*
 * Main widget that only forwards its parent module to the base constructor.
 */
using Weldalio.NanoApps.LegacyPages;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.RentaDex
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module) { }
    }
}
