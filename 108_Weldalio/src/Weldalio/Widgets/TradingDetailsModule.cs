/*
 * Maps the TradingDetails widget key to a new TransactionDetailsWidget on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class TradingDetailsModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TradingDetails;

        public override Widget CreateWidget()
        {
            return new TransactionDetailsWidget();
        }
    }
}
