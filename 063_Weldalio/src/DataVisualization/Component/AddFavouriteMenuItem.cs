/*
 * Context-menu item that adds the right-clicked security to the self-selected list, and is shown
 * only when that list does not already hold it. OnNotifyContextMenuOpening stores security and
 * period and sets visibility. The click handler uses both: it skips null or bad securities, then
 * logs the action and calls SelfStockHelper.AddSecurity.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;

using Weldalio.Sdk;
using Weldalio.Sdk.SelfStockExtention;
using Weldalio.DataVisualization.Interface;


using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.DataVisualization.Component
{
    public class AddFavouriteMenuItem : MenuItem , IMenuItem 
    {
        private string _HeaderTextKey = "Charting.AddToFavourite";
        public Security security { get; set; } = Security.BadSecurity;
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }
        /// <summary>
        /// Kept from the last opening so the click can label the action as 分时 for trend, or as K线
        /// otherwise.
        /// </summary>
        private Period period { get; set; }
        public AddFavouriteMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            this.Click += AddFavouriteMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }
        private void AddFavouriteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Also stops the click when no opening has replaced the BadSecurity default.
            if (Security.IsNullOrBad(security))
                return;
            WeldalioBratenor.Current.SendActionNew(25211, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", (period == Periods.trend) ? "分时" : "K线", "右键菜单", "添加自选" });
            SelfStockHelper.AddSecurity(security);
        }
        public void OnNotifyContextMenuOpening(Security security, Core.Period period)
        {
            this.period = period;
            this.security = security;
            Visibility = (NewProtocol.SelfStock.Contains(security)) ?
                          Visibility.Collapsed : Visibility.Visible;
            return;
        }
    }
}
