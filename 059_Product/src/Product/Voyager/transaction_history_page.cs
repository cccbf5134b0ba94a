/*
 * Stacks two big-trade history widgets in one grid cell, both hidden at first, and shows one of
 * them based on permission and the current security's market. Two console commands deliver new
 * securities through the same logic: each updates Helpers._Security, and for markets other than
 * index futures it also pushes the security to both widgets. When the page becomes visible, a bad
 * current_security is replaced from Helpers._Security. The Level2 widget is then shown when the
 * permission holds and the market is Shanghai/Shenzhen A shares, B shares, funds or bonds;
 * otherwise the regular widget is shown.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
namespace Product.Voyager
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.ModuleModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal class transaction_history_page : WidgetLayout
    {
        /// <summary>
        /// Both widgets are created when the page is constructed and occupy the same cell;
        /// visibility alone decides which one shows.
        /// </summary>
        public Widget Level2big_transaction_history = ModuleHost.GetViewableModule(InternalKeys.Level2BigTradeHistory).CreateWidget();
        public Widget big_transaction_history = ModuleHost.GetViewableModule(InternalKeys.BigTradeHistory).CreateWidget();

        public transaction_history_page()
        {
            Grid element = new Grid();
            base.Content = element;
            // Only the regular widget gets the InLayout cast group.
            this.big_transaction_history.CastGroup = WidgetGroups.InLayout;
            this.big_transaction_history.Visibility = Visibility.Hidden;
            this.Level2big_transaction_history.Visibility = Visibility.Hidden;
            element.Children.Add(this.Level2big_transaction_history);
            element.Children.Add(this.big_transaction_history);
            // A fixed starting security for the regular widget only. The Level2 widget gets none
            // until a command arrives or the page becomes visible with a bad current_security.
            Security security = new Security(Markets.ShenzhenStockA, new Code("300033"));
            (this.big_transaction_history as ISecuritySettable).security = security;
            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += delegate (object sender, ExecutedRoutedEventArgs e) {
                // The command parameter must be a KeyboardElfResultCastArgs, because it is read
                // through an `as` cast.
                Security new_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
                if (!new_security.IsBad)
                {
                    Helpers._Security = new_security;
                    // For index futures, only current_security changes and both widgets keep their
                    // previous security.
                    if (new_security.market.IsOneOf(new Market[] { Markets.IndexFuture }))
                    {
                        this.current_security = new_security;
                    }
                    else
                    {
                        (this.big_transaction_history as ISecuritySettable).security = new_security;
                        (this.Level2big_transaction_history as ISecuritySettable).security = new_security;
                        this.current_security = new_security;
                    }
                }
            };
            // Same handling as the keyboard command, applied to the F1/F2 security command.
            ConsoleCommands.app_setf1f2_Secutity.command_binding.Executed += delegate (object sender, ExecutedRoutedEventArgs e) {
                Security new_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
                if (!new_security.IsBad)
                {
                    Helpers._Security = new_security;
                    if (new_security.market.IsOneOf(new Market[] { Markets.IndexFuture }))
                    {
                        this.current_security = new_security;
                    }
                    else
                    {
                        (this.big_transaction_history as ISecuritySettable).security = new_security;
                        (this.Level2big_transaction_history as ISecuritySettable).security = new_security;
                        this.current_security = new_security;
                    }
                }
            };
            this.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e) {
                // Acts only when the page becomes visible, not when it is hidden.
                if (((bool) e.NewValue))
                {
                    if (this.current_security.IsBad)
                    {
                        this.current_security = Helpers._Security;
                        (this.big_transaction_history as ISecuritySettable).security = this.current_security;
                        (this.Level2big_transaction_history as ISecuritySettable).security = this.current_security;
                    }
                    bool flag = DataService.Current.auth_info.IsServicePermission(0x24, 1);
                    // Equivalent to permission AND (A shares, B shares, fund or bond). For
                    // example, a fund with permission shows the Level2 widget, while the same fund
                    // without permission, or an index future with it, shows the regular widget.
                    if (((flag && this.current_security.market.IsOneOfShanghaiShenzhenStockA) || (flag && this.current_security.market.IsOneOfStockB)) || ((flag && this.current_security.market.IsOneOfFund) || (flag && this.current_security.market.IsOneofBonds)))
                    {
                        this.big_transaction_history.Visibility = Visibility.Hidden;
                        this.Level2big_transaction_history.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.big_transaction_history.Visibility = Visibility.Visible;
                        this.Level2big_transaction_history.Visibility = Visibility.Hidden;
                    }
                }
            };
        }
    }
}
