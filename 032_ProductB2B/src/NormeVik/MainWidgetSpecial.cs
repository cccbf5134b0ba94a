/*
 * Adds nothing beyond MainWidget; it only forwards the parent module.
 */
namespace Product.B2B.NormeVik;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

internal class MainWidgetSpecial : MainWidget {
    public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module) { }
}
