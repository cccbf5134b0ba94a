/*
 * Declares a main widget subclass that only forwards its parent module to the base.
 */
using Weldalio.NanoApps;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.DorvaNo
{
    internal class MainWidgetSpecial : MainWidget
    {

        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
