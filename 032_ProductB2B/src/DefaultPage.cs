/*
 * Builds its content once in the constructor: a single Discovery widget created through
 * ModuleHost, placed in the in-layout group and set as the whole page content.
 */
using System.Windows.Controls;

using Weldalio.Sdk.ModuleModel;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    public class DefaultPage : UserControl
    {
        public DefaultPage()
        {
            InitMainPanel();
        }
        private void InitMainPanel()
        {
            var wid = ModuleHost.CreateWidget(WidgetKeys.Discovery);
            wid.CastGroup = WidgetGroups.InLayout;
            this.Content = wid;
        }
    }

}
