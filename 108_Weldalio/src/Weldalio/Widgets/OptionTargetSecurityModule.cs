/*
 * Ties the OptionTargetSecurity widget key to a new OptionTargetSecurityWidget on each
 * CreateWidget call; the module keeps no state of its own.
 */
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.ModuleModel.WidgetKeys;

namespace Weldalio.Widgets
{
    public class OptionTargetSecurityModule : ViewableModule
    {
        public OptionTargetSecurityModule()
        {
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.OptionTargetSecurity;
            }
        }

        public override Widget CreateWidget()
        {
            return new OptionTargetSecurityWidget();
        }
    }
}
