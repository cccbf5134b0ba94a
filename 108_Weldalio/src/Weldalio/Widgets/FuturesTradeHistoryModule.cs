/*
 * Ties the trade history view to its widget key. Each call to CreateWidget builds a new
 * FuturesTradeHistoryWidget bound to this module.
 */
#region 

using Weldalio.Sdk.ModuleModel;

#endregion

namespace Weldalio.Widgets
{
    public class FuturesTradeHistoryModule : ViewableModule
    {
        #region    Public Methods
        public override string WidgetKey
        {
            get { return WidgetKeys.FuturesTradeHistory; }
        }

        public override Widget CreateWidget()
        {
            FuturesTradeHistoryWidget widget = new FuturesTradeHistoryWidget(this);

            return widget;
        }
        #endregion
    }
}
