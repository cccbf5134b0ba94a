/*
 * A discovery-area widget that hosts a CEF browser control. The constructor sets the layout and
 * widget key. GetCefWebControl hands out the public NewWebBrower field as it stands. The market
 * and data-feed overrides are empty, so those calls leave the widget unchanged.
 */
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.UI.Controls;
using Weldalio.UI;
using System.Windows;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;

namespace Weldalio.Widgets
{
    public partial class WebBrowerWidget : Widget, IGetCefWebControl
    {
        public WebBrowerWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = CreateDefaultLayout();
            WidgetKey = WidgetKeys.DiscoveryWebBrower;
        }

        /// <summary>
        /// Always reports true, and the setter discards any assigned value.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }
        public CefWinformBrowser NewWebBrower;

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
