/*
 * Maps WidgetKeys.SecurityPaintBaseGrid to a new SecurityPaintGridBaseWidget each time
 * CreateWidget is called.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class SecurityPaintBaseGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SecurityPaintBaseGrid;

        public override Widget CreateWidget()
        {
            return new NewSecurityGrid.SecurityPaintGridBaseWidget();
        }
    }
}
