/*
 * Passes the parent module straight to MainWidget and adds nothing else.
 */
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.SyriTro
{
    internal class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial (ViewableModule parent_module) : base (parent_module) { }
    }
}
