/*
 * Maps the tabbed web browser widget key to a new TabbedBrowserWidget created for this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class TabbedBrowserModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TabbedWebBrowser;

        public override Widget CreateWidget()
        {
            return new TabbedBrowserWidget(this);
        }
    }
}
