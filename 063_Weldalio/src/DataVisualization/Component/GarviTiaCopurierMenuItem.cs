/*
 * Toggles the courier panel on the trend chart. The on/off state lives in the personal_center key
 * "function_set/information/show_garvitia_courier" as "true" or "false". Each menu opening reloads
 * it into isShow and the check mark. A click flips isShow, records a tracking action, saves the
 * new value and runs the show command with it. The entry appears only on the trend period for
 * Shanghai/Shenzhen A shares or the USTM market.
 */
using System;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using System.Windows.Controls;
namespace Weldalio.DataVisualization.Component
{
    public class GarviTiaCopurierMenuItem : MenuItem, IMenuItem
    {
        public Security Security { get; set; } = Security.BadSecurity;
        private string _headerTextKey = "Charting.GarviTiaCourier";
        /// <summary>
        /// This caches the saved setting and is refreshed at every menu opening, so a value changed
        /// elsewhere is picked up before the next click.
        /// </summary>
        private bool isShow = false;

        public GarviTiaCopurierMenuItem()
        {
            HeaderTextKey = _headerTextKey;
            Click += new RoutedEventHandler(GarviTiaCopurierMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void GarviTiaCopurierMenuItem_Click(object sender, RoutedEventArgs e)
        {
            isShow = !isShow;
            // Picks the suffix of the tracking label from the new state.
            string IsOpen = isShow ? "打开" : "关闭";
            WeldalioBratenor.Current.SendActionNew(24871, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "同花顺速递", "h_同花顺速递_" + IsOpen });
            // The lower-cased bool matches the "true" comparison used when the value is read back.
            personal_center.instance.SetValue("function_set/information/show_garvitia_courier", isShow.ToString().ToLower(),true);
            ConsoleCommands.ShowGarviTiaCourierCommand.Execute(isShow, Application.Current.MainWindow);
        }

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

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            Visibility = ((security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOf(Markets.USTM))
                            && period == Periods.trend)
                         ? Visibility.Visible
                         : Visibility.Collapsed;
            Security = security;
            isShow = personal_center.instance.GetValue("function_set/information/show_garvitia_courier") == "true";
            IsChecked = isShow;

        }
    }
}
