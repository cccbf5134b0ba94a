/*
 * Supplies the stock-compare widget key and creates the StockCompareWidget that is bound to this
 * model.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.StockCompare
{
    public class StockCompareModel : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.StockCompareKey;

        public override Widget CreateWidget()
        {
            return new StockCompareWidget(this);
        }
    }
    
}
