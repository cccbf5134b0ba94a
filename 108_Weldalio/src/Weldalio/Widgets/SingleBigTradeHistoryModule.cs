/*
 * Ties the single big-trade history widget key to this module; CreateWidget returns a new
 * SingleBigTradeHistoryWidget bound to it.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class SingleBigTradeHistoryModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SingleBigTradeHistory;

     

        public override Widget CreateWidget()
        {
            return new SingleBigTradeHistoryWidget(this);
        }
    }
}
