/*
 * A MainWidget subclass that passes the parent module to the base widget and adds nothing more.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.GarleVo
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
