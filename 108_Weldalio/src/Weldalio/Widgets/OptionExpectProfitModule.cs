/*
 * Registers the expected-profit option view as a viewable module that reports its widget key and
 * builds a fresh OptionExpectProfitWidget on every CreateWidget call.
 */
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class OptionExpectProfitModule : ViewableModule
    {
        public OptionExpectProfitModule() : base()
        {
        }

        //显示的Widget名字
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.OptionExpectProfit;
            }
        }

        public override Widget CreateWidget()
        {
            return new OptionExpectProfitWidget();
        }
    }
}
