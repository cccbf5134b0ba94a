/*
 * Hosts the Discovery widget that ModuleHost builds as this control's whole content, placed in the
 * in-layout widget group; the widget is created once, in the constructor.
 */
using System.Windows;
using Weldalio.Context.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Widgets;

namespace Weldalio.NanoApps.LegacyPages
{
    public class DefaultPage : UserControl
    {
        public DefaultPage()
        {
            InitMainPanel();
        }

        void InitMainPanel() 
        {
            var DiscoveryItem = ModuleHost.CreateWidget(WidgetKeys.Discovery);
            DiscoveryItem.CastGroup = WidgetGroups.InLayout;
            this.Content = DiscoveryItem;
        }
    }
}
