/*
 * Defines a widget that exposes a CEF WinForms browser through IGetCefWebControl, reading it from
 * the public NewWebBrower field; its market and data-feed overrides do nothing.
 */
namespace Module.DiscoveryWidget
{
    public class WebBrowerWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.IGetCefWebControl
    {
        public WebBrowerWidget(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module) { }
        public Weldalio.Sdk.WebIntegration.CefWinformBrowser NewWebBrower;

        /// <summary>
        /// Returns null until NewWebBrower is assigned.
        /// </summary>
        public Weldalio.Sdk.WebIntegration.CefWinformBrowser GetCefWebControl()
        {
            return NewWebBrower;
        }

        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }
    }
}
