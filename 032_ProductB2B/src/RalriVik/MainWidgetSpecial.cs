/*
 * Derives a product-specific main widget that only forwards its parent module to the base.
 */
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.RalriVik;

internal class MainWidgetSpecial : MainWidget
{
    public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
    {
    }
}
