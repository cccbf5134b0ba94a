/*
 * Popup that lets the user pick a warning push method and a push frequency from two radio-button
 * groups, and copies the choice into WarnController and, in some cases, the cloud service. On
 * opening it loads the settings through GetData when WarnController has no Id, then checks the
 * method button that matches the current DTO. The Checked handlers only record the chosen indices
 * in warnPushSettingEnum and warnPushFrequencySettingEnum. On closing, UpdateCloudPushSetting
 * turns those recorded values into a DTO and a frequency, stores both in WarnController and, when
 * Id is empty, sends them to CloudWarnController. Property setters put off radio button updates
 * until ApplicationIdle on the dispatcher.
 */
using Domain.Shared.Enum;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using System.Text.Json;

namespace Weldalio.Sdk.StockWarn
{
    class StockWarnConditionPushSetPop : Popup
    {
        private readonly DockPanel dockPanel = new DockPanel();
        private readonly DockPanel newDockPanel = new DockPanel();

        private readonly List<RadioButton> WarnPushSettingRadioButtons = new List<RadioButton>();
        private readonly List<RadioButton> WarnPushFrequencyRadioButtons = new List<RadioButton>();

        private readonly List<string> WarnPushSettingTexts = GetWarnPushSettingTexts();
        private readonly List<string> WarnPushFrequencyTexts = new List<string>() { "提醒后删除", "提醒后停用", "每日一次" };

        private WeldalioWarnPushSettingDto weldalioWarnPushSettingDto;
        /// <summary>
        /// The setter ignores null and any value whose JSON matches the current one. Otherwise it
        /// stores the value here and in WarnController, then re-checks the matching button at idle
        /// priority, but only if the popup is still open.
        /// </summary>
        private WeldalioWarnPushSettingDto WeldalioWarnPushSettingDto
        {
            get => this.weldalioWarnPushSettingDto;
            set
            {
                if (value != null && JsonSerializer.Serialize(this.weldalioWarnPushSettingDto) != JsonSerializer.Serialize(value))
                {
                    WarnController.Instance.WeldalioWarnPushSettingDto = value;
                    this.weldalioWarnPushSettingDto = value;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (this.IsOpen)
                        {
                            this.SetCheckedPushOption();
                        }
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
            }
        }

        private void SetCheckedPushOption()
        {
            // Tags are boxed int list indices, so a button matches only when its index equals the
            // enum's integer value; Equals on two boxed ints compares their values. If no button
            // matches, nothing changes. Checking a button from code raises Checked, which updates
            // warnPushSettingEnum.
            WarnPushSetting setting = this.GetWarnPushSettingEnum();
            this.WarnPushSettingRadioButtons.ForEach(button =>
            {
                if (button.Tag.Equals((int)setting))
                    button.IsChecked = true;
            });
        }

        private int _frequency;
        /// <summary>
        /// Write-only, with no equality check. The value is used as an index into the three
        /// frequency buttons, so it must be 0 to 2, or the deferred indexer throws
        /// ArgumentOutOfRangeException on the dispatcher.
        /// </summary>
        private int Frequency
        {
            set
            {
                WarnController.Instance.WeldalioWarnPushFrequency = value;
                _frequency = value;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WarnPushFrequencyRadioButtons[value].IsChecked = true;
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }
        public StockWarnConditionPushSetPop()
        {
            // The border has no top edge. The settings panel is docked to the right inside the
            // outer panel.
            var mainBorder = new Border() { BorderThickness = new Thickness(1, 0, 1, 1) };
            mainBorder.SetBorderBrushKey(BrushKeys.L2);
            dockPanel.SetBackgroundKey(BrushKeys.F2);
            dockPanel.AddChild(this.newDockPanel, Dock.Right);
            mainBorder.Child = this.dockPanel;
            MakeNewDockPanel();
            Child = mainBorder;
            this.Closed += StockWarnConditionPushSetPopClosed;
            this.Opened += StockWarnConditionPushSetPopOpened;
        }
        private async void StockWarnConditionPushSetPopOpened(object sender, EventArgs e)
        {
            // Data is fetched only when WarnController.Instance.Id is empty. The button check then
            // runs with whatever DTO is current.
            if ( String.IsNullOrEmpty(WarnController.Instance.Id))
            {
                await GetData();
            }
            this.SetCheckedPushOption();
        }

        private async void StockWarnConditionPushSetPopClosed(object sender, EventArgs e)
        {
            await UpdateCloudPushSetting();
        }
        
        internal void SetLocalPushSetting(WeldalioWarnPushSettingDto weldalioWarnPushSettingDto)
        {
            WeldalioWarnPushSettingDto = weldalioWarnPushSettingDto;
        }

        internal void SetLocalPushFrequency(WarnPushFrequency frequency)
        {
            // For an int-backed enum, GetHashCode returns its numeric value, which is used as the
            // frequency index.
            this.Frequency = frequency.GetHashCode();
        }

        private WarnPushSetting warnPushSettingEnum;
        private int warnPushFrequencySettingEnum;
        /// <summary>
        /// Uses the values recorded by the Checked handlers, not the DTO, and overwrites both the
        /// local and the WarnController copies before the Id check. The cloud calls run only when
        /// Id is empty, the same condition under which opening loads data. When the recorded method
        /// is None, data is null.
        /// </summary>
        internal async Task UpdateCloudPushSetting()
        {
            var data = this.EnumCovertToData(warnPushSettingEnum);
            this.weldalioWarnPushSettingDto = data;
            WarnController.Instance.WeldalioWarnPushSettingDto =  data;
            _frequency = warnPushFrequencySettingEnum;

            WarnController.Instance.WeldalioWarnPushFrequency = _frequency;
            if (!String.IsNullOrEmpty(WarnController.Instance.Id))
            {
                return;
            }
            await CloudWarnController.Instance.SetPushSetting(data);
            await CloudWarnController.Instance.SetPushFrequency(_frequency);
        }


        public StackPanel PushSettingPanel { get; private set; }
        public StackPanel PushSettingFrequencyPanel { get; private set; }

        public async Task GetData()
        {
            if (Helpers.GetSpecialConfig(Functions.Enable_Cloud_Warn, true))
            {
               this.WeldalioWarnPushSettingDto = await CloudWarnController.Instance.GetPushSetting();
               this.Frequency = await CloudWarnController.Instance.GetPushFrequency();
            }
            else
            {
                // Without the cloud path, builds an enabled DTO whose Type comes from the
                // currently recorded method. EnumCovertToData also changes the LastWarnMode bits
                // as a side effect.
                this.WeldalioWarnPushSettingDto = new WeldalioWarnPushSettingDto() { Status = "1", Type = this.EnumCovertToData(warnPushSettingEnum).Type };
            }
        }

        /// <summary>
        /// Static because a field initializer calls it. Order matters: each text's position becomes
        /// its button's Tag and is compared with WarnPushSetting's integer value, so the extra
        /// fifth option is placed last.
        /// </summary>
        private static List<string> GetWarnPushSettingTexts()
        {
            if (Helpers.GetSpecialConfig(Functions.Enable_Cloud_Warn, true))
            {
                return new List<string>() { "仅弹窗", "仅警报", "弹窗+警报", "不弹窗+不警报", "不推送远航版" };
            }
            else
            {
                return new List<string>() { "仅弹窗", "仅警报", "弹窗+警报", "不弹窗+不警报" };
            }
        }
        private void MakeNewDockPanel()
        {
            PushSettingPanel = new StackPanel();
            PushSettingFrequencyPanel = new StackPanel();

            var labelSetting = new Label() { Content = "推送方式", Margin = new Thickness(6) };
            PushSettingPanel.Children.Add(labelSetting);
            WarnPushSettingTexts.ForEach(str =>
            {
                // IndexOf gives the text's position, so the third text gets tag 2. This depends on
                // the texts being distinct.
                var button = MakeRadioButton(str, "WarnPushSetting", WarnPushSettingTexts.IndexOf(str), WarnPushSettingRadioButton_Checked);
                PushSettingPanel.Children.Add(button);
                WarnPushSettingRadioButtons.Add(button);
            });
            this.newDockPanel.AddChild(PushSettingPanel, Dock.Top);

            var labelFrequency = new Label() { Content = "推送频率", Margin = new Thickness(6) };
            PushSettingFrequencyPanel.Children.Add(labelFrequency);
            WarnPushFrequencyTexts.ForEach(str =>
            {
                var button = MakeRadioButton(str, "WarnPushFrequencySetting", WarnPushFrequencyTexts.IndexOf(str), WarnPushFrequencySettingRadioButton_Checked);
                PushSettingFrequencyPanel.Children.Add(button);
                WarnPushFrequencyRadioButtons.Add(button);
            });
            // Only the third frequency button gets a tooltip.
            WarnPushFrequencyRadioButtons[2].ToolTip = "每个交易日第一次达到预警条件时提醒";
            this.newDockPanel.AddChild(PushSettingFrequencyPanel, Dock.Top);
        }

        private void WarnPushSettingRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // Tag.ToString() gives a numeric string such as "2", which Enum.TryParse accepts as
            // (WarnPushSetting)2 even when no member has that value.
            if (radioButton != null && Enum.TryParse(radioButton.Tag.ToString(), out WarnPushSetting setting))
            {
                warnPushSettingEnum = setting;
            }
        }

        private void WarnPushFrequencySettingRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null)
            {
                return;
            }
            object tag = radioButton.Tag;
            // Tags are ints set in MakeRadioButton, so the pattern match records the index
            // directly.
            if (tag is int value)
            {
                warnPushFrequencySettingEnum = value;
            }
        }

        private RadioButton MakeRadioButton(string content, string groupName, object tag, RoutedEventHandler checkAction)
        {
            // The shared GroupName makes the buttons in a group mutually exclusive. Checked fires
            // only when a button becomes checked.
            var button = new RadioButton
            {
                Content = content,
                GroupName = groupName,
                IsChecked = false,
                Margin = new Thickness(6, 3, 6, 3),
                Tag = tag,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            button.SetFontSizeKey(FontKeys.Smaller);
            button.Checked += checkAction;
            return button;
        }


        /// <summary>
        /// Checks in this order: any missing part gives None, Status "0" gives NoPush, an empty
        /// Type gives PushWithoutAlert, and two types give PopupAndAlarm whatever they are.
        /// Otherwise a Type containing Voice gives Alarm, and anything else gives Popup. Example:
        /// Status "1" with Type [Voice] gives Alarm.
        /// </summary>
        private WarnPushSetting GetWarnPushSettingEnum()
        {
            if (this.WeldalioWarnPushSettingDto == null || this.WeldalioWarnPushSettingDto.Status == null || this.WeldalioWarnPushSettingDto.Type == null)
            {
                return WarnPushSetting.None;
            }

            if (this.WeldalioWarnPushSettingDto.Status == "0")
            {
                return WarnPushSetting.NoPush;
            }

            if (this.WeldalioWarnPushSettingDto.Type.Count == 0)
            {
                return WarnPushSetting.PushWithoutAlert;
            }

            if (this.WeldalioWarnPushSettingDto.Type.Count == 2)
            {
                return WarnPushSetting.PopupAndAlarm;
            }

            if (this.WeldalioWarnPushSettingDto.Type.Contains(WeldalioWarnPushType.Voice))
            {
                return WarnPushSetting.Alarm;
            }

            return WarnPushSetting.Popup;
        }

        /// <summary>
        /// Reverses GetWarnPushSettingEnum and also updates WarnController.LastWarnMode. Bit 1 is
        /// set exactly when Popup is in Type and bit 2 exactly when Voice is; other bits are kept.
        /// Example: PopupAndAlarm gives Type [Popup, Voice] and sets both bits, adding 3. None
        /// returns null. An unmatched value returns a DTO with no Status and an empty Type, and
        /// leaves LastWarnMode unchanged.
        /// </summary>
        private WeldalioWarnPushSettingDto EnumCovertToData(WarnPushSetting warnPushSetting)
        {
            var data = new WeldalioWarnPushSettingDto() { Type = new List<WeldalioWarnPushType>() };
            switch (warnPushSetting)
            {
                case WarnPushSetting.NoPush:
                    data.Status = "0";
                    WarnController.Instance.LastWarnMode &= ~1;
                    WarnController.Instance.LastWarnMode &= ~2;
                    break;
                case WarnPushSetting.PushWithoutAlert:
                    data.Status = "1";
                    WarnController.Instance.LastWarnMode &= ~1;
                    WarnController.Instance.LastWarnMode &= ~2;
                    break;
                case WarnPushSetting.Popup:
                    data.Status = "1";
                    data.Type.Add(WeldalioWarnPushType.Popup);
                    WarnController.Instance.LastWarnMode |= 1;
                    WarnController.Instance.LastWarnMode &= ~2;
                    break;
                case WarnPushSetting.Alarm:
                    data.Status = "1";
                    data.Type.Add(WeldalioWarnPushType.Voice);
                    WarnController.Instance.LastWarnMode &= ~1;
                    WarnController.Instance.LastWarnMode |= 2;
                    break;
                case WarnPushSetting.PopupAndAlarm:
                    data.Status = "1";
                    data.Type.Add(WeldalioWarnPushType.Popup);
                    data.Type.Add(WeldalioWarnPushType.Voice);
                    WarnController.Instance.LastWarnMode |= 1;
                    WarnController.Instance.LastWarnMode |= 2;
                    break;
                case WarnPushSetting.None:
                    data = null;
                    break;
                default:
                    break;
            }
            return data;
        }
    }
}
