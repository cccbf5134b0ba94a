/*
 * Base menu item for trade lines, holding the period and menuType that subclasses set, plus a
 * header key. TradeLineClick shows a modal login prompt when a line is being turned on while not
 * logged in, with title and message keys chosen by menuType and period. The submit button calls
 * trade_commands.instance.DoShowXiadan and closes the dialog with true; the cancel button closes
 * it with false. OnNotifyContextMenuOpening is a virtual no-op for subclasses to override.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class TradeLineItem : MenuItem, IMenuItem
    {
        /// <summary>
        /// Set by subclasses when the menu opens; trend selects the plain titles, and any other
        /// period the Candle ones.
        /// </summary>
        protected Period period;
        internal TradeMenuType menuType;
        /// <summary>
        /// 标题文字的key值，ProductImplementer下的资源KEY，这个KEY指定的内容放到菜单中，在菜单中自动更新语言
        /// </summary>
        public string HeaderTextKey
        {
            get => _headerTextKey;
            set
            {
                _headerTextKey = value;
                this.set_header_text(value);
            }
        }
        /// <summary>
        /// Default key; subclass constructors overwrite it before assigning HeaderTextKey.
        /// </summary>
        protected string _headerTextKey = "Charting.TradeCondition";

        protected void TradeLineClick(bool is_show)
        {
            // Turning a line off, or being logged in, shows nothing.
            if (is_show && !trader_instance.instance.is_loging)
            {
                string str_title = string.Empty;
                string key = string.Empty;
                switch (menuType)
                {
                    case TradeMenuType.TradeEntrustMenu:
                        key = "Common.TradeEntrustLoginTips";
                        // Example: entrust on trend gives the title Charting.TradeEntrust and the
                        // message key Common.TradeEntrustLoginTips; a candle period gives
                        // Charting.TradeEntrustCandle.
                        str_title = period == Periods.trend ? "Charting.TradeEntrust" : "Charting.TradeEntrustCandle";
                        break;
                    case TradeMenuType.PositionMenu:
                        key = "Common.PositionLineLoginTips";
                        str_title = period == Periods.trend ? "Charting.PositionLine" : "Charting.PositionLineCandle";
                        break;
                    case TradeMenuType.TradeConditionMenu:
                        key = "Common.TradeConditionLoginTips";
                        str_title = period == Periods.trend ? "Charting.TradeCondition" : "Charting.TradeConditionCandle";
                        break;
                    // Other menu types leave both keys empty.
                    default:
                        break;
                }

                var dialog = new ColorSettingWindow(str_title)
                {
                    Height = 261,
                    Width = 435,
                };
                var p = new DockPanel();
                var l = new Label
                {
                    Content = Helpers.GetSpecialResourceValue(key),
                    FontSize = 14,
                };
                l.SetForegroundKey(BrushKeys.Gray8);
                p.AddChild(l, Dock.Top);
                dialog.AddElement(p, 0, 0);

                WeldalioPrimaryButton  bt_submit = new()
                {
                    ContentKey = "Common.LandDeal",
                    Margin = new Thickness(12, 0, 12, 0),
                    Width = 80,
                };
                bt_submit.Click += (object sender1, RoutedEventArgs e1) =>
                {
                    trade_commands.instance.DoShowXiadan();
                    dialog.CloseDialog(true);
                };
                WeldalioSecondaryButton bt_cancel = new()
                {
                    ContentKey = "Common.DialogClose",
                    Margin = new Thickness(0, 0, 12, 0),
                    Width = 80,
                };
                bt_cancel.Click += (object sender1, RoutedEventArgs e1) =>
                {
                    dialog.CloseDialog(false);
                };
                dialog.AddButton(bt_cancel, Dock.Right);
                dialog.AddButton(bt_submit, Dock.Right);
                dialog.ShowDialog();
            }
        }
        public virtual void OnNotifyContextMenuOpening(Security security, Period period) { }

      
    }
}
