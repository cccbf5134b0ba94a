/*
 * Maps the TabbedWebBrowser widget key to a new TabbedBrowserWidget on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class TabbedWebBrowserModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TabbedWebBrowser;

        public override Widget CreateWidget()
        {
            return new TabbedBrowserWidget();
        }
    }
}
