/*
 * Maps the TradingHistory widget key to a DefaultLayout built around this module on each
 * CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class TradingHistoryModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TradingHistory;

        public override Widget CreateWidget()
        {
            return new DefaultLayout(this);
        }
    }
}
