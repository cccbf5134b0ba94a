using Product.B2B.FundFlowDetail;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Container;
using Product.B2B.QuoteCenter;
namespace Product.B2B.TalmeTia
{
    /// <summary>
    /// Uses the base main widget unchanged for this build.
    /// </summary>
    internal class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
        }
    }
}
