/*
 * Maps the futures one-bid-ask widget key to a new FutureOneBidAskWidget, built with this module
 * on each call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FutureOneBidAskModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FuturesOneBidAsk;

        public override Widget CreateWidget()
        {
            return new FutureOneBidAskWidget(this);
        }
    }
}
