/*
 * Hosts one price and volume distribution widget and keeps its security in step with two shared
 * console commands, and with Helpers._Security each time the page is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;

namespace Product.B2B
{
    class price_and_volume_distribution_page : WidgetLayout
    {
        public Widget price_and_volume_distributio = ModuleHost.CreateWidget(WidgetKeys.PriceVolumeDistribution);

        public price_and_volume_distribution_page()
        {
            Grid chart_grid = new Grid { };
            Content = chart_grid;

            price_and_volume_distributio.CastGroup = WidgetGroups.InLayout;
            chart_grid.Children.Add(price_and_volume_distributio);

            // Starting security, built from Markets.ShenzhenStockA and a fixed code, until a
            // command or a show replaces it.
            Security security = new Security(Markets.ShenzhenStockA, new Code("300033"));
            (price_and_volume_distributio as ISecuritySettable).Security = security;

            // Both command handlers ignore a result whose new_security reports IsBad.
            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += (sender, e) =>
            {
                var api = e.Parameter as KeyboardElfResultCastArgs;
                if (!api.new_security.IsBad)
                {
                    (price_and_volume_distributio as ISecuritySettable).Security = api.new_security;
                }
            };
            ConsoleCommands.app_setf1f2_Secutity.command_binding.Executed += (sender, e) =>
            {
                var api = e.Parameter as KeyboardElfResultCastArgs;
                if (!api.new_security.IsBad)
                {
                    (price_and_volume_distributio as ISecuritySettable).Security = api.new_security;
                }
            };


            this.IsVisibleChanged += (sender, e) =>
            {
                // On each show, a valid Helpers._Security goes to the widget and also to
                // LayoutSecurity.
                if ((bool)e.NewValue && !Helpers._Security.IsBad)
                {
                    (price_and_volume_distributio as ISecuritySettable).Security = Helpers._Security;
                    LayoutSecurity = Helpers._Security;
                }
            };
        }
    }
}
