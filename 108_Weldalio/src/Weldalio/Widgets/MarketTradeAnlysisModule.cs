using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class MarketTradeAnlysisModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.AllMarketTradeAnlysis; }
        }

        public override Widget CreateWidget()
        {
            return new AllMarketTradeWidget(this);
        }
    }
}
