/*
 * Ties the trade history pie view to its widget key. Each call to CreateWidget builds a new
 * FuturesTradeHistoryPieWidget bound to this module.
 */
#region 

using Weldalio.Sdk.ModuleModel;

#endregion

namespace Weldalio.Widgets
{
    public class FuturesTradeHistoryPieModule : ViewableModule
    {
        #region    Public Methods
        public override string WidgetKey
        {
            get { return WidgetKeys.FuturesTradeHistoryPie; }
        }

        public override Widget CreateWidget()
        {
            FuturesTradeHistoryPieWidget widget = new FuturesTradeHistoryPieWidget(this);

            return widget;
        }
        #endregion
    }
}
