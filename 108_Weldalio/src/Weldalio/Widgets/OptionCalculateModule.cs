/*
 * Registers the option-calculation widget under its widget key and builds a new
 * OptionCalculateWidget each time CreateWidget is called.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class OptionCalculateModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.OptionCalculate;
        public OptionCalculateModule()
        {
        }

        public override Widget CreateWidget()
        {
            return new OptionCalculateWidget();
        }
    }
}
