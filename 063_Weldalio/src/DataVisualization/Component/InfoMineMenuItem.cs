/*
 * Toggles the info-mine markers through the personal_center key
 * "function_set/information/show_informine_trend". Opening the menu reads the key into HasChecked
 * and the check mark. It shows the entry only for Shanghai/Shenzhen A shares, the Shanghai and
 * Shenzhen index markets and USTM. A click flips HasChecked, saves it, runs InfoMineCommand with
 * it and records a tracking action. When settings are applied, on_applied rereads the key and
 * reruns the command, so the display follows the saved value.
 */
using System;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class InfoMineMenuItem : MenuItem, IMenuItem
    {
        public Security security { get; set; } = Security.BadSecurity;
        private Period _period;
        private string _HeaderTextKey = "Charting.InfoMine";
        private bool HasChecked;
        /// <summary>
        /// The field is static, so the settings hook is attached once for the whole process rather
        /// than once per menu item.
        /// </summary>
        private static bool _appliedHooked;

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
            this.HasChecked = personal_center.instance.GetValue("function_set/information/show_informine_trend") == "true";
            IsChecked = HasChecked;

            if (security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market == Markets.ShanghaiIndex || security.Market == Markets.ShenzhenIndex || security.Market == Markets.USTM)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

        }

        public InfoMineMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += new RoutedEventHandler(CandleInfoMineMenuItem_Click);
            // Only the first instance created registers its on_applied handler. Later instances
            // rely on that one, which the ModuleHost event keeps referenced.
            if (!_appliedHooked)
            {
                _appliedHooked = true;
                ModuleHost.SettingsApplied += new SettingsAppliedHandler(on_applied);
            }
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        void on_applied()
        {
            HasChecked = personal_center.instance.GetValue("function_set/information/show_informine_trend") == "true";
            ConsoleCommands.InfoMineCommand.Execute(HasChecked, Application.Current.MainWindow);
        }
        private void CandleInfoMineMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The toggle starts from the value loaded at menu opening, so a setting changed
            // elsewhere since the last opening is taken into account.
            HasChecked = !HasChecked;
            personal_center.instance.SetValue("function_set/information/show_informine_trend", HasChecked.ToString().ToLower(), true);
            ConsoleCommands.InfoMineCommand.Execute(HasChecked, Application.Current.MainWindow);
            WeldalioBratenor.Current.SendActionNew(25204, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "工具", "信息地雷" });
        }
    }
}
