/*
 * Shows the push-setting popup: a column of channel radio buttons and a column of frequency radio
 * buttons whose Checked handlers keep selectedChannel and selectedFrequency current. Opening the
 * popup loads saved settings from StockWarnModule.Warn and checks the matching buttons; closing it
 * saves the two fields back. ApplyRule fills the buttons from a rule's trigger bits instead, and
 * ApplyCloudMode shows or hides the frequency column and the channel tagged 4. The two fields are
 * assigned only by the radio handlers, so what is saved is whatever was last checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.UI
{
    /// <summary>
    /// 推送设置界面
    /// </summary>
    public class StockWarnConditionPushSetPop : Popup
    {
        public StockWarnConditionPushSetPop()
        {
            Border border = new Border();
            border.BorderThickness = new Thickness(1, 0, 1, 1);
            border.SetBorderBrushKey("Brush.L2");
            this.dockPanel.SetBackgroundKey("Brush.F2");
            // The inner panel is attached while still empty; MakeNewDockPanel fills it afterwards,
            // and it must run before any Apply call because the radio button lists start empty.
            this.dockPanel.AddChild(this.newDockPanel, Dock.Right);
            border.Child = this.dockPanel;
            this.MakeNewDockPanel();
            this.Child = border;
            this.Opened += PushSetPopOpened;
            this.Closed += PushSetPopClosed;

           
        }
          
        /// <summary>推送设置弹框打开事件(异步加载当前已保存的设置)</summary>
        private async void PushSetPopOpened(object sender, EventArgs e)
        {
            // A failed load is only logged, leaving whatever buttons were already checked.
            try { ApplyToUi(await StockWarnModule.Warn.GetPushSettingsAsync()); }
            catch (Exception ex) { Logger.Info("读取推送设置失败,采用界面默认:" + ex.Message, true); }
        }

        /// <summary>推送设置弹窗关闭事件:保存当前推送设置</summary>
        private async void PushSetPopClosed(object sender, EventArgs e)
        {
            // Every close saves the current fields; errors are logged inside SaveAsync, so this
            // handler does not throw.
            await this.SaveAsync();
        }

        /// <summary>保存当前界面的推送设置</summary>
        public async System.Threading.Tasks.Task SaveAsync()
        {
            // Sends the handler-maintained fields, not the buttons; with nothing ever checked this
            // saves Channel None and Frequency 0.
            var s = new Weldalio.Sdk.StockWarn.Core.Abstractions.PushSettings
            {
                Channel = this.selectedChannel,
                Frequency = this.selectedFrequency
            };
            try
            {
                await StockWarnModule.Warn.SetPushSettingsAsync(s);
            }
            catch (Exception ex)
            {
                Logger.Info("保存推送设置失败:" + ex.Message, true);
            }
        }

        public void ApplyCloudMode(bool isCloud)
        {
            this.PushSettingFrequencyPanel.Visibility = isCloud ? Visibility.Visible : Visibility.Collapsed;

            foreach (var radioButton in this.channelRadioButtons)
            {
                int tmp;
                // Only the button tagged 4, the fifth entry of channelTexts, depends on cloud
                // mode; the other channels stay visible, and hiding it does not uncheck it.
                if (radioButton.Tag is int && (tmp = (int)radioButton.Tag) == 4)
                {
                    radioButton.Visibility = isCloud ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public void ApplyRule(WarnRule rule)
        {
            if (rule == null) return;
            // 将 TriggerMode(位掩码) + Frequency 反推为 界面选项
            bool popup = (rule.TriggerMode & 1) == 1;
            bool alarm = (rule.TriggerMode & 2) == 2;
            WarnPushSetting chan = popup && alarm ? WarnPushSetting.PopupAndAlarm
                : popup ? WarnPushSetting.Popup
                : alarm ? WarnPushSetting.Alarm
                : WarnPushSetting.PushWithoutAlert;
            // 本地预警无频率概念,沿用界面当前选择
            int freq = rule.Source == WarnSource.Remote && rule.Frequency != WarnPushFrequency.None
                ? (int)rule.Frequency : this.selectedFrequency;
            // For a remote rule with Frequency set, its integer value becomes the button index,
            // e.g. a value of 2 checks the third frequency button; values outside 0 to 2 are
            // ignored by ApplyToUi.
            ApplyToUi(new Weldalio.Sdk.StockWarn.Core.Abstractions.PushSettings { Channel = chan, Frequency = freq });
        }

        /// <summary>把设置反映到界面(经界面线程调度)</summary>
        private void ApplyToUi(Weldalio.Sdk.StockWarn.Core.Abstractions.PushSettings s)
        {
            if (s == null) return;
            // Queued at ApplicationIdle so it runs on the UI thread after pending work, which lets
            // this be called from the async load's continuation; the buttons change later, not
            // before this returns.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (System.Action)(() =>
            {
                int chanInt = (int)s.Channel;
                foreach (var radioButton in this.channelRadioButtons)
                {
                    int tmp;
                    // The channel enum's integer value is matched against the button tag, which is
                    // the position in channelTexts, so the enum values and that list's order must
                    // agree. Checking a button fires ChannelRadioChecked, which updates
                    // selectedChannel.
                    if (radioButton.Tag is int && (tmp = (int)radioButton.Tag) == chanInt)
                        radioButton.IsChecked = true;
                }
                // Frequency is used directly as an index into the three frequency buttons;
                // out-of-range values leave the current choice.
                if (s.Frequency >= 0 && s.Frequency < this.frequencyRadioButtons.Count)
                    this.frequencyRadioButtons[s.Frequency].IsChecked = true;
            }));
        }

        #region 推送设置界面属性
        public StackPanel PushSettingPanel { get; private set; }

        /// <summary>推送设置界面频率</summary>
        public StackPanel PushSettingFrequencyPanel { get; private set; }
        #endregion

        #region 内部用到的变量私有字段

        /// <summary>
        /// 整个推送设置界面的dockpanel
        /// </summary>
        private readonly DockPanel dockPanel = new DockPanel();

        /// <summary>
        /// 渠道与频率两栏的容器
        /// </summary>
        private readonly DockPanel newDockPanel = new DockPanel();

        #endregion

        /// <summary>
        /// 选择的频率类型
        /// </summary>
        int selectedFrequency = 0; // 0:提醒后删除 1:提醒后停用 2:每日一次

        /// <summary>
        /// 选择的渠道类型
        /// </summary>
        WarnPushSetting selectedChannel = WarnPushSetting.None;


        /// <summary>
        /// 渠道单选按钮集合
        /// </summary>
        private readonly List<RadioButton> channelRadioButtons = new List<RadioButton>();

        /// <summary>
        /// 频率单选按钮集合
        /// </summary>
        private readonly List<RadioButton> frequencyRadioButtons = new List<RadioButton>();

        /// <summary>
        /// 推送面板渠道的文字
        /// </summary>
        private readonly List<string> channelTexts = new List<string>() { "仅弹窗", "仅警报",  "弹窗+警报", "不弹窗+不警报", "不推送远航版", };

        /// <summary>
        /// 推送面板频率的文字
        /// </summary>
        private readonly List<string> frequencyTexts = new List<string>() { "提醒后删除", "提醒后停用", "每日一次" };

        private void MakeNewDockPanel()
        {
            #region 创建推送设置界面

            this.PushSettingPanel = new StackPanel();
            Label Lab = new Label()
            {
                Margin = new Thickness(6)
            };
            Lab.set_ui_text("StockWarn.PushSetting");
            this.PushSettingPanel.Children.Add(Lab);

            foreach (var item in this.channelTexts)
            {
                // The tag is the text's position in channelTexts (0 to 4), found by IndexOf, so
                // the texts must stay distinct; all buttons share one GroupName so checking one
                // unchecks the others.
                RadioButton channelRadioButton = MakeRadioButton(item, "WarnPushSetting", this.channelTexts.IndexOf(item), ChannelRadioChecked);
                this.PushSettingPanel.Children.Add(channelRadioButton);
                this.channelRadioButtons.Add(channelRadioButton);
            }

            this.newDockPanel.AddChild(this.PushSettingPanel, Dock.Top);
            #endregion

            this.PushSettingFrequencyPanel = new StackPanel();
        
            Label Lab2 = new Label()
            {
                Margin = new Thickness(6)
            };
            Lab2.set_ui_text("StockWarn.PushFrequency");
            this.PushSettingFrequencyPanel.Children.Add(Lab2);
            foreach (var item in this.frequencyTexts)
            {
                RadioButton frequencyRadioButton = MakeRadioButton(item, "WarnPushFrequencySetting", this.frequencyTexts.IndexOf(item), FrequencyRadioChecked);
                this.PushSettingFrequencyPanel.Children.Add(frequencyRadioButton);
                this.frequencyRadioButtons.Add(frequencyRadioButton);
            }
              // Index 2 is the third frequency text, so this needs at least three entries in
              // frequencyTexts.
              this.frequencyRadioButtons[2].set_text_tooltip("StockWarn.PushFrequencyTips");



            this.newDockPanel.AddChild(this.PushSettingFrequencyPanel, Dock.Top);

        }

        /// <summary>
        /// 推送渠道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChannelRadioChecked(object sender, RoutedEventArgs e)
        {
          
            var radioButton= sender as RadioButton;
            if(radioButton!=null)
            {
                int tmp;
                // Tags not defined in WarnPushSetting are ignored, keeping the previous channel.
                if (radioButton.Tag is int && Enum.IsDefined(typeof(WarnPushSetting),(tmp = (int)radioButton.Tag)))
                {
                    this.selectedChannel =  (WarnPushSetting)tmp;
                }

            }
                    
        }

        /// <summary>
        /// 推送频率
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrequencyRadioChecked(object sender, RoutedEventArgs e)
        {
         
            var radioButton = sender as RadioButton;
            if (radioButton != null)
            {
                // The tag is stored without a range check; for the buttons built here it is always
                // 0 to 2.
                if (radioButton.Tag is int tmp)
                {
                    this.selectedFrequency = tmp;
                }

            }

        }

        private RadioButton MakeRadioButton(string content, string groupName, object tag, RoutedEventHandler checkAction)
        {
            RadioButton channelRadioButton = new RadioButton();
            // The text is passed as a language key and the looked-up text is shown.
            channelRadioButton.Content = Languages.GetCurrentLanguageText(content, true);
            channelRadioButton.GroupName = groupName;
            channelRadioButton.IsChecked = false;
            channelRadioButton.Margin = new Thickness(6, 3, 6, 3);
            channelRadioButton.Tag = tag;
            channelRadioButton.VerticalContentAlignment = VerticalAlignment.Center;
            channelRadioButton.SetFontSizeKey("FontSize.Smaller");
            // Only Checked is hooked; unchecking fires nothing here, so the fields keep the last
            // checked value.
            channelRadioButton.Checked += checkAction;
            return channelRadioButton;
        }


    }
}
