/*
 * Toggles the average-price line on the trend chart. Opening the menu copies
 * TrendConfig.AverageLine.IsEnabled into the check mark. It shows the entry only on the trend
 * period for Shanghai/Shenzhen A shares, bonds or funds. A click flips the config flag, publishes
 * TrendAverageLineReplotEvent so subscribers redraw, and records a tracking action.
 */
using System;
using System.Windows;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.Config;
using Weldalio.Core;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class MALineMenuItem : MenuItem, IMenuItem
    {
        public Security security { get; set; } = Security.BadSecurity;
        private Period _period;
        private string _HeaderTextKey = "Charting.MALine";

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

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            this._period = period;
            IsChecked = TrendConfig.AverageLine.IsEnabled;

            // Any other period, or a trend chart of another market, falls through to the collapsed
            // state below.
            if (period.Equals(Periods.trend))
            {
                if (security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneofBonds() || security.Market.IsOneOfFund())
                {
                    Visibility = Visibility.Visible;
                    return;
                }
            }

            Visibility = Visibility.Collapsed;
        }

        public MALineMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += new RoutedEventHandler(CandleInfoMineMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }
        private void CandleInfoMineMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The config flag holds the state; IsChecked is only refreshed at the next menu
            // opening.
            TrendConfig.AverageLine.IsEnabled = !TrendConfig.AverageLine.IsEnabled;
            AggregatorInstance.EventAggregator.Publisher(new TrendAverageLineReplotEvent());
            WeldalioBratenor.Current.SendActionNew(25121, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "均价线" });
        }
    }
}
