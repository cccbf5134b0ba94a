/*
 * Toggles the trade position cost line, separately for trend and candle charts, building on
 * TradeLineItem. Opening the menu stores the security and period and sets the header to a
 * logged-in or not-logged-in text. It also sets visibility by market and copies the matching
 * TradeConfing flag into the check mark. A click records a tracking action, flips the flag for the
 * current period, publishes PositionLineReplotEvent and passes the new state to TradeLineClick.
 */
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Core;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class PositionMenuItem : TradeLineItem
    {
        public string OtherTextKey { get; set; } = "Charting.PositionLineNotLogined";
        public Security security { get; set; } = Security.BadSecurity;

        public PositionMenuItem()
        {
            // The base key is set before HeaderTextKey is assigned, so the setter applies the
            // position-line header.
            _headerTextKey = "Charting.PositionLine";
            menuType = TradeMenuType.PositionMenu;
            HeaderTextKey = _headerTextKey;
            Click += new RoutedEventHandler(PositionMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        public override void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            this.period = period;
            // When not logged in, the entry stays visible for supported markets but shows the
            // OtherTextKey header.
            if (trader_instance.instance.is_loging)
            {
                SetItemPositionVisable(_headerTextKey);
            }
            else
            {
                SetItemPositionVisable(OtherTextKey);
            }
            // Trend charts use TrendPositionLine, and every other period shares
            // CandlePositionLine.
            IsChecked = period == Periods.trend ? TradeConfing.TrendPositionLine.IsEnabled : TradeConfing.CandlePositionLine.IsEnabled;

        }

        /// <summary>
        /// 处理点击事件中的相关埋点代码
        /// </summary>
        private void PositionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // is_show ends up equal to the flag's new value. For example, a disabled trend line
            // becomes enabled and is_show is true.
            bool is_show = false;
            WeldalioBratenor.Current.SendActionNew(25214, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", period == Periods.trend ? "分时" : "K线", "右键菜单", period == Periods.trend ? "交易分时标记" : "交易K线标记", period == Periods.trend ? "分时持仓成本线" : "K线持仓成本线");
            if (period == Periods.trend)
            {
                TradeConfing.TrendPositionLine.IsEnabled = !TradeConfing.TrendPositionLine.IsEnabled;
                if (TradeConfing.TrendPositionLine.IsEnabled)
                {
                    is_show = true;
                }
            }
            else
            {
                TradeConfing.CandlePositionLine.IsEnabled = !TradeConfing.CandlePositionLine.IsEnabled;
                if (TradeConfing.CandlePositionLine.IsEnabled)
                {
                    is_show = true;
                }
            }
            OnPositionLineClick(is_show);
        }

        /// <summary>
        /// 分发持仓成本线事件
        /// </summary>
        private void OnPositionLineClick(bool is_show)
        {
            AggregatorInstance.EventAggregator.Publisher(new PositionLineReplotEvent());
            TradeLineClick(is_show);
        }

        private void SetItemPositionVisable(string resourceName)
        {
            // Supported markets are Shanghai/Shenzhen A shares, funds, bonds, Hong Kong and those
            // matched by IsOneOfNewThreeOrBeiJing. Any other market collapses the entry and leaves
            // the header unchanged.
            if (security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOfFund() || security.Market.IsOneofBonds() || security.Market.IsOneOfHongkong() || security.Market.IsOneOfNewThreeOrBeiJing())
            {
                Visibility = Visibility.Visible;
                this.SetResourceReference(HeaderProperty, resourceName);
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
