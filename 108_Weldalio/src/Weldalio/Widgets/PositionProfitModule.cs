/*
 * Registers the position profit view as a module, reporting its widget key and building a new
 * PositionProfitWidget on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public  class PositionProfitModule : ViewableModule
    {
        public PositionProfitModule()
        {

        }
        #region 重写方法
        public override string WidgetKey => Weldalio.Sdk.ModuleModel.WidgetKeys.PositionProfit;

        public override Widget CreateWidget()
        {
            return new PositionProfitWidget();
        }

        #endregion
    }
}
