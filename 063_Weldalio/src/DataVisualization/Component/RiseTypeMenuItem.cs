/*
 * Adds a context-menu item with two sub-items that choose how option rise percentage is
 * calculated: from the previous settlement price or from the previous close. Choosing one stores
 * "pre_settle" or "pre_close" under function_set/information/rise_type and copies it to
 * candle_cap.show_rise_type. It then runs RiseTypeChangeCommand and sends a 25023 action carrying
 * the chosen label. The check marks are rebuilt from the stored setting whenever the item's
 * visibility changes. Its IChartFunction methods are empty or return empty results, so it acts
 * only through its menu and the data-provider properties read when the menu opens.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class RiseTypeMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        private string _HeaderTextKey = "Charting.AddToFavourite";
        private Security _security = Security.BadSecurity;
        private MenuItem preSettleItem = null;
        private MenuItem preCloseItem = null;

        public ComponentType componentType { get { return ComponentType.RiseTypeMenu; } }
        public bool IsNeedReverseNotify { get; set; }
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IGetContainer Containers { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        /// <summary>
        /// The explicit add and remove accessors do nothing, so handlers attached through the
        /// interface are never stored or called.
        /// </summary>
        event ChartNotifyHostEventHandler IChartFunction.NotifyHostEvent { add { } remove { } }

        public RiseTypeMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Header = "涨跌幅计算方式";
            preSettleItem = new MenuItem { Header = "以结算价计算" };
            preCloseItem = new MenuItem { Header = "以收盘价计算" };
            Items.Add(preSettleItem);
            Items.Add(preCloseItem);
            preSettleItem.Click += PreSettleItem_Click;
            preCloseItem.Click += PreCloseItem_Click;
            IsVisibleChanged += RiseTypeMenuItem_IsVisibleChanged;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void PreCloseItem_Click(object sender, RoutedEventArgs e)
        {
            var rise_type = "pre_close";
            // ToLower leaves the constant unchanged, and the value matches the string compared in
            // RiseTypeMenuItem_IsVisibleChanged.
            personal_center.instance.SetValue("function_set/information/rise_type", rise_type.ToLower(), true);
            // Set together with the saved setting so the candle code already holds the new choice
            // when RiseTypeChangeCommand runs on the next line.
            candle_cap.show_rise_type = rise_type;
            ConsoleCommands.RiseTypeChangeCommand.command.Execute(null, Application.Current.MainWindow);
            WeldalioBratenor.Current.SendActionExactPage(25023, PageNames.QuotationPage, 0, 0, 0, "以收盘价计算", "右键");
        }

        private void PreSettleItem_Click(object sender, RoutedEventArgs e)
        {
            var rise_type = "pre_settle";
            personal_center.instance.SetValue("function_set/information/rise_type", rise_type.ToLower(), true);
            candle_cap.show_rise_type = rise_type;
            ConsoleCommands.RiseTypeChangeCommand.command.Execute(null, Application.Current.MainWindow);
            WeldalioBratenor.Current.SendActionExactPage(25023, PageNames.QuotationPage, 0, 0, 0, "以结算价计算", "右键");
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
        }

        public List<Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<Core.QuoteField>();
        }
        public void RegistComponent() { }
        public void RemoveComponent() { }

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }
        public Security security { get { return _security; } set { _security = value; } }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // Shown only for option markets when a trend provider is attached or the candle
            // provider is on the day period. For example, an option on a weekly candle chart with
            // no trend provider hides the item. The security argument is not stored here.
            if ((trendDataCollection != null || (candleDataCollection != null && candleDataCollection.KlinePeriod == Periods.day)) &&
                    security.Market.IsOption())
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the item's space in the menu, unlike Collapsed.
                Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Empty by default, so no chart events are requested.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>();

        private void RiseTypeMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears both check marks first, so a missing or unknown stored value leaves neither
            // sub-item checked.
            foreach (MenuItem item in Items)
                item.IsChecked = false;
            var rise_type = personal_center.instance.GetValue("function_set/information/rise_type");
            if (rise_type == "pre_settle")
            {
                preSettleItem.IsChecked = true;
            }
            else if (rise_type == "pre_close")
            {
                preCloseItem.IsChecked = true;
            }
        }

    }
}
