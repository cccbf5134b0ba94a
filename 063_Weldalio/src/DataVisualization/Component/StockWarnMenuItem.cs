/*
 * Opens the stock warning window for the current security. The security and period are private and
 * are set only by OnNotifyContextMenuOpening. Each click creates a new StockWarnWindow, gives it
 * that security, sets SelectedIndex to 0 and shows it non-modally, then records a tracking action.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.StockWarn;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class StockWarnMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Common.StockWarning";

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
        /// The security stays at the BadSecurity default until the menu has opened once.
        /// </summary>
        private Security security { get; set; } = Security.BadSecurity;

        private Period Period { get; set; }

        public StockWarnMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            SetResourceReference(StyleProperty, typeof(MenuItem));
            Click += StockWarnMenuItem_Click;
        }

        private void StockWarnMenuItem_Click(object sender, RoutedEventArgs e)
        {
            StockWarnWindow stockWarnWindow = new StockWarnWindow();
            stockWarnWindow.Security = security;
            stockWarnWindow.SelectedIndex = 0;
            stockWarnWindow.Show();
            // The label uses the trend text only for the trend period, and every other period is
            // reported as K-line.
            WeldalioBratenor.Current.SendActionNew(25219, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", Period == Periods.trend ? "分时" : "K线", "右键菜单", "股票预警");
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.Period = period;
            this.security = security;
        }
    }
}
