/*
 * Ties the big-trade warning widget key to this module; CreateWidget returns a new BigTradeWaring
 * bound to it.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class BigTradeWaringModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.BigTradeWarining;

     

        public override Widget CreateWidget()
        {
            return new BigTradeWaring(this);
        }
    }
}
