/*
 * Adds a context-menu toggle for BTS point marks on the chart, kept separately in TradeConfing for
 * the trend period and for every other period. Menu opening must come first: it stores the
 * security and period that the click later uses, picks the header by login state, hides the item
 * for unsupported securities and ticks it from the stored flag. A click flips the flag for the
 * current period and sets TradePointManager.IsTradeEnable to the new value. It then either
 * publishes a BtsPonitReplotEvent or, when showing while not logged in, opens a dialog whose
 * confirm button calls DoBSTShowXiadan.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class BTSShowMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Charting.BTSShow";

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public Security security { get; set; } = Security.BadSecurity;
        /// <summary>
        /// Header key used instead of _HeaderTextKey while trader_instance reports no login.
        /// </summary>
        public string OtherTextKey { get; set; } = "Charting.BTSShowNotLogined";
        /// <summary>
        /// Set by OnNotifyContextMenuOpening and read by the click to choose between the trend and
        /// candle settings.
        /// </summary>
        private Period period;
        public BTSShowMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            SetResourceReference(StyleProperty, typeof(MenuItem));
            Click += BTSShowMenuItem_Click;
        }

        private void BTSShowMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cleared first and set back to true only when the toggled flag ends up enabled, so
            // IsTradeEnable always equals the new flag of the current period; for example, a trend
            // flag of false becomes true, so IsTradeEnable is true.
            TradePointManager.instance.IsTradeEnable = false;

            // Any period other than trend toggles the candle setting.
            if (period == Periods.trend)
            {
                TradeConfing.TrendBTSPoint.IsEnabled = !TradeConfing.TrendBTSPoint.IsEnabled;
                if (TradeConfing.TrendBTSPoint.IsEnabled)
                {
                    TradePointManager.instance.IsTradeEnable = true;
                }
            }
            else
            {

                TradeConfing.CandleBTSPoint.IsEnabled = !TradeConfing.CandleBTSPoint.IsEnabled;
                if (TradeConfing.CandleBTSPoint.IsEnabled)
                {
                    TradePointManager.instance.IsTradeEnable = true;
                }
            }

            // The last three labels depend on whether the period is trend.
            WeldalioBratenor.Current.SendActionNew(25213, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", period == Periods.trend ? "分时" : "K线", "右键菜单", period == Periods.trend ? "交易分时标记" : "交易K线标记", period == Periods.trend ? "分时买卖点" : "K线买卖点");
            OnBTSShowClick(TradePointManager.instance.IsTradeEnable);
        }

        private void OnBTSShowClick(bool is_show)
        {
            // Showing while not logged in asks first; the flag stays toggled on whether the user
            // confirms or cancels, and this branch publishes no replot event itself.
            if (is_show && trader_instance.instance.is_loging == false)
            {
                // Declared as null before the handlers so the lambdas can capture it; they only
                // run after ShowDialog, by which time it has been assigned.
                ColorSettingWindow dialog = null;
                var ok_handler = new RoutedEventHandler((sender1, e1) =>
                {
                    // Confirm makes the same call as the logged-in branch below, then closes the
                    // dialog with true.
                    trade_commands.instance.DoBSTShowXiadan(security);
                    dialog.CloseDialog(true);

                });

                var cancel_handler = new RoutedEventHandler((sender1, e1) =>
                {
                    dialog.CloseDialog(false);
                });

                // The title key, like the tip text below, depends on whether the period is trend.
                dialog = new ColorSettingWindow(period == Periods.trend ? "Charting.BTSShow" : "Charting.PositionLineBTSShow")
                {
                    Height = 180,
                    Width = 410
                };
                dialog.AddColumnDefinitions(100, System.Windows.GridUnitType.Star);
                dialog.AddRowDefinitions(100, System.Windows.GridUnitType.Star);

                var DockPanel = new DockPanel { Margin = new System.Windows.Thickness(10) };
                var tips = new Label
                {
                    Content = period == Periods.trend ? Helpers.GetSpecialResourceValue("Common.BTSLoginTips") : Helpers.GetSpecialResourceValue("Common.BTSLoginTipsCandle"),
                    FontSize = 14
                };
                tips.SetForegroundKey(BrushKeys.Gray8);
                DockPanel.Children.Add(tips);
                DockPanel.SetDock(tips, Dock.Top);
                dialog.AddElement(DockPanel, 0, 0);

                var ok_button = new WeldalioPrimaryButton()
                {
                    Margin = new System.Windows.Thickness(12, 0, 12, 0),
                    Width = 80,
                    ContentKey = "Common.LandDeal"
                };
                ok_button.Click += ok_handler;

                var cancel_button = new WeldalioSecondaryButton { ContentKey = "Common.DialogCancel", Margin = new System.Windows.Thickness(0, 0, 12, 0), MinWidth = 60 };
                cancel_button.Click += cancel_handler;

                dialog.AddButton(cancel_button, Dock.Right);
                dialog.AddButton(ok_button, Dock.Right);
                dialog.ShowDialog();
            }
            else
            {
                // Hiding needs no trade call, only a replot; showing while logged in calls
                // DoBSTShowXiadan first and then replots.
                if (!is_show)
                {
                    AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent { BTSPeriod = period });
                    return;
                }
                trade_commands.instance.DoBSTShowXiadan(security);
                AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent { BTSPeriod = period });
            }
        }
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            this.period = period;

            if (trader_instance.instance.is_loging)
            {
                this.set_header_text(_HeaderTextKey);
            }
            else
            {
                this.set_header_text(OtherTextKey);
            }

            // Visibility comes from TradePointManager's support check for this security, and the
            // tick comes from the stored flag of the trend or candle setting.
            var visible = TradePointManager.instance.IsSupportBTSPoint(security) ? Visibility.Visible : Visibility.Collapsed;

            Visibility = visible;

            var chackState = period == Periods.trend ? TradeConfing.TrendBTSPoint.IsEnabled : TradeConfing.CandleBTSPoint.IsEnabled;

            IsChecked = chackState;
        }
    }
}
