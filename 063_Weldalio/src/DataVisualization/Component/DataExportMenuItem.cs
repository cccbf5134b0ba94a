/*
 * Offers data export from the chart context menu. OnNotifyContextMenuOpening records the security
 * and period and decides visibility. Callers using the candle-data interface fill SecurityName,
 * the first and last K-line and the rights option. On click, an empty SecurityName runs the
 * generic export command. A filled one bundles all these values into CandleDataEventArgs for the
 * open-export command, so they must be set before the click for that path.
 */
using System;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.DataVisualization.Component
{
    public class DataExportMenuItem : MenuItem, IMenuItem, ISecuritySettable, ICandleDataSettable
    {
        public Security Security { get; set; } = Security.BadSecurity;
        private string _headerTextKey = "Charting.DataExport";
        public Period KLinePeriod { get; set; }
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
        public string SecurityName { get; set; }
        public DateTime FirstKLine { get; set; }
        public DateTime LastKLine { get; set; }
        public RightArgs RightOpt { get; set; }

        public DataExportMenuItem()
        {
            HeaderTextKey = _headerTextKey;
            // The widget is created at construction time, and its return value is not kept.
            ModuleHost.CreateWidget(WidgetKeys.DataExport);
            Click += new RoutedEventHandler(DataExportMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void DataExportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Null and empty names both take the generic path, where the range and rights values
            // are not used.
            if (string.IsNullOrEmpty(SecurityName))
            {
                ConsoleCommands.DataExportCommand.Execute(true, Application.Current.MainWindow);
            }
            else
            {
                var args = new CandleDataEventArgs { Security = Security, KLinePeriod = KLinePeriod, RightOpt = RightOpt, FirstKLine = FirstKLine, LastKLine = LastKLine, SecurityName = SecurityName };
                ConsoleCommands.OpenDataExportCommand.Execute(args, Application.Current.MainWindow);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            Security = security;
            KLinePeriod = period;
            // The rule matches the candle report entry: the entry is hidden for the trend period
            // or when CanShowKLineReportExport is false for the security.
            Visibility = period != Periods.trend && security.CanShowKLineReportExport()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
        }
    }
}
