/*
 * A MainWidget subclass whose constructor forwards the parent module to the base widget and adds
 * nothing else.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.DormeRen
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
