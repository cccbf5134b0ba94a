using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Same as TradingHistoryModule (the trade list) but registered under the index-futures key with its own layout.
    /// </summary>
    public class IndexFutrueTradeHistoryModule : ViewableModule
    { 
        public override string WidgetKey
        {
            get { return WidgetKeys.IndexFutrueTradingHistory; }
        }
        public override Widget CreateWidget()
        {
            return new IndexFuturesLayout(this);
        }
    }
}
