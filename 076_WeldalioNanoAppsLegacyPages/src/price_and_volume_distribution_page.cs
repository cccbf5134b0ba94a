/*
 * Hosts the price and volume distribution widget in a grid and keeps its security current. It
 * starts on a fixed Shenzhen A-share security. While loaded, it follows keyboard-elf casts.
 * Whenever it becomes visible, it takes the security shared through Helpers._Security, which
 * transaction_history_page also writes, and mirrors it into LayoutSecurity.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class price_and_volume_distribution_page : WidgetLayout
    {
        /// <summary>
        /// Field initializer runs before the constructor body, so the widget exists when the body
        /// configures it.
        /// </summary>
        public Widget price_and_volume_distributio = ModuleHost.CreateWidget(WidgetKeys.PriceVolumeDistribution);

        public price_and_volume_distribution_page()
        {
            Grid outSideGrid = new Grid();
            Child = outSideGrid;
            price_and_volume_distributio.CastGroup = WidgetGroups.InLayout;
            outSideGrid.Children.Add(price_and_volume_distributio);
            // Initial security shown until a cast or a shared security replaces it.
            Security stock_one = new Security(Markets.ShenzhenStockA, new Code("300033"));
            (price_and_volume_distributio as ISecuritySettable).Security = stock_one;
            // Kept in a local so Loaded and Unloaded remove the same delegate instance; a new
            // lambda would not match.
            System.Windows.Input.ExecutedRoutedEventHandler on_result_cast = (sender, e) =>
            {
                var parameter = e.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs;
                var new_security = parameter.new_security;
                // Bad or null securities leave the widget's current security in place.
                if (!Security.IsNullOrBad(new_security))
                {
                    (price_and_volume_distributio as ISecuritySettable).Security = new_security;
                }
            };
            // Removing first prevents a double subscription if Loaded fires more than once.
            Loaded += (s, a) =>
            {
                (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding.Executed -= on_result_cast;
                (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding.Executed += on_result_cast;
            };
            Unloaded += (s, a) => (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding.Executed -= on_result_cast;
            IsVisibleChanged += (sender, e) =>
            {
                // Runs only on becoming visible, and only if the shared security is valid;
                // LayoutSecurity is updated alongside the widget.
                if ((bool)e.NewValue && !Security.IsNullOrBad(Helpers._Security))
                {
                    (price_and_volume_distributio as ISecuritySettable).Security = Helpers._Security;
                    this.LayoutSecurity = Helpers._Security;
                }
            };
        }
    }
}
