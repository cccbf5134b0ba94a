/*
 * Page stacking a Level2 and a plain big-trade history widget in one Grid, both collapsed at
 * first. Two console commands deliver a new security, which is stored in the shared
 * Helpers._Security and, unless it is an index future, pushed into both widgets before
 * LayoutSecurity is set. On becoming visible the page reapplies Helpers._Security the same way and
 * then shows exactly one widget: Level2 for a Level2 passport with Shanghai/Shenzhen A shares, B
 * shares, CDRs, funds or bonds, otherwise the plain one.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.DataModel.Business;
namespace Product.B2B
{
    class transaction_history_page : WidgetLayout
    {
        public Widget Level2big_transaction_history;
        public Widget big_transaction_history;

        public transaction_history_page()
        {
            try
            {
                Level2big_transaction_history = ModuleHost.CreateWidget(WidgetKeys.Level2BigTradeHistory);
                big_transaction_history = ModuleHost.CreateWidget(WidgetKeys.BigTradeHistory);
                Grid localGrid = new Grid();
                Content = localGrid;

                // Only the plain widget gets the InLayout cast group.
                big_transaction_history.CastGroup = WidgetGroups.InLayout;
                // Both widgets stay collapsed until the visibility handler chooses one.
                big_transaction_history.Visibility = Visibility.Collapsed;
                Level2big_transaction_history.Visibility = Visibility.Collapsed;
                localGrid.Children.Add(Level2big_transaction_history);
                localGrid.Children.Add(big_transaction_history);
                // Until a command or visibility change supplies another, only the plain widget
                // holds this fixed ShenzhenStockA security.
                var security = new Weldalio.Core.Security(Markets.ShenzhenStockA, new Code("300033"));
                (big_transaction_history as ISecuritySettable).security = security;

                // Index futures only update LayoutSecurity, so both widgets keep their previous
                // security; writing Helpers._Security lets the visibility handler reapply the same
                // choice later.
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += (sender, e) =>
                {
                    Security security_new = (e.Parameter as KeyboardElfResultCastArgs).new_security;
                    if (!security_new.IsBad)
                    {
                        Helpers._Security = security_new;
                        var market = security_new.Market;
                        if (market.IsOneOf(Weldalio.Core.Markets.IndexFuture))
                        {
                            LayoutSecurity = security_new;
                            return;
                        }
                        (big_transaction_history as ISecuritySettable).security = security_new;
                        (Level2big_transaction_history as ISecuritySettable).security = security_new;
                        LayoutSecurity = security_new;
                    }
                };
                // Same handling as the keyboard result command, for securities arriving through
                // app_setf1f2_Secutity.
                ConsoleCommands.app_setf1f2_Secutity.command_binding.Executed += (sender, e) =>
                {
                    Security security_new = (e.Parameter as KeyboardElfResultCastArgs).new_security;
                    if (!security_new.IsBad)
                    {
                        Helpers._Security = security_new;
                        var market = security_new.Market;
                        if (market.IsOneOf(Weldalio.Core.Markets.IndexFuture))
                        {
                            LayoutSecurity = security_new;
                            return;
                        }
                        (big_transaction_history as ISecuritySettable).security = security_new;
                        (Level2big_transaction_history as ISecuritySettable).security = security_new;
                        LayoutSecurity = security_new;
                    }
                };
                this.IsVisibleChanged += (sender, e) =>
                {
                    // Only the change to visible does any work; hiding the page changes nothing.
                    if ((Boolean)e.NewValue == true)
                    {
                        // With a bad shared security the widgets keep their securities and the
                        // choice below uses the current LayoutSecurity.
                        if (!Weldalio.Sdk.Helpers._Security.IsBad)
                        {
                            var market = Weldalio.Sdk.Helpers._Security.Market;
                            if (market.IsOneOf(Weldalio.Core.Markets.IndexFuture))
                            {
                                LayoutSecurity = Weldalio.Sdk.Helpers._Security;
                                // Returning here skips the widget choice, so whichever widget was
                                // visible stays visible for an index future.
                                return;
                            }
                            else
                            {
                                (big_transaction_history as ISecuritySettable).security = Helpers._Security;
                                (Level2big_transaction_history as ISecuritySettable).security = Helpers._Security;
                                LayoutSecurity = Helpers._Security;
                            }
                        }

                        // The empty branches select the Level2 widget by falling through to the
                        // two lines after the chain; for example a Level2 passport with a fund
                        // shows Level2, while any security without a Level2 passport reaches the
                        // else and shows the plain widget.
                        Boolean isLevel2 = Weldalio.Sdk.NewProtocol.CurrentToken.Passport.IsLevel2;
                        if (isLevel2 && LayoutSecurity.Market.IsOneOfShanghaiShenzhenStockA)
                        {

                        }
                        else if (isLevel2 && (LayoutSecurity.Market.IsOneOfStockB || SecurityToBlock.instance.IsCdrSecurity(LayoutSecurity)))
                        {

                        }
                        else if ((isLevel2 && LayoutSecurity.Market.IsOneOfFund))
                        {
                        }
                        else if (isLevel2 && LayoutSecurity.Market.IsOneofBonds)
                        {
                        }
                        else
                        {
                            big_transaction_history.Visibility = Visibility.Visible;
                            Level2big_transaction_history.Visibility = Visibility.Collapsed;
                            return;
                        }
                        big_transaction_history.Visibility = Visibility.Collapsed;
                        Level2big_transaction_history.Visibility = Visibility.Visible;
                    }
                };
            }
            catch (Exception ex)
            {
                // Any exception during setup, including widget creation, is logged here, and the
                // page keeps whatever content was already assigned.
                Weldalio.Core.Protocols.Logger.Error("transaction_history_page setup failed: " + ex.ToString(), true);
            }
        }
    }
}
