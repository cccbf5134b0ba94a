/*
 * Puts a level-2 and a standard big-trade history widget in one grid, both collapsed at first, and
 * shows one of them according to level-2 permission and the LayoutSecurity market. Keyboard-elf
 * casts store the security in Helpers._Security and update LayoutSecurity. For index futures they
 * leave the widgets' security unchanged. On becoming visible, and on each DownShiftEvent, the page
 * re-picks which widget to show. Exceptions in the constructor are reported through the APM center
 * instead of being thrown, so a failure can leave the page only partly built.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class transaction_history_page : WidgetLayout
    {
        /// <summary>
        /// Shown for level-2 users on eligible markets; otherwise big_transaction_history is shown.
        /// </summary>
        public Widget Level2big_transaction_history;
        public Widget big_transaction_history;

        public transaction_history_page()
        {
            try
            {
                Level2big_transaction_history = ModuleHost.CreateWidget(WidgetKeys.Level2BigTradeHistory);
                big_transaction_history = ModuleHost.CreateWidget(WidgetKeys.BigTradeHistory);
                var grid = new System.Windows.Controls.Grid();
                Child = grid;
                // Only the standard widget gets the InLayout cast group here.
                big_transaction_history.CastGroup = WidgetGroups.InLayout;
                big_transaction_history.Visibility = System.Windows.Visibility.Collapsed;
                Level2big_transaction_history.Visibility = System.Windows.Visibility.Collapsed;
                // Both widgets share the grid cell; which one is seen is decided by Visibility,
                // not by add order.
                grid.Children.Add(Level2big_transaction_history);
                grid.Children.Add(big_transaction_history);
                // Initial security is set on the standard widget only.
                Security stock_one = new Security(Markets.ShenzhenStockA, new Code("300033"));
                (big_transaction_history as ISecuritySettable).Security = stock_one;
                (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding.Executed += (sender, e) =>
                {
                    // This lambda is never unsubscribed and runs even while the page is hidden.
                    var parameter = e.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs;
                    var new_security = parameter.new_security;
                    if (!Security.IsNullOrBad(new_security))
                    {
                        // The shared security is written before the market check, so index futures
                        // also reach other pages through it.
                        Helpers._Security = new_security;
                        // For index futures only LayoutSecurity moves, and both widgets keep their
                        // previous security.
                        if (new_security.Market.IsOneOf(Markets.IndexFuture))
                        {
                            LayoutSecurity = new_security;
                        }
                        else
                        {
                            (big_transaction_history as ISecuritySettable).Security = new_security;
                            (Level2big_transaction_history as ISecuritySettable).Security = new_security;
                            this.LayoutSecurity = new_security;
                        }
                    }
                };
                IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        if (!Security.IsNullOrBad(Helpers._Security))
                        {
                            (big_transaction_history as ISecuritySettable).Security = Helpers._Security;
                            (Level2big_transaction_history as ISecuritySettable).Security = Helpers._Security;
                            this.LayoutSecurity = Helpers._Security;
                        }
                        // Re-picks the visible widget even when the shared security was invalid,
                        // using the current LayoutSecurity.
                        ShowTransactionHistoryPage();
                    }
                };

                // A down-shift event re-runs the same selection on the UI thread.
                AggregatorInstance.EventAggregator.Subscribe<DownShiftEvent>(DownShiftPage, ThreadOption.UIThread, false);
            }
            catch (System.Exception exception)
            {
                // The exception is recorded under this page's name and not rethrown.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "transaction_history_page",
                    Business = "transaction_history_page"
                }, exception);
            }
        }

        private void DownShiftPage(DownShiftEvent obj)
        {
            ShowTransactionHistoryPage();
        }

        private void ShowTransactionHistoryPage()
        {
            // Level-2 permission is read from the current token's passport on each call.
            var isLevel2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS();
            // The level-2 widget needs permission plus a Shanghai/Shenzhen A-share, B-share, CDR,
            // fund or bond security. For example, a level-2 user on a fund sees the level-2
            // widget, while a user without level-2 sees the standard one for any market.
            if ((isLevel2 && LayoutSecurity.Market.IsOneOfShanghaiShenzhenStockA()) ||
                (isLevel2 &&
                    (LayoutSecurity.Market.IsOneOfStockB() ||
                    SecurityToBlock.instance.IsCdrSecurity(LayoutSecurity))) ||
                (isLevel2 && LayoutSecurity.Market.IsOneOfFund()) ||
                (isLevel2 && LayoutSecurity.Market.IsOneofBonds()))
            {
                big_transaction_history.Visibility = System.Windows.Visibility.Collapsed;
                Level2big_transaction_history.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Fallback for non-level-2 users and for markets outside the list above.
                big_transaction_history.Visibility = System.Windows.Visibility.Visible;
                Level2big_transaction_history.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
