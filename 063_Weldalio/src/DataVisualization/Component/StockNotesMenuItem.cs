/*
 * Opens a sticky-note window for the current security. Opening the menu only stores the security
 * and period, so this code never hides the entry. A click passes the security and the header key
 * to WeldalioMarkHelper.ShowStickyWindow with the main window, then records a tracking action.
 */
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class StockNotesMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Common.Module.MyNotes";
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

        private Period period { get; set; }

        public StockNotesMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += new RoutedEventHandler(StockNotesMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void StockNotesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Without a valid security, neither the window nor the tracking action is produced.
            if (Security.IsNullOrBad(security)) return;
            WeldalioMarkHelper.ShowStickyWindow(security, HeaderTextKey, Application.Current.MainWindow);
            // Any period other than trend is reported with the K-line label.
            WeldalioBratenor.Current.SendActionNew(25217, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", period == Periods.trend ? "分时" : "K线", "右键菜单", "股市便签");
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.period = period;
            this.security = security;
        }
    }
}
