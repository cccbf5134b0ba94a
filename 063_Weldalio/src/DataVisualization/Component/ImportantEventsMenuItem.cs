/*
 * Adds a context-menu toggle for the important-events overlay, and shows it only for Shanghai and
 * Shenzhen A-shares and ShanghaiRisk on the trend period. Both the check mark and what is shown
 * come from the personal_center key function_set/information/important_event, stored as the string
 * "true" or "false". Opening the menu loads that key into isshow and the check mark. A click flips
 * isshow, saves it and runs ShowImportantEvents with the new value. After host settings are
 * applied, on_applied rereads the key and runs the same command, so the chart follows changes made
 * elsewhere.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 重大事件菜单，会根据标的物类型来显隐
    /// </summary>
    public class ImportantEventsMenuItem : MenuItem, IMenuItem
    {
        Security _security = Security.BadSecurity;
        public Security security { get { return _security; } set { _security = value; } }
        private string _HeaderTextKey = "Charting.ImportantThing";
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
        /// Cached copy of the setting that the click handler toggles from, so it must first be
        /// loaded by menu opening or on_applied to match the stored value.
        /// </summary>
        bool isshow;
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) && period == Periods.trend)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                // Collapsed takes the item out of layout, so the menu leaves no gap for other
                // markets or periods.
                Visibility = Visibility.Collapsed;
            }
            this.security = security;
            isshow = personal_center.instance.GetValue("function_set/information/important_event") == "true";
            this.IsChecked = isshow;
        }
        public ImportantEventsMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += ImportantEventsMenuItem_Click;
            // Each constructed item subscribes, so with two items the command runs twice for every
            // settings change.
            ModuleHost.SettingsApplied += new SettingsAppliedHandler(on_applied);
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void on_applied()
        {
            isshow = personal_center.instance.GetValue("function_set/information/important_event") == "true";
            ConsoleCommands.ShowImportantEvents.command.Execute(isshow, Application.Current.MainWindow);
        }

        private void ImportantEventsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25204, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "工具", "重大事项");
            isshow = !isshow;
            // Stored lowercase so it matches the "true" comparison used when reading: true becomes
            // "True", then "true".
            personal_center.instance.SetValue("function_set/information/important_event", isshow.ToString().ToLower(), true);
            ConsoleCommands.ShowImportantEvents.command.Execute(isshow, Application.Current.MainWindow);
        }
    }
}
