/*
 * Subclass of MainWidget whose constructor only forwards the parent module to its base.
 */
namespace Product.B2B.EvriZo
{
    using Weldalio.Core;
    using Weldalio.Sdk.ModuleModel;

    internal class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module)
            : base(parent_module)
        {
        }
    }
}
