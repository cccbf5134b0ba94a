/*
 * A main widget subclass whose constructor only forwards the parent module to the base.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
namespace Product.B2B.TalmeTia
{
    internal class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
