/*
 * Edits the futures short-line alert settings through one shared window that is hidden, not
 * closed. The constructor loads the item lists, check states, parameter model and int block list
 * from FuturesWatchAssistManager. Clicking or checking an alert item turns its name into a
 * FutureWatchAssistKey and shows a StackPanel. FuturesWatchAssistModelCommonClass builds that
 * panel against the matching sub-model in _parameterModel, and the panel is then cached. Closing
 * writes every value back through the manager and raises its change event. Several
 * Futures-prefixed model names are aliases for WatchAssist parameter models in CompositeControl.
 */
using FuturesWatchAssistRangeVolumeBalanceModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRangeVolumeBalanceModel;
using FuturesWatchAssistRangeVolumeFallModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRangeVolumeFallModel;
using FuturesWatchAssistRangeVolumeRiseModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRangeVolumeRiseModel;
using FuturesWatchAssistRiseQuicklyModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRiseQuicklyModel;
using FuturesWatchAssistRiseThanModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRiseThanModel;
using FuturesWatchAssistTopFallVolumeSlumpModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistTopFallVolumeSlumpModel;
using FuturesWatchAssistTopRiseVolumeSlumpModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistTopRiseVolumeSlumpModel;
using FutureWatchAssistKey = Weldalio.CompositeControl.WatchAssist.WatchAssistKey;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets.FuturesWatchAssist;
using Weldalio.Widgets.FuturesWatchAssist.FuturesWatchAssistParameterModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets.FuturesWatchAssist
{
    public partial class FuturesWatchAssistSettingWindow : WeldalioWindow
    {
        /// <summary>
        /// Holds the one shared window. It is created on first use of Instance and kept afterwards,
        /// because OnClosing cancels its close and only hides it.
        /// </summary>
        private static FuturesWatchAssistSettingWindow _instance = null;
        /// <summary>
        /// Reading this property always makes the window appear. The first read builds and shows
        /// it, and later reads make the existing instance visible and focus it.
        /// </summary>
        public static FuturesWatchAssistSettingWindow Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Show runs only after the constructor has returned, so the window is not yet
                    // visible while it is being built.
                    _instance = new FuturesWatchAssistSettingWindow();
                    _instance.Show();
                }
                else
                {
                    // A window hidden by OnClosing or by the boss key is made visible and focused
                    // again here.
                    _instance.Visibility = Visibility.Visible;
                    _instance.Focus();
                }
                // This is set on every read, so boss-key leave can reshow the window again after
                // OnClosing cleared the flag.
                _instance.needShowWindow = true;
                return _instance;
            }
        }
        /// <summary>
        /// Caches built parameter panels, keyed by alert item name, and GetParameterSettingControl
        /// fills it. It must be cleared whenever _parameterModel is replaced, as ResetButton_Click
        /// does, or cached panels keep editing the old sub-models.
        /// </summary>
        private Dictionary<String, StackPanel> _dicParameterPanel = new Dictionary<string, StackPanel>();
        /// <summary>
        /// Holds one sub-model per alert kind. Panels edit these objects and OnClosing saves the
        /// whole model. A sub-model may be null until its panel is first built.
        /// </summary>
        private FuturesWatchAssistAllParameterModel _parameterModel = new FuturesWatchAssistAllParameterModel();
        /// <summary>
        /// This int list is passed to the custom-block dialog and read back from it, then saved by
        /// SaveBlockValue when the window closes.
        /// </summary>
        private List<int> _selfBlockList = new List<int>();
        /// <summary>
        /// Holds the open custom-block dialog, or null. It is kept so the boss-key handlers can
        /// hide and reshow it, and CurrentWindow_Closed clears it.
        /// </summary>
        private WeldalioWindow currentWindow;

        private FuturesWatchAssistModelCommonClass _futuresWatchAssistModelCommonClass = new FuturesWatchAssistModelCommonClass();

        //需要显示界面设置
        bool needShowWindow = true;

        public FuturesWatchAssistSettingWindow() : base(false, false)
        {
            //获取普通ScrollViewer样式
            Style diyScrollViewerStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            // Because the key is the ScrollViewer type, this style becomes the implicit style for
            // ScrollViewers within this window's resource scope.
            Resources.Add(typeof(ScrollViewer), diyScrollViewerStyle);

            InitializeComponent();
            DockPanel.SetDock(resetButton, Dock.Bottom);
            // This must run before ShowLastFocus at the end of the constructor, because that step
            // reads the IsSelected flags of the loaded items.
            this.InitControlData();

            title = "短线精灵预警设置";
            base.SetTitleContent(title);
            base.HideMaxAndMinBtn();

            // Preview events tunnel, so this handler runs before the clicked child handles the
            // press.
            PreviewMouseLeftButtonDown += FuturesWatchAssistSettingWindow_PreviewMouseLeftButtonDown;

            // Both the transaction-change and trend-change lists share one click handler. A click
            // in either list therefore moves the single highlight across both lists.
            TransactionChangeCtl.ItemClickEventHandler += ItemForFuture_ItemClickEvent;
            TransactionChangeCtl.ItemCheckedEventHandler += Item_ItemCheckedEvent;

            TrendChangeCtl.ItemClickEventHandler += ItemForFuture_ItemClickEvent;
            TrendChangeCtl.ItemCheckedEventHandler += Item_ItemCheckedEvent;


            //新增BossComeHandler时间
            BossKey.Current.BossCome += BossComeHandle;
            // BossLeaveHandle reshows this window only while needShowWindow is set, so a window
            // the user closed stays hidden when the boss key is released.
            BossKey.Current.BossLeave += BossLeaveHandle;

            // Sets the window's system title as well as the caption content set above.
            base.Title = title;

            // Runs last, after the item data is loaded. The window is not shown yet, which is why
            // ShowLastFocus forces the futures panels into SpyRangeBorder.
            ShowLastFocus();
        }

        /// <summary>
        /// Hides this window without touching needShowWindow, so BossLeaveHandle can tell a
        /// boss-key hide apart from a user close.
        /// </summary>
        private void BossComeHandle(object sender, BossKeyComeArgs e)
        {
            Visibility = Visibility.Hidden;
            if (currentWindow != null)
            {
                currentWindow.Visibility = Visibility.Hidden;
            }
        }

        private void BossLeaveHandle(object sender, BossKeyLeaveArgs e)
        {
            // This flag is false only after OnClosing has run and before Instance is read again.
            if (needShowWindow)
            {
                Visibility = Visibility.Visible;
                if (currentWindow != null)
                {
                    currentWindow.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Switches between the futures page and the other page using the selected item's Tag, and
        /// a Tag matching neither string leaves every panel as it was. The SpyRangeBorder
        /// visibility set here is what ChangeParameterSettingControl checks to choose its target
        /// border.
        /// </summary>
        private void ListBoxItem_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // SelectedItem must be a ListBoxItem whose Tag is compared with the two page strings.
            var currentItem = (sender as ListBox).SelectedItem as ListBoxItem;
            if (currentItem.Tag.Equals("Futures"))
            {
                FuturesPage.Visibility = Visibility.Visible;
                OtherPage.Visibility = Visibility.Collapsed;
                SpyRangeBorder.Visibility = Visibility.Visible;
                OtherSpyConfigBorder.Visibility = Visibility.Collapsed;
            }
            else if (currentItem.Tag.Equals("Other"))
            {
                FuturesPage.Visibility = Visibility.Collapsed;
                OtherPage.Visibility = Visibility.Visible;
                SpyRangeBorder.Visibility = Visibility.Collapsed;
                OtherSpyConfigBorder.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Only the shared instance saves anything; any other instance returns here and closes
        /// normally. For the shared instance, every value is persisted and the close is then turned
        /// into a hide.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!this.Equals(_instance)) return;

            // CheckFile runs before any check value is written and SaveFile runs after all of
            // them. The parameter model and block list are saved after SaveFile.
            FuturesWatchAssistManager.Instance.CheckFile();

            FuturesWatchAssistManager.Instance.SaveCheckValue(HomeFutureCtl.HeadCBItem, HomeFutureCtl.HomeFuturesItems);
            FuturesWatchAssistManager.Instance.SaveCheckValue(ForeignFutureCtl.HeadCBItem, ForeignFutureCtl.HomeFuturesItems);
            FuturesWatchAssistManager.Instance.SaveCheckValue(TransactionChangeCtl.HeadCBItem, TransactionChangeCtl.HomeFuturesItems);
            FuturesWatchAssistManager.Instance.SaveCheckValue(TrendChangeCtl.HeadCBItem, TrendChangeCtl.HomeFuturesItems);
            FuturesWatchAssistManager.Instance.SaveCheckValue(OtherSpyRangeCtl.HeadCBItem, OtherSpyRangeCtl.OtherScopeRangeItems);
            FuturesWatchAssistManager.Instance.SaveCheckValue(OtherSpyParameterCtl.HeadCBItem, OtherSpyParameterCtl.OtherScopeRangeItems);
            // The two standalone checkboxes are saved as CheckBoxItemModel entries named by their
            // key, with a null item list. InitControlData reads them back under the same key
            // names.
            FuturesWatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel { Name = FutureWatchAssistKey.FutureSelfSetConfig.ToString(), IsChecked = FutureSelfSetConfig.IsChecked }, null);
            FuturesWatchAssistManager.Instance.SaveCheckValue(new CheckBoxItemModel { Name = FutureWatchAssistKey.SelfBlock.ToString(), IsChecked = SelfBlock.IsChecked }, null);

            FuturesWatchAssistManager.Instance.SaveFile();
            FuturesWatchAssistManager.Instance.SaveAllParameterValue(_parameterModel);
            FuturesWatchAssistManager.Instance.SaveBlockValue(_selfBlockList);

            // The change event is raised only after every save call above has run.
            FuturesWatchAssistManager.Instance.InvokeChangeFuturesWatchAssistSettingEvent();


            // Cancelling keeps the window object alive, so _instance stays usable and Instance can
            // show the window again.
            e.Cancel = true;
            // Clearing this flag stops BossLeaveHandle from reshowing a window the user closed.
            needShowWindow = false;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the clicked item's panel and highlights that item.
        /// </summary>
        private void ItemForFuture_ItemClickEvent(string name)
        {
            this.ChangeParameterSettingControl(name);
            // Only the transaction-change and trend-change lists take part in this highlight. The
            // home and foreign futures lists are left untouched.
            List<ObservableCollection<CheckBoxItemModel>> foreachList = new List<ObservableCollection<CheckBoxItemModel>>()
            {
                this.TransactionChangeCtl.HomeFuturesItems,
                this.TrendChangeCtl.HomeFuturesItems
            };
            SetFocusColorChange(name, foreachList);
        }

        /// <summary>
        /// Works like ItemForFuture_ItemClickEvent but over the other-page parameter list, whose
        /// highlight is kept apart from the futures lists.
        /// </summary>
        private void ItemForOther_ItemClickEvent(string name)
        {
            this.ChangeParameterSettingControl(name);
            List<ObservableCollection<CheckBoxItemModel>> foreachList = new List<ObservableCollection<CheckBoxItemModel>>()
            {
                this.OtherSpyParameterCtl.OtherScopeRangeItems
            };
            SetFocusColorChange(name, foreachList);
        }

        /// <summary>
        /// 设置item获取焦点后颜色改变
        /// </summary>
        private void SetFocusColorChange(string name, List<ObservableCollection<CheckBoxItemModel>> foreachList)
        {
            // Sets IsSelected to true on each item whose Name equals name and to false on every
            // other item in the given lists. If nothing matches, all items are cleared, and an
            // equal name found in two lists marks both.
            foreach (ObservableCollection<CheckBoxItemModel> ObservableCBItem in foreachList)
            {
                foreach (CheckBoxItemModel item in ObservableCBItem)
                {
                    if (item.Name == name)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// 改变获取最后的焦点item颜色改变
        /// </summary>
        private void FindLastFocusColorChange(List<ObservableCollection<CheckBoxItemModel>> foreachList, bool ifFuturePage = false)
        {
            // Rebuilds the panel for each item still flagged IsSelected. When several items are
            // flagged, each call replaces the border's child, so the last one in list order is
            // shown.
            foreach (ObservableCollection<CheckBoxItemModel> ObservableCBItem in foreachList)
            {
                foreach (CheckBoxItemModel item in ObservableCBItem)
                {
                    if (item.IsSelected)
                    {
                        this.ChangeParameterSettingControl(item.Name, ifFuturePage);
                    }
                }
            }
        }

        /// <summary>
        /// A checked event shows that item's panel but leaves the IsSelected highlight unchanged.
        /// </summary>
        private void Item_ItemCheckedEvent(CheckBoxItemModel checkItem)
        {
            this.ChangeParameterSettingControl(checkItem.Name);

        }

        private void FuturesWatchAssistSettingWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Moves keyboard focus to the window border on any left press inside the window.
            windowBorder.Focus();
        }

        /// <summary>
        /// Asks for confirmation first. On confirm it rebuilds the configuration file, reloads
        /// every control and stored value, drops the panel cache and shows the BigBuy panel.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            NotifyBox notifyBox = new NotifyBox()
            {
                Mode = NotifyType.Confirm
            };

            notifyBox.MessageContent.Text = "确定要将所有设置恢复为系统默认值？";
            notifyBox.MessageContent.TextWrapping = TextWrapping.Wrap;
            notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
            notifyBox.LeftButton.Content = "确定";
            notifyBox.RightButton.Content = "取消";
            notifyBox.ImageLabel.Content = new WeldalioIcon(@"DrawingGroup.About") { SizePattern = IconSizePattern.Size16x };
            notifyBox.ImageLabel.Visibility = Visibility.Visible;
            notifyBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Top;
            notifyBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

            // Builds a 320 by 140 dialog centred on this window, with this window as owner.
            WeldalioWindow moduleWindow = notifyBox.MakeNotifyWindow(notifyBox, 320, 140, WindowStartupLocation.CenterOwner, this, "提示");
            moduleWindow.Loaded += (loadedSender, loadedArgs) =>
            {
                moduleWindow.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };

            moduleWindow.Title = "提示";
            // ShowDialog blocks until the dialog closes, and only a true result resets the
            // settings.
            if ((bool)moduleWindow.ShowDialog())
            {
                // The file is rebuilt first so that InitControlData and the reads below load the
                // default values.
                FuturesWatchAssistManager.Instance.RebuildNewConfigurationFile();

                this.InitControlData();

                _selfBlockList = new List<int>();
                // Cached panels were built from the previous model objects. Clearing the cache
                // makes the next lookup build panels from the reloaded _parameterModel.
                _dicParameterPanel.Clear();
                _parameterModel = FuturesWatchAssistManager.Instance.GetAllParameterValue();
                _selfBlockList = FuturesWatchAssistManager.Instance.GetBlockValue();
                // Passing true puts the BigBuy panel in SpyRangeBorder even while the other page
                // is showing.
                this.ChangeParameterSettingControl(FutureWatchAssistKey.BigBuy.ToString(),true);

            }
            else
            {
                moduleWindow.Close();
            }
        }
        private void CurrentWindow_Closed(object sender, EventArgs e)
        {
            // Once this is null, the boss-key handlers skip the dialog that has closed.
            this.currentWindow = null;
        }

        #region 加载上一次焦点
        /// <summary>
        /// Restores the panels for items already flagged IsSelected when the window is built. The
        /// futures lists go to SpyRangeBorder and the other-page list goes to OtherSpyConfigBorder.
        /// </summary>
        private void ShowLastFocus()
        {
            List<ObservableCollection<CheckBoxItemModel>> futuresItemLists = new List<ObservableCollection<CheckBoxItemModel>>()
            {
                this.TransactionChangeCtl.HomeFuturesItems,
                this.TrendChangeCtl.HomeFuturesItems
            };
            // The true flag is needed because SpyRangeBorder.IsVisible is false before the window
            // is shown. Without it these panels would go to OtherSpyConfigBorder.
            FindLastFocusColorChange(futuresItemLists,true);

            List<ObservableCollection<CheckBoxItemModel>> scopeItemLists = new List<ObservableCollection<CheckBoxItemModel>>()
            {
                this.OtherSpyParameterCtl.OtherScopeRangeItems
            };
            // With no flag and the window not yet visible, ChangeParameterSettingControl sends
            // these panels to OtherSpyConfigBorder, which is the intended target here.
            FindLastFocusColorChange(scopeItemLists);
        }
        #endregion


        #region 监控自定义板块
        /// <summary>
        /// Opens a new 481 by 425 dialog on each call, seeded with the current block list, and
        /// takes the list back once the dialog call returns.
        /// </summary>
        private void ShowSelfBlockControl(object sender, MouseButtonEventArgs e)
        {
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

            // The control is seeded with the current list instance, and its result replaces that
            // list below.
            CompositeControl.QueryAndAddControl queryAndAddControl = new CompositeControl.QueryAndAddControl();
            queryAndAddControl.SetBlockResult(_selfBlockList);
            currentWindow.Content = queryAndAddControl;

            currentWindow.Title = title;
            currentWindow.Closed += CurrentWindow_Closed;
            // The result is read after this call, so the code relies on the call returning only
            // once the dialog has closed.
            currentWindow.ShowDialogWithLayer();

           // The list is replaced even when the dialog changed nothing. The new list is saved by
           // OnClosing, not here.
           _selfBlockList =  queryAndAddControl.GetBlockResult();
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Fills the six item controls by key name, then reads the stored check states, parameter
        /// model and block list from the manager. It leaves _dicParameterPanel alone, so any caller
        /// that replaces the model must clear the cache itself.
        /// </summary>
        private void InitControlData()
        {
            HomeFutureCtl.InitItemsData(FutureWatchAssistKey.HomeFutureAndIndex.ToString());
            ForeignFutureCtl.InitItemsData(FutureWatchAssistKey.ForeignFutureAndIndex.ToString());
            TransactionChangeCtl.InitItemsData(FutureWatchAssistKey.TransactionChange.ToString());
            TrendChangeCtl.InitItemsData(FutureWatchAssistKey.TrendChange.ToString());
            OtherSpyRangeCtl.InitItemsData(FutureWatchAssistKey.OtherSpyRange.ToString());
            OtherSpyParameterCtl.InitItemsData(FutureWatchAssistKey.OtherSpyParameter.ToString());

            // This dictionary is keyed by item name, using the same key strings OnClosing saves
            // under.
            var dicCheckValue = FuturesWatchAssistManager.Instance.GetAllCheckValue();

            // A missing key leaves the checkbox unchecked, and the same holds for SelfBlock on the
            // next line.
            FutureSelfSetConfig.IsChecked = dicCheckValue.TryGetValue(FutureWatchAssistKey.FutureSelfSetConfig.ToString(), out var selfSetConfigValue) ? selfSetConfigValue.IsChecked : false;
            SelfBlock.IsChecked = dicCheckValue.TryGetValue(FutureWatchAssistKey.SelfBlock.ToString(), out var selfBlockValue) ? selfBlockValue.IsChecked : false;

            // This replaces the whole model, so a panel cached from the previous model no longer
            // edits the object that will be saved.
            _parameterModel = FuturesWatchAssistManager.Instance.GetAllParameterValue();
            _selfBlockList = FuturesWatchAssistManager.Instance.GetBlockValue();

        }

        #endregion

        #region 创建ParameterSettingControl
        /// <summary>
        /// Returns the cached panel for name, or else builds one for the matching key. Kinds with
        /// parameters first create a default sub-model if the stored one is null, so the panel
        /// edits an object held in _parameterModel, which OnClosing saves. A name with no matching
        /// case leaves value null.
        /// </summary>
        private StackPanel GetParameterSettingControl(string name)
        {
            // Returning the cached panel keeps the controls bound to the same sub-model object
            // each time.
            if (this._dicParameterPanel.TryGetValue(name, out var value))
            {
                return value;
            }

            // The name is parsed with ToEnum. The case bodies differ only in the builder, the
            // texts and the sub-model they use.
            switch (name.ToEnum<FutureWatchAssistKey>())
            {
                case FutureWatchAssistKey.BigBuy:
                    {
                        // Defaults are created here rather than at load, so only the kinds whose
                        // panel was opened gain a default sub-model before the model is saved.
                        if (this._parameterModel.FuturesWatchAssistBigBuyModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistBigBuyModel = new FuturesWatchAssistBigBuyModel();
                        }
                        // BigBuy and BigSell share one builder, which receives the key string as
                        // well as the description.
                        value = this._futuresWatchAssistModelCommonClass.MakeBigBuyBigSellModelStackPanel(FutureWatchAssistKey.BigBuy.GetDescription(),
                            "3秒内的单笔买入成交手数，超过设定手数或前一日该合约的平均成交量的设定倍数时，推送成交手数（红色）。可自定义阈值。",
                            this._parameterModel.FuturesWatchAssistBigBuyModel, FutureWatchAssistKey.BigBuy.ToString());
                        break;
                    }
                case FutureWatchAssistKey.BigSell:
                    {
                        if (this._parameterModel.FuturesWatchAssistBigSellModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistBigSellModel = new FuturesWatchAssistBigSellModel();
                        }
                        value = this._futuresWatchAssistModelCommonClass.MakeBigBuyBigSellModelStackPanel(FutureWatchAssistKey.BigSell.GetDescription(),
                            "3秒内的单笔卖出成交手数，超过设定手数或前一日该合约的平均成交量的设定倍数时，推送成交手数（绿色）。可自定义阈值。",
                            this._parameterModel.FuturesWatchAssistBigSellModel, FutureWatchAssistKey.BigSell.ToString());
                        break;
                    }
                case FutureWatchAssistKey.SingleSurge:
                    // Builds a panel with only a description and no sub-model, as also for
                    // SingleSlump and the four limit-price kinds.
                    value = this._futuresWatchAssistModelCommonClass.MakeNoParameterModelStackPanel(FutureWatchAssistKey.SingleSurge.GetDescription(),
                            "单笔成交使得股价上涨超过1.5%，推送该笔成交拉升的涨幅（红色）。");
                    break;

                case FutureWatchAssistKey.SingleSlump:
                    value = this._futuresWatchAssistModelCommonClass.MakeNoParameterModelStackPanel(FutureWatchAssistKey.SingleSlump.GetDescription(),
                            "单笔成交使得股价下跌超过1.5%，推送该笔成交下跌的跌幅（绿色）。");
                    break;

                case FutureWatchAssistKey.RangeVolumeRise:
                    if (this._parameterModel.FuturesWatchAssistRangeVolumeRiseModel == null)
                    {
                        this._parameterModel.FuturesWatchAssistRangeVolumeRiseModel = new FuturesWatchAssistRangeVolumeRiseModel();
                    }

                    value = this._futuresWatchAssistModelCommonClass.MakeRangeVolumeModelStackPanel(FutureWatchAssistKey.RangeVolumeRise.GetDescription(),
                            "最近3分钟的成交量均量达到前15分钟成交量均量的设定倍数，且涨幅大于设定值，推送这两段时间均量比值（红色），可自定义阈值。", "成交均量：大于", "涨幅：大于",
                            this._parameterModel.FuturesWatchAssistRangeVolumeRiseModel);
                    break;

                case FutureWatchAssistKey.RangeVolumeFall:
                    if (this._parameterModel.FuturesWatchAssistRangeVolumeFallModel == null)
                    {
                        this._parameterModel.FuturesWatchAssistRangeVolumeFallModel = new FuturesWatchAssistRangeVolumeFallModel();
                    }
                    value = this._futuresWatchAssistModelCommonClass.MakeRangeVolumeModelStackPanel(FutureWatchAssistKey.RangeVolumeFall.GetDescription(),
                            "最近3分钟的成交量均量达到前15分钟成交量均量的设定倍数，且跌幅大于设定值，推送这两段时间均量比值（绿色），可自定义阈值。", "成交均量：大于", "跌幅：大于",
                            this._parameterModel.FuturesWatchAssistRangeVolumeFallModel);
                    break;

                case FutureWatchAssistKey.RangeVolumeBalance:
                    if (this._parameterModel.FuturesWatchAssistRangeVolumeBalanceModel == null)
                    {
                        this._parameterModel.FuturesWatchAssistRangeVolumeBalanceModel = new FuturesWatchAssistRangeVolumeBalanceModel();
                    }
                    // Only the model is passed to this builder, with no description or label
                    // texts.
                    value = this._futuresWatchAssistModelCommonClass.MakeRangeVolumeBalanceModelStackPanel(
                        this._parameterModel.FuturesWatchAssistRangeVolumeBalanceModel);
                    break;

                case FutureWatchAssistKey.LockTopRise:
                    value = this._futuresWatchAssistModelCommonClass.MakeNoParameterModelStackPanel(FutureWatchAssistKey.LockTopRise.GetDescription(),
                            "合约价格达到当日涨停价，推送该合约涨停价（红色）。");
                    break;

                case FutureWatchAssistKey.UnlockTopRise:
                    value = this._futuresWatchAssistModelCommonClass.MakeNoParameterModelStackPanel(FutureWatchAssistKey.UnlockTopRise.GetDescription(),
                            "合约价格打开涨停板，推送该合约当前价格（绿色）。");
                    break;

                case FutureWatchAssistKey.LockTopFall:
                    value = this._futuresWatchAssistModelCommonClass.MakeNoParameterModelStackPanel(FutureWatchAssistKey.LockTopFall.GetDescription(),
                            "合约价格达到当日跌停价，推送该合约跌停价（绿色）。");
                    break;

                case FutureWatchAssistKey.UnlockTopFall:
                    value = this._futuresWatchAssistModelCommonClass.MakeNoParameterModelStackPanel(FutureWatchAssistKey.UnlockTopFall.GetDescription(),
                            "合约价格打开跌停板，推送该合约当前价格（红色）。");
                    break;

                case FutureWatchAssistKey.RiseQuickly:
                    {
                        if (this._parameterModel.FuturesWatchAssistRiseQuicklyModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistRiseQuicklyModel = new FuturesWatchAssistRiseQuicklyModel();
                        }
                        // RightLimit and LeftLimit are read after the null check, so a newly
                        // created default model supplies them. They are passed ahead of the model
                        // itself.
                        value = this._futuresWatchAssistModelCommonClass.MakeRiseQuicklyFallQuicklyModelStackPanel(FutureWatchAssistKey.RiseQuickly.GetDescription(), "合约1分钟内涨幅大于设定值，推送1分钟内的区间涨幅（红色）。", "一分钟涨幅：",
                            this._parameterModel.FuturesWatchAssistRiseQuicklyModel.RightLimit, this._parameterModel.FuturesWatchAssistRiseQuicklyModel.LeftLimit, this._parameterModel.FuturesWatchAssistRiseQuicklyModel);
                        break;
                    }
                case FutureWatchAssistKey.FallQuickly:
                    {
                        if (this._parameterModel.FuturesWatchAssistFallQuicklyModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistFallQuicklyModel = new FuturesWatchAssistFallQuicklyModel();
                        }
                        value = this._futuresWatchAssistModelCommonClass.MakeRiseQuicklyFallQuicklyModelStackPanel(FutureWatchAssistKey.FallQuickly.GetDescription(), "合约1分钟内跌幅大于设定值，推送1分钟内的区间跌幅（绿色）。", "一分钟跌幅：",
                            this._parameterModel.FuturesWatchAssistFallQuicklyModel.RightLimit, this._parameterModel.FuturesWatchAssistFallQuicklyModel.LeftLimit, this._parameterModel.FuturesWatchAssistFallQuicklyModel);
                        break;
                    }

                case FutureWatchAssistKey.TopRiseVolumeSlump:
                    {
                        if (this._parameterModel.FuturesWatchAssistTopRiseVolumeSlumpModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistTopRiseVolumeSlumpModel = new FuturesWatchAssistTopRiseVolumeSlumpModel();
                        }
                        // TopRiseVolumeSlump and TopFallVolumeSlump share this builder and also
                        // pass their key string.
                        value = this._futuresWatchAssistModelCommonClass.MakeTopVolumeSlumpModelStackPanel(FutureWatchAssistKey.TopRiseVolumeSlump.GetDescription(),
                            "合约涨停状态下，涨停挂单量衰减设定值时，推送衰减的手数（绿色），可自定义阈值。", "挂单量衰减", this._parameterModel.FuturesWatchAssistTopRiseVolumeSlumpModel, FutureWatchAssistKey.TopRiseVolumeSlump.ToString());
                        break;
                    }

                case FutureWatchAssistKey.TopFallVolumeSlump:
                    {
                        if (this._parameterModel.FuturesWatchAssistTopFallVolumeSlumpModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistTopFallVolumeSlumpModel = new FuturesWatchAssistTopFallVolumeSlumpModel();
                        }
                        value = this._futuresWatchAssistModelCommonClass.MakeTopVolumeSlumpModelStackPanel(FutureWatchAssistKey.TopFallVolumeSlump.GetDescription(),
                            "合约跌停状态下，跌停挂单量衰减设定值时，推送衰减的手数（红色），可自定义阈值。", "挂单量衰减", this._parameterModel.FuturesWatchAssistTopFallVolumeSlumpModel, FutureWatchAssistKey.TopFallVolumeSlump.ToString());
                        break;
                    }

                case FutureWatchAssistKey.RiseThan:
                    {
                        if (this._parameterModel.FuturesWatchAssistRiseThanModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistRiseThanModel = new FuturesWatchAssistRiseThanModel();
                        }
                        // RiseThan, FallThan, FastRise and FastFall all use this builder, each
                        // with a single threshold label.
                        value = this._futuresWatchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(FutureWatchAssistKey.RiseThan.GetDescription(),
                        "合约涨幅超过设定阈值，则推送该合约涨幅（红色），可自定义阈值。", "涨幅：大于", _parameterModel.FuturesWatchAssistRiseThanModel);
                        break;
                    }
                case FutureWatchAssistKey.FallThan:
                    {
                        if (this._parameterModel.FuturesWatchAssistFallThanModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistFallThanModel = new FuturesWatchAssistFallThanModel();
                        }
                        value = this._futuresWatchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(FutureWatchAssistKey.FallThan.GetDescription(),
                        "合约跌幅超过设定阈值，则推送该合约跌幅（绿色），可自定义阈值。", "跌幅：大于", _parameterModel.FuturesWatchAssistFallThanModel);
                        break;
                    }

                case FutureWatchAssistKey.FastRise:
                    {
                        if (this._parameterModel.FuturesWatchAssistFastRiseModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistFastRiseModel = new FuturesWatchAssistFastRiseModel();
                        }
                        value = this._futuresWatchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(FutureWatchAssistKey.FastRise.GetDescription(),
                        "3分钟内涨幅达到设定阈值，推送3分钟内区间涨幅，可自定义阈值。", "涨幅：大于", _parameterModel.FuturesWatchAssistFastRiseModel);
                        break;
                    }

                case FutureWatchAssistKey.FastFall:
                    {
                        if (this._parameterModel.FuturesWatchAssistFastFallModel == null)
                        {
                            this._parameterModel.FuturesWatchAssistFastFallModel = new FuturesWatchAssistFastFallModel();
                        }
                        value = this._futuresWatchAssistModelCommonClass.MakeRiseThanFallThanModelStackPanel(FutureWatchAssistKey.FastFall.GetDescription(),
                        "3分钟内跌幅达到设定阈值，推送3分钟内区间跌幅，可自定义阈值。", "跌幅：大于", _parameterModel.FuturesWatchAssistFastFallModel);
                        break;
                    }

            }

            // Only panels that were built are cached, so a null result is retried on the next
            // call.
            if (value != null)
            {
                this._dicParameterPanel.Add(name, value);
            }
            // The result may be null, in which case ChangeParameterSettingControl sets a null
            // border child and the panel area is emptied.
            return value;
        }

        /// <summary>
        /// 切换页面
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ifFuturePage">是否是期货页面调用</param>
        private void ChangeParameterSettingControl(string name, bool ifFuturePage = false)
        {
            // Picks the target border by page: SpyRangeBorder while it is visible, otherwise
            // OtherSpyConfigBorder. ifFuturePage forces SpyRangeBorder for calls where visibility
            // can't be relied on, such as before the window is shown or after a reset.
            StackPanel currentParameterPanel = this.GetParameterSettingControl(name);
            // IsVisible is also false while the whole window is hidden or not yet shown, not only
            // when the other page is selected.
            if (SpyRangeBorder.IsVisible || ifFuturePage)
            {
                this.SpyRangeBorder.Child = currentParameterPanel;
            }
            else
            {
                this.OtherSpyConfigBorder.Child = currentParameterPanel;
            }
        }
        #endregion
    }

}
