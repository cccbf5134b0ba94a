/*
 * Registers the limit-up strength widget under its widget key and creates a LimitUpStrengthWidget
 * bound to this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class LimitUpStrengthModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.LimitUpStrength;
        public override Widget CreateWidget()
        {
            return new LimitUpStrengthWidget(this);
        }
    }
}
