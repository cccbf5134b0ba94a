/*
 * Supplies a grid context-menu item for arbitrage orders, shown only when arbitrage trading is
 * enabled, that opens the order window for the first security selected when the menu last opened.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk.DiyArbitrage;
using Weldalio.CompositeControl.DiyArbitrage;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;


namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    /// <summary>
    /// 套利交易主界面右键菜单
    /// </summary>
    public class TradeDiyArbitrageMenu : MenuItem, IPaintGridMenuItem
    {
        /// <summary>
        /// Null until a non-empty selection arrives; a later empty selection leaves the previous
        /// value in place.
        /// </summary>
        private Security _security;
        private string _headerTextKey = "LeftListWidget.Order";

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set
            {
                _headerTextKey = value;
                this.SetHeaderText(value);
            }
        }

        public TradeDiyArbitrageMenu()
        {
            HeaderTextKey = _headerTextKey;
            this.Click += this.TradeDiyArbitrageMenu_Click;
        }

        private void TradeDiyArbitrageMenu_Click(object sender, RoutedEventArgs e)
        {
            DiyArbitrageWindowManager.ShowArbitrageOrderWindow(_security);
        }

        public async void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Weldalio.Core.Block block)
        {
            // Visibility is set only after the enablement check completes, and the selection is
            // recorded only when trading is enabled.
            if (!await DiyArbitrageHelper.IsArbitrageTradeEnable())
            {
                this.Visibility = Visibility.Collapsed;
                return;
            }

            this.Visibility = Visibility.Visible;
            if (selectedSecurities == null || !selectedSecurities.Any())
                return;
            
            var firstSecurity = selectedSecurities.First();
            _security = firstSecurity;
        }
    }
}
