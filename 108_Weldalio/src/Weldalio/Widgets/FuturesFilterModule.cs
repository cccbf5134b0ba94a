/*
 * A module that reports the futures filter widget key and builds a new FuturesFilterWidget owned
 * by itself for each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FuturesFilterModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.FuturesFilterWindow; }
        }

        public override Widget CreateWidget()
        {
            return new FuturesFilterWidget(this);
        }
    }
}
