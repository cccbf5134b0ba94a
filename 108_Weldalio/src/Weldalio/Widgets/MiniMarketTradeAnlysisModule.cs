/*
 * Pairs the MiniMarketTradeAnlysis widget key with a factory method that builds a
 * MiniAllMarketTradeWidget from this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class MiniMarketTradeAnlysisModule : ViewableModule
    {
        public MiniMarketTradeAnlysisModule()
        {
        }

        public override string WidgetKey
        {
            get { return WidgetKeys.MiniMarketTradeAnlysis; }
        }


        public override Widget CreateWidget()
        {
            // Each call returns a new widget instance.
            return new MiniAllMarketTradeWidget(this);
        }
    }
}
