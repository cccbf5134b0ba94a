/*
 * Adds nothing to MainWidget beyond forwarding the parent module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.ZalvoVel;

internal class MainWidgetSpecial : MainWidget
{
    public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
    {
    }
}
