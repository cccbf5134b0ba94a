/*
 * A context-menu item that switches the condition-order line on or off, with one flag for trend
 * charts and one for candle charts, both kept in TradeConfing. Each time the menu opens,
 * OnNotifyContextMenuOpening stores the security and period. It then picks the header text by
 * login state, shows the item only for the listed market groups, and checks it to match the flag
 * for that period. A click flips the flag for the stored period, reports the action and publishes
 * ConditionOrderReplotEvent. If the line was just switched on and no login is active, it also
 * shows a dialog that offers to open the trade window.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class ConditionOrderMenuItem : MenuItem, IMenuItem
    {
        #region fields

        /// <summary>
        /// Header key used while logged in; the HeaderTextKey setter writes it to the header
        /// through set_header_text.
        /// </summary>
        private string _HeaderTextKey = "Charting.ConditionOrder";
        /// <summary>
        /// Header key shown instead when no login is active at menu opening.
        /// </summary>
        public string OtherTextKey { get; set; } = "Charting.ConditionOrderNotLogined";
        public Security security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Period of the chart the menu was opened on. OnClick and the dialog title depend on it,
        /// so OnNotifyContextMenuOpening must set it before any click.
        /// </summary>
        Period _period;

        #endregion

        #region IMenuItem 实现

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            _period = period;
            // The security has to be stored first, because SetItemPositionVisable reads its
            // market.
            if (trader_instance.instance.is_loging)
            {
                SetItemPositionVisable(_HeaderTextKey);
            }
            else
            {
                SetItemPositionVisable(OtherTextKey);
            }

            // Any period other than trend counts as candle; for example, a day period reads
            // CandleConditionOrderLine.
            bool is_enable = period == Periods.trend
                ? TradeConfing.TrendConditionOrderLine.IsEnabled
                : TradeConfing.CandleConditionOrderLine.IsEnabled;
            IsChecked = is_enable;
        }

        #endregion

        public ConditionOrderMenuItem()
        {
            // Assigning through the setter applies the default key to the header at construction;
            // the resource reference set when the menu opens replaces it later.
            HeaderTextKey = _HeaderTextKey;
            Click += OnClick;
            this.SetResourceReference(MenuItem.StyleProperty, typeof(MenuItem));
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // True only when this click turned the line on, so turning it off never brings up the
            // login dialog.
            bool is_show = false;
            if (_period == Periods.trend)
            {
                TradeConfing.TrendConditionOrderLine.IsEnabled = !TradeConfing.TrendConditionOrderLine.IsEnabled;
                if (TradeConfing.TrendConditionOrderLine.IsEnabled)
                {
                    is_show = true;
                }

                WeldalioBratenor.Current.SendActionNew(28297,
                    WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "右键菜单", "交易分时标记", "分时条件单", "开启/关闭");
            }
            else
            {
                TradeConfing.CandleConditionOrderLine.IsEnabled = !TradeConfing.CandleConditionOrderLine.IsEnabled;
                if (TradeConfing.CandleConditionOrderLine.IsEnabled)
                {
                    is_show = true;
                }

                WeldalioBratenor.Current.SendActionNew(28298,
                    WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "右键菜单", "交易K线标记", "K线条件单", "开启/关闭");
            }

            OnConditionOrderLineClick(is_show);
        }

        private void OnConditionOrderLineClick(bool is_show)
        {
            // Published on every click, whether on or off, so listeners are told to redraw before
            // the dialog is built.
            AggregatorInstance.EventAggregator.Publisher(new ConditionOrderReplotEvent());
            if (is_show && !trader_instance.instance.is_loging)
            {
                // The title key follows the stored period: trend gets the plain key, and every
                // other period gets the candle key.
                var dialog = new ColorSettingWindow(_period == Periods.trend
                    ? "Charting.ConditionOrder"
                    : "Charting.ConditionOrderCandle")
                {
                    Height = 261,
                    Width = 435,
                };

                var panel = new DockPanel();
                var label = new Label() {Content = Helpers.GetSpecialResourceValue("Common.TradeConditionLoginTips")};
                label.FontSize = 14;
                label.SetForegroundKey(BrushKeys.Gray8);
                panel.Children.Add(label);
                DockPanel.SetDock(label, Dock.Top);

                dialog.AddElement(panel, 0, 0);

                var secondbtn = new WeldalioSecondaryButton() {Margin = new Thickness(0, 0, 12, 0)};
                secondbtn.set_ui_text("Common.DialogClose");
                secondbtn.Click += (sender1, e1) =>
                {
                    dialog.CloseDialog(false);
                };

                var primarybtn = new WeldalioPrimaryButton {Margin = new Thickness(12, 0, 12, 0)};
                primarybtn.set_ui_text("Common.LandDeal");
                primarybtn.Click += (sender1, e1) =>
                {
                    // Opens the trade window through trade_commands, then closes the dialog with
                    // true; the close button passes false instead.
                    trade_commands.instance.DoShowXiadan();
                    dialog.CloseDialog(true);
                };

                dialog.AddButton(secondbtn, Dock.Right);
                dialog.AddButton(primarybtn, Dock.Right);
                dialog.ShowDialog();
            }
        }

        private void SetItemPositionVisable(string resourceName)
        {
            // Only these market groups keep the item. For any other market it is collapsed and its
            // header is left unchanged.
            if (security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOfFund() ||
                security.Market.IsOneofBonds() ||
                security.Market.IsOneOfHongkong() || security.Market.IsOneOfNewThreeOrBeiJing())
            {
                Visibility = Visibility.Visible;
                this.SetResourceReference(MenuItem.HeaderProperty, resourceName);
                return;
            }

            Visibility = Visibility.Collapsed;
        }
    }
}
