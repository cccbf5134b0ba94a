/*
 * Declares a product-specific main widget that adds nothing and only passes the parent module to
 * the base constructor.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.NanoApps;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.DalteNo
{
    internal class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
