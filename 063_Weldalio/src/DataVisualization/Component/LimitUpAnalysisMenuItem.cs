/*
 * Adds a context-menu toggle for the limit-up analysis overlay, and shows it only for Shanghai and
 * Shenzhen A-shares and ShanghaiRisk on the trend period. Its state lives in the personal_center
 * key function_set/information/limit_analysis as "true" or "false". Opening the menu loads that
 * key into isshow and the check mark. A click inverts isshow, saves it and runs ShowLimitAnalysis
 * with the new value. When host settings are applied, on_applied rereads the key and reruns the
 * command.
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
    /// 涨停分析菜单，会根据标的物类型来显隐
    /// </summary>
    public class LimitUpAnalysisMenuItem : MenuItem, IMenuItem
    {
        Security _security = Security.BadSecurity;
        public Security security { get { return _security; } set { _security = value; } }

        private string _HeaderTextKey = "Charting.FluctuationAnalysis";
        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        bool isshow;
        /// <summary>
        /// Static, so it is shared by all instances: only the first constructed item subscribes to
        /// SettingsApplied, and the command runs once per settings change however many items exist.
        /// </summary>
        private static bool _appliedHooked;
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) && period == Periods.trend)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the item's layout space, unlike Collapsed, so the menu shows a
                // blank slot where the item would be.
                Visibility = Visibility.Hidden;
            }
            this.security = security;
           
            // Refreshes the cached flag on every opening, so the next click toggles from the
            // stored value and not a stale one.
            isshow = personal_center.instance.GetValue("function_set/information/limit_analysis") == "true";
            this.IsChecked = isshow;
        }
        public LimitUpAnalysisMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += LimitUpAnalysisMenuItem_Click;

            if (!_appliedHooked)
            {
                _appliedHooked = true;
                ModuleHost.SettingsApplied += new SettingsAppliedHandler(on_applied);
            }
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void on_applied()
        {
            isshow = personal_center.instance.GetValue("function_set/information/limit_analysis") == "true";
            ConsoleCommands.ShowLimitAnalysis.command.Execute(isshow, Application.Current.MainWindow);
        }

        private void LimitUpAnalysisMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25204, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "工具", "涨停分析");
            // Toggles from the value loaded at opening. For example, a stored "false" gives isshow
            // false, the click makes it true, and "true" is saved and passed to the command.
            isshow = !isshow;
            personal_center.instance.SetValue("function_set/information/limit_analysis", isshow.ToString().ToLower(), true);
            ConsoleCommands.ShowLimitAnalysis.command.Execute(isshow, Application.Current.MainWindow);
        }
    }
 }
