/*
 * Drives a chart context-menu item that switches candle buy/sell point marks on a
 * per-broker-account basis. Before the menu shows, OnNotifyContextMenuOpening enables the item
 * only for unfiltered securities on the day period and checks it from the switch stored for the
 * current account. A click by a logged-in user whose account switch is on turns it off, raises the
 * update event, sends a tracking action and stops. Every other click sends the other tracking
 * action where an account exists, then issues a FutureHelper display command.
 */
using System.Windows;
using System.Windows.Controls;
using Flight.API;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Jalsavan.Sdk;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;
using FlightState = Weldalio.Sdk.FuturePro.FlightState;

namespace Weldalio.DataVisualization.Component
{
    internal class CandleBSMarkMenuItem : MultipleSelectMenuItem, IMenuItem
    {
        private string _headerTextKey = "Candle.BSMark";
     
        public string HeaderTextKey
        {
            get => _headerTextKey;
            set
            {
                _headerTextKey = value;
                this.SetHeaderText(value);
            }
        }

        public Security security { get; set; }

        public CandleBSMarkMenuItem()
        {
            // Assigning the field to its own property runs the setter, so the default key becomes
            // the header text at construction.
            HeaderTextKey = _headerTextKey;
            this.Click += OnMenuItemClick;
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (FlightCache.flightState == FlightState.LoggedIn)
            {
                // The null-conditional chain yields null when there is no main caller or account,
                // and the IsNullOrEmpty check then skips both tracking actions.
                var broker = TradeCallerManager.Main?.BrokerAccount?.AccountID;
                if (!string.IsNullOrEmpty(broker))
                {
                    // An account with no entry in the dictionary counts as unchecked and takes the
                    // else branch.
                    if (ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs.TryGetValue(broker, out var isChecked) &&
                        isChecked)
                    {
                        // Clearing the switch and then raising the update event lets listeners
                        // redraw, and the return keeps the display command below from running on a
                        // switch-off.
                        ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs[broker] = false;
                        ChartConfigManager.ExecuteEvent(ChartConfigEunm.UpdateCandleBSMarkSwitch);
                       
                        BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.LeftButtonDown, BratenorBurying.Displayed, null, new[] { "日K成交点标注", "取消" });
                        return;
                    }
                    else
                    {
                        // This action differs from the one above only in its second label, and
                        // control then falls through to the display command.
                        BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.LeftButtonDown, BratenorBurying.Displayed, null, new[] { "日K成交点标注", "选择" });
                    }
                }
            }
           
            // Reached when logged out, when no account ID exists, or when the switch was off; this
            // path does not set the switch to true itself.
            ConsoleEvents.InvokeFutureHelper(new FutureHelperCommandArg()
            {
                CommandType = FutureCommandType.Display,
                MessageType = CommandMessageType.CandlePointsMarking
            });
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            // Any period other than day, such as a weekly chart, disables the item just as a
            // filtered security does.
            if (SecurityHelper.IsNeedFilterSecurity(this.security) || period != Periods.day)
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }
            // Resetting before the early return makes the item show unchecked when there is no
            // broker account.
            IsChecked = false;
            if (TradeCallerManager.Main == null || TradeCallerManager.Main.BrokerAccount == null) return;

            // A missing key leaves isChecked1 false, so an account never seen shows unchecked.
            ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs.TryGetValue(
                TradeCallerManager.Main.BrokerAccount.AccountID, out var isChecked1);
            this.IsChecked = isChecked1;
        }
    }
}
