/*
 * Registers the history super-trader widget key and builds a HistorySuperTraderWidget bound to
 * this module on request.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class HistorySuperTraderModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.HistorySuperTrader;

        public override Widget CreateWidget()
        {
            return new HistorySuperTraderWidget(this);
        }
    }
}
