/*
 * Subclass of MainWidget that adds nothing and passes the parent module to the base constructor.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.UI;
using Product.B2B;
using Weldalio.Core; namespace Product.B2B.ZalvoTro
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
