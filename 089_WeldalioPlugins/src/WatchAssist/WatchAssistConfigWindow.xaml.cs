/*
 * Builds a tabbed settings dialog with one tab per configured watch-assist item, plus a trailing
 * tab whose header is a button that opens a voice play-setting dialog. Commit writes the pending
 * plate edits held in WatchAssistPlateEdit.config to a per-account file as JSON, clears them, and
 * then saves the plugin's static config through the user-config singleton before closing the host
 * window. Cancel discards the pending plate edits. Restore reloads a fresh user config into the
 * plugin's static field and rebuilds the tabs. A DownShiftEvent also rebuilds the tabs, and
 * closing the host window publishes BlockCommonSettingEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Newtonsoft.Json;
using System.IO;
using System.Text;

namespace Weldalio.Plugins.WatchAssist
{
    /// <summary>
    /// WatchAssistConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WatchAssistConfigWindow
    {
      
        /// <summary>
        /// index is applied after the tabs are built, so it counts the item tabs first, followed by
        /// the trailing button tab.
        /// </summary>
        public WatchAssistConfigWindow(WatchAssistsConfig _watchAssistsConfig , int index)
        {
            this.InitializeComponent();

            this.RestoreButton.Content = Languages.GetCurrentLanguageText("恢复默认");
            this.CancelButton.Content = Languages.GetCurrentLanguageText("取消");
            this.CommitButton.Content = Languages.GetCurrentLanguageText("确定");
            AggregatorInstance.EventAggregator.Subscribe<DownShiftEvent>(this.DownShiftRebuild, ThreadOption.UIThread);
            ReLoadTabItems(_watchAssistsConfig);
            this.WatchAssist.SelectedIndex = index;
            this.Loaded += WatchAssistConfigWindow_Loaded;
        }

        private void WatchAssistConfigWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking keeps the Closed subscription from being added again if Loaded fires a
            // second time.
            this.Loaded -= WatchAssistConfigWindow_Loaded;

            // The hook is attached here and not in the constructor because GetWindow returns null
            // until the control sits inside a window's tree.
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.Closed += OnWindowClosed;
            }
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.Closed -= OnWindowClosed;
            }

            // The null-conditional call skips publishing when no aggregator instance exists.
            AggregatorInstance.EventAggregator?.Publisher(new BlockCommonSettingEvent());
        }
        
        private void ShowHelpWindow()
        {
            var ctr = new VoiceSettingControl() ;
            var window = new WeldalioWindow(false);
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = true;
            window.Owner = Window.GetWindow(this);
            window.WindowStyle = WindowStyle.None;
            window.Height = 400;
            window.Width = 420;
            // Settings are applied whenever the voice dialog closes, whether it was closed by
            // Escape or by any other path.
            window.Closed += (sendere, e1) =>
            {
                ModuleHost.apply_settings();
            };
            WeldalioWindowExtension.EnableEscapeQuit(window);
            window.HideMaxAndMinBtn();
            window.SetTitleContentByKey("VoiceSetting.PlaySetting");
            window.Content = ctr;
            window.ShowDialog();
        }

        private void DownShiftRebuild(DownShiftEvent obj)
        {
            MakeDefaultTabItem();
        }

        /// <summary>
        /// async void lets the handler await Load, so MakeDefaultTabItem runs only after the
        /// reloaded config is in place.
        /// </summary>
        private async void RestoreHandle(object sender, RoutedEventArgs e)
        {
            // Pending plate edits are dropped first so that a restore does not carry them into a
            // later commit.
            WatchAssistPlateEdit.config.Clear();
            WatchAssistsUserConfig config = new WatchAssistsUserConfig();
            await config.Load();
            // MakeDefaultTabItem reads this static field, so it must be assigned before the
            // rebuild.
            WatchAssistMTPlugin._watchAssistsConfig = config.WatchAssistsConfig;
            MakeDefaultTabItem();
        }

        private void MakeDefaultTabItem()
        {
            // ReLoadTabItems only appends, so clearing first prevents duplicate tabs and a second
            // button tab.
            this.WatchAssist.Items.Clear();
            ReLoadTabItems(WatchAssistMTPlugin._watchAssistsConfig);
        }

        private void ReLoadTabItems(WatchAssistsConfig watchAssistsConfig)
        {


            foreach (var item in watchAssistsConfig.WatchAssistItemes)
            {
                // Tag carries the item's identity, the header is the translated item name, and the
                // content edits that item.
                this.WatchAssist.Items.Add(new LineTopTabItem
                {
                    Tag = item.Identity ,
                    Header = Languages.GetCurrentLanguageText(item.Name), 
                    Content = new WatchAssistConfigContentItem(item)
                });
            }

            WeldalioSecondaryBorderButton weldalioSecondaryBorderButton = new WeldalioSecondaryBorderButton();
            weldalioSecondaryBorderButton.set_ui_text("VoiceSetting.PlaySetting");
            weldalioSecondaryBorderButton.Click += (sender, e) =>
            {
                ShowHelpWindow();
            };
            StockWarnTabItem stockWarnTabItem = new StockWarnTabItem
            {
                Header = weldalioSecondaryBorderButton,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            this.WatchAssist.Items.Add(stockWarnTabItem);
            // Presses on the tab outside its button are marked handled, so this tab is not
            // selected by clicking it; only the button reacts.
            stockWarnTabItem.PreviewMouseDown += (sender, e) =>
            {
                if (!weldalioSecondaryBorderButton.IsMouseOver)
                {
                    e.Handled = true;
                }
            };
        }
        private void CommitHandle(object sender, RoutedEventArgs e)
        {
            // The JSON is produced before the Clear below, because clearing first would save an
            // empty collection.
            string json = JsonConvert.SerializeObject(WatchAssistPlateEdit.config );
            //保存板块资讯
            string account = NewProtocol.CurrentToken.Info.Account;
            // For account "abc", the path becomes the base directory followed by
            // users\abc\watchAssist_plateEdit.ini.
            string iniPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\watchAssist_plateEdit.ini";
            string directory = Path.GetDirectoryName(iniPath);
            // Directory.CreateDirectory creates the whole users\account folder chain when it is
            // missing.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(iniPath, json, Encoding.UTF8);
            WatchAssistPlateEdit.config.Clear();
            //保存个股监控
            WatchAssistsUserConfig.Instance.WatchAssistsConfig = WatchAssistMTPlugin._watchAssistsConfig;
            WatchAssistsUserConfig.Instance.Save(WatchAssistsUserConfig.Instance.WatchAssistsConfig.ExportConfig());
            
            Window window = Window.GetWindow(this);
            // The manager is notified after both saves and before the window closes.
            WatchAssistManager.Instance.ChangeDicCheckEvent();
            window.Close();
        }

        private void CloseHandle(object sender, RoutedEventArgs e)
        {
            // Cancel discards pending plate edits and closes without writing the file or calling
            // Save.
            WatchAssistPlateEdit.config.Clear();
            Window window = Window.GetWindow(this);
            window.Close();
        }

    }
}
