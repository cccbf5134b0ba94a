/*
 * A context-menu item that switches the abnormal-fluctuation marks on candle charts on or off. The
 * on/off state lives in the shared KXYDStateInstance singleton rather than in the item. Menu
 * opening sets visibility and enablement from the market and period, then copies the shared state
 * into IsChecked. A user click reports the action and toggles the state, while
 * ClickKxydItem(period, security) lets other callers toggle it behind the same market and period
 * check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class KXYDMenuItem : MenuItem, IMenuItem
    {
        #region fields

        private string _HeaderTextKey = "Charting.KLineAbnormalFluctuation";

        #endregion

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        /// <summary>
        /// Chooses between the tool label and the right-click menu label in the click report.
        /// </summary>
        public bool isTool { set; get; }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // Net result after the checks below: the item is visible only for Shanghai/Shenzhen A
            // shares or the four listed index markets, and never on the trend period, because the
            // trend check collapses it afterwards.
            if (security.Market.IsOneOfShanghaiShenzhenStockA() ||
                security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.JalsavanTreeIndustry, Markets.ShenzhenIndex,
                    Markets.JalsavanIndex) && !period.Equals(Periods.trend))
            {
                Visibility = Visibility.Visible;
                IsEnabled = true;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

            if (period.Key == Periods.trend.Key)
            {
                Visibility = Visibility.Collapsed;
            }

            // Every period except day disables the item; a week chart, for example, shows it
            // greyed.
            if (period.Key != Periods.day.Key)
            {
                this.IsEnabled = false;
                this.IsChecked = false;
            }

            IsChecked = KXYDStateInstance.Instance().HasChecked;
        }

        public KXYDMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += KXYDMenuItem_Checked;
            this.SetResourceReference(MenuItem.StyleProperty, typeof(MenuItem));
        }

        private void KXYDMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25207,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", isTool ? "工具" : "右键菜单", "K线异动");
            ClickKxydItem();
        }

        /// <summary>
        /// Toggles only when the market is an A share or one of the listed indexes and the period
        /// is not trend; otherwise it does nothing and sends no report.
        /// </summary>
        public void ClickKxydItem(Period period, Security security)
        {
            if ((security.Market.IsOneOfShanghaiShenzhenStockA() ||
                security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.JalsavanTreeIndustry, Markets.ShenzhenIndex,
                    Markets.JalsavanIndex)) && period.Key != Periods.trend.Key)
            {
                ClickKxydItem();
            }
        }

        private void ClickKxydItem()
        {
            // Flips the shared state first and then passes the new value as the command parameter,
            // so the command always receives the state after the toggle.
            KXYDStateInstance.Instance().HasChecked = !KXYDStateInstance.Instance().HasChecked;
            ((RoutedCommand)ConsoleCommands.KXYDCommand.command).Execute(KXYDStateInstance.Instance().HasChecked,
                Application.Current.MainWindow);
        }
    }
}
