/*
 * Two modules that each report a widget key and build a new widget on every CreateWidget call,
 * passing themselves to the widget's constructor.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class TransactionDetailsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.TradingDetails; }
        }

        public override Widget CreateWidget()
        {
            return new TransactionDetailsWidget(this);
        }
    }

    public class BigTradeAnalysis3Module : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.BigTradeAnlysis3; }
        }

        public override Widget CreateWidget()
        {
            return new BigTradeAnalysis3Widget(this);
        }
    }
}
