/*
 * Defines a widget keyed as the discovery web browser whose GetCefWebControl hands back the public
 * NewWebBrower field, null until something assigns it. isLogicSealMember always reads true and
 * ignores writes, and the market and data-feed overrides do nothing.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Watcher;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
namespace Module.DiscoveryWidget
{
    public class WebBrowerWidget : Widget, IGetCefWebControl
    {
        public CefWinformBrowser NewWebBrower;
        public WebBrowerWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            WidgetKey = InternalKeys.DiscoveryWebBrower;
        }
        public override bool isLogicSealMember { get { return true; } set { ;} }
        public CefWinformBrowser GetCefWebControl()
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
