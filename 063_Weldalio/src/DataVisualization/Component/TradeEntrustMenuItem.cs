/*
 * TradeLineItem subclass that toggles entrust lines, with state kept in
 * TradeConfing.TrendEndalriVo.IsEnabled rather than personal_center. IsHongKongOnly narrows, and
 * IsSupportHongKong widens, the set of markets that show the item. A click toggles the state only
 * on the trend period, publishes EntrustReplotEvent with Price -1, and calls TradeLineClick with
 * the new state.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 委托线 菜单项
    /// </summary>
    public class TradeEntrustMenuItem : TradeLineItem
    {
        public bool IsSupportHongKong { get; set; }
        public bool IsHongKongOnly { get; set; }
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
            // The check mark follows TrendEndalriVo.IsEnabled whatever the period.
            IsChecked = Interface.TradeConfing.TrendEndalriVo.IsEnabled;
        }

        /// <summary>
        /// 显示和设置交易条件线的可见性
        /// </summary>
        private void SetItemTradeConditionVisable(string resourceName)
        {
            // IsHongKongOnly is tested first, so any non-Hong-Kong security collapses regardless
            // of the other tests. With IsHongKongOnly set but IsSupportHongKong clear, a Hong Kong
            // security falls to the else branch unless another market test matches.
            if (IsHongKongOnly
                && !security.Market.IsOneOfHongkong())
            {
                Visibility = Visibility.Collapsed;
            }
            else if (security.Market.IsOneOfShanghaiShenzhenStockA() ||
                security.Market.IsOneOfFund() ||
                security.Market.IsOneofBonds() ||
                security.Market.IsOneOf(Markets.USTM) ||
                IsSupportHongKong && security.Market.IsOneOfHongkong())
            {
                Visibility = Visibility.Visible;
                SetResourceReference(HeaderProperty, resourceName);
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }
        public string OtherTextKey { get; set; } = "Charting.TradeEntrustNotLogined";
        public Security security { get; set; } = Security.BadSecurity;

        public TradeEntrustMenuItem()
        {
            _headerTextKey = "Charting.TradeEntrust";
            // menuType selects the entrust texts in TradeLineClick; it is set before
            // HeaderTextKey.
            menuType = TradeMenuType.TradeEntrustMenu;
            HeaderTextKey = _headerTextKey;
            Click += TradeEntrustMenuItem_Click;
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void TradeEntrustMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Stays false outside the trend period, where nothing is toggled, so TradeLineClick
            // shows no prompt there.
            bool is_show = false;
            WeldalioBratenor.Current.SendActionNew(25214, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "右键菜单", "交易分时标记", "分时委托线" });
            #region 设置交易线配置

            if (period == Periods.trend)
            {
                Interface.TradeConfing.TrendEndalriVo.IsEnabled = !Interface.TradeConfing.TrendEndalriVo.IsEnabled;
                if(Interface.TradeConfing.TrendEndalriVo.IsEnabled)
                    is_show = true;
                else
                    is_show = false;
            }
       
            #endregion
            OnTradeTradeEndalriVoClick(is_show);
        }
        private void OnTradeTradeEndalriVoClick(bool is_show)
        {
            // Published on every click, before any login prompt.
            AggregatorInstance.EventAggregator.Publisher(new EntrustReplotEvent() { Price = -1 });
            TradeLineClick(is_show);
        }

    }
    
}
