/*
 * Maps WidgetKeys.SecurityGridManager to a new SecurityGridManager on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class SecurityGridManagerModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SecurityGridManager;

        public override Widget CreateWidget()
        {
            return new NewSecurityGrid.SecurityGridManager();
        }
    }
}
