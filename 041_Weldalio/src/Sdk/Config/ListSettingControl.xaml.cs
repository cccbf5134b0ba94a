/*
 * Backs a list-settings panel with four highlight rules: rise percentage, rise speed, volume ratio
 * and turnover. Each rule has a checkbox, a numeric threshold and a color button, and the panel
 * also holds scroll, trend-window and add-stock-direction options. Init finds the controls by type
 * under _settingPanle and loads each one from SystemConfig. It detaches each handler before
 * setting the value and reattaches it afterwards, so loading neither writes back nor stacks
 * duplicate subscriptions when Init runs again. User edits go through ControlNameToField and
 * GetListSettingConfig to the matching ListOperationItem, and some edits then publish a
 * ListSettingEvent.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// ListSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ListSettingControl : UserControl
    {
        /// <summary>
        /// Each list groups the quote fields that share one highlight rule. GetListSettingConfig
        /// checks the lists in this order, so a field placed in two lists would resolve to the
        /// earlier one.
        /// </summary>
        public static List<Field> IncreaseRatioList = new List<Field>() { QuoteFields.rise_percentage, QuoteFields.futures_rise_percentage, QuoteFields.krise_percent };
        public static List<Field> IncreaseSpeedList = new List<Field>() { QuoteFields.rise_per_five_minutes };
        public static List<Field> VolumeRatio = new List<Field>() { QuoteFields.volume_ratio };
        public static List<Field> ChangeHands = new List<Field>() { QuoteFields.turnover_rate, QuoteFields.ChangeHandsBid };

        /// <summary>
        /// Reads SystemConfig.Instance.ListOperation on every call, so after DefalutBtnClick swaps
        /// in a new ListOperation, later lookups return the new items. A field outside all four
        /// lists yields null.
        /// </summary>
        public static ListOperationItem GetListSettingConfig(Field field)
        {
            if (IncreaseRatioList.Contains(field))
                return SystemConfig.Instance.ListOperation.RiseListOperationItem;
            if (IncreaseSpeedList.Contains(field))
                return SystemConfig.Instance.ListOperation.RiseSpeedListOperationItem;
            if (VolumeRatio.Contains(field))
                return SystemConfig.Instance.ListOperation.VolumeRatioListOperationItem;
            if (ChangeHands.Contains(field))
                return SystemConfig.Instance.ListOperation.ChangeHandsListOperationItem;
            
            return null;
        }

        public static bool IsListSettingFieldWhiteList(Field field)
        {
            // Tests the same four lists as GetListSettingConfig, so it is true exactly for the
            // fields that method maps to a rule slot.
            return (IncreaseRatioList.Contains(field) || IncreaseSpeedList.Contains(field) || VolumeRatio.Contains(field) || ChangeHands.Contains(field));
        }

        /// <summary>
        /// Keys must equal the x:Name of the panel's controls, because every handler looks up by
        /// Name. The three controls of a rule share one list, and callers use only fields[0] to
        /// pick the config. The whole list is sent in events as ListField.
        /// </summary>
        public Dictionary<string, List<Field>> ControlNameToField { get; set; } = new Dictionary<string, List<Field>>
        {
            {"_increaseGreaterThan", IncreaseRatioList },
            {"_increaseGreaterThanNum", IncreaseRatioList },
            {"_increaseTextColorBtn", IncreaseRatioList },
            {"_increaseSpeedGreaterThan", IncreaseSpeedList },
            {"_increaseSpeedGreaterThanNum", IncreaseSpeedList },
            {"_increaseSpeedTextColorBtn", IncreaseSpeedList },
            {"_volumeRatioGreaterThan", VolumeRatio },
            {"_volumeRatioGreaterThanNum", VolumeRatio },
            {"_volumeRatioTextColorBtn", VolumeRatio },
            {"_changeHandsGreaterThan", ChangeHands },
            {"_changeHandsGreaterThanNum", ChangeHands },
            {"_changeHandsTextColorBtn", ChangeHands },
        };

        public ListSettingControl()
        {
            // InitializeComponent must run first, because it assigns the named control fields that
            // InitLanguage and Init use.
            InitializeComponent();
            InitLanguage();
            Init();
        }

        private void Init()
        {
            InitCheckBox();
            InitRadioButton();
            InitNumericUpDownUnit();
            InitColorButton();
        }

        private void InitLanguage()
        {
            _increaseGreaterThan.set_ui_text("ListSetting.IncreaseGreaterThan");
            _increaseSpeedGreaterThan.set_ui_text("ListSetting.IncreaseSpeedGreaterThan");
            _volumeRatioGreaterThan.set_ui_text("ListSetting.VolumeRatioGreaterThan");
            _changeHandsGreaterThan.set_ui_text("ListSetting.ChangeHandsGreaterThan");
            _defalutBtn.set_ui_text("SettingDialog.Restore");
            _listOperationTextBlock.set_ui_text("Setting.TipListOperation");
            _listScrollCheckBox.set_ui_text("Setting.TipValue.VerticalScroll");
            _scrollThreeLineRadioBtn.set_ui_text("Setting.TipValue.VerticalScroll.3Line");
            _scrollAllScreenRadioBtn.set_ui_text("Setting.TipValue.VerticalScroll.AllScreen");
            _addTopRadioBtn.set_ui_text("Setting.TipValue.SelfStock.Up");
            _addBottomRadioBtn.set_ui_text("Setting.TipValue.SelfStock.Down");
        }

        private void InitNumericUpDownUnit()
        {
            var textBoxList = new List<WeldalioNumericUpDownTextBox>();
            // Every WeldalioNumericUpDownTextBox inside _settingPanle is bound here, not only the
            // four named ones.
            Helpers.FindChildControl(_settingPanle, ref textBoxList);
            foreach (var textBox in textBoxList)
            {
                // Detaching first keeps the Value assignment below from reaching
                // NumericUpDownUnits_TextChanged, which would write the value back and publish an
                // event during load.
                textBox.TextChanged -= NumericUpDownUnits_TextChanged;
                // The config holds CompareValue as a double, while the box takes a decimal.
                textBox.Value = (decimal)GetConfigByName(textBox.Name).CompareValue;
                textBox.TextChanged += NumericUpDownUnits_TextChanged;
            }
        }

        private void NumericUpDownUnits_TextChanged(object sender, RoutedEventArgs e)
        {
            var senderControl = sender as WeldalioNumericUpDownTextBox;
            if (senderControl == null)
                return;

            if (ControlNameToField.TryGetValue(senderControl.Name, out var fields) && fields.Count > 0)
            {
                var config = GetListSettingConfig(fields[0]);
                if (config != null)
                {
                    // Text that does not parse leaves CompareValue unchanged, but the event below
                    // is still published when the rule is enabled. For example, typing 3.5 into
                    // _increaseGreaterThanNum sets RiseListOperationItem.CompareValue to 3.5 and
                    // publishes CompareValue for the three rise-percentage fields.
                    if (double.TryParse(senderControl.Text, out double value))
                        config.CompareValue = value;
                    // A disabled rule stores the new threshold silently. Subscribers are not told
                    // about it when the rule is later enabled, except by that checkbox's own
                    // Checked event.
                    if (config.IsEnabled)
                    {
                        AggregatorInstance.EventAggregator.Publisher(new ListSettingEvent() { ListField = fields, ChangeType = ListSettingChangeType.CompareValue });
                    }
                }
            }
        }

        private void InitRadioButton()
        {
            var button_lis = new List<RadioButton>();
            Helpers.FindChildControl(_settingPanle, ref button_lis);
            foreach (var button in button_lis)
            {
                // Setting IsChecked does not raise Click, but detaching before reattaching keeps
                // repeated Init calls from adding the handler twice.
                button.Click -= OnRadioButtonClick;

                // Buttons are matched by Name. A radio button with any other name keeps its
                // current state and still gets the handler.
                if (button.Name.Equals(_scrollThreeLineRadioBtn.Name))
                    button.IsChecked = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.ThreeRows;
                else if (button.Name.Equals(_scrollAllScreenRadioBtn.Name))
                    button.IsChecked = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.OneScreen;
                else if (button.Name.Equals(_addTopRadioBtn.Name))
                    button.IsChecked = SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Top;
                else if (button.Name.Equals(_addBottomRadioBtn.Name))
                    button.IsChecked = SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Bottom;

                button.Click += OnRadioButtonClick;
            }
        }

        private void OnRadioButtonClick(object sender, RoutedEventArgs e)
        {
            var senderControl = sender as RadioButton;
            if (senderControl == null)
                return;
            // Only BaseSet is updated here, and no ListSettingEvent is published for scroll or
            // add-direction changes.
            if (senderControl.Name.Equals(_scrollThreeLineRadioBtn.Name))
                SystemConfig.Instance.BaseSet.ListScrollType = ListScrollType.ThreeRows;
            else if (senderControl.Name.Equals(_scrollAllScreenRadioBtn.Name))
                SystemConfig.Instance.BaseSet.ListScrollType = ListScrollType.OneScreen;
            else if (senderControl.Name.Equals(_addTopRadioBtn.Name))
                SystemConfig.Instance.BaseSet.AddStockDirectionType = AddStockDirectionType.Top;
            else if (senderControl.Name.Equals(_addBottomRadioBtn.Name))
                SystemConfig.Instance.BaseSet.AddStockDirectionType = AddStockDirectionType.Bottom;
        }

        private void InitCheckBox()
        {
            var lis = new List<CheckBox>();
            Helpers.FindChildControl(_settingPanle, ref lis);
            foreach (var checkBox in lis)
            {
                // Same detach-then-reattach pattern, so Init can run again on restore without
                // duplicate handlers.
                checkBox.Click -= CheckBox_Click;
                if (checkBox.Name.Equals(_isShowTrendWnd.Name))
                    checkBox.IsChecked = SystemConfig.Instance.BaseSet.IsShowTrendWindow;
                else if (checkBox.Name.Equals(_listScrollCheckBox.Name))
                    checkBox.IsChecked = SystemConfig.Instance.BaseSet.LoopPage;
                else
                    checkBox.IsChecked = GetConfigByName(checkBox.Name)?.IsEnabled;

                checkBox.Click += CheckBox_Click;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var senderControl = sender as CheckBox;
            if (senderControl == null)
                return;
            // The trend-window checkbox is not in ControlNameToField. It only updates BaseSet and
            // sends the action report, then falls through the checks below without a match.
            if (senderControl.Name.Equals(_isShowTrendWnd.Name))
            {
                // Comparing with true treats an indeterminate (null) state as unchecked.
                SystemConfig.Instance.BaseSet.IsShowTrendWindow = senderControl.IsChecked == true;
                WeldalioBratenor.Current.SendActionNew(24967, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] {
                    "列表设置","分时浮窗"});
            }

            if (ControlNameToField.TryGetValue(senderControl.Name, out var fields) && fields.Count > 0)
            {
                // Unlike the threshold and color handlers, this publishes whether the rule is now
                // on or off, so subscribers see both enabling and disabling.
                var newValue = senderControl.IsChecked == true;
                var config = GetListSettingConfig(fields[0]);
                // The event is published even when no config is found, although a mapped name
                // always reaches one of the four lists.
                if (config != null)
                    config.IsEnabled = newValue;
                AggregatorInstance.EventAggregator.Publisher(new ListSettingEvent() { ListField = fields, ChangeType = ListSettingChangeType.Checked });
            }
            else if (senderControl.Name.Equals(_listScrollCheckBox.Name))
            {
                SystemConfig.Instance.BaseSet.LoopPage = senderControl.IsChecked == true;
            }

            // This is a separate chain from the one above. The rule checkboxes that were just
            // handled also send an action report, each with its own action id and label path.
            if (senderControl.Name.Equals(_increaseGreaterThan.Name))
            {
                WeldalioBratenor.Current.SendActionNew(24967, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] {
                    "列表设置", "数据高亮", "涨幅"
                });
            }
            else if (senderControl.Name.Equals(_increaseSpeedGreaterThan.Name))
            {
                WeldalioBratenor.Current.SendActionNew(24973, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] {"列表设置", "数据高亮", "涨速"
                });
            }
            else if (senderControl.Name.Equals(_volumeRatioGreaterThan.Name))
            {
                WeldalioBratenor.Current.SendActionNew(24974, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] {
                    "列表设置","数据高亮","量比"
                });
            }
            else if (senderControl.Name.Equals(_changeHandsGreaterThan.Name))
            {
                WeldalioBratenor.Current.SendActionNew(24988, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] {
                    "列表设置","数据高亮","换手"
                });
            }
        }

        private ListOperationItem GetConfigByName(string Name)
        {
            // Returns null when the name is unmapped or when GetListSettingConfig finds no slot.
            // Callers use ?. except InitNumericUpDownUnit.
            if (ControlNameToField.TryGetValue(Name, out var fields) && fields.Count > 0)
            {
                var config = GetListSettingConfig(fields[0]);
                if (config != null)
                {
                    return config;
                }
            }

            return null;
        }

        private void InitColorButton()
        {
            var lis = new List<ColorOnlyButton>();
            Helpers.FindChildControl(_settingPanle, ref lis);
            foreach (var button in lis)
            {
                // Detaching keeps the BrushKey assignment below from reaching
                // SelectColorControl_BrushKeyChanged during load, should that assignment raise
                // BrushKeyChangedEvent.
                button.BrushKeyChangedEvent -= SelectColorControl_BrushKeyChanged;
                // An unmapped button gets a null BrushKey.
                button.BrushKey = GetConfigByName(button.Name)?.BrushKey;
                button.BrushKeyChangedEvent += SelectColorControl_BrushKeyChanged;
            }
        }

        private void SelectColorControl_BrushKeyChanged(ColorOnlyButton button, string brushKey)
        {
            // The handler gets the button as a parameter rather than through sender, so the name
            // lookup uses it directly.
            if (button == null)
                return;
            if (ControlNameToField.TryGetValue(button.Name, out var fields) && fields.Count > 0)
            {
                var config = GetListSettingConfig(fields[0]);
                if (config != null)
                {
                    // The key is always stored, but the Color event goes out only for an enabled
                    // rule, matching the threshold handler.
                    config.BrushKey = brushKey;
                    if (config.IsEnabled)
                    {
                        AggregatorInstance.EventAggregator.Publisher(new ListSettingEvent() { ListField = fields, ChangeType = ListSettingChangeType.Color });
                    }
                }
            }
        }

        private void DefalutBtnClick(object sender, RoutedEventArgs e)
        {
            // Replacing the whole ListOperation detaches any ListOperationItem fetched earlier.
            // The restored thresholds, colors and enabled flags are whatever a new ListOperation
            // starts with.
            var ListOperation = new ListOperation();
            SystemConfig.Instance.ListOperation = ListOperation;
            // Only these three BaseSet values are reset. IsShowTrendWindow keeps its current
            // value, and Init shows it unchanged.
            SystemConfig.Instance.BaseSet.LoopPage = false;
            SystemConfig.Instance.BaseSet.ListScrollType = ListScrollType.OneScreen;
            SystemConfig.Instance.BaseSet.AddStockDirectionType = AddStockDirectionType.Top;
            // Init reloads every control from the new config. Its detach-then-reattach pattern
            // keeps the reload from firing per-control handlers or publishing events.
            Init();
            // After the reload, a single event with RestoreDefault set tells subscribers to pick
            // up all list settings at once, with no ListField or ChangeType given.
            AggregatorInstance.EventAggregator.Publisher(new ListSettingEvent() { RestoreDefault = true });
        }
    }
}
