/*
 * Shows a context-menu entry that opens the candle report. OnNotifyContextMenuOpening stores the
 * security and hides the entry for the trend period or when the security cannot show the report. A
 * click records a tracking action and runs the show-report command against the main window.
 */
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class CandleReportMenuItem : MenuItem, IMenuItem
    {
        public Security Security { get; set; } = Security.BadSecurity;
        private string _headerTextKey = "Charting.CandleReport";

        /// <summary>
        /// Setting the key also refreshes the displayed header through set_header_text, so the
        /// header always follows the key.
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _headerTextKey;
            }
            set
            {
                _headerTextKey = value;
                this.set_header_text(value);
            }
        }

        public CandleReportMenuItem()
        {
            // Assigning the field's default through the property runs the setter, which applies
            // the initial header.
            HeaderTextKey = _headerTextKey;
            Click += new RoutedEventHandler(CandleReportMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void CandleReportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(24908, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "k线", "工具", "K线报表", "打开");
            ConsoleCommands.ShowCandleReportCommand.Execute(true, Application.Current.MainWindow);
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            Security = security;
            // The entry is visible only when both hold: the period is not trend and
            // CanShowKLineReportExport is true.
            Visibility = period != Periods.trend && security.CanShowKLineReportExport()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
        }
    }
}
