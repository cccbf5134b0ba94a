/*
 * Code-behind for the settings tab control. It binds each tab header to a localized resource and
 * hides the trade tab when trading is disabled. It can select a starting tab, and it asks whether
 * to save unsaved entry settings before the owning window moves on.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// SystemSetTabControl.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetTabControl : UserControl
    {
        public SystemSetTabControl()
        {
            this.InitializeComponent();
            this.Init();
        }

        private void Init()
        {
            // Headers use resource references rather than fixed strings, so they update when the
            // resource dictionary changes.
            this._baseSettingTabItem.SetResourceReference(HeaderedContentControl.HeaderProperty, "TitleTag.BaseSettings");
            this._listSettingTabItem.SetResourceReference(HeaderedContentControl.HeaderProperty, "ListSetting.ListSetting");
            this._chartSettingTabItem.SetResourceReference(HeaderedContentControl.HeaderProperty, "ChartSetting.ChartSetting");
            this._tradeSettingTabItem.SetResourceReference(HeaderedContentControl.HeaderProperty, "ChartSetting.TradeSetting");
            // The trade tab stays visible unless the special config turns trading off (default
            // true).
            if (!Helpers.GetSpecialConfig(Functions.EnableTradeFunction, true))
                this._tradeSettingTabItem.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 设置打开后的默认选中tab页
        /// </summary>
        /// <param name="tabType">标签类型</param>
        public void SetDefaultSelectedTab(SystemSetTabType tabType)
        {
            switch (tabType)
            {
                case SystemSetTabType.BaseSettings:
                    this._baseSettingTabItem.IsSelected = true;
                    break;
                case SystemSetTabType.ListSettings:
                    this._listSettingTabItem.IsSelected = true;
                    break;
                case SystemSetTabType.ChartSettings:
                    this._chartSettingTabItem.IsSelected = true;
                    break;
                case SystemSetTabType.VoiceSettings:
                    this._voiceSettingTabItem.IsSelected = true;
                    break;
                case SystemSetTabType.TradeSettings:
                    // A hidden trade tab is never selected, so the selection stays on the XAML
                    // default.
                    if (_tradeSettingTabItem.Visibility == Visibility.Visible)
                    {
                        this._tradeSettingTabItem.IsSelected = true;
                    }
                    break;
                // Any other value leaves the current selection as it is.
                default:
                    break;
            }
        }

        public void NotifyEntryChanged(Window window)
        {
            // Returns at once unless the entry tab holds an EntrySettingControl with unsaved
            // changes.
            if (_entrySettingTabItem.Content is not EntrySettingControl entrySetting || !entrySetting.IsChange)
                return;

            // A 420 by 180 dialog without a caption bar, centered on the given owner window.
            var win = new WeldalioWindow(false, false) { Height = 180, Width = 420, Owner = window, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            win.HideCaptionBar();
            win.Content = new ConfirmDialog
            {
                OnSaveHandle = isSave =>
                {
                    // Saving happens only when the user confirms. Both answers close the dialog.
                    if (isSave)
                    {
                        entrySetting.SaveClawEntrie();
                    }
                    win.Close();
                }
            };
            // ShowDialog blocks, so the caller resumes only after the user has answered.
            win.ShowDialog();
        }
    }
}
