/*
 * Declares a main widget subclass whose constructor only forwards the parent module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.GaldaTia
{
    internal class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
