/*
 * A checkable context-menu item that toggles trade-point marks on the intraday trend chart.
 * Clicking while logged in flips the shared chart setting and fires a trend refresh event;
 * otherwise, it sends an InstallAssign command to the future helper. Before the menu opens,
 * OnNotifyContextMenuOpening enables or disables the item and syncs its check state with that
 * setting.
 */
using System.Windows;
using System.Windows.Input;
using Flight.API;
using Weldalio.Core;
using Weldalio.Bratenor;
using Weldalio.DataVisualization.Component;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    public class TrendBSMarkMenuItem : MultipleSelectMenuItem, IMenuItem
    {
        private string _headerTextKey = "Trend.BSMark";
        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set
            {
                _headerTextKey = value;
                this.SetHeaderText(value);
            }
        }

        public Security CurSecurity { get; set; }

        /// <summary>
        /// Reassigning the default key runs the setter, which applies the header text.
        /// </summary>
        public TrendBSMarkMenuItem()
        {
            HeaderTextKey = _headerTextKey;
            this.PreviewMouseDown += OnMenuItemClick;
        }

        private void OnMenuItemClick(object sender, MouseButtonEventArgs e)
        {
            if (FlightCache.flightState == FlightState.Logined)
            {
                ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled = !ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.Flight_RefreshV2TrendView);
            }
            else
            {
                ConsoleEvents.InvokeFutureHelper(new FutureHelperCommandArg()
                {
                    CommandType = FutureCommandType.InstallAssign,
                    MessageType = CommandMessageType.买入信号分析
                });
            }

            // The reported action follows the setting as it stands after the click. When not
            // logged in, the setting is unchanged, so the current state is what gets reported.
            if (ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled)
            {
                BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, new[] { "分时成交点标注", "选择" });
            }
            else
            {
                BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, new[] { "分时成交点标注", "取消" });
            }
        }
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            CurSecurity = security;
            // The item is disabled for securities that SecurityHelper filters and for the tick
            // period. The check mark always mirrors the setting, even when the item is disabled.
            if (SecurityHelper.IsNeedFilterSecurity(CurSecurity) || period == Periods.tick)
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }
            this.IsChecked = ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled;
        }
    }
}
