/*
 * TradeLineItem subclass that toggles conditional-order lines, with separate saved flags in
 * personal_center for the trend period and for all other periods. On menu opening it picks the
 * header key by login state, shows the item only for A-share, fund or bond markets, and checks it
 * from the flag for the current period. A click flips that flag and hands the new state to
 * TradeLineClick. TradeLineClick prompts for login when a line is turned on while logged out.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 交易条件线 菜单项 已登录
    /// </summary>
    public class TradeConditionMenuItem : TradeLineItem
    {
        /// <summary>
        /// Header key used while not logged in; _headerTextKey is used while logged in.
        /// </summary>
        public string OtherTextKey { get; set; } = "Charting.TradeConditionNotLogined";
        public Security security { get; set; } = Security.BadSecurity;

        public TradeConditionMenuItem()
        {
            // Set before HeaderTextKey so the setter receives this key; menuType picks the
            // conditional-order texts in TradeLineClick.
            _headerTextKey = "Charting.TradeCondition";
            menuType = TradeMenuType.TradeConditionMenu;
            HeaderTextKey = _headerTextKey;
            Click += TradeConditionMenuItem_Click;
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void TradeConditionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Cleared only when the saved flag was exactly "true"; any other value, including a
            // missing one, is switched on. Example: a saved "false" writes "true" and is_show
            // stays true.
            var is_show = true;
            WeldalioBratenor.Current.SendActionNew(25214, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", period == Periods.trend ? "分时" : "K线", "右键菜单", period == Periods.trend ? "交易分时标记.条件单" : "交易K线标记.条件单" });
            #region 设置交易线配置
            if (period == Periods.trend)
            {
                if (personal_center.instance.GetValue("function_set/information/show_tradeCondition_line_trend") == "true")
                {
                    personal_center.instance.SetValue("function_set/information/show_tradeCondition_line_trend", "false", true);
                    is_show = false;
                }
                else
                {
                    personal_center.instance.SetValue("function_set/information/show_tradeCondition_line_trend", "true", true);
                }
            }
            else
            {
                // Every non-trend period shares the candle flag.
                if (personal_center.instance.GetValue("function_set/information/show_tradeCondition_line_candle") == "true")
                {
                    personal_center.instance.SetValue("function_set/information/show_tradeCondition_line_candle", "false", true);
                    is_show = false;
                }
                else
                {
                    personal_center.instance.SetValue("function_set/information/show_tradeCondition_line_candle", "true", true);
                }
            }
            #endregion

            OnTradeConditionLineClick(is_show);
        }
        private void OnTradeConditionLineClick(bool is_show)
        {
            TradeLineClick(is_show);
        }
        public override void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            this.period = period;
            if (trader_instance.instance.is_loging)
            {

                SetItemTradeConditionVisable(_headerTextKey);
            }
            else
            {
                SetItemTradeConditionVisable(OtherTextKey);
            }
            string is_show;
            if (period == Periods.trend)
            {
                is_show = Weldalio.Sdk.personal_center.instance.GetValue("function_set/information/show_tradeCondition_line_trend");
            }
            else
            {
                is_show = Weldalio.Sdk.personal_center.instance.GetValue("function_set/information/show_tradeCondition_line_candle");
            }
            // Only the exact string "true" counts as checked, matching the click's test.
            IsChecked = is_show == "true";
        }

        private void SetItemTradeConditionVisable(string resourceName)
        {
            // The header resource is bound only when the item is visible.
            if (security.Market.IsOneOfShanghaiShenzhenStockA() ||
                security.Market.IsOneOfFund() || security.Market.IsOneofBonds())
            {
                Visibility = Visibility.Visible;
                SetResourceReference(HeaderProperty, resourceName);
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
