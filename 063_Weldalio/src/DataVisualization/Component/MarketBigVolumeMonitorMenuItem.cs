/*
 * Opens a separate window showing the market-wide trade analysis widget. Each click builds a new
 * WeldalioWindow owned by the main window. The window is 807 by 540, centred on its owner,
 * closable with Escape and has no maximise button, and it is shown non-modally. The title is set
 * once the window has loaded, and the content is cleared when it unloads. The entry is visible
 * only on the trend period.
 */
using System;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;
using System.Windows.Controls;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class MarketBigVolumeMonitorMenuItem : MenuItem, IMenuItem
    {
        public Security security { get; set; } = Security.BadSecurity;
        private string _HeaderTextKey = "Charting.FullMarketMonitoring";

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
        public MarketBigVolumeMonitorMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += new RoutedEventHandler(MarketBigVolumeMonitorMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void MarketBigVolumeMonitorMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioWindow module_window = new WeldalioWindow(true, true);
            // A fresh widget and window are created on every click, so several of these windows
            // can be open at once.
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.AllMarketTradeAnlysis);
            module_window.Content = widget;
            module_window.Width = 807.0;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            module_window.Focus();
            module_window.Height = 540;
            module_window.Owner = Application.Current.MainWindow;
            module_window.EnableEscapeQuit();
            module_window.HideMaxBtn();
            // The title resource, title content and caption margin are applied in the Loaded
            // handler rather than before Show.
            module_window.Loaded += delegate (object sender1, RoutedEventArgs e1)
            {
                module_window.SetResourceReference(WeldalioWindow.TitleProperty, "Charting.FullMarketMonitoring");
                module_window.SetTitleContentByKey("Charting.FullMarketMonitoring");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            //关闭窗体时清空Content
            module_window.Unloaded += delegate (object s1, RoutedEventArgs e1)
            {
                // Clearing Content detaches the widget from the closed window.
                module_window.Content = null;
            };
            module_window.Show();
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            Visibility = period.Equals(Periods.trend) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
