/*
 * Builds and maintains a horizontal period selector for a chart: fixed trend and daily tags, one
 * tab per saved period, a combo box that takes over the tabs that do not fit, and a popup of check
 * boxes that edits which periods are saved. ReSetChartTabBar rebuilds every child from the period
 * list. PeriodPanel_SizeChanged then collapses trailing tabs by estimated width and reveals the
 * matching combo items, and ResetPeriodChecked restores the highlight from SelectCommand. Every
 * user choice passes through ChartTabBarSelectionChanged, which stores SelectCommand, syncs check
 * states and raises Period_SelectionChanged. Saving in the popup writes a settings string and
 * raises the static ConsoleEvents.ApplyPeriod, so every visible panel rebuilds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;
using System.Collections.Generic;
using MultiPageSettingInstance = Weldalio.Widgets.MultiPageSettingInstance;

namespace Weldalio.CompositeControl
{
	/// <summary>
	/// Toolbar of chart periods. Trend and daily are always shown as fixed buttons, and the user's
	/// chosen periods follow as tabs in _periodPanel. Tabs that do not fit collapse and reappear as
	/// items of _cmbPeriod, wrapped by _cmbPeriodTag. Every WeldalioTag carries a
	/// QuotationBarCommandInfo in Tag, and the code casts to it without checks.
	/// </summary>
	public class PeriodPanel : DockPanel,IDisposable
    {
        /// <summary>
        /// Read only while building tabs and the popup list, so a change takes effect at the next
        /// rebuild. Values set in an object initializer arrive after the constructor's first build,
        /// and apply once the panel becomes visible and rebuilds.
        /// </summary>
        public bool IsShowTick { get; set; }
        public bool IsShowSecond { get; set; } = true;
        /// <summary>
        /// Cleared only around the fallback selection in ResetPeriodChecked, so
        /// _cmbPeriod_SelectionChanged returns early and no period change is published for it.
        /// </summary>
        bool _isAllowChangePeriod = true;

        /// <summary>
        /// Hosts _cmbPeriod as its Content, which ReSetChartTabBar sets. It is visible only while
        /// at least one period tab is collapsed.
        /// </summary>
        WeldalioTag _cmbPeriodTag { get; set; } = new WeldalioTag() { TagType=TagType.Tab, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0), BorderThickness = new Thickness(0), Name = "PeriodSelector" };

        /// <summary>
        /// Filled at the end of each rebuild with the fixed trend and daily tags, followed by the
        /// period tabs. SetPeriod and ResetPeriodChecked search it in that order and skip collapsed
        /// entries.
        /// </summary>
        List<WeldalioTag> _btnList = new List<WeldalioTag>();

        /// <summary>
        /// Set just before ChartTabBarSelectionChanged, while _lastSelectTabItem is set just after.
        /// ChangeBtnVisibilityStatus can therefore compare the new source with the previous one to
        /// detect a move between the tabs and the combo tag.
        /// </summary>
        WeldalioTag _currentSelectTabItem;
        WeldalioTag _lastSelectTabItem;

        /// <summary>
        /// Shared by the fixed tags and the period tabs.
        /// </summary>
        string _radioBtnGroupName = "ChartTabBtn";
        private ComboBox _cmbPeriod { get; } = new ComboBox() { Padding = new Thickness(7, 1, 2, 0), FontSize = 12 };

        /// <summary>
        /// Opened by MorePeriodTag_Click below _morePeriodTag. It closes on Apply, when the panel
        /// is hidden, or on a click outside, since StaysOpen is set to false.
        /// </summary>
        private Popup _morePeriodDropDownPopup { get; } = new Popup() { Width = 80 };

        Border _borderMorePeriodSelector = new Border { BorderThickness = new Thickness(1) };

        private StackPanel _morePeriodSelector { get; } = new StackPanel() { Width = 80 };

        WeldalioTag _candleTag { get; set; }
        WeldalioTag _trendTag { get; set; }

        /// <summary>
        /// Opens the period settings popup instead of choosing a period. ReSetChartTabBar clears
        /// its group name, and the click handler unchecks it again.
        /// </summary>
        WeldalioTag _morePeriodTag { get; set; } = new WeldalioTag { Margin = new Thickness(2, 2, 2, 2), Padding = new Thickness(7, 0, 7, 0), Content = "▪▪▪", GroupName = "ChartTabBtn" };
        DockPanel _periodPanel = new DockPanel { LastChildFill = false };
        Weldalio.Sdk.LayoutWindow _ownerWindow;


        /// <summary>
        /// Holds the last published selection. ResetPeriodChecked uses it to re-check the matching
        /// control after a rebuild or resize; when it is null, the trend tag is checked instead.
        /// </summary>
        public QuotationBarCommandInfo SelectCommand { get; set; }

        #region 创建时间区间按钮

        /// <summary>
        /// Both buttons are created once and re-added to _morePeriodSelector each time the popup is
        /// rebuilt. Their handlers are detached and re-attached on every rebuild, so one click runs
        /// each handler once.
        /// </summary>
        Button _btnDiy = new Button() { Content = "自定义", Margin = new Thickness(0, 2, 0, 2), HorizontalAlignment = HorizontalAlignment.Center };
        Button _btnOk = new Button() { Content = "应 用", Width = 62, Margin = new Thickness(0, 4, 0, 4), HorizontalContentAlignment = HorizontalAlignment.Center };

        /// <summary>
        /// Invoked with the chosen command each time a selection is published. This includes
        /// programmatic IsChecked or SelectedItem changes that raise the Checked or
        /// SelectionChanged handlers.
        /// </summary>
        public Action<QuotationBarCommandInfo> Period_SelectionChanged;

        /// <summary>
        /// Builds the children before the resize and visibility handlers are attached. The handler
        /// on the static ConsoleEvents.ApplyPeriod is removed only by Dispose, so the static event
        /// keeps the panel reachable until then.
        /// </summary>
        public PeriodPanel(Weldalio.Sdk.LayoutWindow ownerWindow)
        {
            _ownerWindow = ownerWindow;
            this.LastChildFill = false;
            LoadPeriodBtn();
            this.SizeChanged += PeriodPanel_SizeChanged;
            this.IsVisibleChanged += PeriodPanel_IsVisibleChanged;
            ConsoleEvents.ApplyPeriod += ConsoleEvents_ApplyPeriod;
        }

        /// <summary>
        /// Runs for each subscribed panel whenever any panel saves new periods. Hidden panels skip
        /// the rebuild and catch up through PeriodPanel_IsVisibleChanged when they are shown.
        /// </summary>
        private void ConsoleEvents_ApplyPeriod()
        {
            if (this.IsVisible)
            {
                ApplyPeriods();
            }
            
        }

        public void SetPeriod(Period period)
        {
            // A period is selected only if a control for it is visible: first a tag in _btnList,
            // then a visible combo item. Checking an unchecked tag raises Button_Checked, and
            // selecting a different combo item raises the SelectionChanged handler; either one
            // publishes the period. If nothing matches, the selection is left unchanged.
            bool isSucess = false;
            //找button
            foreach (var button in _btnList)
            {
                var commandInfo = button.Tag as QuotationBarCommandInfo;
                if (period == commandInfo.period && button.Visibility==Visibility.Visible)
                {
                    button.IsChecked = true;
                    isSucess = true;
                    break;
                }
                
            }
            //找combo
            if (!isSucess&& _cmbPeriodTag.Visibility == Visibility.Visible)
            {
                foreach (var item in _cmbPeriod.Items)
                {
                    var commandInfo = (item as ComboBoxItem).Tag as QuotationBarCommandInfo;
                    if ((item as ComboBoxItem).Visibility==Visibility.Visible )
                    {
                        if (period==commandInfo.period)
                        {
                            _cmbPeriodTag.IsChecked = true;
                            _cmbPeriod.SelectedItem = item;
                            isSucess = true;
                            break;
                        }

                    }
                }
            }
        }

        private void PeriodPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible rebuilds from the saved periods, which picks up changes broadcast
            // while the panel was hidden. Hiding the panel closes the period popup.
            if (this.IsVisible)
            {
                ApplyPeriods();
            }
            else
            {
                _morePeriodDropDownPopup.IsOpen = false;
            }
        }

        private void CmbPeriodTag_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on the tunnelling preview, before the combo box sees the press. While the combo
            // tag is unchecked, the first press only activates the combo's current item, and
            // marking the event handled keeps the drop-down closed. Once the tag is checked,
            // presses pass through and open the list.
            if (!_cmbPeriodTag.IsChecked.Value)
            {
                ClickPeriodTag();
                e.Handled = true;
            }
        }

        private void ApplyPeriods()
        {
            // Rebuilding resets every check state, so ResetPeriodChecked must follow to restore
            // the highlight from SelectCommand.
            LoadPeriodBtn();
            ResetPeriodChecked();
        }

        private void ClickPeriodTag()
        {
            _cmbPeriodTag.IsChecked = true;

            // With no selected item the tag is checked, but nothing is published.
            if (_cmbPeriod.SelectedItem != null)
            {
                var commandInfo = (_cmbPeriod.SelectedItem as ComboBoxItem).Tag as QuotationBarCommandInfo;
                _currentSelectTabItem = _cmbPeriodTag;
                ChartTabBarSelectionChanged(commandInfo);
                _lastSelectTabItem = _cmbPeriodTag;
            }

        }
        
        private void BtnDiy_Click(object sender, RoutedEventArgs e)
        {
            var window = new WeldalioWindow(is_need_resize_border: true)
            {
                Title = "自定义周期",
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize
            };
            var ctrl = new CustomPeriodSetCtrol();
            window.Content = ctrl;
            window.Owner = WeldalioWindow.GetParentWindow(this);
            window.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            window.EnableEscapeQuit();
            window.EnableDragging();
            window.Loaded += CustomPeriodWindow_Loaded;
            window.Closed += CustomPeriodWindow_Closed;
            // ShowDialog blocks until the custom period window closes. The broadcast below
            // therefore runs only afterwards, and every visible panel rebuilds from the saved
            // period list.
            window.ShowDialog();
            //更新界面周期显示按钮
            ConsoleEvents.InvokeApplyPeriod();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Saves the periods checked in the popup's shared check box list as one string of
            // "id|name," entries, then broadcasts so that every visible panel rebuilds. Example:
            // two checked periods give "id1|name1,id2|name2," with a trailing comma.
            List<Period> ListNow = new List<Period>();
            foreach (var item in MultiPageSettingInstance.get_instance().list_check_box)
            {
                if (item.IsChecked == true)
                {
                    ListNow.Add((Period)item.Tag);
                }
            }

            _morePeriodDropDownPopup.IsOpen = false;
            // Accumulates the string to be saved.
            string oldValue = string.Empty;
            foreach (Period itemOld in ListNow)
            {
                oldValue += string.Format("{0}|{1},", itemOld.Id(),itemOld.name);
            }
            //确保最后一个至少有一个周期
            if (ListNow.Count == 0)
            {
                var period = Periods.day;
                oldValue += string.Format("{0}|{1},", period.Id(), period.name);
            }

            personal_center.instance.SetValue("periods/show_period", oldValue, true);

            ConsoleEvents.InvokeApplyPeriod();
        }

        private void CustomPeriodWindow_Closed(object sender, EventArgs e)
        {
            (sender as WeldalioWindow).Closed -= CustomPeriodWindow_Closed;
            (sender as WeldalioWindow).Loaded -= CustomPeriodWindow_Loaded;
        }

        private void CustomPeriodWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Restyles the dialog once loaded: no caption border, a fixed size, and hidden
            // minimize and maximize buttons.
            WeldalioWindow window = sender as WeldalioWindow;
            (window.CaptionBar).BorderThickness = ThickNessHelper.zero;
            window.ResizeMode = ResizeMode.NoResize;
            window.SetTitleContent("自定义周期");
            window.MinimizeButton.Visibility = Visibility.Collapsed;
            window.MaximizeButton.Visibility = Visibility.Collapsed;
        }
        #endregion

        private void PeriodPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A width of zero would make every tab fail the fit test below and collapse, so the
            // method returns without changing any visibility.
            if (this.ActualWidth == 0)
            {
                return;
            }
            double visibleWidth = 0;//计算combobox之外的可见options文字的长度
            // Sums an estimated width for each visible fixed child other than the tab panel and
            // the combo tag. Each estimate is the content's text width in the Smaller font plus
            // 18.
            foreach (FrameworkElement item in this.Children)
            {
                if (item != null)
                {
                    if (item.Visibility == Visibility.Visible)
                    {
                        if (item != _periodPanel && item != _cmbPeriodTag)
                        {
                            ContentControl contentControl = item as ContentControl;
                            if (contentControl != null)
                            {
                                if (contentControl.Content != null)
                                {
                                    var formatText = Helpers.MakeFormattedText(contentControl.Content.ToString(), Brushes.White, Theme.Fonts[FontKeys.Smaller]);
                                    double visibleoptionWidth = formatText.Width + 18;
                                    visibleWidth = visibleWidth + visibleoptionWidth;
                                }
                            }
                        }
                    }
                }
            }
            // Once set, this flag stays true, so the collapsed tabs always form a trailing run.
            bool showTag = false;
            //添加combo中的option
            List<Period> listRemove = new List<Period>();
            //影藏按键
            foreach (UIElement item in _periodPanel.Children)
            {
                WeldalioTag tag = item as WeldalioTag;
                if (tag != null)
                {
                    // Each tab is estimated at 53 and is kept only while the used width plus 159
                    // stays below ActualWidth. Example: fixed controls use 120 and the width is
                    // 400. Tab 1 tests 279 and is kept (used width 173); tab 2 tests 332 (226);
                    // tab 3 tests 385 (279); tab 4 tests 438, so it and every later tab collapse.
                    if (showTag == false && visibleWidth + 53 + 53 * 2 >= this.ActualWidth)
                    {
                        showTag = true;
                    }

                    if (showTag)
                    {
                        tag.Visibility = Visibility.Collapsed;
                        Period removePeriod = (tag.Tag as QuotationBarCommandInfo).period;
                        listRemove.Add(removePeriod);
                    }
                    else
                    {
                        tag.Visibility = Visibility.Visible;
                        visibleWidth = visibleWidth + 53;
                    }
                }
            }
            _cmbPeriodTag.Visibility = (showTag) ? Visibility.Visible : Visibility.Collapsed;
            // Each combo item is visible exactly when its period's tab is collapsed, because tabs
            // and items were added in pairs for the same periods. When nothing collapsed, only the
            // combo tag is hidden and the item visibility is left as it was.
            if (showTag)
            {
                foreach (ComboBoxItem item in _cmbPeriod.Items)
                {
                    Period removePeriod = (item.Tag as QuotationBarCommandInfo).period;
                    item.Visibility = listRemove.Contains(removePeriod) ? Visibility.Visible : Visibility.Collapsed;
                }

            }

            // A null sender marks the direct call from ReSetChartTabBar, which skips restoring
            // checks; ApplyPeriods restores them afterwards.
            if (sender != null)
            {
                ResetPeriodChecked();
            }

        }

        /// <summary>
        /// Adds a fixed tag directly to this panel rather than to _periodPanel, so the width check
        /// never collapses it.
        /// </summary>
        public WeldalioTag AddButton(string content_key, string content, QuotationBarCommand command, Period period)
        {
            //增加周期单向选择
            WeldalioTag hTag = new WeldalioTag { Margin = new Thickness(2, 2, 2, 2), Padding = new Thickness(7, 0, 7, 0), Content = content, GroupName = _radioBtnGroupName };
            hTag.SetContentKey(content_key);
            hTag.Tag = new QuotationBarCommandInfo(content, command, period);
            hTag.Checked += Button_Checked;
            this.AddChild(hTag);
            return hTag;
        }

        /// <summary>
        /// Shared Checked handler for the fixed tags and the period tabs. Unchecking the combo tag
        /// after publishing leaves only the clicked tag highlighted.
        /// </summary>
        private void Button_Checked(object sender, RoutedEventArgs e)
        {
            WeldalioTag tag = sender as WeldalioTag;
            QuotationBarCommandInfo commandInfo = tag.Tag as QuotationBarCommandInfo;
            _currentSelectTabItem = tag;
            ChartTabBarSelectionChanged(commandInfo);
            _lastSelectTabItem = tag;
            _cmbPeriodTag.IsChecked = false;
        }

        /// <summary>
        /// Each period gets a tab here and a matching combo item in AddPeriodCmbItem, in the same
        /// order. PeriodPanel_SizeChanged relies on this pairing to swap between them.
        /// </summary>
        private WeldalioTag AddPeriodButton(string name, QuotationBarCommand command, Period period)
        {
            WeldalioTag tag = new WeldalioTag
            {
                TagType=TagType.Tab,
                Content = name,
                Margin = new Thickness(2, 2, 2, 2),
                Padding = new Thickness(7, 0, 7, 0),
                GroupName = _radioBtnGroupName,
                Tag = new QuotationBarCommandInfo(name, command, period)
            };
            tag.Checked += Button_Checked;
            _periodPanel.AddChild(tag);
            return tag;
        }

        private void AddPeriodCmbItem(QuotationBarCommand command, Period period)
        {
            ComboBoxItem item = new ComboBoxItem() { Padding = new Thickness(7, 0, 7, 0) };
            item.Tag = new QuotationBarCommandInfo(period.name, command, period);
            item.Content = period.name;
            _cmbPeriod.Items.Add(item);
        }

        private void LoadPeriodBtn()
        {
            //获得需要显示的周期
            List<Period> periodsList = Helpers.GetShowPeriods(false);
            // The saved periods are sorted before the bar is rebuilt, so tabs and combo items
            // follow that order.
            periodsList = Helpers.sort_list_period(periodsList);
            ReSetChartTabBar(periodsList);
        }
        /// <summary>
        /// 重新填充，更改子按钮
        /// </summary>
        /// <param name="listPeriod">参数</param>
        public void ReSetChartTabBar(List<Period> listPeriod)
        {
            #region 注销所有事件，后面再添加
            // Handlers are removed before clearing, so rebuilding does not fire selection changes
            // and repeated rebuilds do not stack duplicate handlers.
            _cmbPeriod.SelectionChanged -= _cmbPeriod_SelectionChanged;
            _cmbPeriodTag.PreviewMouseDown -= CmbPeriodTag_PreviewMouseDown;
            _morePeriodTag.Click -= MorePeriodTag_Click;
            _btnDiy.Click -= BtnDiy_Click;
            _btnOk.Click -= BtnOk_Click;
            #endregion
            // Clearing the items also clears the combo's selection, so the SelectedIndex fallback
            // below picks the first item after each rebuild.
            _cmbPeriod.Items.Clear();
            _periodPanel.Children.Clear();
            Children.Clear();
            //添加分时和日K
            _trendTag = AddButton("Common.TimeSharing", "分时", QuotationBarCommand.Trend, Periods.trend);
            _candleTag = AddButton("Common.DailyCandle", "日线", QuotationBarCommand.Candle, Periods.day);
            //更具拿到的周期组，添加按钮
            foreach (Period period in listPeriod)
            {
                #region 代码控制刷选是否显示秒周期和Tick周期
                // Tick is skipped only when IsShowTick is false, and second periods only when
                // IsShowSecond is false. Tick uses the Tick command and every other period uses
                // Candle.
                if (!IsShowTick)
                {
                    if (period == Periods.tick)
                    {
                        continue;
                    }
                }
                if (!IsShowSecond)
                {
                    if(period.IsSecond)
                    {
                        continue;
                    }
                }
                #endregion
                if (period == Periods.tick)
                {
                    AddPeriodButton(period.name, QuotationBarCommand.Tick, period);
                    AddPeriodCmbItem(QuotationBarCommand.Tick, period);
                }
                else
                {
                    AddPeriodButton(period.name, QuotationBarCommand.Candle, period);
                    AddPeriodCmbItem(QuotationBarCommand.Candle, period);
                }

            }
            // Children are added in this order: trend, daily, period tabs, combo tag, more tag. A
            // DockPanel docks each child to the left by default, so they line up left to right.
            this.AddChild(_periodPanel);
            _cmbPeriodTag.Visibility = Visibility.Collapsed;
            _cmbPeriodTag.Content = _cmbPeriod;
            _cmbPeriodTag.PreviewMouseDown += CmbPeriodTag_PreviewMouseDown;
            this.AddChild(_cmbPeriodTag);
            _morePeriodSelector.SetBackgroundKey(BrushKeys.F1);
            _borderMorePeriodSelector.SetBorderBrushKey(BrushKeys.T1);
            _borderMorePeriodSelector.Child = _morePeriodSelector;

            _morePeriodDropDownPopup.Child = _borderMorePeriodSelector;
            _morePeriodDropDownPopup.Placement = PlacementMode.Bottom;
            _morePeriodTag.SetContentKey("Common.MorePeriod");
            _morePeriodDropDownPopup.PlacementTarget = _morePeriodTag;
            _morePeriodTag.GroupName = "";
            _morePeriodTag.Click += MorePeriodTag_Click;
            this.AddChild(_morePeriodTag);
            _btnDiy.Click += BtnDiy_Click;
            _btnOk.Click += BtnOk_Click;

            // Collects the fixed tags first, then the period tabs. Children without a
            // QuotationBarCommandInfo in Tag, such as the more tag, are skipped.
            _btnList.Clear();
            //添加到list里
            foreach (var child in this.Children)
            {
                WeldalioTag button = child as WeldalioTag;
                if (button != null)
                {
                    if (button.Tag is QuotationBarCommandInfo)
                    {
                        _btnList.Add(button);
                    }
                }
            }

            //避免添加了之后 size又没变过 ，这时候还要判断一下
            foreach (var child in _periodPanel.Children)
            {
                WeldalioTag button = child as WeldalioTag;
                if (button != null)
                {
                    if (button.Tag is QuotationBarCommandInfo)
                    {
                        _btnList.Add(button);
                    }
                }
            }
            PeriodPanel_SizeChanged(null, null);
            if (_cmbPeriod.SelectedItem == null)
            {
                _cmbPeriod.SelectedIndex = 0;
            }
            // Re-attached only after the index fallback, so rebuilding never publishes a period
            // change.
            _cmbPeriod.SelectionChanged += _cmbPeriod_SelectionChanged;
        }

        private void ChangeBtnVisibilityStatus(QuotationBarCommandInfo commandInfo)
        {
            //避免出现，origin是false change是false  连续两次调用了修改方法
            if (_currentSelectTabItem == _cmbPeriodTag && _lastSelectTabItem != _cmbPeriodTag)
            {
                foreach (var btn in _btnList)
                {
                    if (btn != null)
                    {
                        btn.IsChecked = false;
                    }
                }
            }
            else if (_currentSelectTabItem != _cmbPeriodTag && _lastSelectTabItem == _cmbPeriodTag)
            {
                _cmbPeriodTag.IsChecked = false;
            }
        }

        /// <summary>
        /// 下拉框改变时，让按钮都不选中,同时display区显示
        /// </summary>
        private void _cmbPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early while ResetPeriodChecked selects a fallback item, and when the items
            // have just been cleared.
            if (!_isAllowChangePeriod)
            {
                return;
            }
            if (_cmbPeriod.SelectedItem == null)
            {
                return;
            }
            _cmbPeriodTag.IsChecked = true;
            // A selection made while the combo tag is hidden checks the tag but publishes nothing.
            if (_cmbPeriodTag.Visibility==Visibility.Visible&& _cmbPeriod.SelectedItem != null)
            {
                QuotationBarCommandInfo commandInfo = (_cmbPeriod.SelectedItem as ComboBoxItem).Tag as QuotationBarCommandInfo;
                _currentSelectTabItem = _cmbPeriodTag;
                ChartTabBarSelectionChanged(commandInfo);
                _lastSelectTabItem = _cmbPeriodTag;
            }
        }

        /// <summary>
        /// Every selection takes this path. SelectCommand is stored first so that later restores
        /// see it, then check states are synced, and then listeners are notified.
        /// </summary>
        private void ChartTabBarSelectionChanged(QuotationBarCommandInfo commandInfo)
        {
            SelectCommand = commandInfo;
            ChangeBtnVisibilityStatus(commandInfo);
            Period_SelectionChanged?.Invoke(commandInfo);
        }
        
        private void ResetPeriodChecked()
        {
            // Stays true unless SelectCommand matched a combo item. Otherwise, whenever the combo
            // tag is visible, the combo's selection moves to the first visible item without
            // publishing, even when a tab holds the selection.
            bool needSelectCmb = true;
            bool hadSelected = false;
            // Checking the trend tag raises Button_Checked if it was unchecked, which publishes
            // the trend command and sets SelectCommand.
            if (SelectCommand == null)
            {
                _cmbPeriodTag.IsChecked = false;
                _trendTag.IsChecked = true;
                return;
            }
            // For any command other than these three, nothing is checked here, but the combo
            // fallback below still runs.
            if (SelectCommand.command == QuotationBarCommand.Trend || SelectCommand.command == QuotationBarCommand.Candle || SelectCommand.command == QuotationBarCommand.Tick)
            {
                if (SelectCommand.command == QuotationBarCommand.Trend)
                {
                    _trendTag.IsChecked = true;
                    hadSelected = true;
                }
                else if (SelectCommand.command == QuotationBarCommand.Candle && SelectCommand.period == Periods.day)
                {
                    _candleTag.IsChecked = true;
                    hadSelected = true;
                }
              
                else
                {
                    
                    // Matches command and period among visible tags. A collapsed tab is skipped,
                    // so a selected period whose tab collapsed after a resize is found among the
                    // visible combo items instead.
                    foreach (WeldalioTag item in _btnList)
                    {
                        QuotationBarCommandInfo info = item.Tag as QuotationBarCommandInfo;
                        if (SelectCommand.command == info.command && SelectCommand.period == info.period && item.Visibility==Visibility.Visible)
                        {
                            item.IsChecked = true;
                            hadSelected = true;
                            break;
                        }
                    }
                   

                    if (!hadSelected && _cmbPeriodTag.Visibility == Visibility.Visible)
                    {
                        // Matches on period only. If the selected item changes here,
                        // _cmbPeriod_SelectionChanged runs with the gate open and republishes the
                        // same command.
                        foreach (ComboBoxItem item in _cmbPeriod.Items)
                        {
                            QuotationBarCommandInfo info = item.Tag as QuotationBarCommandInfo;
                            if (item.Visibility == Visibility.Visible)
                            {
                                if (SelectCommand.period == info.period)
                                {
                                    _cmbPeriodTag.IsChecked = true;
                                    _cmbPeriod.SelectedItem = item;
                                    hadSelected = true;
                                    needSelectCmb = false;
                                    break;
                                }

                            }
                        }
                    }

                }
            }

            //如果所有周期都没选中，选择第一个设置的周期
            if (needSelectCmb && _cmbPeriodTag.Visibility == Visibility.Visible)
            {
                foreach (ComboBoxItem item in _cmbPeriod.Items)
                {
                    if (item.Visibility == Visibility.Visible)
                    {
                        // Closing the gate keeps the handler from publishing this fallback choice.
                        _isAllowChangePeriod = false;
                        _cmbPeriod.SelectedItem = item;
                        _isAllowChangePeriod = true;

                        break;
                    }
                }

            }

        }
        #region _morePeriodTag事件
        private void MorePeriodTag_Click(object sender, RoutedEventArgs e)
        {
            //选择弹出面板时，取消下拉周期选中
            _cmbPeriodTag.IsChecked = false;
            // The popup contents are rebuilt on every open, so they reflect the saved periods.
            ResetMoreperiodListBox(_morePeriodSelector);
            _morePeriodDropDownPopup.StaysOpen = false;
            _morePeriodDropDownPopup.IsOpen = true;
            //  ＳＷ９６５６，打开了弹框后，由于没有阻Ｋ按鼠标左键的事件，导致按关闭后出现打开了图表中的范围选择列表
            e.Handled = true;
            _morePeriodTag.IsChecked = false;
        }

        private void ResetMoreperiodListBox(StackPanel panel)
        {
            // The check boxes live in the shared MultiPageSettingInstance list, which BtnOk_Click
            // reads, so that list is rebuilt here before the popup opens.
            MultiPageSettingInstance.get_instance().list_check_box.Clear();
            foreach (Period period in Helpers.GetAllPeiods(false, true))
            {
                CheckBox box = new CheckBox { 
                    Padding = new Thickness(2, 2, 0, 0), 
                    Content = period.name.ToString(), 
                    Tag = period
                }; //必须等于内容
                MultiPageSettingInstance.get_instance().list_check_box.Add(box);

                box.Margin = new Thickness(10, 0, 0, 0); //box里面文字整体留白
            }
            // Boxes are checked by comparing saved period names with box text, so a box's Content
            // has to stay its period's name.
            List<Period> oldValue = Helpers.GetShowPeriods(false);
            foreach (CheckBox box in MultiPageSettingInstance.get_instance().list_check_box)
            {
                foreach (Period period in oldValue)
                {
                    //弹出面板时，和本地保存的显示周期对比，已显示的周期勾选
                    if (period.name == box.Content.ToString())
                    {
                        box.IsChecked = true;
                    }
                }
                
            }

            SortListCheckBox();

            // Clearing first detaches _btnDiy and _btnOk from the previous build, since a WPF
            // element can have only one parent. They are appended again at the end.
            panel.Children.Clear();
            foreach (CheckBox box in MultiPageSettingInstance.get_instance().list_check_box)
            {
                var lb_color = new Label { Content = box };
                lb_color.Margin = new Thickness(4, 3, 4, 3); //控制下拉框 文字整体留白

                lb_color.MouseEnter += (sender, e) => { lb_color.SetBackgroundKey(BrushKeys.F1); };
                lb_color.MouseLeave += (sender, e) => { lb_color.SetBackgroundKey(BrushKeys.Transparent); };
                panel.Children.Add(lb_color);

                // Rows for tick or second periods are hidden by the flags, but their boxes stay in
                // the list with their checked state, so BtnOk_Click still saves them.
                if (!IsShowTick)
                {
                    if ((Period)box.Tag == Periods.tick)
                    {
                        lb_color.Visibility = Visibility.Collapsed;
                    }
                }
                if (!IsShowSecond)
                {
                    if (((Period)box.Tag).IsSecond)
                    {
                        lb_color.Visibility = Visibility.Collapsed;
                    }
                }
                if (((Period)box.Tag).IsSecond)
                {
                    box.ToolTip = "秒周期仅支持国内商品期货";//添加秒K提示
                }
            }
            panel.Children.Add(_btnDiy);
            Separator separator = new Separator();
            panel.Children.Add(separator);
            panel.Children.Add(_btnOk);
            panel.Width = 80;
		}

        /// <summary>
        /// 按照大小排序
        /// </summary>
        public void SortListCheckBox()
        {
            // Orders boxes in two groups. Real ids of 16384 and above come first, ascending; all
            // others follow, ascending, with ids from 12544 up to 16383 keyed 5000 lower. Example:
            // ids 16400, 20, 12600 and 9000 give keys 16400 and then 20, 7600 and 9000, so the
            // order is 16400, 20, 12600, 9000.
            SortedDictionary<int, CheckBox> sortDic1 = new SortedDictionary<int, CheckBox>();
            SortedDictionary<int, CheckBox> sortDic2 = new SortedDictionary<int, CheckBox>();
            foreach (var checkBox in MultiPageSettingInstance.get_instance().list_check_box)
            {
                Period period = (Period)checkBox.Tag;
                if (period.GetRealId() >= 16384)
                {
                    sortDic1[period.GetRealId()] = checkBox;
                }
                else if (period.GetRealId() >= 12544)
                {
                    sortDic2[period.GetRealId() - 5000] = checkBox;
                }
                else
                {
                    sortDic2[period.GetRealId()] = checkBox;
                }
            }
            //排序
            MultiPageSettingInstance.get_instance().list_check_box.Clear();
            foreach (var kv in sortDic1)
            {
                MultiPageSettingInstance.get_instance().list_check_box.Add(kv.Value);
            }
            foreach (var kv in sortDic2)
            {
                MultiPageSettingInstance.get_instance().list_check_box.Add(kv.Value);
            }
        }

        #endregion

        /// <summary>
        /// Only unsubscribes from the static ApplyPeriod event; disposing is what lets that static
        /// event release this panel.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is not checked, so the unsubscription runs either way.
            ConsoleEvents.ApplyPeriod -= ConsoleEvents_ApplyPeriod;
        }
    }
}
