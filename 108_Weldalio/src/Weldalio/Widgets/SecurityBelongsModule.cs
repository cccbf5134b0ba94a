/*
 * Module tied to the SecurityBelongs widget key; each CreateWidget call builds a new widget
 * holding this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class SecurityBelongsModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SecurityBelongs;

        public override Widget CreateWidget()
        {
            return new SecurityBelongsWidget(this);
        }
    }
}
