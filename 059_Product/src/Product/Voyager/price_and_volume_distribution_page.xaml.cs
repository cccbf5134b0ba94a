/*
 * Hosts a price-and-volume distribution widget in a grid and keeps its security current. The
 * widget starts on a fixed ShenzhenStockA code and follows securities picked through two global
 * command bindings. When the page is shown, a bad current_security is replaced with the SDK's
 * shared security.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Product.Voyager
{
    class price_and_volume_distribution_page : WidgetLayout
    {
        /// <summary>
        /// Created by a field initializer, so the widget exists before the constructor adds it to
        /// the grid.
        /// </summary>
        public Widget price_and_volume_distributio = ModuleHost.GetViewableModule(InternalKeys.PriceVolumeDistribution).CreateWidget();
        public price_and_volume_distribution_page()
        {
            var grid = new Grid();
            Content = grid;
            price_and_volume_distributio.CastGroup = WidgetGroups.InLayout;
            grid.Children.Add(price_and_volume_distributio);
            var tempsecurityForInitialState = new Security(Markets.ShenzhenStockA, new Code("300033"));
            (price_and_volume_distributio as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = tempsecurityForInitialState;


            // Global bindings: they update the widget even while the page is hidden, and picks
            // flagged IsBad are ignored.
            Weldalio.Sdk.ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += (sender, params_args) =>
            {
                var newsecurity_args = params_args.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs;
                var new_Security = newsecurity_args.new_security;

                if (!new_Security.IsBad)
                    (price_and_volume_distributio as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = new_Security;

                };

            Weldalio.Sdk.ConsoleCommands.app_setf1f2_Secutity.command_binding.Executed += (sender, params_args) =>
            {
                var newsecurity_args = params_args.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs;
                var new_Security = newsecurity_args.new_security;

                if (!new_Security.IsBad)
                    (price_and_volume_distributio as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = new_Security;

            };

            // Only a bad current_security is reset and pushed to the widget on show; a good one is
            // left as it is.
            this.IsVisibleChanged += (sender,e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (current_security.IsBad)
                    {
                        current_security = Weldalio.Sdk.Helpers._Security;
                        (price_and_volume_distributio as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = current_security;
                    }


                }
            };

        }
    }
}
