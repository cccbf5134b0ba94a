/*
 * Shows a Hong Kong trade-mark menu entry only on the trend period, when the HKModifyTradeMark
 * config switch is on and the security is in a Hong Kong market; when shown, it passes the
 * menu-opening notification on to child items that implement IMenuItem.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 港股通-修正成交标记
    /// </summary>
    public class HongKongTrendTradeMarkMenuItem : MenuItem, IMenuItem
    {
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

        private string _headerTextKey = "Charting.TradeMark";     // 菜单所解析到的字典资源的key值
        public HongKongTrendTradeMarkMenuItem()
        {
            HeaderTextKey = _headerTextKey;
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // If any condition fails, the item collapses and returns early, so its children get no
            // notification.
            if (period != Periods.trend || !Helpers.GetSpecialConfig(Functions.HKModifyTradeMark, true)
                || security == null || !security.Market.IsOneOfHongkong())
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                Visibility = Visibility.Visible;
                // The header is bound by resource key each time the menu opens with the item
                // visible.
                SetResourceReference(HeaderProperty, HeaderTextKey);
            }

            foreach (var item in Items)
            {
                if (item is IMenuItem iMenuItem)
                {
                    iMenuItem.OnNotifyContextMenuOpening(security, period);
                }
            }
        }
    }
}
