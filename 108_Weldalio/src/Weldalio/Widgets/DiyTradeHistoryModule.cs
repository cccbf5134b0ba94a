/*
 * Registers the composite trade-history widget with the module system: WidgetKey supplies its key
 * and CreateWidget builds a new DiyTradeHistoryWidget on each call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DiyTradeHistoryModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.DiyTradeHistory;
            }
        }

        public override Widget CreateWidget()
        {
            return new DiyTradeHistoryWidget();
        }
    }
}
