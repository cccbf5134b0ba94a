/*
 * Registers the composite security-header widget with the module system: WidgetKey supplies its
 * key and CreateWidget builds a new DiySecurityHeaderWidget on each call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DiySecurityHeaderModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.DiySecurityHeader;
            }
        }

        public override Widget CreateWidget()
        {
            return new DiySecurityHeaderWidget();
        }
    }
}
