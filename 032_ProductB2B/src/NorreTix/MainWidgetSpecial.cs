/*
 * Main widget for this product that adds nothing beyond the base constructor.
 */
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.NorreTix;

internal class MainWidgetSpecial : MainWidget
{
    public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
    {
    }
}
