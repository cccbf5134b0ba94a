using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FuturesMiniTrendModule : ViewableModule
    {
        public FuturesMiniTrendModule()
        {

        }
        public override string WidgetKey => WidgetKeys.FuturesMiniTrend;

        /// <summary>
        /// Each call makes a new widget bound to this module: the ChartCore tile, which the list
        /// rows drive through IMiniTrendRequestSettable (FuturesMiniTrendWidget is its older form).
        /// </summary>
        public override Widget CreateWidget()
        {
            return new FuturesMiniTrendNewWidget { ParentModule = this, WidgetKey = WidgetKey };
        }
    }


}
