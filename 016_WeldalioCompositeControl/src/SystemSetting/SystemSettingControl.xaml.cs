/*
 * A WPF settings panel that shows one of three pages (basic, function, hotkey) chosen from a list
 * box, and saves each tagged check box and radio button under its Tag path through
 * personal_center.instance. Every hotkey row is a HotKeyModel in
 * SystemSettingViewModel.HotKeyModelsList, which all five category grids filter. Key presses in a
 * hotkey box are rewritten by TextBoxHotKeyHandle into strings such as "Ctrl+Alt+K". When the box
 * loses focus, the value is normalised and CheckCurrentListStatus re-marks every enabled row as
 * normal, duplicate or conflicting; the value is then saved through HotKeyManager unless it is a
 * duplicate. A conflict is found by registering the combination as a Windows hotkey on the main
 * window and releasing it at once. One popup grid, built on first use and closed by a 3-second
 * timer, points at a duplicate row, and while it is open or a duplicate remains, the user cannot
 * leave the hotkey page.
 */
using Weldalio.Bratenor;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.UI.Theming;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
namespace Weldalio.CompositeControl.SystemSetting
{
    /// <summary>
    /// SystemSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingControl : System.Windows.Controls.UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Set as DataContext in the constructor; its HotKeyModelsList is the one collection the
        /// grids display and every status pass walks, so row objects are shared by reference.
        /// </summary>
        SystemSettingViewModel _systemSettingViewModel = new SystemSettingViewModel();
        /// <summary>
        /// These strings are written to Explain.ExplainText and later compared against it, so
        /// _repeatHotKey and _conflictHotKey also serve as row-state markers; _noneString is both
        /// the shown and the stored value of an unset hotkey.
        /// </summary>
        string _repeatHotKey = "与其他快捷键重复";
        string _normalHotKey = "正常";
        string _noneString = "无";
        string _conflictHotKey = "已被其他软件占用";
        string _systemHotKey = "系统快捷键，未启用仍生效";
        /// <summary>
        /// Handle of the application's main window, taken once at construction; it is used for
        /// boss-key registration and for the trial RegisterHotKey in RegisterKey, and is
        /// IntPtr.Zero if that window had no handle yet.
        /// </summary>
        IntPtr _hwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
        /// <summary>
        /// Id for the trial register/unregister pair in RegisterKey; it is released right after
        /// each attempt, so one id serves every check.
        /// </summary>
        int _regHotKeyId = 789654;  
        /// <summary>
        /// Hides the warning popup through PopUpClose; its interval is set in InitTimer, it is
        /// started in ShowWarn and stopped wherever the popup is removed.
        /// </summary>
        DispatcherTimer _popUpTimer = new DispatcherTimer();

        /// <summary>
        /// Maps the modifier names used in hotkey strings to Win32 modifier flags; RegisterKey
        /// indexes this map, so only "Ctrl", "Shift" and "Alt" may reach it.
        /// </summary>
        Dictionary<string, WinApi.KeyModifiers> _controlKeys = new Dictionary<string, WinApi.KeyModifiers>()
        {
            { "Ctrl",WinApi.KeyModifiers.Control},
            { "Shift",WinApi.KeyModifiers.Shift},
            { "Alt",WinApi.KeyModifiers.Alt}
        
        };
        
        /// <summary>
        /// Names of the left and right modifier keys, compared with key.ToString() in
        /// TextBoxHotKeyHandle to spot a press of a modifier by itself.
        /// </summary>
        List<string> _ctrlKeys = new List<string>
        {            
            Key.LeftAlt.ToString(),
            Key.LeftShift.ToString(),
            Key.LeftCtrl.ToString(),
            Key.RightAlt.ToString(),
            Key.RightCtrl.ToString(),
            Key.RightShift.ToString()
        };

        /// <summary>
        /// Names that SplitControlKey keeps as modifiers when it splits a stored hotkey on '+';
        /// every other part is dropped.
        /// </summary>
        public List<string> _controlKeylist = new List<string>
        {            
            "Ctrl",
            "Alt",
            "Shift",
        };

        /// <summary>
        /// While false, leaving the hotkey page skips the duplicate test; it is cleared just before
        /// the selection is forced back to the hotkey page and set to true again by the next change
        /// that gets past the test.
        /// </summary>
        bool _listboxStatus = true; 

        // 配置项类型
        private const string _basicSettingType = "1";    // 基本设置
        /// <summary>
        /// Compared with ListBoxItem.Tag in ListBox_SelectionChanged; "3" also decides when leaving
        /// a page needs the duplicate test.
        /// </summary>
        private const string functionSettingType = "2";    // 功能设置
        private const string hotkeySettingType = "3";    // 快捷键设置
        /// <summary>
        /// The order of steps matters: tags must be set before InitControlChecked reads values by
        /// Tag, the DataContext before the grids bind, and the TextChanged handler only after the
        /// stored minutes are loaded, so the initial load is not written back.
        /// </summary>
        public SystemSettingControl()
        {
            InitializeComponent();  
            InitControlTag();
            this.DataContext = _systemSettingViewModel;
            // Lock minutes are limited to 1–100, and the box may not be left empty.
            TradeLockMin.SetMaxAndMin(100, 1);
            TradeLockMin.TextBox.Nullable = false;
            InitControlChecked();
            // If nothing was selected before, the resulting SelectionChanged has no removed items
            // and returns before changing page visibility, so the first page shown is whichever
            // the markup makes visible.
            settingListBox.SelectedIndex = 0;           
            SetDataGridIemSource();
            InitTimer();
            TradeLockMin.TextBox.TextChanged += TextBox_TextChanged;
            InitExpander();
        }
        public void SetTradeLockFocus()
        {
            // Focuses the inner TextBox, not the wrapper control, so typing goes straight into the
            // number field.
            Keyboard.Focus(TradeLockMin.TextBox);
        }
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int minValue;
            // Only text that parses as an integer is saved, so an empty or partial entry leaves
            // the stored minutes unchanged; the value is written under the Tag path set in
            // InitControlTag.
            if (int.TryParse(TradeLockMin.Text, out minValue))
            {
                personal_center.instance.SetValue(TradeLockMin.Tag.ToString(), minValue.ToString(), true);
            }
        }
        private void InitTimer()
        {
            // Three seconds, after which PopUpClose hides the popup.
            _popUpTimer.Interval = new TimeSpan(0, 0, 3);
            _popUpTimer.Tick += PopUpClose;
        }
        private void SetDataGridIemSource()
        {
            // Each grid gets a deferred Where over the same list, so a HotKeyModel edited anywhere
            // shows in its grid, and FindRepeatDatagridRow can find it by reference in
            // dataGrid.Items.
            CommonDatagrid.ItemsSource = _systemSettingViewModel.HotKeyModelsList.Where(a=> a.KeyType == KeyTypeEnum.Common);
            QuoteDatagrid.ItemsSource = _systemSettingViewModel.HotKeyModelsList.Where(a => a.KeyType == KeyTypeEnum.Quote);
            TradeDatagrid.ItemsSource = _systemSettingViewModel.HotKeyModelsList.Where(a => a.KeyType == KeyTypeEnum.Trade);
            DrawLineDatagrid.ItemsSource = _systemSettingViewModel.HotKeyModelsList.Where(a => a.KeyType == KeyTypeEnum.DrawLine);
            ChartDatagrid.ItemsSource = _systemSettingViewModel.HotKeyModelsList.Where(a => a.KeyType == KeyTypeEnum.Chart);
        }

        /// <summary>
        /// On the timer tick, hides the popup, takes it out of gridInScroll and stops the timer, so
        /// each ShowWarn gives a single three-second showing.
        /// </summary>
        private void PopUpClose(object sender, EventArgs e)
        {
            // 如果弹出状态为启用，则清除
            if (_popupGrid != null & _popupGrid.Visibility == Visibility.Visible)
            {
                _popupGrid.Visibility = Visibility.Hidden;
                gridInScroll.Children.Remove(_popupGrid);
            }
            _popUpTimer.Stop();
        }
        private void InitControlTag()
        {
            // Each Tag is a settings path used as the personal_center key; InitControlChecked and
            // CheckedHandle read and write by these paths, and untagged check boxes or radio
            // buttons are left alone on load.
            MinPosition.Tag = "basic_set/log_out/min_hide";
            ScrollThreeLine.Tag = "basic_set/scroll/three_row";
            ScrollScreem.Tag = "basic_set/scroll/one_screem";
            TipLoopScroll.Tag = "basic_set/scroll/scroll_wheel";
            BossNoDialog.Tag = "basic_set/boss/atl_z_hide";
            TipDisplaySetting.Tag = "basic_set/Display/animation";
            FavourteUp.Tag = "function_set/myfavourte/up";
            FavourteDown.Tag = "function_set/myfavourte/down";
            TradeLock.Tag = "basic_set/trade_safe/lock_trade";
            TradeLockMin.Tag = "basic_set/trade_safe/lock_trade_time";
            
        }

        private void InitControlChecked()
        {
            // Logical children are searched; a control is checked only when the stored value is
            // exactly "true" in lower case, which matches what CheckedHandle writes, and a missing
            // value leaves it unchecked.
            List<CheckBox> checkBoxs = Helpers.FindLogicChildren<CheckBox>(this).ToList();
            foreach (CheckBox checkbox in checkBoxs)
            {
                if (checkbox.Tag != null)
                {
                    checkbox.IsChecked = personal_center.instance.GetValue(checkbox.Tag.ToString()) == "true";
                }
            }
            List<RadioButton> radioButtons = Helpers.FindLogicChildren<RadioButton>(this).ToList();
            foreach (RadioButton radio in radioButtons)
            {
                if (radio.Tag != null)
                {
                    radio.IsChecked = personal_center.instance.GetValue(radio.Tag.ToString()) == "true";
                }
            }
            // The small-window default is "true" when no value has been stored.
            DefaultOpen.SelectedValue = SmallWindowConfig.Instance.GetValue(ConfigureKeys.DefaultOpen, "true");
            // Loads the stored minutes into the box before TextBox_TextChanged is attached in the
            // constructor.
            TradeLockMin.Text = personal_center.instance.GetValue(TradeLockMin.Tag.ToString()).ToString();
            // The five category switches and the conflict-warning toggle take their state from
            // HotKeyManager, not from personal_center.
            commonSwitch.IsChecked = HotKeyManager.CheckKeyTypeIsChecked(KeyTypeEnum.Common);
            quoteSwitch.IsChecked = HotKeyManager.CheckKeyTypeIsChecked(KeyTypeEnum.Quote);
            tradeSwitch.IsChecked = HotKeyManager.CheckKeyTypeIsChecked(KeyTypeEnum.Trade);
            drawLineSwitch.IsChecked = HotKeyManager.CheckKeyTypeIsChecked(KeyTypeEnum.DrawLine);
            chartSwitch.IsChecked = HotKeyManager.CheckKeyTypeIsChecked(KeyTypeEnum.Chart);
            ConfilictWarn.IsChecked = HotKeyManager.ConfilictChecked;
        }
        private void InitExpander()
        {
            // All expanders start collapsed whatever their switch shows; only the arrow colour
            // follows the switch.
            commonExpander.IsExpanded = false;
            quoteExpander.IsExpanded = false;
            tradeExpander.IsExpanded = false;
            drawLineExpander.IsExpanded = false;
            chartExpander.IsExpanded = false;
            // UpdatePathStroke does nothing if the HeaderSite toggle is not yet found in the
            // expander template; HandleThemeColorChanged and Switch_Checked call it again later.
            UpdatePathStroke(commonExpander);
            UpdatePathStroke(quoteExpander);
            UpdatePathStroke(tradeExpander);
            UpdatePathStroke(drawLineExpander);
            UpdatePathStroke(chartExpander);
        }
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking elsewhere takes focus off a focused text box, and for hotkey boxes that
            // raises mytb_LostKeyboardFocus, which commits the edit.
            if (System.Windows.Input.Keyboard.FocusedElement is TextBox)
            {
                this.Focus();
            }
        }
        /// <summary>
        /// 热键处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxHotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            // Joins both key-name tables for display; keys in neither are named by KeyConverter.
            // The rules are: Shift alone plus a letter, digit, listed key or F1–F12 becomes
            // Ctrl+Shift+key; with Ctrl or Alt held, the held modifiers are kept; a bare letter,
            // digit or CanNotOwnInput key gets "Ctrl+Alt+"; a bare CanOwnInput key or F-key stands
            // alone; Backspace gives _noneString; any other key leaves the text as it was.
            Dictionary<Key, string> editDic = HotKeyDictionaries.CanOwnInputKeysDic.Concat(HotKeyDictionaries.CanNotOwnInputKeysDic).ToDictionary(kv => kv.Key, kv => kv.Value);
            KeyConverter keyConverter = new KeyConverter();

            //检测功能键是否被按下
            bool isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None;
            bool isControlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None;
            bool isAltKeyDown = (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.None;
            Key key; 
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey; without
            // this swap, Alt combinations would never match the ranges below.
            key = e.Key == Key.System ? e.SystemKey : e.Key;
            string hotKeyValue = editDic.ContainsKey(key) ? editDic[key] : keyConverter.ConvertToString(key);

            // The insertion order Ctrl, Alt, Shift fixes the prefix order written by SetHotKey,
            // e.g. Ctrl and Shift held with K pressed gives "Ctrl+Shift+K".
            Dictionary<string, bool> hotKeys = new Dictionary<string, bool>()
            {
                { "Ctrl",isControlKeyDown},
                { "Alt",isAltKeyDown},
                { "Shift",isShiftKeyDown}
            };
            
            (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
            if (isShiftKeyDown| isControlKeyDown | isAltKeyDown)
            {
                // Shift is the only modifier held: pressing Shift itself shows none, and a valid
                // key gets Ctrl added, so a plain Shift+A is stored as "Ctrl+Shift+A".
                if (isShiftKeyDown && !isControlKeyDown && !isAltKeyDown)
                {
                    if (key.ToString() != Key.LeftShift.ToString() && key.ToString() != Key.RightShift.ToString())
                    {
                        if ((key >= Key.A && key <= Key.Z) || (key >= Key.D0 && key <= Key.D9) || editDic.ContainsKey(key) || (key >= Key.F1 && key <= Key.F12))
                        {
                            //只按下shift键时，补上Ctrl
                            hotKeys["Ctrl"] = true;
                            (sender as TextBox).Text = SetHotKey(hotKeys) + hotKeyValue;
                        }
                    }
                    else
                    {
                        (sender as TextBox).Text = _noneString;
                    }
                }
                else
                {
                    // The pressed key is itself a modifier while Ctrl or Alt is held, so no main
                    // key exists yet and the box shows none until one is pressed.
                    if (_ctrlKeys.Contains(key.ToString()) || _ctrlKeys.Contains(key.ToString()))
                    {
                        (sender as TextBox).Text = _noneString;
                    }
                    else if ((key >= Key.A && key <= Key.Z) || (key >= Key.D0 && key <= Key.D9)
                        || editDic.ContainsKey(key) || (key >= Key.F1 && key <= Key.F12))
                    {
                        (sender as TextBox).Text = SetHotKey(hotKeys) + hotKeyValue;
                    }
                }

            }
            else if ((key >= Key.A && key <= Key.Z) || (key >= Key.D0 && key <= Key.D9) || HotKeyDictionaries.CanNotOwnInputKeysDic.ContainsKey(key))
            {
                (sender as TextBox).Text = "Ctrl+Alt+" + hotKeyValue;
            }
            else if (HotKeyDictionaries.CanOwnInputKeysDic.ContainsKey(key) || (key >= Key.F1 && key <= Key.F12))
            {
                (sender as TextBox).Text = hotKeyValue;
            }
            else if (key == Key.Back)
            {
                (sender as TextBox).Text = _noneString;
            }
            (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
            // Marking the event handled keeps the TextBox from inserting the typed character, so
            // its text is only what this method wrote.
            e.Handled = true;
        }
        /// <summary>
        /// 重置清空的情况
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // 当最后一个是"+"时，设置为无
            string hotStr = (sender as TextBox).Text;
            // On key release, text ending in "+" has modifiers but no main key and becomes none.
            if (hotStr.Substring(hotStr.Length - 1, 1).Trim() == "+")
            {
                (sender as TextBox).Text = _noneString;
            }
            (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
            e.Handled = true;
        }
        /// <summary>
        /// 拼接已按下的功能键
        /// </summary>
        /// <param name="hotKeys"></param>
        /// <returns></returns>
        private static string SetHotKey(Dictionary<string, bool> hotKeys)
        {
            // Appends each modifier whose flag is true followed by "+", e.g. {Ctrl:true,
            // Alt:false, Shift:true} gives "Ctrl+Shift+"; with no flag set it returns an empty
            // string.
            string returnstr = string.Empty;
            foreach (var item in hotKeys.Where(q=> q.Value == true))
            {
                returnstr += item.Key.ToString()+"+";
            }
            return returnstr;
        }

        #region 设置TAB相关

        /// <summary>
        /// 快捷键设置界面切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The red guide dot is shown on any selection change while the "hotkeyitem" guide
            // status is set; it is cleared only when the hotkey page opens.
            bool isRedPointStatus = HotKeyManager.GetIsGuideStatus("hotkeyitem");
            if (isRedPointStatus)
            {
                RedPoint.Visibility = Visibility.Visible;               
            }
            // 没有移除项时不处理
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            // 如果鼠标在输入框中且出现错误，不允许滑动
            if (_listboxStatus && (e.RemovedItems[0] as ListBoxItem).Tag.ToString() == hotkeySettingType && LocalToRepeatHotKey())
            {
                // Leaving the hotkey page is refused when LocalToRepeatHotKey finds a visible
                // popup or an enabled duplicate; index 2 must be the hotkey item, and setting it
                // raises this handler again, which then shows the hotkey page.
                _listboxStatus = false;
                (sender as ListBox).SelectedIndex = 2;
                return;
            }
            _listboxStatus = true;
            // All three pages are collapsed first, so at most one is visible afterwards; an item
            // whose Tag matches none of the three leaves all of them hidden.
            ListBoxItem listBoxItem = (sender as ListBox).SelectedItem as ListBoxItem;

            //处理每个配置项的显隐
            basicSetting.Visibility = Visibility.Collapsed;
            functionSetting.Visibility = Visibility.Collapsed;
            hotkeySetting.Visibility = Visibility.Collapsed;

            if (listBoxItem.Tag.ToString() == _basicSettingType)
            {
                basicSetting.Visibility = Visibility.Visible;
                return;
            }
            else if (listBoxItem.Tag.ToString() == functionSettingType)
            {
                functionSetting.Visibility = Visibility.Visible;
                return;
            }
            else if (listBoxItem.Tag.ToString() == hotkeySettingType)
            {
                RedPoint.Visibility = Visibility.Collapsed;
                if (isRedPointStatus)
                {
                    HotKeyManager.ChangeGuideStatus("hotkeyitem");
                }
                hotkeySetting.Visibility = Visibility.Visible;
                // Reports a page event through BratenorControl each time the hotkey page is shown.
                BratenorControl.SendActionAnywhere(25109, "Product.SystemSetting", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.PAGE, null, "快捷键设置");
                return;
            }
        }

        private void SmallWindowComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as happens while the items are being rebound, is not saved.
            if (sender is System.Windows.Controls.ComboBox && (sender as System.Windows.Controls.ComboBox).SelectedValue != null)
            {
                SmallWindowConfig.Instance.SetValue(ConfigureKeys.DefaultOpen, (sender as System.Windows.Controls.ComboBox).SelectedValue.ToString());
            }
        }
        /// <summary>
        /// Stores the new state as lower-case "true"/"false" under the control's Tag; only radio
        /// buttons also call InvokeApplySettings so the change takes effect at once.
        /// </summary>
        private void CheckedHandle(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkbox)
            {
                personal_center.instance.SetValue(checkbox.Tag.ToString(), checkbox.IsChecked.ToString().ToLower(), true);
            }
            else if (sender is RadioButton rb)
            {
                personal_center.instance.SetValue(rb.Tag.ToString(), rb.IsChecked.ToString().ToLower(), true);
                ConsoleEvents.InvokeApplySettings();
            }
        }
        #endregion

        #region 快捷键设置相关
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Raises a new MouseWheel event from the grid with the same delta so it also travels
            // up to the grid's ancestors, then closes every open combo box drop-down in the
            // control so none stays open while the list moves.
            var mouseWheelEventArg =
                new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            mouseWheelEventArg.RoutedEvent = UIElement.MouseWheelEvent;
            mouseWheelEventArg.Source = sender;
            (sender as System.Windows.Controls.DataGrid).RaiseEvent(mouseWheelEventArg);
            List<ComboBox> cbList = Helpers.FindVisualChildren<ComboBox>(this);
            foreach (var cb in cbList)
            {
                cb.IsDropDownOpen = false;
            }
        }
        private void DataGridColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.Source == null)
            {
                return;
            }
            // titlegrid carries the visible headers; its column widths are copied by index into
            // all five data grids, so each must have at least as many columns as titlegrid.
            for (int i = 0; i < titlegrid.Columns.Count; i++)
            {
                CommonDatagrid.Columns[i].Width = titlegrid.Columns[i].Width;
                QuoteDatagrid.Columns[i].Width = titlegrid.Columns[i].Width;
                TradeDatagrid.Columns[i].Width = titlegrid.Columns[i].Width;
                DrawLineDatagrid.Columns[i].Width = titlegrid.Columns[i].Width;
                ChartDatagrid.Columns[i].Width = titlegrid.Columns[i].Width;
            }
        }
        private void mytb_GotFocus(object sender, RoutedEventArgs e)
        {
            // Moves the caret to the end and unregisters the boss key while editing, so that
            // combination can be typed as a value; the handler is removed before being added so
            // repeated focus never attaches it twice. The sender must be a TextBoxHotKeyControl.
            TextBox tb = sender as TextBox;
            tb.SelectionStart = tb.Text.Length;
            Weldalio.Sdk.BossKey.Current.UnregisterBossKey(_hwnd);
            (tb as TextBoxHotKeyControl).PreviewKeyDownAction -= TextBoxHotKeyHandle;
            (tb as TextBoxHotKeyControl).PreviewKeyDownAction += TextBoxHotKeyHandle;
            //记录最近一次操作的输入框
            _lastTextBox = tb;
        }
        /// <summary>
        /// 检测是否更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mytb_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Looks up the model by the Hotkey of the box's DataContext; with no DataContext the
            // lookup matches nothing and the method returns, and SingleOrDefault throws if two
            // models share a Hotkey.
            HotKeyModel hotkeymodel = _systemSettingViewModel.HotKeyModelsList.SingleOrDefault(a => a.Hotkey == ((sender as TextBox).DataContext as HotKeyModel)?.Hotkey);
            if (hotkeymodel == null)
            {
                return;
            }
            // 如果是以+结尾，则对应结果app中需为"无"
            if (hotkeymodel.HotKeyValue.Substring(hotkeymodel.HotKeyValue.Length - 1, 1).Trim() == "+")
            {
                (sender as TextBox).Text = _noneString;
                // A stored value ending in "+" has no main key, so both the box and the model are
                // set to none.
                hotkeymodel.HotKeyValue = _noneString;
            }
            // 如果显示的是无
            if (hotkeymodel.HotKeyValue == _noneString)
            {
                // A none value has no explanation text and uses the normal brushes.
                _systemSettingViewModel.HotKeyModelsList.Single(a => a.Hotkey == hotkeymodel.Hotkey).HotKeyValue = _noneString;
                _systemSettingViewModel.HotKeyModelsList.Single(a => a.Hotkey == hotkeymodel.Hotkey).Explain.ExplainText = string.Empty;
                SetCommonStyle(hotkeymodel);
            }
            // 如果当前键值本身为重复，则不允许替换，同时变色
            CheckCurrentListStatus();
            // The list check runs before saving, so a value that now duplicates another enabled
            // row is marked as a duplicate and not saved; a value that only conflicts with another
            // program is still saved.
            if (hotkeymodel.Explain.ExplainText != _repeatHotKey)
            {
                HotKeyManager.SaveHotKeyConfig(hotkeymodel.Hotkey, hotkeymodel.HotKeyValue);
            }
            // Pairs with the unregister in mytb_GotFocus, so the boss key is active again once
            // editing ends.
            Weldalio.Sdk.RegisterHotKey.Current.RegisterBossKey(_hwnd);
            if (System.Windows.Input.Keyboard.FocusedElement == null)
            {
                return;
            }
            // When focus has moved into another window, a queued call focuses this control and
            // then the element that held focus.
            if (SystemSettingWindow.GetInstance().WeldalioWindow != System.Windows.Window.GetWindow(Keyboard.FocusedElement as DependencyObject))
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    IInputElement focusEl = Keyboard.FocusedElement;
                    this.Focus();
                    focusEl.Focus();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Re-entry guard for PART_WheelComboBox_SelectionChanged, so flipping the partner wheel
        /// setting does not flip this one back.
        /// </summary>
        bool isSelectChanging = false;
        private void PART_WheelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 区分出来的快捷键的绑定
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            ComboBox cob = sender as ComboBox;
            // Saves the chosen item's text for this row; the early return above skips the first
            // selection made during binding, which removes nothing.
            HotKeyManager.SaveHotKeyConfig((cob.DataContext as HotKeyModel).Hotkey, ((cob.SelectedValue as ComboBoxItem).Content as TextBlock).Text);
            if (isSelectChanging) // 如果更改此快捷键为加号，则另一快捷键轮换。另一快捷键修改时，则此快捷键改保持正号加+号       
            {
                return;
            }
            isSelectChanging = true;
            //如果是加号，则加减相反。如果加号设置为其他，则与加相反
            if ((cob.DataContext as HotKeyModel).Hotkey == HotkeyEnum.StockWheelThree)
            {
                // The plus and minus wheel rows hold opposite indexes 0 and 1, so the partner is
                // set to 1 minus its current index: if plus moves to 1, minus moves from 1 to 0.
                // If that change raises this handler, the guard lets the partner save its value
                // and return without flipping again.
                _systemSettingViewModel.HotKeyModelsList.Single(a => a.Hotkey == HotkeyEnum.StockWheelThreeMinus).SelectedIndex = 1 - _systemSettingViewModel.HotKeyModelsList.Single(a => a.Hotkey == HotkeyEnum.StockWheelThreeMinus).SelectedIndex;
            }
            else if ((cob.DataContext as HotKeyModel).Hotkey == HotkeyEnum.StockWheelThreeMinus)
            {
                _systemSettingViewModel.HotKeyModelsList.Single(a => a.Hotkey == HotkeyEnum.StockWheelThree).SelectedIndex = 1 - _systemSettingViewModel.HotKeyModelsList.Single(a => a.Hotkey == HotkeyEnum.StockWheelThree).SelectedIndex;
            }
            isSelectChanging = false;
        }
        private void ResetHotKeyButton_Click(object sender, RoutedEventArgs e)
        {
            // Only on confirmation: the saved config is reset and reloaded, the models are
            // refilled, the boss key is registered again, all five switches are turned on and any
            // open popup is closed.
            if (DialogWindowShow.Show("确认将所有快捷键恢复为默认值？", "恢复默认", "确认恢复", "取消", null, null, true, false) == StandardDialogResult.OK)
            {
                HotKeyManager.ResetMyHotKeyConfigXml();
                HotKeyManager.LoadHotKeyXml();
                ResetHotKeyList(_systemSettingViewModel.HotKeyModelsList);
                Weldalio.Sdk.RegisterHotKey.Current.RegisterBossKey(_hwnd);
                commonSwitch.IsChecked = true;
                quoteSwitch.IsChecked = true;
                tradeSwitch.IsChecked = true;
                drawLineSwitch.IsChecked = true;
                chartSwitch.IsChecked = true;
                if (_popupGrid != null && _popupGrid.Visibility == Visibility.Visible)
                {
                    _popupGrid.Visibility = Visibility.Hidden;
                    gridInScroll.Children.Remove(_popupGrid);
                    _popUpTimer.Stop();
                }
                
            }
        }
        /// <summary>
        /// For each global hotkey in HotKeyManager, finds the model with the same enum (Single
        /// throws if there is none or more than one) and copies the enum field's
        /// HotKeyDescriptorAttribute data plus the current value and enable flag; the final
        /// ConfilictWarn_Checked(null, null) re-marks the rows using the toggle's current state.
        /// </summary>
        public void ResetHotKeyList(ObservableCollection<HotKeyModel> hotKeyModels)
        {           
            // 列表在添加时，先进行一轮重置；在windows注册时，先进行一轮重置，随后注册时有改动则更改
            foreach (Weldalio.Sdk.GlobalHotKeyModel item in HotKeyManager.HotKeyGlobalValueList)
            {
                HotKeyModel hotKeyModel = hotKeyModels.Single(a => a.Hotkey == item.GlobalHotkeyEnum);
                // Reads the attribute from the enum field by reflection; desc[0] assumes each
                // hotkey enum field carries one.
                var desc = item.GlobalHotkeyEnum.GetType().GetField(item.GlobalHotkeyEnum.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true) as HotKeyDescriptorAttribute[];
                hotKeyModel.KeyType = desc[0].KeyType;
                hotKeyModel.Description = desc[0].Description;
                hotKeyModel.IsTextBox = desc[0].IsTextBox;
                hotKeyModel.IsUserControlEnable = desc[0].IsUserControlEnable;
                hotKeyModel.IsSystemHotKey = desc[0].IsSystemHotkey;
                hotKeyModel.Hotkey = item.GlobalHotkeyEnum; // Description绑定hotkey而非descriotion
                hotKeyModel.HotKeyValue = item.GlobalHotKeyValue;
                hotKeyModel.IsHotKeyEnable = item.GlobalEnable;
                ResetCurrentCommonStyle(hotKeyModel);
            }
            ConfilictWarn_Checked(null, null);

        }
        /// <summary>
        /// Priority order: a system hotkey always shows the system text, then none shows no text,
        /// and anything else shows the normal text; all three get the normal brushes.
        /// </summary>
        private void ResetCurrentCommonStyle(HotKeyModel hotKeyModel)
        {
            if (hotKeyModel.IsSystemHotKey)
            {
                hotKeyModel.Explain.ExplainText = _systemHotKey;
            }
            else if (hotKeyModel.HotKeyValue == _noneString)
            {
                hotKeyModel.Explain.ExplainText = string.Empty;
            }
            else
            {

                hotKeyModel.Explain.ExplainText = _normalHotKey;
            }
            SetCommonStyle(hotKeyModel);
        }
        /// <summary>
        /// Duplicate rows get red text and a red box border.
        /// </summary>
        private void SetWarnStyle(HotKeyModel hotKeyModel)
        {
            hotKeyModel.Explain.ExplainTextBrush = Theme.Brushes[BrushKeys.Red6]; 
            hotKeyModel.Explain.ExplainTextBoxBorderBrush = Theme.Brushes[BrushKeys.Red6];
        }
        private void SetCommonStyle(HotKeyModel hotKeyModel)
        {
            hotKeyModel.Explain.ExplainTextBrush = Theme.Brushes[BrushKeys.C2]; // 标识颜色
            hotKeyModel.Explain.ExplainTextBoxBorderBrush = Theme.Brushes[BrushKeys.L2];
        }
        /// <summary>
        /// Conflicting rows get red text but keep the normal border, which sets them apart from
        /// duplicates.
        /// </summary>
        private void SetConfilictStyle(HotKeyModel hotKeyModel)
        {
            hotKeyModel.Explain.ExplainTextBrush = Theme.Brushes[BrushKeys.Red6]; // 标识颜色
            hotKeyModel.Explain.ExplainTextBoxBorderBrush = Theme.Brushes[BrushKeys.L2];
        }
        /// <summary>
        /// These brushes are assigned directly rather than bound to resources, so a theme change
        /// must reapply them: C1 for enabled categories and C3 for disabled ones;
        /// CheckCurrentListStatus reapplies the row brushes.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            commonExpenderText.Foreground = commonSwitch.IsChecked.Value ? Theme.Brushes[BrushKeys.C1] : Theme.Brushes[BrushKeys.C3];
            quoteExpenderText.Foreground = quoteSwitch.IsChecked.Value ? Theme.Brushes[BrushKeys.C1] : Theme.Brushes[BrushKeys.C3];
            tradeExpenderText.Foreground = tradeSwitch.IsChecked.Value ? Theme.Brushes[BrushKeys.C1] : Theme.Brushes[BrushKeys.C3];
            drawLineExpenderText.Foreground = drawLineSwitch.IsChecked.Value ? Theme.Brushes[BrushKeys.C1] : Theme.Brushes[BrushKeys.C3];
            chartExpenderText.Foreground = chartSwitch.IsChecked.Value ? Theme.Brushes[BrushKeys.C1] : Theme.Brushes[BrushKeys.C3];
            CheckCurrentListStatus();
            UpdatePathStroke(commonExpander);
            UpdatePathStroke(quoteExpander);
            UpdatePathStroke(tradeExpander);
            UpdatePathStroke(drawLineExpander);
            UpdatePathStroke(chartExpander);
        }
        /// <summary>
        /// 展示弹出框
        /// </summary>
        private void ShowWarn(int gridRow,TextBox textbox,Expander expander)
        {
            // The popup is built once and reused; if it is already showing, it is first removed
            // from gridInScroll so it is never added twice.
            if (_popupGrid == null)
            {
                // 实例化并添加，显示三秒时间
                _popupGrid = GetMSPopupContent();
                _popupGrid.Visibility = Visibility.Hidden;
            }
            if (_popupGrid.Visibility == Visibility.Visible)
            {
                _popupGrid.Visibility = Visibility.Hidden;
                gridInScroll.Children.Remove(_popupGrid);
            }
            int rowCount = gridInScroll.RowDefinitions.Count;
            gridInScroll.AddChild(_popupGrid, 0, 1, gridRow, rowCount);
            // Layout is run first and the placement is queued on the dispatcher, so TranslatePoint
            // sees arranged positions. The popup's left edge sits half the box width left of the
            // box and its top 33 above it: a 120-wide box at (300, 50) gives a margin of (240,
            // 17).
            UpdateLayout();
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _popupGrid.Visibility = Visibility.Visible ;
                    _popupGrid.Tag = expander.Name;
                    _popUpTimer.Start();
                    Point point = textbox.TranslatePoint(new Point(0, 0), expander);
                    _popupGrid.Margin = new Thickness(point.X - textbox.ActualWidth / 2, point.Y - 33, 0, 0);
                    Point textBoxTopLeft = textbox.TranslatePoint(new Point(0, 0), PlusBorder);
                    // When the box lies more than 40 above PlusBorder and the view is scrolled at
                    // least 30 down, the view moves up by 30.
                    if (textBoxTopLeft.Y < -40 && hotkeyScroviewer.VerticalOffset >= 30)
                    {
                        hotkeyScroviewer.ScrollToVerticalOffset(hotkeyScroviewer.VerticalOffset-30);
                    }
                }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        // 检测功能键是否冲突，KeyDown事件中并未返回目前系统被占用的快捷键，因此信息需要自设
        private bool CheckConflictWithOthers(HotKeyModel hotKeyModel)
        {
            // Returns false when conflict warnings are off, for the two wheel rows and
            // TbloutIBWindow, and for none. Otherwise the last '+' part of RealHotKey is the main
            // key and the parts in _controlKeylist are the modifiers.
            if (!ConfilictWarn.IsChecked.Value)
            {
                return false;
            }
            // 桌宠、上下快捷键不检测，且为无时跳过
            if (hotKeyModel.Hotkey == HotkeyEnum.StockWheelThree || hotKeyModel.Hotkey == HotkeyEnum.StockWheelThreeMinus || hotKeyModel.Hotkey == HotkeyEnum.TbloutIBWindow || 
                hotKeyModel.HotKeyValue == _noneString)
            {
                return false;
            }
            string[] hotKeys = hotKeyModel.RealHotKey.Trim().Split('+');
            var hotKey = SplitControlKey(hotKeys);
            var functionKey = hotKeys[hotKeys.Count() - 1].Trim();
            //字母键通过key转换成ascll码，其他通过已存储的keyvalue键值对。因为获取的快捷键Key和app内添加的Key值名称不一致
            if (HotKeyDictionaries.InpuKeyForRegisterDic.ContainsValue(functionKey))
            {
                // The main key's name can map to several key codes; the result is true if any of
                // them cannot be registered, and the || stops further attempts once one has
                // failed.
                var kvList = HotKeyDictionaries.InpuKeyForRegisterDic.Where(a => a.Value == functionKey);
                bool checkStatus = false;
                if (kvList.ToList().Count >= 1)
                {
                    foreach (var item in kvList.ToList())
                    {
                        checkStatus = checkStatus || !RegisterKey(hotKey, (uint)item.Key);
                    }
                    return checkStatus;
                }
            }
            else
            {
                // Names not in the table use the ASCII code of their first character, which for
                // A–Z and 0–9 equals the virtual-key code: "Ctrl+Alt+K" tries 'K' (75) with
                // Control|Alt.
                byte[] bt = Encoding.ASCII.GetBytes(functionKey);
                if (bt.Length>0)
                {
                    return !RegisterKey(hotKey, bt[0]);
                }
            }
            return false;
        }
        /// <summary>
        /// Keeps only the parts that name a modifier, trimmed and in their original order, e.g.
        /// ["Ctrl","Alt","K"] gives ["Ctrl","Alt"].
        /// </summary>
        private List<string> SplitControlKey(string[] stringlength)
        {
            List<string> returnKey = new List<string>();
            for (int i = 0; i < stringlength.Length; i++)
            {
                if (_controlKeylist.Contains(stringlength[i].Trim()))
                {
                    returnKey.Add(stringlength[i].Trim());
                    
                }
            }
            return returnKey;
        }
        /// <summary>
        /// The first name sets the flags and each later one is ORed in, so ["Ctrl","Alt"] gives
        /// Control|Alt and an empty list gives 0. The hotkey is registered and released at once:
        /// success means no one else held the combination.
        /// </summary>
        private bool RegisterKey(List<string> mad,uint functionKey)
        {
            WinApi.KeyModifiers modifiers = 0;
            foreach (var s in mad)
            {
                if (mad.IndexOf(s) == 0)
                {
                    modifiers = _controlKeys[s];
                }
                else
                {
                    modifiers = modifiers | _controlKeys[s];
                }
            }
            bool success = WinApi.RegisterHotKey(_hwnd, _regHotKeyId, modifiers, functionKey);
            WinApi.UnregisterHotKey(_hwnd, _regHotKeyId);
            return success;
        }
        /// <summary>
        /// 冲突检测按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfilictWarn_Checked(object sender, RoutedEventArgs e)
        {
            // Stores the toggle first. When turned on, all enabled rows are fully rechecked; when
            // turned off, only rows marked as conflicting are re-marked, with no conflict test.
            HotKeyManager.ChangeConfilictWarnChecked(ConfilictWarn.IsChecked.Value);
            if (ConfilictWarn.IsChecked == true)
            {
                CheckCurrentListStatus();
                return;
            }
            // 清空冲突状态
            foreach (HotKeyModel model in _systemSettingViewModel.HotKeyModelsList.Where(a => a.IsHotKeyEnable).Where(a => a.Explain.ExplainText == _conflictHotKey))
            {
                // A none row keeps its text but gets the normal brushes.
                if (model.HotKeyValue == _noneString)
                {
                    SetCommonStyle(model);
                    continue;
                }
                // 非无状态则按照正常检测（重复或正常）进行
                var hotKeyEnable = _systemSettingViewModel.HotKeyModelsList.Where(a => a.IsHotKeyEnable);
                var enableAndRealKey = hotKeyEnable.Where(a => a.RealHotKey == model.RealHotKey);
                // 如果目前的列表中存在多个重复值，则设置为重复值
                if (enableAndRealKey.ToList().Count > 1)
                {
                    foreach(HotKeyModel hotKeyModel in enableAndRealKey)
                    {
                        hotKeyModel.Explain.ExplainText = _repeatHotKey;
                        SetWarnStyle(hotKeyModel);
                    }
                }
                else
                {
                    // 这里不做冲突检测了，正常比较即可
                    ResetCurrentCommonStyle(model);
                }
            }
        }
        private void Switch_Checked(object sender, RoutedEventArgs e)
        {
            // Layout is updated first so the expander templates used by UpdatePathStroke and the
            // header TextBlock search exist. The sender decides the category and its expander; the
            // expander follows the switch.
            UpdateLayout();
            Expander expander = null;
            CheckBox checkbox = sender as CheckBox;
            KeyTypeEnum keyType = KeyTypeEnum.Common;
            if (checkbox == commonSwitch)
            {
                keyType = KeyTypeEnum.Common;
                commonExpander.IsExpanded = checkbox.IsChecked.Value;
                expander = commonExpander;
            }
            else if (checkbox == quoteSwitch)
            {
                keyType = KeyTypeEnum.Quote;
                quoteExpander.IsExpanded = checkbox.IsChecked.Value;
                expander = quoteExpander;
            }
            else if (checkbox == tradeSwitch)
            {
                keyType = KeyTypeEnum.Trade;
                tradeExpander.IsExpanded = checkbox.IsChecked.Value;
                expander = tradeExpander;
            }
            else if (checkbox == drawLineSwitch)
            {
                keyType = KeyTypeEnum.DrawLine;
                drawLineExpander.IsExpanded = checkbox.IsChecked.Value;
                expander = drawLineExpander;
            }
            else if (checkbox == chartSwitch)
            {
                keyType = KeyTypeEnum.Chart;
                chartExpander.IsExpanded = checkbox.IsChecked.Value;
                expander = chartExpander;
            }
            // 如果弹出状态为启用，则清除
            if (_popupGrid != null && _popupGrid.Visibility == Visibility.Visible)
            {
                // Closes the popup only when its Tag names this switch's expander, so a popup for
                // another category stays open.
                if (_popupGrid.Tag as string == expander?.Name)
                {
                    _popupGrid.Visibility = Visibility.Hidden;
                    gridInScroll.Children.Remove(_popupGrid);
                    _popUpTimer.Stop();
                }               
            }
            TextBlock textBlock = expander?.Header as StackPanel != null ? Helpers.GetFirstVisualChild<TextBlock>(expander?.Header as StackPanel) : null;           
            // Takes the text inside the last pair of parentheses, e.g. "常用 (已启用)" gives "已启用",
            // which is then replaced; without parentheses the regex returns the whole header, and
            // the whole text is replaced.
            string curStatus = Regex.Replace(textBlock.Text, @"(.*\()(.*)(\).*)", "$2");
            if (checkbox.IsChecked.Value)
            {
                textBlock.Text = textBlock.Text.Replace(curStatus, "已启用");
                textBlock.Foreground = Theme.Brushes[BrushKeys.C1];
            }
            else
            {
                textBlock.Text = textBlock.Text.Replace(curStatus, "未启用");
                textBlock.Foreground = Theme.Brushes[BrushKeys.C3];
            }
            // 更新path的颜色
            UpdatePathStroke(expander);

            // The category state is stored before LoadHotKeyXml so the reload sees the new switch;
            // the models are then updated and rechecked.
            HotKeyManager.ChangeKeyTypeStatus(keyType, checkbox.IsChecked.Value);
            // 将配置的键值应用到列表中以及注册中
            HotKeyManager.LoadHotKeyXml();
            UpdateHotKeyListWhenSwitchCheckChange(keyType, checkbox.IsChecked.Value);
            CheckCurrentListStatus();
        }
        /// <summary>
        /// The arrow Path lives inside the HeaderSite toggle's template; it is coloured C1 when the
        /// category switch is on and C3 when it is off.
        /// </summary>
        private void UpdatePathStroke(Expander expander)
        {
            CheckBox checkbox = null;
            if (expander == commonExpander) { checkbox = commonSwitch; }
            else if (expander == quoteExpander) { checkbox = quoteSwitch; }
            else if (expander == tradeExpander) { checkbox = tradeSwitch; }
            else if (expander == drawLineExpander) { checkbox = drawLineSwitch; }
            else if (expander == chartExpander) { checkbox = chartSwitch; }
            if ((expander.Template.FindName("HeaderSite", expander) as ToggleButton) == null)
            {
                return;
            }
            Path path = (expander.Template.FindName("HeaderSite", expander) as ToggleButton).Template.FindName("arrow", (expander.Template.FindName("HeaderSite", expander) as ToggleButton)) as Path;
            if(checkbox.IsChecked.Value)
            {
                path.Stroke = Theme.Brushes[BrushKeys.C1];
            }
            else
            {
                path.Stroke = Theme.Brushes[BrushKeys.C3];
            }
        }
        /// <summary>
        /// 更改按钮状态时，修改对应一栏的数据状态
        /// </summary>
        private void UpdateHotKeyListWhenSwitchCheckChange(KeyTypeEnum keyTypeEnum,bool checkStatus)
        {
            foreach(HotKeyModel model in _systemSettingViewModel.HotKeyModelsList)
            {
                // 开启只专注于自设快捷键（且isusercontrol能生效的情况下）；
                if (!model.IsSystemHotKey && model.KeyType == keyTypeEnum)
                {
                    model.IsHotKeyEnable = checkStatus;
                }
            }
        }
        /// <summary>
        /// Expansion is refused while the category switch is off, by collapsing again and handling
        /// the event; a popup belonging to this expander is closed in every case.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            Expander expander = sender as Expander;
            if (expander == commonExpander)
            {
                if (!commonSwitch.IsChecked.Value)
                {
                    expander.IsExpanded = false;
                    e.Handled = true;
                }
            }
            if (expander == quoteExpander)
            {
                if (!quoteSwitch.IsChecked.Value)
                {
                    expander.IsExpanded = false;
                    e.Handled = true;
                }
            }
            if (expander == tradeExpander)
            {
                if (!tradeSwitch.IsChecked.Value)
                {
                    expander.IsExpanded = false;
                    e.Handled = true;
                }
            }
            if (expander == drawLineExpander)
            {
                if (!drawLineSwitch.IsChecked.Value)
                {
                    expander.IsExpanded = false;
                    e.Handled = true;
                }
            }
            if (expander == chartExpander)
            {
                if (!chartSwitch.IsChecked.Value)
                {
                    expander.IsExpanded = false;
                    e.Handled = true;
                }
            }
            // 如果弹出状态为启用，则清除
            if ( _popupGrid != null && _popupGrid.Visibility == Visibility.Visible)
            {
                if (_popupGrid.Tag as string == expander?.Name)
                {
                    _popupGrid.Visibility = Visibility.Hidden;
                    gridInScroll.Children.Remove(_popupGrid);
                    _popUpTimer.Stop();
                }
            }
        }
        // 启用后对已启用冲突验证
        private void CheckCurrentListStatus()
        {
            // Walks the enabled rows only. The boss key is unregistered before its row is tested
            // and registered again afterwards, so its own registration is not held during the
            // trial registration.
            foreach (HotKeyModel model in _systemSettingViewModel.HotKeyModelsList.Where(a => a.IsHotKeyEnable))
            {
                if (model.Hotkey == HotkeyEnum.Boss)
                {
                    Weldalio.Sdk.BossKey.Current.UnregisterBossKey(_hwnd);
                }
                // 为无时直接正常状态
                if (model.HotKeyValue == _noneString)
                {
                    SetCommonStyle(model);
                    continue;
                }
                // 如果为重复输入，则栏内匹配，否则为系统功能冲突
                if (model.Explain.ExplainText == _repeatHotKey)
                {
                    // 在列表中找是否有重复，无重复则恢复
                    if (!_systemSettingViewModel.HotKeyModelsList.Where(a => a.IsHotKeyEnable).Where(a => a.Hotkey != model.Hotkey).Any(a => a.RealHotKey == model.RealHotKey))
                    {
                        // A row marked duplicate that no longer matches any other enabled row is
                        // tested again: it becomes a conflict, or it is restored and saved, since
                        // its save was skipped while it was a duplicate. The continue skips the
                        // general pass below.
                        if (CheckConflictWithOthers(model))
                        {
                            model.Explain.ExplainText = _conflictHotKey;
                            SetConfilictStyle(model);
                        }
                        else
                        {
                            ResetCurrentCommonStyle(model);
                            // 正常值 保存并更新
                            HotKeyManager.SaveHotKeyConfig(model.Hotkey, model.HotKeyValue);
                            if (model.Hotkey == HotkeyEnum.Boss)
                            {
                                Weldalio.Sdk.RegisterHotKey.Current.RegisterBossKey(_hwnd);
                            }
                        }
                        continue;
                    }
                }
                // General pass: if two or more enabled rows share a RealHotKey, all of them are
                // marked duplicate; e.g. rows A and B both "Ctrl+Alt+K" are both marked, and
                // neither is saved on focus loss.
                var hotKeyEnable = _systemSettingViewModel.HotKeyModelsList.Where(a => a.IsHotKeyEnable);
                var enableAndRealKey = hotKeyEnable.Where(a => a.RealHotKey == model.RealHotKey);
                // 如果目前的列表中存在多个重复值，则设置为重复值
                if (enableAndRealKey.ToList().Count > 1)
                {
                    foreach (HotKeyModel hotKeyModel in enableAndRealKey)
                    {
                        hotKeyModel.Explain.ExplainText = _repeatHotKey;
                        SetWarnStyle(hotKeyModel);
                    }
                }
                else
                {
                    if (CheckConflictWithOthers(model))
                    {
                         model.Explain.ExplainText = _conflictHotKey;
                         SetConfilictStyle(model);
                    }
                    else
                    {                       
                        ResetCurrentCommonStyle(model);
                    }
                }
                if (model.Hotkey == HotkeyEnum.Boss)
                {
                    Weldalio.Sdk.RegisterHotKey.Current.RegisterBossKey(_hwnd);
                }
            }
        }
        /// <summary>
        /// 查询重复的快捷键并定位
        /// </summary>
        /// <param name="hotKeyModel"></param>
        private void FindRepeatDatagridRow(HotKeyModel hotKeyModel)
        {
            // Maps the category to its grid, its expander and the row index (0–4) given to
            // ShowWarn; any other KeyType keeps the empty placeholder grid, so the search finds
            // nothing.
            DataGrid dataGrid = new DataGrid();
            Expander expander = new Expander();
            int gridRow = 0;
            switch (hotKeyModel.KeyType)
            {
                case KeyTypeEnum.Common:
                    dataGrid = CommonDatagrid;
                    expander = commonExpander;
                    gridRow = 0;
                    break;
                case KeyTypeEnum.Quote:
                    dataGrid = QuoteDatagrid;
                    expander = quoteExpander;
                    gridRow = 1;
                    break;
                case KeyTypeEnum.Trade:
                    dataGrid = TradeDatagrid;
                    expander = tradeExpander;
                    gridRow = 2;
                    break;
                case KeyTypeEnum.DrawLine:
                    dataGrid = DrawLineDatagrid;
                    expander = drawLineExpander;
                    gridRow = 3;
                    break;
                case KeyTypeEnum.Chart:
                    dataGrid = ChartDatagrid;
                    expander = chartExpander;
                    gridRow = 4;
                    break;
            }
            
            foreach (var x in dataGrid.Items)
            {
                if (x == hotKeyModel)
                {
                    // The expander is opened and the row selected and scrolled into view so its
                    // container is generated; if the container is still missing, no popup is
                    // shown.
                    expander.IsExpanded = true;                   
                    dataGrid.SelectedItem = x;
                    dataGrid.UpdateLayout();
                    dataGrid.ScrollIntoView(dataGrid.SelectedItem);

                    var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(x);
                    if (row == null)
                    {
                        return;
                    }
                    var column = dataGrid.Columns[1];
                    // The first TextBox in the row gets the popup and the focus.
                    TextBox content = Helpers.GetFirstVisualChild<TextBox>(row);
                    ShowWarn(gridRow, content, expander);
                    content.Focus();                    
                    return;
                }
            }
        }

        #endregion
        private void Datagrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Cell editing is always cancelled; values change only through the custom hotkey boxes
            // and wheel combo boxes.
            e.Cancel = true;
            return;
        }
        /// <summary>
        /// 少于三个激活条件的快捷键提示语
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The instructions window has one instance and opens only when it is not already
            // visible.
            if (!HotKeyInstructionsWindow.GetInstance().Visible)
            {
                HotKeyInstructionsWindow.GetInstance().ShowDialogWithLayer();
            }
        }
        /// <summary>
        /// 弹出气泡提示
        /// </summary>
        /// <returns></returns>
        private Grid GetMSPopupContent()
        {
            // Builds the bubble: a rounded, shadowed border holding the message, and a path from
            // (83,29) through (90,33) to (97,29), a 14-wide, 4-high V under the border. The 230×35
            // grid is aligned top-left so the Margin set in ShowWarn places it.
            TextBlock popTextBLock = new TextBlock() { Text = "快捷键冲突，请重新设置另外的快捷键" };
            WrapPanel textWrap = new WrapPanel() { };
            textWrap.Children.Add(popTextBLock);
            TextBlockExtension.SetForegroundKey(popTextBLock, BrushKeys.Gray9);
            TextBlockExtension.SetFontSizeKey(popTextBLock, FontKeys.Smaller);
            Border popBorder = new Border()
            {
                CornerRadius = new System.Windows.CornerRadius(3),
                BorderThickness = new System.Windows.Thickness(1),
                Margin = new System.Windows.Thickness(0, 3, 0, 5),
                Padding = new System.Windows.Thickness(12, 5, 12, 5)
            };
            BorderExtension.SetBorderBrushKey(popBorder, BrushKeys.F4);
            BorderExtension.SetBackgroundKey(popBorder, BrushKeys.F4);
            DropShadowEffect shadowEffect = new DropShadowEffect()
            {
                Opacity = 0.15,
                Direction = 270,
                ShadowDepth = 2,
                BlurRadius = 6,
            };
            popBorder.Effect = shadowEffect;
            // The shadow takes the F4 colour from the theme at the time the popup is built.
            shadowEffect.Color = Theme.SolidColorBrushes[BrushKeys.F4].Color;
            popBorder.Child = textWrap;
            // 弹出水平箭头
            PathGeometry pathGeoMetry = new PathGeometry();
            PathFigure pathFigure = new PathFigure() { StartPoint = new Point(83, 29) };
            pathFigure.Segments.Add(new LineSegment() { Point = new Point(90, 33) });
            pathFigure.Segments.Add(new LineSegment() { Point = new Point(97, 29) });
            pathGeoMetry.Figures.Add(pathFigure);
            Path triNeg = new Path();
            triNeg.Data = pathGeoMetry;
            triNeg.SetResourceReference(Path.FillProperty, BrushKeys.F4);
            triNeg.SetResourceReference(Path.StrokeProperty, BrushKeys.F4);
            triNeg.HorizontalAlignment = HorizontalAlignment.Left;
            triNeg.Margin = new Thickness(20, 0, 0, 0);
            Grid popupGrid = new Grid()
            {
                Width = 230,
                Height = 35,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Children = { popBorder, triNeg }
            };
            return popupGrid;
        }
        private void StackPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the header of an open expander closes the popup belonging to it; a click
            // on a closed expander is ignored.
            Expander expander = Helpers.FindVisualParent<Expander>(sender as StackPanel);
            if (!expander.IsExpanded)
            {
                return;
            }
            // 如果弹出状态为启用，则清除
            if (_popupGrid != null && _popupGrid.Visibility == Visibility.Visible && _popupGrid.Tag as string == expander.Name)
            {
                _popupGrid.Visibility = Visibility.Hidden;
                gridInScroll.Children.Remove(_popupGrid);
                _popUpTimer.Stop();
            }
        }
        /// <summary>
        /// 提供控件自用，更新依赖此处按钮数值的信息
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        /// <param name="value"></param>
        public void UpdateWheelStatusByDiy(HotkeyEnum hotkeyEnum, string value)
        {
            // Sets the row's value directly, with no save and no status check.
            _systemSettingViewModel.HotKeyModelsList.Single(a => a.Hotkey == hotkeyEnum).HotKeyValue = value;
        }

        /// <summary>
        /// 让鼠标无法在切换页面时重复状态依旧可以移动；   判断：离开输入框或列表为重复状态
        /// </summary>
        public bool LocalToRepeatHotKey()
        {
            // 如果当前依旧弹出错误的话，则不允许产生切换行为
            if (_popupGrid != null && _popupGrid.Visibility == Visibility.Visible)
            {
                // A visible popup means a warning is still open, so the caller must stay on the
                // hotkey page.
                return true;
            }
            // 如果当前正处于重复状态
            CheckCurrentListStatus();
            // After a full recheck, the first enabled duplicate the user can edit is located
            // (expanding its category, showing the popup and focusing its box) and true is
            // returned; other rows are not visited.
            foreach (HotKeyModel model in _systemSettingViewModel.HotKeyModelsList.Where(a => a.IsHotKeyEnable))
            {
                if (model.Explain.ExplainText == _repeatHotKey && model.IsUserControlEnable)
                {
                    // 切换展开项目，然后定位到对应行
                    FindRepeatDatagridRow(model);           
                    return true;
                }
            }
            return false;
        }
        private void TradeLock_Click(object sender, RoutedEventArgs e)
        {
            // Sends the lock state as bool.ToString() ("True"/"False"), unlike the lower-case form
            // CheckedHandle stores.
            ConsoleEvents.InvokeFutureHelper(new FutureHelperCommandArg
            {
                CommandType = FutureCommandType.FundChanged,
                MessageType = CommandMessageType.TradeLock,
                MessageArg = new string[] { TradeLock.IsChecked.ToString() }//通知老版本开多补多、委托面板开解锁
            });
        }
        #region 成员变量
        /// <summary>
        /// Built on first use by ShowWarn; its Tag holds the name of the expander it was shown for,
        /// which the close paths compare against.
        /// </summary>
        private Grid _popupGrid;
        private static KeyConverter _keyConvety = new KeyConverter();
        /// <summary>
        /// Set in mytb_GotFocus to the hotkey box that last got focus.
        /// </summary>
        private TextBox _lastTextBox;
        #endregion

    }
}
