/*
 * Builds a settings panel with one tab per watch-assist item, each tab holding an editor for that
 * item, and handles its restore, commit and cancel buttons. Restore reloads the user configuration
 * into the static WatchAssistWidget._watchAssistsConfig and rebuilds the tabs. Commit writes the
 * static WatchAssistPlateEdit.config to a per-account file, saves the widget config through
 * UserConfig.Instance, notifies WatchAssistManager and closes the host window. Every button path
 * clears WatchAssistPlateEdit.config.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.IO;
using System.Windows.Controls.Primitives;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets.WatchAssist
{
    /// <summary>
    /// WatchAssistConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WatchAssistConfigWindow : UserControl
    {
        /// <summary>
        /// The index picks which tab is selected at first, counted in the order of
        /// WatchAssistItemes.
        /// </summary>
        public WatchAssistConfigWindow(WatchAssistsConfig _watchAssistsConfig, int index)
        {
            this.InitializeComponent();
            RestoreButton.Content = Languages.GetCurrentLanguageText("恢复默认", false);
            CancelButton.Content = Languages.GetCurrentLanguageText("取消", false);
            CommitButton.Content = Languages.GetCurrentLanguageText("确定", false);
            foreach (var item in _watchAssistsConfig.WatchAssistItemes)
            {
                StockWarnTabItem stockWarnTabItem = new StockWarnTabItem
                {
                    Tag = item.Identity,
                    Header = Languages.GetCurrentLanguageText(item.Name, false),
                    Content = new WatchAssistConfigContentItem(item)
                };
                this.WatchAssist.Items.Add(stockWarnTabItem);
            }
            // SelectedIndex is set after all items are added, so the requested tab exists.
            this.WatchAssist.SelectedIndex = index;
        }

        private void RestoreHandle(object sender, RoutedEventArgs e)
        {
            WatchAssistPlateEdit.config.Clear();
            UserConfig userConfig = new UserConfig();
            // Loads into a new UserConfig instead of UserConfig.Instance, so nothing is saved
            // until commit.
            userConfig.Load(Assembly.GetExecutingAssembly(), false);
            WatchAssistWidget._watchAssistsConfig = userConfig.WatchAssistsConfig;
            // Existing tabs are removed first so the rebuild does not append duplicates.
            this.WatchAssist.Items.Clear();
            foreach (var item in WatchAssistWidget._watchAssistsConfig.WatchAssistItemes)
            {
                StockWarnTabItem stockWarnTabItem = new StockWarnTabItem
                {
                    Tag = item.Identity,
                    Header = Languages.GetCurrentLanguageText(item.Name, false),
                    Content = new WatchAssistConfigContentItem(item)
                };
                this.WatchAssist.Items.Add(stockWarnTabItem);
            }
        }

        private void CommitHandle(object sender, RoutedEventArgs e)
        {
            // Serialization must happen before the clear below, or an empty config would be
            // written.
            string str = JsonConvert.SerializeObject(WatchAssistPlateEdit.config);
            string str2 = CurrentToken.Info.Account;
            // The file goes under the application folder, in users, then a folder named after the
            // account.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "users\\" + str2 + "\\watchAssist_plateEdit.ini",
                        str, Encoding.UTF8);
            WatchAssistPlateEdit.config.Clear();
            // This picks up a config replaced by restore as well as edits made in the tabs.
            UserConfig.Instance.WatchAssistsConfig = WatchAssistWidget._watchAssistsConfig;
            UserConfig.Instance.Save(UserConfig.Instance.WatchAssistsConfig.ExportConfig());

            var wAConfigWindow = Window.GetWindow(this);
            WatchAssistManager.Instance.ChangeDicCheckEvent();
            wAConfigWindow.Close();
        }

        private void CloseHandle(object sender, RoutedEventArgs e)
        {
            WatchAssistPlateEdit.config.Clear();
            var wAConfigWindow = Window.GetWindow(this);
            wAConfigWindow.Close();
        }
    }
}
