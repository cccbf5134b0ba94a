/*
 * JalbeRio main widget that only forwards its parent module to MainWidget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.JalbeRio
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
