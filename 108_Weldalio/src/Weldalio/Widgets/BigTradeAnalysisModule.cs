/*
 * Ties the BigTradeAnlysis widget key to a factory method that builds a new BigTradeAnlysisWidget
 * from this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class BigTradeAnalysisModule : ViewableModule
    {
        public BigTradeAnalysisModule()
        {
        }

        public override string WidgetKey
        {
            get { return WidgetKeys.BigTradeAnlysis; }
        }

        public override Widget CreateWidget()
        {
            // Each call creates a new widget instance.
            return new BigTradeAnlysisWidget(this);
        }
    }
}
