/*
 * Shows the widget created by the Discovery viewable module as this control's whole content, with
 * its CastGroup set to WidgetGroups.InLayout.
 */
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Product.Voyager
{
    public class DefaultPage : UserControl
    {
        public DefaultPage()
        {
            this.InitMainPanel();
        }

        private void InitMainPanel()
        {
            var widget = ModuleHost.GetViewableModule(InternalKeys.Discovery).CreateWidget();
            widget.CastGroup = WidgetGroups.InLayout;
            this.Content = widget;
        }

    }
}
