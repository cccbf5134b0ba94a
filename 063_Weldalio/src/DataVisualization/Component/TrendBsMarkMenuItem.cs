/*
 * Drives a chart context-menu item that toggles trend buy/sell point marks through one global flag
 * in the chart show config. A click by a logged-in user flips the flag and raises the update
 * event. A click by a logged-out user issues a FutureHelper display command and leaves the flag as
 * it is. Either way, the tracking action sent afterward is labelled from the flag's resulting
 * value. Before the menu opens, the item is enabled for unfiltered securities and checked from the
 * same flag.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Jalsavan.Sdk;
using Flight.API;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.DataVisualization.Component
{
    internal class TrendBSMarkMenuItem : MultipleSelectMenuItem, IMenuItem
    {
        private string _headerTextKey = "Trend.BSMark";
       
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
        public TrendBSMarkMenuItem()
        {
            // Running the setter here turns the default key into the header text.
            HeaderTextKey = _headerTextKey;
            this.Click += OnMenuItemClick;
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (FlightCache.flightState == FlightState.LoggedIn)
            {
                ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled =
                    !ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.UpdateTrendBSMarkSwitch);
            }
            else
            {
                // The flag is untouched here, so the tracking step below reports the current state
                // rather than a change.
                ConsoleEvents.InvokeFutureHelper(new FutureHelperCommandArg()
                {
                    CommandType = FutureCommandType.Display,
                    MessageType = CommandMessageType.TrendPointsMarking
                });
            }

            // Read after the possible toggle, so a logged-in click that turns the marks on sends
            // the action whose second label differs from the off case.
            if (ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled)
            { 
                BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown, BratenorBurying.Displayed, null, new[] { "分时成交点标注", "选择" });
            }
            else
            {
                BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown, BratenorBurying.Displayed, null, new[] { "分时成交点标注", "取消" });
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;

            // Unlike the candle item, the period argument is ignored, so every period stays
            // enabled.
            if (SecurityHelper.IsNeedFilterSecurity(this.security))
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }

            // The check state comes from one shared flag, not from a per-account entry.
            IsChecked = ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled;
        }
    }
}
