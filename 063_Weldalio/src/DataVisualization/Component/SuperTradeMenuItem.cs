/*
 * Menu entry that opens the super-trade view for the last day of the security captured when the
 * menu opened; it is visible only on the trend period and when FutureHelper.IsSupportSuperTrade
 * accepts the security.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 超级盘口
    /// </summary>
    public class SuperTradeMenuItem : MenuItem, IMenuItem
    {
        /// <summary>
        /// Picks the fourth element of the action path: "工具" when true, "右键菜单" otherwise.
        /// </summary>
        public bool isTool { get; set; }
        /// <summary>
        /// 标题文字
        /// </summary>
        private string _HeaderTextKey = "Common.SuperHandicap";

        /// <summary>
        /// 标题文字的key值，ProductImplementer下的资源KEY，这个KEY指定的内容放到菜单中，在菜单中自动更新语言
        /// </summary>
        public string HeaderTextKey
        {
            get => _HeaderTextKey;
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public Security security { get; set; } = Security.BadSecurity;

        public SuperTradeMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
     
            Click += BTSShowMenuItem_Click;
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void BTSShowMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25208, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", isTool ? "工具" : "右键菜单", "超级盘口" });
            // Passes the security stored by the last menu opening; it is BadSecurity if the menu
            // never opened.
            Singleton<SuperTradeManager>.GetInstance().ShowSuperTradeLastDay(security);
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            var isSupport = FutureHelper.IsSupportSuperTrade(security);
            // Both tests must hold; any non-trend period collapses the item.
            Visibility = isSupport && period.Equals(Periods.trend) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
