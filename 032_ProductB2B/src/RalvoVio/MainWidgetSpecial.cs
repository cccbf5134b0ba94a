/*
 * Main widget subclass whose only member is a constructor that passes the parent module to the
 * base.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Product.B2B.RalvoVio;

namespace Product.B2B.RalvoVio
{
    internal class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module)
            : base(parent_module)
        {
        }
    }
}
