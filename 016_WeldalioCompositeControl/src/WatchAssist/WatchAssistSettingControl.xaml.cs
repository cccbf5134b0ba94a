/*
 * Runs the short-term alert settings window, which covers a futures page, an option page and an
 * "other" page that the code treats as the Mixture range. The window is kept as one lazily created
 * instance: closing it saves the settings and hides it instead of destroying it. The constructor
 * loads checkbox states, parameter models and custom block lists through WatchAssistManager in
 * InitControlData. It then wires the list controls so that clicking or checking an item calls
 * ChangeParameterSettingControl. That method asks GetParameterSettingControl for a cached or newly
 * built StackPanel and places it in the border of the page for the given range. The _watchRange
 * field, set by the left-hand list's selection handler, decides which range most handlers act on.
 * Config-change and event-bus callbacks clear the panel caches and reload on the UI thread.
 */
using Flight.Base;
using Weldalio.CompositeControl.WatchAssistParameterModel;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using WeldalioWindow = Weldalio.UI.Controls.WeldalioWindow;

namespace Weldalio.CompositeControl.WatchAssist
{
    public partial class WatchAssistSettingWindow : WeldalioWindow
    {
        /// <summary>
        /// Backing field for Instance. OnClosing compares the closing window against it, so only
        /// this instance saves and hides; a window made directly through the public constructor
        /// skips the save and closes normally.
        /// </summary>
        private static WatchAssistSettingWindow _instance;

        /// <summary>
        /// 获取当前实例
        /// </summary>
        public static WatchAssistSettingWindow Instance
        {
            get
            {
                // The first access runs the full constructor, which loads all settings and
                // subscribes to events. Because closing only hides the window, later calls return
                // the same object.
                if (_instance == null)
                {
                    _instance = new WatchAssistSettingWindow();
                }
                return _instance;
            }
        }

        /// <summary>
        /// OnClosing sets this to false so that a boss-key "leave" does not bring back a window the
        /// user closed; nothing in this class sets it back to true.
        /// </summary>
        public bool NeedShowWindow { get; set; } = true;

        /// <summary>
        /// 监控范围选择项
        /// </summary>
        private WatchRange _watchRange;

        /// <summary>
        /// Created in the constructor after InitializeComponent and appended to OptionRangeSpn, the
        /// option page's range panel.
        /// </summary>
        public SecuritySearchTextBox SecuritySearch;

        /// <summary>
        /// 参数设置面板缓存字典
        /// </summary>
        private Dictionary<string, StackPanel> _futuresParameterPanelDic = new Dictionary<string, StackPanel>();

        /// <summary>
        /// Option panel cache keyed by item name. GetParameterSettingControl picks this dictionary
        /// only for WatchRange.Option; futures, Mixture and any other range all share
        /// _futuresParameterPanelDic.
        /// </summary>
        private Dictionary<string, StackPanel> _optionParameterPanelDic = new Dictionary<string, StackPanel>();

        //当前弹窗
        private WeldalioWindow currentWindow = null;

        /// <summary>
        /// 参数实体部分
        /// </summary>
        private WatchAssistAllParameterModel _futuresParameterModel = new WatchAssistAllParameterModel();
        /// <summary>
        /// Per-range parameter models are loaded from WatchAssistManager in InitControlData and on
        /// reset. GetParameterSettingControl fills in missing sub-models on demand, and OnClosing
        /// writes both models back.
        /// </summary>
        private WatchAssistAllParameterModel _optionParameterModel = new WatchAssistAllParameterModel();

        //自定义板块部分
        private List<int> _futuresSelfBlockList = new List<int>();

        /// <summary>
        /// Custom block lists per range are replaced by the result of the QueryAndAddControl dialog
        /// in ShowSelfBlockControl and saved only in OnClosing.
        /// </summary>
        private List<int> _optionSelfBlockList = new List<int>();

        /// <summary>
        /// 预警设置页参数实体共用部分
        /// </summary>
        private WatchAssistModelCommonClass _watchAssistModelCommonClass = new WatchAssistModelCommonClass();
        /// <summary>
        /// Setup order matters: XAML elements exist only after InitializeComponent, data is loaded
        /// before the first page is selected, and ShowLastFocus needs populated item collections.
        /// </summary>
        public WatchAssistSettingWindow() : base(false, false)
        {
            // Registers the application's DiyScrollViewer style under the ScrollViewer type key,
            // making it the implicit style for every ScrollViewer inside this window.
            var scrollViewerStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            this.Resources.Add(typeof(ScrollViewer), scrollViewerStyle);
            InitializeComponent();
            // Built in code rather than XAML and added after InitializeComponent, because
            // OptionRangeSpn only exists once the XAML has been loaded.
            SecuritySearch = new SecuritySearchTextBox() { Width = 140, Margin = new Thickness(10, 0, 0, 0) };
            DockPanel.SetDock(resetButton, Dock.Bottom);
            OptionRangeSpn.Children.Add(SecuritySearch);
            // Loads futures, option and Mixture state in one call, because WatchRange.All recurses
            // into each of the three.
            InitControlData(WatchRange.All);

            title = "短线精灵预警设置";
            SetTitleContent(title);
            HideMaxAndMinBtn();
            // The Preview event tunnels from the window down, so every left click first moves
            // keyboard focus to windowBorder, taking it away from any editor in the panels before
            // the click is handled.
            PreviewMouseLeftButtonDown += FuturesWatchAssistSettingWindow_PreviewMouseLeftButtonDown;

            //添加期货列表的点击事件
            FuturesTradeChangeCtl.ItemClickEventHandler += ItemForFuture_ItemClickEvent;
            // The futures and option trade and trend lists share the same two handlers; the
            // handlers decide the range from _watchRange, not from which control raised the event.
            FuturesTradeChangeCtl.ItemCheckedEventHandler += Item_ItemCheckedEvent;
            FuturesTrendChangeCtl.ItemClickEventHandler += ItemForFuture_ItemClickEvent;
            FuturesTrendChangeCtl.ItemCheckedEventHandler += Item_ItemCheckedEvent;
            OptionTradeChangeCtl.ItemClickEventHandler += ItemForFuture_ItemClickEvent;
            OptionTradeChangeCtl.ItemCheckedEventHandler += Item_ItemCheckedEvent;
            OptionTrendChangeCtl.ItemClickEventHandler += ItemForFuture_ItemClickEvent;
            OptionTrendChangeCtl.ItemCheckedEventHandler += Item_ItemCheckedEvent;

            //BossComeHandle
            Weldalio.Sdk.BossKey.Current.BossCome += BossComeHandle;
            // Hiding and showing on boss-key events also covers the custom-block dialog held in
            // currentWindow.
            Weldalio.Sdk.BossKey.Current.BossLeave += BossLeaveHandle;

            Title = title;
            // Selecting the first entry runs ListBoxItem_SelectionChanged, which makes a page
            // visible and sets _watchRange before any item event can arrive.
            SettingList.SelectedIndex = 0;
            // Puts back the parameter panels for items that were left marked as selected in each
            // of the three ranges.
            ShowLastFocus();

            // 订阅配置修改事件
            ConfigAccessor.Subscribe<FuturesCheckBoxItemModel, FuturesCheckBoxItemModel>(s => s, OnFuturesConfigChanged);
            // The selector s => s subscribes to the whole model. Each callback reloads only its
            // own range.
            ConfigAccessor.Subscribe<OptionCheckBoxItemModel, OptionCheckBoxItemModel>(s => s, OnOptionConfigChanged);
            // OnClosing publishes this same event, so closing the window also triggers a full
            // reload of the hidden window through OnWatchAssistSettingChanged.
            DistributedEventBus.Instance.Subscribe<ChangeFuturesWatchAssistSettingEvent>(OnWatchAssistSettingChanged);
        }

        /// <summary>
        /// The callback may arrive off the UI thread, so the work is queued on the dispatcher.
        /// Clearing the futures cache also drops Mixture panels, since they share that dictionary;
        /// the next click rebuilds panels from the freshly loaded _futuresParameterModel.
        /// </summary>
        private void OnFuturesConfigChanged()
        {
            // 确保在UI线程上执行
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _futuresParameterPanelDic.Clear();
                InitControlData(WatchRange.Futures);
            });

        }

        /// <summary>
        /// The option counterpart of OnFuturesConfigChanged. It clears only
        /// _optionParameterPanelDic and reloads only the option controls and models.
        /// </summary>
        private void OnOptionConfigChanged()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _optionParameterPanelDic.Clear();
                InitControlData(WatchRange.Option);
            });
        }

        /// <summary>
        /// Clears both caches and reloads all three ranges. ShowLastFocus then refills the borders
        /// from whatever items are still marked as selected after the reload.
        /// </summary>
        private void OnWatchAssistSettingChanged(ChangeFuturesWatchAssistSettingEvent data)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _futuresParameterPanelDic.Clear();
                _optionParameterPanelDic.Clear();
                InitControlData(WatchRange.All);

                ShowLastFocus();

            });
        }

        ///工作台隐藏该弹窗
        private void BossComeHandle(object sender, BossKeyComeArgs e)
        {
            // currentWindow is non-null only while the custom-block dialog is open, because
            // CurrentWindow_Closed resets it.
            this.Visibility = Visibility.Hidden;
            if (currentWindow != null)
                currentWindow.Visibility = Visibility.Hidden;
        }

        ///工作台显示该弹窗
        private void BossLeaveHandle(object sender, BossKeyLeaveArgs e)
        {
            // When NeedShowWindow is false, neither this window nor its open dialog is shown
            // again, so a closed window stays hidden after the boss key is released.
            if (NeedShowWindow)
            {
                this.Visibility = System.Windows.Visibility.Visible;
                if (currentWindow != null)
                    currentWindow.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 窗口关闭时保存checkbox状态
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            //单例逻辑，关闭无法销毁
            if (!this.Equals(_instance)) return;

            // Checkbox states are gathered between CheckFile and SaveFile. Each list control
            // contributes its head item plus its item collection. A standalone checkbox is wrapped
            // in a CheckBoxItemModel with a null item list.
            WatchAssistManager.Instance.CheckFile();
            WatchAssistManager.Instance.SaveCheckValue(HomeFutureCtl.HeadCBItem, HomeFutureCtl.CheckBoxItems, WatchRange.Futures);
            WatchAssistManager.Instance.SaveCheckValue(ForeignFutureCtl.HeadCBItem, ForeignFutureCtl.CheckBoxItems, WatchRange.Futures);
            WatchAssistManager.Instance.SaveCheckValue(FuturesTradeChangeCtl.HeadCBItem, FuturesTradeChangeCtl.CheckBoxItems, WatchRange.Futures);
            WatchAssistManager.Instance.SaveCheckValue(FuturesTrendChangeCtl.HeadCBItem, FuturesTrendChangeCtl.CheckBoxItems, WatchRange.Futures);
            //期货自选设置和自定义板块
            WatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel() { Name = WatchAssistKey.FutureSelfSetConfig.ToString(), IsChecked = FutureSelfCkb.IsChecked }, null, WatchRange.Futures);
            WatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel() { Name = WatchAssistKey.SelfBlock.ToString(), IsChecked = FutureSelfBlockCkb.IsChecked }, null, WatchRange.Futures);

            //期权监控范围
            WatchAssistManager.Instance.SaveCheckValue(HomeOptionCtl.HeadCBItem, HomeOptionCtl.CheckBoxItems, WatchRange.Option);
            WatchAssistManager.Instance.SaveCheckValue(OptionTradeChangeCtl.HeadCBItem, OptionTradeChangeCtl.CheckBoxItems, WatchRange.Option);
            WatchAssistManager.Instance.SaveCheckValue(OptionTrendChangeCtl.HeadCBItem, OptionTrendChangeCtl.CheckBoxItems, WatchRange.Option);
            //期权自选设置和自定义板块
            WatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel() { Name = WatchAssistKey.FutureSelfSetConfig.ToString(), IsChecked = OptionSelfCkb.IsChecked }, null, WatchRange.Option);
            // The option self-setting and self-block checkboxes are saved under the same key names
            // as the futures ones; the WatchRange.Option argument keeps them apart, and
            // InitControlData reads them back the same way.
            WatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel() { Name = WatchAssistKey.SelfBlock.ToString(), IsChecked = OptionSelfBlockCkb.IsChecked }, null, WatchRange.Option);
            //期权选中标的
            WatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel() { Name = WatchAssistKey.OptionSelectSecurity.ToString(), IsChecked = OptionSelectSecurity.IsChecked }, null, WatchRange.Option);

            //添加一个传统关联监控范围复选框
            WatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel() { Name = WatchAssistKey.WatchRangeLink.ToString(), IsChecked = FuturesWatchLink.IsChecked }, null, WatchRange.Futures);

            //其他监控范围checkbox
            WatchAssistManager.Instance.SaveCheckValue(OtherSpyRangeCtl.HeadCBItem, OtherSpyRangeCtl.OtherScopeRangeItems, WatchRange.Futures);
            WatchAssistManager.Instance.SaveCheckValue(OtherSpyParameterCtl.HeadCBItem, OtherSpyParameterCtl.OtherScopeRangeItems, WatchRange.Futures);

            // Writes the checkbox states gathered above. Parameter models and block lists are
            // saved afterwards through their own manager calls.
            WatchAssistManager.Instance.SaveFile();
            WatchAssistManager.Instance.SaveAllParameterValue(_futuresParameterModel, WatchRange.Futures);
            WatchAssistManager.Instance.SaveAllParameterValue(_optionParameterModel, WatchRange.Option);

            WatchAssistManager.Instance.SaveBlockValue(_futuresSelfBlockList, WatchRange.Futures);
            WatchAssistManager.Instance.SaveBlockValue(_optionSelfBlockList, WatchRange.Option);

            // Notifies subscribers, this window included, that settings changed. Each subscriber
            // then reloads from the stored values that were just saved.
            DistributedEventBus.Instance.Publish(new ChangeFuturesWatchAssistSettingEvent());

            // Cancelling the close keeps the instance alive for Instance to return. Setting
            // NeedShowWindow to false keeps BossLeaveHandle from showing the window again.
            e.Cancel = true;
            NeedShowWindow = false;
            this.Visibility = System.Windows.Visibility.Hidden;
        }



        /// <summary>
        /// 期货列表点击事件处理
        /// </summary>
        /// <param name="name"></param>
        private void ItemForFuture_ItemClickEvent(string name)
        {
            // The panel is switched first, then the highlight. Example: clicking the BigBuy item
            // while on the futures page puts the futures BigBuy panel in SpyRangeBorder and marks
            // only items named BigBuy as selected across both futures lists. For Mixture,
            // foreachList stays empty, so no highlight changes.
            ChangeParameterSettingControl(name, _watchRange);
            List<ObservableCollection<CheckBoxItemModel>> foreachList = new List<ObservableCollection<CheckBoxItemModel>>();
            if (_watchRange == WatchRange.Futures)
            {
                foreachList.Add(FuturesTradeChangeCtl.CheckBoxItems);
                foreachList.Add(FuturesTrendChangeCtl.CheckBoxItems);
            }
            else if (_watchRange == WatchRange.Option)
            {
                foreachList.Add(OptionTradeChangeCtl.CheckBoxItems);
                foreachList.Add(OptionTrendChangeCtl.CheckBoxItems);
            }

            SetFocusColorChange(name, foreachList);
        }

        /// <summary>
        /// 其他列表点击事件处理
        /// </summary>
        /// <param name="name"></param>
        private void ItemForOther_ItemClickEvent(string name)
        {
            // Uses _watchRange like the futures handler, so on the "other" page the panel goes to
            // OtherSpyConfigBorder, and only the other-parameter list is re-highlighted.
            ChangeParameterSettingControl(name, _watchRange);
            List<ObservableCollection<CheckBoxItemModel>> foreachList = new List<ObservableCollection<CheckBoxItemModel>> { OtherSpyParameterCtl.OtherScopeRangeItems };
            SetFocusColorChange(name, foreachList);
        }

        /// <summary>
        /// 设置获得焦点的颜色变化
        /// </summary>
        /// <param name="name"></param>
        /// <param name="foreachList"></param>
        private void SetFocusColorChange(string name, List<ObservableCollection<CheckBoxItemModel>> foreachList)
        {
            // Makes the highlight exclusive across all the passed lists: every item whose Name
            // matches is selected and all others are cleared. An empty list of collections changes
            // nothing.
            foreach (var itemList in foreachList)
            {
                foreach (var itemModel in itemList)
                {
                    if (itemModel.Name == name)
                    {
                        itemModel.IsSelected = true;
                    }
                    else
                    {
                        itemModel.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// 查找上一次处于选中的item
        /// </summary>
        /// <param name="foreachList"></param>
        private void FindLastFocusColorChange(List<ObservableCollection<CheckBoxItemModel>> foreachList, WatchRange watchRange)
        {
            // Each selected item replaces the border's child in turn, so if several are selected
            // the last one found wins. If none is selected, the border is left as it was.
            foreach (var itemList in foreachList)
            {
                foreach (var itemModel in itemList)
                {
                    if (itemModel.IsSelected)
                    {
                        ChangeParameterSettingControl(itemModel.Name, watchRange);
                    }
                }
            }
        }

        /// <summary>
        /// 复选框点击事件处理
        /// </summary>
        /// <param name="checkItem"></param>
        private void Item_ItemCheckedEvent(CheckBoxItemModel checkItem)
        {
            // Toggling a checkbox shows that item's panel but leaves the highlight unchanged,
            // unlike a click on the item text.
            ChangeParameterSettingControl(checkItem.Name, _watchRange);
        }

        private void FuturesWatchAssistSettingWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Taking focus away from editors here runs before the clicked control handles the
            // press.
            windowBorder.Focus();
        }

        /// <summary>
        /// 恢复当前页面的预警项默认值
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // A Yes/No confirmation; nothing is reset unless the user confirms.
            var notify = new NotifyBox();
            notify.Mode = Weldalio.Sdk.NotifyType.YesNo;
            notify.MessageContent.Text = "确定要将所有设置恢复为系统默认值？";
            notify.MessageContent.TextWrapping = TextWrapping.Wrap;
            notify.MessageTitle.Visibility = Visibility.Collapsed;
            notify.LeftButton.Content = "确定";
            notify.RightButton.Content = "取消";
            notify.ImageLabel.Content = new WeldalioIcon("GeometryGroup.SysSetting.About")
            {
                SizePattern = IconSizePattern.FourS
            };
            notify.ImageLabel.Visibility = Visibility.Visible;
            notify.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            notify.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            // Built as a 320×140 dialog centered on this window, which becomes its owner.
            WeldalioWindow moduleWindow = notify.MakeNotifyWindow(notify, 320, 140, WindowStartupLocation.CenterOwner, this, "提示");
            moduleWindow.Loaded += (sender, e) =>
            {
                // The caption bar logo is hidden only once the dialog has loaded, when its caption
                // parts exist.
                moduleWindow.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };
            moduleWindow.Title = "提示";

            bool? flag = moduleWindow.ShowDialog();
            // ShowDialog returns bool?; only an explicit true continues, while null and false both
            // go to the else branch.
            if (flag != null && flag.Value)
            {
                // Only the stored configuration for the current range is rebuilt. InitControlData
                // then reloads that range's checkbox states and, for futures or options, its
                // models and block list.
                WatchAssistManager.Instance.RebuildNewConfigurationFile(_watchRange);
                InitControlData(_watchRange);

                if (_watchRange == WatchRange.Futures)
                {
                    // Clearing the panel cache makes the next lookup build new panels from the
                    // model that has just been reloaded, instead of returning panels built before
                    // the reset.
                    _futuresSelfBlockList = new List<int>();
                    _futuresParameterPanelDic.Clear();
                    _futuresParameterModel = WatchAssistManager.Instance.GetAllParameterValue(_watchRange);
                    _futuresSelfBlockList = WatchAssistManager.Instance.GetBlockValue(_watchRange);
                }
                else if (_watchRange == WatchRange.Option)
                {
                    _optionSelfBlockList = new List<int>();
                    _optionParameterPanelDic.Clear();
                    _optionParameterModel = WatchAssistManager.Instance.GetAllParameterValue(_watchRange);
                    _optionSelfBlockList = WatchAssistManager.Instance.GetBlockValue(_watchRange);
                }
                // After a reset the BigBuy panel is shown for the current range, whatever item was
                // selected before; the item highlight is not updated.
                ChangeParameterSettingControl(WatchAssistKey.BigBuy.ToString(), _watchRange);
            }
            else
            {
                // Closes the dialog explicitly when the user did not confirm.
                moduleWindow.Close();
            }
        }

        private void CurrentWindow_Closed(object sender, EventArgs e)
        {
            // Clearing the reference stops the boss-key handlers from touching a closed dialog.
            currentWindow = null;
        }

        /// <summary>
        /// 找到上次处于最后聚焦时的item项，默认显示聚焦的参数范围图
        /// </summary>
        private void ShowLastFocus()
        {
            // The three lookups run in order: futures panels go to SpyRangeBorder, option panels
            // to OptionRangeBorder, and Mixture panels to OtherSpyConfigBorder, each through
            // ChangeParameterSettingControl.
            List<ObservableCollection<CheckBoxItemModel>> futureList = new List<ObservableCollection<CheckBoxItemModel>>
            {
                FuturesTradeChangeCtl.CheckBoxItems,
                FuturesTrendChangeCtl.CheckBoxItems
            };
            FindLastFocusColorChange(futureList, WatchRange.Futures);

            List<ObservableCollection<CheckBoxItemModel>> optionList = new List<ObservableCollection<CheckBoxItemModel>>
            {
                OptionTradeChangeCtl.CheckBoxItems,
                OptionTrendChangeCtl.CheckBoxItems
            };
            FindLastFocusColorChange(optionList, WatchRange.Option);

            List<ObservableCollection<CheckBoxItemModel>> otherList = new List<ObservableCollection<CheckBoxItemModel>>
            {
                OtherSpyParameterCtl.OtherScopeRangeItems
            };
            // Mixture panels are looked up in, and cached in, the futures dictionary because
            // GetParameterSettingControl treats every range except Option that way.
            FindLastFocusColorChange(otherList, WatchRange.Mixture);
        }

        /// <summary>
        /// 显示自定义板块控件
        /// </summary>
        private void ShowSelfBlockControl(object sender, MouseButtonEventArgs e)
        {
            // A new dialog is created on each call. It is stored in currentWindow so the boss-key
            // handlers can hide and show it until it closes.
            currentWindow = new WeldalioWindow(false, false)
            {
                Width = 481,
                Height = 425,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            string title = "短线精灵自定义板块";
            currentWindow.SetTitleContent(title);
            currentWindow.HideMaxAndMinBtn();
            currentWindow.EnableDragging();
            var queryAndAddControl = new QueryAndAddControl();

            // Option uses its own list; futures, Mixture and any other range use the futures list.
            List<int> selfBlockList = _watchRange == WatchRange.Option ? _optionSelfBlockList : _futuresSelfBlockList;
            queryAndAddControl.SetBlockResult(selfBlockList);

            currentWindow.Content = queryAndAddControl;
            currentWindow.Title = title;
            currentWindow.Closed += CurrentWindow_Closed;

            // The selection is read right after this call returns.
            currentWindow.ShowDialogWithLayer();

            // The dialog's result replaces the list however the dialog was closed. It reaches the
            // stored configuration only when OnClosing calls SaveBlockValue.
            if (_watchRange == WatchRange.Option)
            {
                _optionSelfBlockList = queryAndAddControl.GetBlockResult();
            }
            else
            {
                _futuresSelfBlockList = queryAndAddControl.GetBlockResult();
            }
        }

        /// <summary>
        /// 初始化当前选中控件状态
        /// </summary>
        private void InitControlData(WatchRange watchRange)
        {
            // Each branch reloads one range's controls from WatchAssistManager. WatchRange.All
            // runs all three branches, and the final else covers Mixture and any other value.
            // Panel caches are never cleared here; callers clear them when needed.
            if(watchRange == WatchRange.Futures)
            {
                // Each list control is filled from its group key, and the same key is later passed
                // back through HeadCBItem when saving.
                HomeFutureCtl.InitItemsData(WatchAssistKey.HomeFutureAndIndex.ToString(), watchRange);
                ForeignFutureCtl.InitItemsData(WatchAssistKey.ForeignFutureAndIndex.ToString(), watchRange);
                FuturesTradeChangeCtl.InitItemsData(WatchAssistKey.TransactionChange.ToString(), watchRange);
                FuturesTrendChangeCtl.InitItemsData(WatchAssistKey.TrendChange.ToString(), watchRange);
                Dictionary<string, CheckBoxItemModel> checkValueDic = WatchAssistManager.Instance.GetAllCheckValue(watchRange);

                // A missing key (for example in a newly rebuilt configuration) leaves the checkbox
                // unchecked rather than throwing.
                FutureSelfCkb.IsChecked = checkValueDic.TryGetValue(WatchAssistKey.FutureSelfSetConfig.ToString(), out CheckBoxItemModel selfConfigValue) ? selfConfigValue.IsChecked : false;
                FutureSelfBlockCkb.IsChecked = checkValueDic.TryGetValue(WatchAssistKey.SelfBlock.ToString(), out CheckBoxItemModel selfBlockValue) ? selfBlockValue.IsChecked : false;
                FuturesWatchLink.IsChecked = checkValueDic.TryGetValue(WatchAssistKey.WatchRangeLink.ToString(), out CheckBoxItemModel linkValue) ? linkValue.IsChecked : false;

                // Replaces the futures model and block list with freshly loaded objects.
                _futuresParameterModel = WatchAssistManager.Instance.GetAllParameterValue(watchRange);
                _futuresSelfBlockList = WatchAssistManager.Instance.GetBlockValue(watchRange);
            }
            else if(watchRange == WatchRange.Option)
            {
                HomeOptionCtl.InitItemsData(WatchAssistKey.HomeOption.ToString(), watchRange);
                OptionTradeChangeCtl.InitItemsData(WatchAssistKey.TransactionChange.ToString(), watchRange);
                OptionTrendChangeCtl.InitItemsData(WatchAssistKey.TrendChange.ToString(), watchRange);
                Dictionary<string, CheckBoxItemModel> checkValueDic = WatchAssistManager.Instance.GetAllCheckValue(watchRange);

                // Options read the FutureSelfSetConfig and SelfBlock keys for their own
                // checkboxes, matching the keys OnClosing writes with WatchRange.Option.
                OptionSelfCkb.IsChecked = checkValueDic.TryGetValue(WatchAssistKey.FutureSelfSetConfig.ToString(), out CheckBoxItemModel selfConfigValue) ? selfConfigValue.IsChecked : false;
                OptionSelfBlockCkb.IsChecked = checkValueDic.TryGetValue(WatchAssistKey.SelfBlock.ToString(), out CheckBoxItemModel selfBlockValue) ? selfBlockValue.IsChecked : false;
                OptionSelectSecurity.IsChecked = checkValueDic.TryGetValue(WatchAssistKey.OptionSelectSecurity.ToString(), out CheckBoxItemModel selectSecurityValue) ? selectSecurityValue.IsChecked : false;

                _optionParameterModel = WatchAssistManager.Instance.GetAllParameterValue(watchRange);
                _optionSelfBlockList = WatchAssistManager.Instance.GetBlockValue(watchRange);
            }
            else if(watchRange == WatchRange.All)
            {
                // Loads the three ranges in turn through the branches above.
                InitControlData(WatchRange.Futures);
                InitControlData(WatchRange.Option);
                InitControlData(WatchRange.Mixture);
            }
            else
            {
                // The "other" controls are always loaded as Mixture, whatever value reached this
                // branch.
                OtherSpyRangeCtl.InitItemsData(WatchAssistKey.OtherSpyRange.ToString(), WatchRange.Mixture);
                OtherSpyParameterCtl.InitItemsData(WatchAssistKey.OtherSpyParameter.ToString(), WatchRange.Mixture);
            }
        }

        /// <summary>
        /// 获取参数设置控件
        /// </summary>
        private StackPanel GetParameterSettingControl(string name, WatchRange watchRange)
        {
            StackPanel stackPanel;
            // Option gets its own cache and every other range uses the futures cache. A cached
            // panel is returned as is, so it keeps the content it was built with until its cache
            // is cleared.
            var cachePanelDic = watchRange == WatchRange.Option ? _optionParameterPanelDic : _futuresParameterPanelDic;
            if (cachePanelDic.TryGetValue(name, out stackPanel))
            {
                return stackPanel;
            }

            // A name that matches none of the cases leaves stackPanel null. Nothing is cached for
            // it, and ChangeParameterSettingControl sets the border's child to null, emptying it.
            switch (name.ToEnum<WatchAssistKey>())
            {
                case WatchAssistKey.BigBuy:
                    // Big-buy and big-sell panels exist per range: each range uses its own model,
                    // the id prefix "Option_" or "Futures_", and the matching WatchRange.
                    if (watchRange == WatchRange.Option)
                    {
                        // A sub-model missing from the loaded model is created on demand so the
                        // panel always has an object to edit. That object becomes part of the
                        // model OnClosing saves.
                        if (_optionParameterModel.WatchAssistBigBuyModel == null)
                            _optionParameterModel.WatchAssistBigBuyModel = new WatchAssistBigBuyModel();
                        stackPanel = _watchAssistModelCommonClass.MakeBigBuyBigSellModelStackPanel(
                            WatchAssistKey.BigBuy.GetDescription(),
                            "3秒内的单笔买入成交手数，超过设定手数或前一日该合约的平均成交量的设定倍数时，推送成交手数（红色）。可自定义阈值。",
                            _optionParameterModel.WatchAssistBigBuyModel, "Option_" + WatchAssistKey.BigBuy.ToString(), WatchRange.Option);
                    }
                    else
                    {
                        if (_futuresParameterModel.WatchAssistBigBuyModel == null)
                            _futuresParameterModel.WatchAssistBigBuyModel = new WatchAssistBigBuyModel();
                        stackPanel = _watchAssistModelCommonClass.MakeBigBuyBigSellModelStackPanel(
                            WatchAssistKey.BigBuy.GetDescription(),
                            "3秒内的单笔买入成交手数，超过设定手数或前一日该合约的平均成交量的设定倍数时，推送成交手数（红色）。可自定义阈值。",
                            _futuresParameterModel.WatchAssistBigBuyModel, "Futures_" + WatchAssistKey.BigBuy.ToString(), WatchRange.Futures);
                    }
                    break;

                case WatchAssistKey.BigSell:
                    if (watchRange == WatchRange.Option)
                    {
                        if (_optionParameterModel.WatchAssistBigSellModel == null)
                            _optionParameterModel.WatchAssistBigSellModel = new WatchAssistBigSellModel();
                        stackPanel = _watchAssistModelCommonClass.MakeBigBuyBigSellModelStackPanel(
                            WatchAssistKey.BigSell.GetDescription(),
                            "3秒内的单笔卖出成交手数，超过设定手数或前一日该合约的平均成交量的设定倍数时，推送成交手数（绿色）。可自定义阈值。",
                            _optionParameterModel.WatchAssistBigSellModel, "Option_" + WatchAssistKey.BigSell.ToString(), WatchRange.Option);
                    }
                    else
                    {
                        if (_futuresParameterModel.WatchAssistBigSellModel == null)
                            _futuresParameterModel.WatchAssistBigSellModel = new WatchAssistBigSellModel();
                        stackPanel = _watchAssistModelCommonClass.MakeBigBuyBigSellModelStackPanel(
                            WatchAssistKey.BigSell.GetDescription(),
                            "3秒内的单笔卖出成交手数，超过设定手数或前一日该合约的平均成交量的设定倍数时，推送成交手数（绿色）。可自定义阈值。",
                            _futuresParameterModel.WatchAssistBigSellModel, "Futures_" + WatchAssistKey.BigSell.ToString(), WatchRange.Futures);
                    }
                    break;

                case WatchAssistKey.SingleSurge:
                    // Panels without parameters carry only a title and a description, so the same
                    // content is built for every range.
                    stackPanel = _watchAssistModelCommonClass.MakeNoParameterModelStackPanel(
                        WatchAssistKey.SingleSurge.GetDescription(),
                        "单笔成交使得股价上涨超过1.5%，推送该笔成交拉升的涨幅（红色）。");
                    break;
                case WatchAssistKey.SingleSlump:
                    stackPanel = _watchAssistModelCommonClass.MakeNoParameterModelStackPanel(
                        WatchAssistKey.SingleSlump.GetDescription(),
                        "单笔成交使得股价下跌超过1.5%，推送该笔成交下跌的跌幅（绿色）。");
                    break;
                case WatchAssistKey.RangeVolumeRise:
                    // The range-volume, top-volume-slump and rise/fall-than cases read and fill
                    // only _futuresParameterModel, whatever watchRange is; the finished panel is
                    // still cached in the dictionary chosen above.
                    if (_futuresParameterModel.WatchAssistRangeVolumeRiseModel == null)
                        _futuresParameterModel.WatchAssistRangeVolumeRiseModel = new WatchAssistRangeVolumeRiseModel();
                    stackPanel = _watchAssistModelCommonClass.MakeRangeVolumeModelStackPanel(
                        WatchAssistKey.RangeVolumeRise.GetDescription(),
                        "最近3分钟的成交量均量达到前15分钟成交量均量的设定倍数，且涨幅大于设定值，推送这两段时间均量比值（红色），可自定义阈值。",
                        "成交均量：大于", "涨幅：大于", _futuresParameterModel.WatchAssistRangeVolumeRiseModel
                        );
                    break;
                case WatchAssistKey.RangeVolumeFall:
                    if (_futuresParameterModel.WatchAssistRangeVolumeFallModel == null)
                        _futuresParameterModel.WatchAssistRangeVolumeFallModel = new WatchAssistRangeVolumeFallModel();
                    stackPanel = _watchAssistModelCommonClass.MakeRangeVolumeModelStackPanel(
                        WatchAssistKey.RangeVolumeFall.GetDescription(),
                        "最近3分钟的成交量均量达到前15分钟成交量均量的设定倍数，且跌幅大于设定值，推送这两段时间均量比值（绿色），可自定义阈值。",
                        "成交均量：大于", "跌幅：大于", _futuresParameterModel.WatchAssistRangeVolumeFallModel
                        );
                    break;
                case WatchAssistKey.RangeVolumeBalance:
                    if (_futuresParameterModel.WatchAssistRangeVolumeBalanceModel == null)
                        _futuresParameterModel.WatchAssistRangeVolumeBalanceModel = new WatchAssistRangeVolumeBalanceModel();
                    // The balance panel builder takes only the model; its title and text come from
                    // inside MakeRangeVolumeBalanceModelStackPanel.
                    stackPanel = _watchAssistModelCommonClass.MakeRangeVolumeBalanceModelStackPanel(_futuresParameterModel.WatchAssistRangeVolumeBalanceModel);
                    break;
                case WatchAssistKey.LockTopRise:
                    stackPanel = _watchAssistModelCommonClass.MakeNoParameterModelStackPanel(
                       WatchAssistKey.LockTopRise.GetDescription(),
                       "合约价格达到当日涨停价，推送该合约涨停价（红色）。");
                    break;
                case WatchAssistKey.UnlockTopRise:
                    stackPanel = _watchAssistModelCommonClass.MakeNoParameterModelStackPanel(
                       WatchAssistKey.UnlockTopRise.GetDescription(),
                       "合约价格打开涨停板，推送该合约当前价格（绿色）。");
                    break;
                case WatchAssistKey.LockTopFall:
                    stackPanel = _watchAssistModelCommonClass.MakeNoParameterModelStackPanel(
                       WatchAssistKey.LockTopFall.GetDescription(),
                       "合约价格达到当日跌停价，推送该合约跌停价（绿色）。");
                    break;
                case WatchAssistKey.UnlockTopFall:
                    stackPanel = _watchAssistModelCommonClass.MakeNoParameterModelStackPanel(
                       WatchAssistKey.UnlockTopFall.GetDescription(),
                       "合约价格打开跌停板，推送该合约当前价格（红色）。");
                    break;
                case WatchAssistKey.RiseQuickly:
                    if (watchRange == WatchRange.Option)
                    {
                        if (_optionParameterModel.WatchAssistRiseQuicklyModel == null)
                            _optionParameterModel.WatchAssistRiseQuicklyModel = new WatchAssistRiseQuicklyModel();
                        // Options pass RightLimitOption and LeftLimitOption, while futures pass
                        // RightLimit and LeftLimit of the same model type; the whole model is
                        // passed in both cases.
                        stackPanel = _watchAssistModelCommonClass.MakeRiseQuicklyFallQuicklyModelStackPanel(
                            WatchAssistKey.RiseQuickly.GetDescription(),
                            "合约1分钟内涨幅大于设定值，推送1分钟内的区间涨幅（红色）。",
                            "一分钟涨幅：", _optionParameterModel.WatchAssistRiseQuicklyModel.RightLimitOption, _optionParameterModel.WatchAssistRiseQuicklyModel.LeftLimitOption, _optionParameterModel.WatchAssistRiseQuicklyModel);
                    }
                    else
                    {
                        if (_futuresParameterModel.WatchAssistRiseQuicklyModel == null)
                            _futuresParameterModel.WatchAssistRiseQuicklyModel = new WatchAssistRiseQuicklyModel();
                        stackPanel = _watchAssistModelCommonClass.MakeRiseQuicklyFallQuicklyModelStackPanel(
                            WatchAssistKey.RiseQuickly.GetDescription(),
                            "合约1分钟内涨幅大于设定值，推送1分钟内的区间涨幅（红色）。",
                            "一分钟涨幅：", _futuresParameterModel.WatchAssistRiseQuicklyModel.RightLimit, _futuresParameterModel.WatchAssistRiseQuicklyModel.LeftLimit, _futuresParameterModel.WatchAssistRiseQuicklyModel);
                    }
                    break;
                case WatchAssistKey.FallQuickly:
                    if (watchRange == WatchRange.Option)
                    {
                        if (_optionParameterModel.WatchAssistFallQuicklyModel == null)
                            _optionParameterModel.WatchAssistFallQuicklyModel = new WatchAssistFallQuicklyModel();
                        stackPanel = _watchAssistModelCommonClass.MakeRiseQuicklyFallQuicklyModelStackPanel(
                            WatchAssistKey.FallQuickly.GetDescription(),
                            "合约1分钟内跌幅大于设定值，推送1分钟内的区间跌幅（绿色）。",
                            "一分钟跌幅：", _optionParameterModel.WatchAssistFallQuicklyModel.RightLimitOption, _optionParameterModel.WatchAssistFallQuicklyModel.LeftLimitOption, _optionParameterModel.WatchAssistFallQuicklyModel);

                    }
                    else
                    {
                        if (_futuresParameterModel.WatchAssistFallQuicklyModel == null)
                            _futuresParameterModel.WatchAssistFallQuicklyModel = new WatchAssistFallQuicklyModel();
                        stackPanel = _watchAssistModelCommonClass.MakeRiseQuicklyFallQuicklyModelStackPanel(
                            WatchAssistKey.FallQuickly.GetDescription(),
                            "合约1分钟内跌幅大于设定值，推送1分钟内的区间跌幅（绿色）。",
                            "一分钟跌幅：", _futuresParameterModel.WatchAssistFallQuicklyModel.RightLimit, _futuresParameterModel.WatchAssistFallQuicklyModel.LeftLimit, _futuresParameterModel.WatchAssistFallQuicklyModel);

                    }
                    break;
                case WatchAssistKey.TopRiseVolumeSlump:
                    if (_futuresParameterModel.WatchAssistTopRiseVolumeSlumpModel == null)
                        _futuresParameterModel.WatchAssistTopRiseVolumeSlumpModel = new WatchAssistTopRiseVolumeSlumpModel();
                    // The key string is passed to the builder alongside the model, which the
                    // range-volume builders do not receive.
                    stackPanel = _watchAssistModelCommonClass.MakeTopVolumeSlumpModelStackPanel(
                       WatchAssistKey.TopRiseVolumeSlump.GetDescription(),
                       "合约涨停状态下，涨停挂单量衰减设定值时，推送衰减的手数（绿色），可自定义阈值。",
                       "挂单量衰减", _futuresParameterModel.WatchAssistTopRiseVolumeSlumpModel, WatchAssistKey.TopRiseVolumeSlump.ToString()
                       );
                    break;

                case WatchAssistKey.TopFallVolumeSlump:
                    if (_futuresParameterModel.WatchAssistTopFallVolumeSlumpModel == null)
                        _futuresParameterModel.WatchAssistTopFallVolumeSlumpModel = new WatchAssistTopFallVolumeSlumpModel();
                    stackPanel = _watchAssistModelCommonClass.MakeTopVolumeSlumpModelStackPanel(
                       WatchAssistKey.TopFallVolumeSlump.GetDescription(),
                       "合约跌停状态下，跌停挂单量衰减设定值时，推送衰减的手数（红色），可自定义阈值。",
                       "挂单量衰减", _futuresParameterModel.WatchAssistTopFallVolumeSlumpModel, WatchAssistKey.TopFallVolumeSlump.ToString()
                       );
                    break;
                case WatchAssistKey.RiseThan:
                    if (_futuresParameterModel.WatchAssistRiseThanModel == null)
                        _futuresParameterModel.WatchAssistRiseThanModel = new WatchAssistRiseThanModel();
                    // RiseThan, FallThan, FastRise and FastFall share one builder and differ only
                    // in title, description, label and model.
                    stackPanel = _watchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(
                       WatchAssistKey.RiseThan.GetDescription(),
                       "合约涨幅超过设定阈值，则推送该合约涨幅（红色），可自定义阈值。",
                       "涨幅：大于", _futuresParameterModel.WatchAssistRiseThanModel
                       );
                    break;
                case WatchAssistKey.FallThan:
                    if (_futuresParameterModel.WatchAssistFallThanModel == null)
                        _futuresParameterModel.WatchAssistFallThanModel = new WatchAssistFallThanModel();
                    stackPanel = _watchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(
                       WatchAssistKey.FallThan.GetDescription(),
                       "合约跌幅超过设定阈值，则推送该合约跌幅（绿色），可自定义阈值。",
                       "跌幅：大于", _futuresParameterModel.WatchAssistFallThanModel
                       );
                    break;
                case WatchAssistKey.FastRise:
                    if (_futuresParameterModel.WatchAssistFastRiseModel == null)
                        _futuresParameterModel.WatchAssistFastRiseModel = new WatchAssistFastRiseModel();
                    stackPanel = _watchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(
                       WatchAssistKey.FastRise.GetDescription(),
                       "3分钟内涨幅达到设定阈值，推送3分钟内区间涨幅，可自定义阈值。",
                       "涨幅：大于", _futuresParameterModel.WatchAssistFastRiseModel
                       );
                    break;
                case WatchAssistKey.FastFall:
                    if (_futuresParameterModel.WatchAssistFastFallModel == null)
                        _futuresParameterModel.WatchAssistFastFallModel = new WatchAssistFastFallModel();
                    stackPanel = _watchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(
                       WatchAssistKey.FastFall.GetDescription(),
                       "3分钟内跌幅达到设定阈值，推送3分钟内区间跌幅，可自定义阈值。",
                       "跌幅：大于", _futuresParameterModel.WatchAssistFastFallModel
                       );
                    break;

                default:
                    break;
            }
            // Only built panels are cached, so a name with no case is looked up again on each
            // call.
            if (stackPanel != null)
                cachePanelDic.Add(name, stackPanel);
            return stackPanel;
        }

        /// <summary>
        /// 当选中项的文本被点击时，切换为当前点击项的参数设面板
        /// </summary>
        private void ChangeParameterSettingControl(string name, WatchRange watchRange)
        {
            // The panel goes to the border of the given range, not of the visible page: futures to
            // SpyRangeBorder, options to OptionRangeBorder, and anything else to
            // OtherSpyConfigBorder.
            var stackPanel = GetParameterSettingControl(name, watchRange);
            if (watchRange == WatchRange.Futures)
            {
                SpyRangeBorder.Child = stackPanel;
            }
            else if (watchRange == WatchRange.Option)
            {
                OptionRangeBorder.Child = stackPanel;
            }
            else
            {
                OtherSpyConfigBorder.Child = stackPanel;
            }
        }

        /// <summary>
        /// 关联监控范围是否被选中
        /// </summary>
        /// <returns></returns>
        public bool GetWatchRangeIsLink()
        {
            // IsChecked is a bool?, so an unchecked or indeterminate (null) state both return
            // false.
            return FuturesWatchLink.IsChecked == true;
        }

        /// <summary>
        /// 模拟选中不同区域
        /// </summary>
        public void GotoMenuContent(WatchRange watchRange)
        {
            if(watchRange == WatchRange.Futures)
            {
                // Setting IsSelected raises SelectionChanged, which switches the visible page and
                // _watchRange. Values not handled here, such as All, change nothing.
                FuturesItem.IsSelected = true;
            }
            else if(watchRange == WatchRange.Option)
            {
                OptionItem.IsSelected = true;
            }
            else if(watchRange == WatchRange.Mixture)
            {
                OtherItem.IsSelected = true;
            }
        }

        private void ListBoxItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The page is chosen by the selected item's text. No selection gives null, which, like
            // any text other than the two labels, goes to the final branch.
            var item = SettingList.SelectedItem as ListBoxItem;
            var strType = item?.Content.ToString();
            if (strType == "期货")
            {
                FuturesPage.Visibility = Visibility.Visible;
                OptionPage.Visibility = Visibility.Collapsed;
                OtherPage.Visibility = Visibility.Collapsed;

                _watchRange = WatchRange.Futures;
            }
            else if (strType == "期权")
            {
                OptionPage.Visibility = Visibility.Visible;
                FuturesPage.Visibility = Visibility.Collapsed;
                OtherPage.Visibility = Visibility.Collapsed;
                _watchRange = WatchRange.Option;
            }
            else
            {
                // _watchRange is set to Mixture, so panels are placed in the "other" page's border
                // and reset rebuilds neither the futures nor the option settings.
                OtherPage.Visibility = Visibility.Visible;
                FuturesPage.Visibility = Visibility.Collapsed;
                OptionPage.Visibility = Visibility.Collapsed;
                _watchRange = WatchRange.Mixture;
            }
        }
    }
}
