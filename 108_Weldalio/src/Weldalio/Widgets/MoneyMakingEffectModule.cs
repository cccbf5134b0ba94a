/*
 * Binds the MoneyMakingEffect widget key to a factory that creates a MoneyMakingEffectWidget for
 * this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class MoneyMakingEffectModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.MoneyMakingEffect;
        public override Widget CreateWidget() => new MoneyMakingEffectWidget(this);
    }
}
