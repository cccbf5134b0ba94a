/*
 * Module that reports the single-stock-analysis widget key and creates an
 * IndividualStockAnalysisWidget bound to itself.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class IndividualStockAnalysisModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.SingleStockAnalysis; }
        }

        public override Widget CreateWidget()
        {
            return new IndividualStockAnalysisWidget(this);
        }
    }
}
