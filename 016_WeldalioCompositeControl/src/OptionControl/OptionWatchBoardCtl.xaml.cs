/*
 * Hosts a board of unusual option activity: a security grid, an overlay that announces new
 * records, and filter controls whose state lives in an OptionWatchViewModel. At construction the
 * view model is loaded from a per-account JSON file or created fresh, and the grid is wired so its
 * sort, paging and feed-filter hooks call back into this control. Loading runs through
 * RequestAllData, which pulls history from the shared WatchAssistDataManage in pages until the
 * manager reports nothing older. Live batches arrive through DataSubscriber and pass through
 * OnIsFeedFilter. Most filter edits save the config and then reload.
 */
using Flight.Base;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;
using Blocks = Weldalio.DataModel.Business.Blocks;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 期权异动看板 - 主控件
    /// </summary>
    public partial class OptionWatchBoardCtl : UserControl, IDisposable, INewThemeColorChangedInterface, IChangeCodeNotify
    {
        #region Fields

        /// <summary>
        /// Applied to the grid as its row height in CreateOptionWatchGrid.
        /// </summary>
        private readonly double RowHeight = 28d;
        /// <summary>
        /// Upper bound on the number of pages RequestAllData pulls in one run; with 5000 records
        /// per page this caps a run at 500,000 records.
        /// </summary>
        private readonly int MaxRequestCount = 100;
        private bool _isDiy;
        /// <summary>
        /// Guard that keeps RequestAllData from starting a second paging loop while one is running;
        /// a call made during a run returns without doing anything.
        /// </summary>
        private bool _isRequestHistoryData;
        /// <summary>
        /// Set once by the Loaded handler; until then RequestAllData returns at once, and the
        /// radio-button handler neither saves nor reloads.
        /// </summary>
        private bool _isLoaded = false;
        private LayoutWindow? _ownerWindow;
        private Widget? _optionWatchDataGrid;
        private Border? _newDataBorder;
        private OptionWatchViewModel? _dataViewModel;
        /// <summary>
        /// Starts as BadSecurity, so the setter sees a change the first time it is given a good
        /// security.
        /// </summary>
        private Security _targetSecurity = Security.BadSecurity;
        /// <summary>
        /// Started in InitWithConfig; Rbtn_Checked awaits it before reporting a switch to contract
        /// filtering.
        /// </summary>
        private Task? _initSecuritiesTask;

        #endregion

        public event SendSecurityInfoMessage? SendProcessMessage;
        /// <summary>
        /// 获取期权异动数据管理
        /// </summary>
        /// <remarks>WatchAssistDataManage为单例</remarks>
        private WatchAssistDataManage _dataManage => WatchAssistDataManage.GetInstance();
        /// <summary>
        /// 当前配置文件路径
        /// </summary>
        private string _configFilePath
        {
            // Every read rebuilds the path from the current account and the owner window's config
            // directory name, and creates the directory if it is missing. A null owner window
            // leaves an empty segment, giving ".../MultiScreen//OptionPage/".
            get
            {
                string accountId = NewProtocol.CurrentToken.Info.Account;
                string configDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    $"users/{accountId}/MultiScreen/{_ownerWindow?.OptionPageConfigInstance.ConfigDirectoryName}/OptionPage/");
                string filePath = configDir + "OptionWatchBoardConfig.json";
                if (!Directory.Exists(configDir))
                {
                    Directory.CreateDirectory(configDir);
                }
                return filePath;
            }
        }
        /// <summary>
        /// UI更新的回调
        /// </summary>
        /// <remarks>WatchAssistDataManage Calls when the option watch data is updated</remarks>
        public Action<IDictionary<long, OptionWatchAssistItemModel>> DataSubscriber { get; }
        /// <summary>
        /// In contract-filter mode a change reloads the grid. The security is also stored as a
        /// string in the view model and saved, so InitSecuritiesAsync can restore it on the next
        /// start.
        /// </summary>
        public Security TargetSecurity
        {
            get => _targetSecurity;
            set
            {
                if (_targetSecurity != value)
                {
                    _targetSecurity = value;
                    // Only contract filtering depends on the target, so other modes skip the
                    // reload here.
                    if (_dataViewModel?.FilterKey == "ContractFilter")
                    {
                        RequestAllData();
                    }
                    if (_dataViewModel != null)
                    {
                        if (Security.IsNullOrBad(_targetSecurity))
                        {
                            _dataViewModel.SecurityCode = string.Empty;
                        }
                        else
                        {
                            // Market text followed by code text is the form InitSecuritiesAsync
                            // passes back to the Security string constructor.
                            _dataViewModel.SecurityCode = value.Market.SafeToString() + value.Code.SafeToString();
                        }
                    }
                    // Runs only on a real change, because assigning the current value does not
                    // enter this block.
                    SaveOptionWatchConfig();
                }
            }
        }
        public Security? SelectedOptionSecurity { get; set; }
        /// <summary>
        /// Holds the last JSON read from disk or given through SetConfigJson, and each
        /// SaveOptionWatchConfig overwrites it.
        /// </summary>
        public string? ConfigJson { get; private set; }
        /// <summary>
        /// 获取或设置是否是DIY指标
        /// </summary>
        public bool IsDiy
        {
            get => _isDiy;
            set => _isDiy = value;
        }

        #region Constructors

        /// <summary>
        /// Steps run in a fixed order: handlers are attached, the grid and overlay are built, and
        /// then the config is applied. Applying the config checks radio buttons, which can raise
        /// Rbtn_Checked; because _isLoaded is still false at that point, that handler only records
        /// the filter key.
        /// </summary>
        public OptionWatchBoardCtl(LayoutWindow? ownerWindow)
        {
            InitializeComponent();
            var instance = WatchAssistSettingWindow.Instance;
            _ownerWindow = ownerWindow;
            SearchTextBox.CodeChanged += SearchTextBox_CodeChanged;
            Loaded += OptionWatchBoardCtl_Loaded;

            // Combining the getter-only property, still null, with the method leaves
            // DataSubscriber equal to UpdateOptionWatchData.
            this.DataSubscriber = this.DataSubscriber + UpdateOptionWatchData;
            IsVisibleChanged += OptionWatchBoardCtl_IsVisibleChanged;
            InitWatchBoardCtl();
            // At this point _isDiy still has its default of false, so InitWithConfig consults the
            // config file whenever it exists.
            InitWithConfig();
        }

        private void OptionWatchBoardCtl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the control pauses grid refreshes. New matching data then shows the overlay
            // instead of redrawing, and UpdateOptionWatchGrid turns refreshes back on.
            if (!(bool)e.NewValue)
            {
                if(_optionWatchDataGrid is IOptionWatchGridInterface watchGrid)
                {
                    watchGrid.IsCanUpdate = false;
                }
            }
        }

        private void OptionWatchBoardCtl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the flag flip once, even if the control is unloaded and loaded
            // again.
            Loaded -= OptionWatchBoardCtl_Loaded;
            _isLoaded = true;
        }

        #endregion
        /// <summary>
        /// 跳转到设置页面
        /// </summary>
        private void SettingIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The settings window is reached through its Instance property and opened on the
            // option section. It is focused if already visible and shown otherwise.
            var setting = WatchAssistSettingWindow.Instance;
            setting.GotoMenuContent(WatchRange.Option);
            if (setting.Visibility == Visibility.Visible)
            {
                setting.Focus();
            }
            else
            {
                setting.Show();
            }
            setting.NeedShowWindow = true;
        }

        /// <summary>
        /// 切换标的
        /// </summary>
        /// <remarks>切换标的，切换标的的期权列表</remarks>
        private void SearchTextBox_CodeChanged(Code_F obj)
        {
            // Resolution and the option lookup are asynchronous, so they run on the dispatcher and
            // the results are applied there.
            Dispatcher.InvokeAsync(async () =>
            {
                Security searchSecurity = QuerySupport.ConvertSymbolToSecurity(obj.DisplayCode);
                // Codes the symbol converter cannot resolve, but which appear in the index-option
                // table, are built as ShanghaiIndex securities.
                if(searchSecurity == null && OptionCommon.IndexOptionSecurityCodeDic.ContainsKey(obj.DisplayCode))
                {
                    searchSecurity = new Security(Markets.ShanghaiIndex, new Code(obj.DisplayCode));
                }
                List<Security> optionSecurities = new List<Security>();
                if (searchSecurity != null && Security.IsGood(searchSecurity))
                {
                    optionSecurities = await OptionCommon.GetOptionSecuritiesAsync(searchSecurity, false);
                }
                // The option list is assigned before TargetSecurity, so the reload raised by the
                // setter in contract mode filters against the new list.
                SearchTextBox.Securities = optionSecurities;
                // No options, or an unresolvable code, clears the target to BadSecurity, which
                // empties the stored SecurityCode.
                if (optionSecurities == null || optionSecurities.Count == 0)
                {
                    TargetSecurity = Security.BadSecurity;
                }
                else
                {
                    TargetSecurity = searchSecurity;
                }
            });
        }
        /// <summary>
        /// Forwards a selection raised by the grid to this control's own SendProcessMessage
        /// subscribers, but only for good securities; the keyboard argument is dropped and null is
        /// passed on.
        /// </summary>
        private void OptionWatchBoardCtl_SendProcessMessage(Security security, KeyboardElfResultCastArgs? _args = null)
        {
            if (Security.IsGood(security))
            {
                SendProcessMessage?.Invoke(security, null);
            }
        }

        #region ColumnFieldSorted
        private async Task OnColumnFieldSortedAsync(Field field, SortOrder sortOrder)
        {
            // Sorting by timestamp in either direction matches the grid's default order, so no
            // reload is made. Sorting by any other field, or clearing the sort, reloads without
            // the cached shortcut.
            if (!QuoteFields.time_stamp.Equals(field) || sortOrder == SortOrder.NONE)
            {
                await RequestAllData(false);
            }
        }
        #endregion

        /// <summary>
        /// 第一次进入，请求之前所有的数据
        /// </summary>
        /// <param name="isNeedFilter">是否执行数据过滤</param>
        public async Task RequestAllData(bool isNeedFilter = true)
        {
            // Changing the target or a filter before the control has loaded does nothing here; the
            // loaded flag gates every reload.
            if (!_isLoaded)
            {
                return;
            }
            // When the manager has nothing older to send, a filtered call only re-applies filters
            // to the cached data. With isNeedFilter false this shortcut is skipped; the loop then
            // ends on its first check and the grid is left as it is.
            if(isNeedFilter && _dataManage.IsCanRequestForward == false)
            {
                UpdateOptionWatchGrid();
                return;
            }
            if (_isRequestHistoryData == false)
            {
                _isRequestHistoryData = true;
                if(_optionWatchDataGrid is IOptionWatchGridInterface watchGrid)
                {
                    watchGrid.IsCanUpdate = false;
                }
                // Each pass asks for 5000 older records and stops when the manager reports no
                // more. With the cap of 100 passes, at most 500,000 records are pulled per run.
                int maxRequestTime = MaxRequestCount;
                for(int times= 0; times < maxRequestTime; times++)
                {
                    if (_dataManage.IsCanRequestForward == false)
                    {
                        break;
                    }
                    if (_optionWatchDataGrid is IOptionWatchGridInterface gridInterface)
                    {
                        // The grid is redrawn for a page only while GridDataOrderBegin is 0.
                        // Otherwise the page is just cached, and the overlay tells the user there
                        // is more to see.
                        var isUpdateDataGrid = (gridInterface.GridDataOrderBegin == 0);
                        
                        await OnRequestForward(5000, isUpdateDataGrid);
                        if(isUpdateDataGrid == false && _newDataBorder != null)
                        {
                            Dispatcher.Invoke(()=>
                            {
                                _newDataBorder.Visibility = Visibility.Visible;
                            });
                        }
                    }
                }
                // Cleared only by the call that set it, once its paging loop has ended.
                _isRequestHistoryData = false;
            }
        }

        /// <summary>
        /// Also serves as the grid's RequestForwardHandler. It pulls count older records, adds each
        /// new timestamp to the grid's time list once, and, when asked, re-runs the grid filter
        /// without the live flag. It returns whether still older data remains.
        /// </summary>
        private async Task<bool> OnRequestForward(int count,bool isUpdateDataGrid)
        {
            if (_dataManage.IsCanRequestForward)
            {
                var addDatas = await _dataManage.RequestDataForward(count);
                if (_optionWatchDataGrid is IOptionWatchGridInterface gridInterface && addDatas.Any())
                {
                    foreach (var data in addDatas)
                    {
                        // Records can share a timestamp, so each time is added only once.
                        if (!gridInterface.AllDateTimeList.Contains(data.Timestamp))
                        {
                            gridInterface.AllDateTimeList.Add(data.Timestamp);
                        }
                    }
                    if (isUpdateDataGrid)
                    {
                        var task = gridInterface.FilterDataHandler;
                        if (task != null)
                        {
                            await task.Invoke(false);
                        }
                    }
                }
            }
            // Read again after the fetch, so the caller learns whether this page was the last.
            return _dataManage.IsCanRequestForward;
        }

        #region Watch Filter

        /// <summary>
        /// 交易所、按合约标的、按自选列表
        /// </summary>
        private async void Rbtn_Checked(object sender, RoutedEventArgs e)
        {
            // The radio button's Tag carries the filter key, which is one of ExchangeFilter,
            // ContractFilter or another value that selects the favorites list.
            if (sender is RadioButton rbtn && rbtn.Tag is string filterKey 
                && _dataViewModel != null)
            {
                _dataViewModel.FilterKey = filterKey;
                if (filterKey == "ExchangeFilter")
                {
                    BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "按交易所" });
                }
                else if (filterKey == "ContractFilter")
                {
                    // Contract filtering reports the switch only after the saved target's option
                    // list has finished loading; with no init task, nothing is reported.
                    if (_initSecuritiesTask != null)
                    {
                        await _initSecuritiesTask;
                        BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "按合约标的" });
                    }
                }
                else
                {
                    BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "按自选列表" });
                }
            }
            // Runs even when the sender or view model checks failed, so a loaded control always
            // saves and reloads on a switch.
            if (_isLoaded)
            {
                SaveOptionWatchConfig();
                RequestAllData();
            }
        }

        /// <summary>
        /// 交易所、标的类型、行权类型、异动类型
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            SaveOptionWatchConfig();
            if (sender is CheckBox checkBox && checkBox.Tag is string type)
            {
                // The checkbox Tag picks the report category, and its visible content becomes the
                // last label of the reported path.
                var bratenorContent = checkBox.Content?.ToString()??string.Empty;
                if(type == WatchAssistKey.CFFE.ToString() || type == WatchAssistKey.SHFE.ToString() ||
                    type == WatchAssistKey.DCEX.ToString() || type == WatchAssistKey.ZCEX.ToString()||
                    type == WatchAssistKey.UCFS.ToString()|| type == WatchAssistKey.GZFE.ToString())
                {
                    BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "按交易所", bratenorContent });
                    // Exchange choices feed the filter only in exchange mode, since
                    // FilterWithMarkets and OnIsFeedFilter read the markets only there. Other
                    // modes report the click but skip the reload.
                    if(_dataViewModel != null && _dataViewModel.FilterKey != "ExchangeFilter")
                    {
                        return;
                    }
                    RequestAllData();
                }
                else if(type == WatchAssistKey.BigBuy.ToString() ||type == WatchAssistKey.RiseQuickly.ToString()|| type == WatchAssistKey.BigSell.ToString() || type == WatchAssistKey.FallQuickly.ToString())
                {
                    BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "异动类型", bratenorContent });
                    RequestAllData();
                }
                else
                {
                    BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "期权筛选", bratenorContent });
                    RequestAllData();
                }
            }
        }

        /// <summary>
        /// 剩余天数、交易量、持仓量、交易金额（万）
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveOptionWatchConfig();
            if(sender is FlightTextBoxWithUpDown textbox && textbox.Tag is string type)
            {
                // LastText was captured by TextBox_GotFocus. Comparing against it reports a range
                // edit only when the text differs from when editing began. This handler saves the
                // config but does not reload; the filter button does that.
                var lastTextBoxValue = textbox.LastText;
                //提示错误信息
                if (_dataViewModel != null && !string.IsNullOrEmpty(_dataViewModel.ErrorMessage))
                {
                    MessageTipWindowShow.GlobalTipShow(_dataViewModel.ErrorMessage, "GeometryGroup.Warning", null);
                    _dataViewModel.ErrorMessage = string.Empty;
                }

                //文本框内容发生变化
                if (!lastTextBoxValue.Equals(textbox.Text))
                {
                    if (type == "MinLeftDays" || type == "MaxLeftDays")
                    {
                        BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "剩余天数范围", "设置" });
                    }
                    else if (type == "MinPositionVolume" || type == "MaxPositionVolume")
                    {
                        BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "日持仓量范围", "设置" });
                    }
                    else if (type == "MinTradeAmount" || type == "MaxTradeAmount")
                    {
                        BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "日成交额范围", "设置" });
                    }
                    else
                    {
                        BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, new string[] { "期权异动", "日成交量范围", "设置" });
                    }
                }
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if(sender is FlightTextBoxWithUpDown textbox)
            {
                // Records the value on entry so the LostFocus handler can tell whether the user
                // changed it.
                textbox.LastText = textbox.Text;
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Enter) && sender is TextBox textbox)
            {
                // Briefly making the grid focusable and focusing it pulls focus off the text box,
                // which raises TextBox_LostFocus and saves the value. Turning Focusable off again
                // keeps the grid out of normal focus order.
                WatchAssistGrid.Focusable = true;
                WatchAssistGrid.Focus();
                WatchAssistGrid.Focusable = false;
            }
        }

        private async void FilterBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //点击可能造成数据表格失去焦点，导致点击空白区域弹框悬浮
            //使标签可聚焦，造成失去焦点假象，用此标记来屏蔽悬浮弹框
            FilterBtn.Focusable = true;
            FilterBtn.Focus();
            // Detaching the handler and disabling the button stop a second click from starting an
            // overlapping refresh. Both are restored after the run and a 500 ms pause.
            FilterBtn.PreviewMouseDown -= FilterBtn_PreviewMouseDown;
            FilterBtn.IsEnabled = false;
            FilterBtn.Content = "筛选中...";
            //更新行情数据
            await _dataManage.UpdateRealQuoteFieldsAsync();
            if (_optionWatchDataGrid is IOptionWatchGridInterface optionWatchGrid)
            {
                await RequestAllData();
            }
            await Task.Delay(500);
            FilterBtn.Content = "筛选";
            FilterBtn.IsEnabled = true;
            FilterBtn.Focusable = false;
            FilterBtn.PreviewMouseDown += FilterBtn_PreviewMouseDown;
        }
        private async void NewDataBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Pulls one page of 200 older records without drawing it; UpdateOptionWatchGrid then
            // resumes refreshes, hides the overlay and redraws everything once.
            await OnRequestForward(200, false);
            UpdateOptionWatchGrid();
            // Marking the event handled keeps the click from reaching the grid beneath the
            // overlay.
            e.Handled = true;
        }
        private void UpCollapseBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hidden rather than Collapsed keeps the button's space, so the layout does not shift
            // when the pair swaps.
            UpCollapseBtn.Visibility = Visibility.Hidden;
            DownCollapseBtn.Visibility = Visibility.Visible;
        }

        private void DownCollapseBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UpCollapseBtn.Visibility = Visibility.Visible;
            DownCollapseBtn.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Func

        private void InitWithConfig()
        {
            // A DIY control skips the file and relies only on ConfigJson set through
            // SetConfigJson.
            if (!_isDiy)
            {
                if (File.Exists(_configFilePath))
                {
                    var config = File.ReadAllText(_configFilePath);
                    SetConfigJson(config);
                }
            }
            if(ConfigJson == null)
            {
                //创建配置实例
                _dataViewModel = new OptionWatchViewModel();
            }
            else
            {
                //反序列化，获取配置实例
                var localConfig = JsonHelper.DeserializeObjectByString<OptionWatchViewModel>(ConfigJson);
                // JSON that fails to deserialize falls back to default filter settings, so the
                // control never runs with a null view model.
                if (localConfig == null)
                {
                    _dataViewModel = new OptionWatchViewModel();
                }
                else
                {
                    _dataViewModel = localConfig;
                }
            }
            this.DataContext = _dataViewModel;

            // The saved target's option list is fetched on a worker thread so construction does
            // not wait for it.
            _initSecuritiesTask = Task.Run(async () =>
            {
                await InitSecuritiesAsync();
            });
            // Any key other than the exchange and contract keys, including a missing one, selects
            // the favorites list.
            if (_dataViewModel.FilterKey == "ExchangeFilter")
            {
                RbtnExchange.IsChecked = true;
            }
            else
            {
                if (_dataViewModel.FilterKey == "ContractFilter")
                {
                    RbtnContract.IsChecked = true;
                }
                else
                {
                    RbtnFavorList.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Rebuilds the saved target from its stored market-plus-code string, fetches its options
        /// and puts the code back in the search box. An empty string or a bad security does
        /// nothing, which leaves the contract filter empty until the user searches.
        /// </summary>
        private async Task InitSecuritiesAsync()
        {
            if (_dataViewModel != null && !string.IsNullOrEmpty(_dataViewModel.SecurityCode))
            {
                var security = new Security(_dataViewModel.SecurityCode);
                if (!Security.IsNullOrBad(security))
                {
                    var optionSecuritieList = await OptionCommon.GetOptionSecuritiesAsync(security, false);
                    if (optionSecuritieList != null)
                    {
                        SearchTextBox.Securities = optionSecuritieList;
                    }
                    // SetText has to run on the UI thread because this method runs on a worker
                    // task.
                    Dispatcher.Invoke(() =>
                    {
                        SearchTextBox.SetText(new Code_F(security.Code.SafeToString()), true);
                    });
                }
            }
        }
        /// <summary>
        /// ConfigJson is updated even for DIY controls, so a host can read the current settings;
        /// only non-DIY controls write the file. Failures are logged and swallowed, so filter
        /// handlers keep working when the file cannot be written.
        /// </summary>
        private void SaveOptionWatchConfig()
        {
            try
            {
                if (_dataViewModel == null)
                {
                    return;
                }
                var configJson = JsonHelper.SerializeObjectByModel(_dataViewModel);
                ConfigJson = configJson;
                if (!_isDiy)
                {
                    File.WriteAllText(_configFilePath, configJson);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "SaveOptionWatchBoardConfig", "Save Option Config to File Error:" + e.ToString()); ;
            }
        }
        public Border CreateNewDataBorder()
        {
            // HandleThemeColorChanged recreates this brush with the same key and 0.7 opacity, so
            // keep the two in step if either changes.
            var backgroundBrush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.T2, 0.7);
            Border border = new Border();
            border.VerticalAlignment = VerticalAlignment.Bottom;
            border.Height = 25;
            border.CornerRadius = new CornerRadius(3);
            // The overlay starts hidden. RequestAllData and UpdateOptionWatchData show it when
            // matching records arrive while the grid is not redrawing, and UpdateOptionWatchGrid
            // hides it again.
            border.Visibility = Visibility.Hidden;
            border.Margin = new Thickness(0, 0,13, 13);
            border.Background = backgroundBrush;
            StackPanel stackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment= HorizontalAlignment.Center,
                VerticalAlignment= VerticalAlignment.Center,
            };
            TextBlock textBlock = new TextBlock()
            {
                Text = "有新的异动记录待查看",
                Margin=new Thickness(0,0,5,0)
            };
            textBlock.SetForegroundKey(BrushKeys.C2);
            stackPanel.Children.Add(textBlock);
            stackPanel.Children.Add(new WeldalioIcon("GeometryGroup.Refresh")
            {
                Width = 16
            });
            border.Child = stackPanel;
            return border;
        }
        private Widget CreateOptionWatchGrid()
        {
            GoToQuatationPageParam param = new GoToQuatationPageParam()
            {
                IsReplaceList = false,
            };
            Dictionary<PaintGridComponentType, GridComponentBaseParams?> securityComponent = new Dictionary<PaintGridComponentType, GridComponentBaseParams?>();
            securityComponent.Add(PaintGridComponentType.Serial, param);
            // Rows are ordered by time_stamp descending, which is the order
            // OnColumnFieldSortedAsync treats as needing no reload. Repeated securities are
            // allowed, since one option can raise several records.
            var securityGrid = SecurityGridHelper.CreateSecurityGridByType(new SecurityGridModel()
            {
                ReqBlock = Blocks.OptionWatchAssist,
                BoardType = board_type.OptionWatch,
                SortField = QuoteFields.time_stamp,
                SortOrder = SortOrder.DESC,
                GridDisplayName = "期权异动",
                DefaultFrozenColumnCount = 0,
                CustomComponentParams = securityComponent,
                CurrentPaintGridType = PaintGridType.List,
                IsSupportSecurityRepeat = true,
                IsSupportColumnRestore = false,
                IsSupportInquiryMenuItem = false,
                IsFromOptionWatchRightMenu = true
            });
            securityGrid.CastGroup = WidgetGroups.InLayout;
            securityGrid.CastGroupType = WidgetGroupType.InPositional;

            // Column widths and order are locked, and the row height comes from RowHeight.
            if (securityGrid is ISecurityGridViewInterface viewInterface)
            {
                viewInterface.ColumnWidthChangeable = false;
                viewInterface.ColumnDraggable = false;
                viewInterface.RowHeight = RowHeight;

            }
            // These hooks let the grid call back for sort changes, for older pages through
            // OnRequestForward, and for per-record filtering through OnIsFeedFilter.
            if (securityGrid is IOptionWatchGridInterface watchGrid)
            {
                //列排序的事件
                watchGrid.ColumnFieldSortedHandler += OnColumnFieldSortedAsync;
                //请求前向数据的事件
                watchGrid.RequestForwardHandler += OnRequestForward;
                watchGrid.IsFeedFilterFunc += OnIsFeedFilter;
            }
            if (securityGrid is IChangeCodeNotify notify)
            {
                notify.SendProcessMessage += OptionWatchBoardCtl_SendProcessMessage;
            }
            return securityGrid;
        }

        private void InitWatchBoardCtl()
        {
            if (_optionWatchDataGrid == null)
            {
                _optionWatchDataGrid = CreateOptionWatchGrid();
                WatchAssistGrid.Children.Add(_optionWatchDataGrid);
                // Both the grid and the overlay sit in row 3. The overlay is added later, so it
                // draws on top of the grid in the same cell.
                Grid.SetRow(_optionWatchDataGrid, 3);
            }
            if(_newDataBorder == null)
            {
                _newDataBorder = CreateNewDataBorder();
                _newDataBorder.PreviewMouseUp += NewDataBorder_PreviewMouseUp;
                WatchAssistGrid.Children.Add(_newDataBorder);
                Grid.SetRow(_newDataBorder, 3);
            }
        }

        /// <summary>
        /// 过滤
        /// </summary>
        private bool OnIsFeedFilter(OptionWatchAssistItemModel model)
        {
            // Checks run in a fixed order. Any empty selection rejects every record: no markets in
            // exchange mode, no option list in contract mode, no favorites in favorites mode, or
            // no option kinds or abnormal kinds chosen. Only then is the record tested against
            // each filter.
            if (_dataViewModel == null)
            {
                return false;
            }
            if (_dataViewModel.FilterKey == "ExchangeFilter" 
                && _dataViewModel.GetSelectedMarkets().Count() == 0)
            {
                return false;
            }
            else if (_dataViewModel.FilterKey == "ContractFilter" 
                && SearchTextBox.Securities.Count == 0)
            {
                return false;
            }
            else if (_dataViewModel.FilterKey == "FavorListFilter" 
                && _dataManage.SelfStock.Count == 0)
            {
                return false;
            }
            else if (_dataViewModel.GetSelectedOptionKinds().Count == 0)
            {
                return false;
            }
            else if (_dataViewModel.GetSeletedAbnormalKinds().Count()==0)
            {
                return false;
            }
            else if ((!model.IsFieldsInValid)
                && FilterWithMarkets(model)
                && FilterWithAbnormalKinds(model)
                && FilterWithOptionKinds(model)
                && model.DaysLeft >= _dataViewModel.MinLeftDays
                && model.DaysLeft <= _dataViewModel.MaxLeftDays
                && model.DayTransactionCount >= _dataViewModel.MinTradeVolume
                && model.DayTransactionCount <= _dataViewModel.MaxTradeVolume
                && model.Position >= _dataViewModel.MinPositionVolume
                && model.Position <= _dataViewModel.MaxPositionVolume
                && model.DayTransactionAmount >= _dataViewModel.MinTradeAmount*10000
                && model.DayTransactionAmount <= _dataViewModel.MaxTradeAmount*10000)
            {
                // Ranges are inclusive at both ends, and trade amounts are entered in units of
                // 10,000. For example, MinTradeAmount 50 and MaxTradeAmount 200 keep daily
                // turnover from 500,000 to 2,000,000.
                return true;
            }
            return false;
        }
        /// <summary>
        /// The mode decides the test: a selected market in exchange mode, membership in the
        /// searched option list in contract mode, and membership in the favorites list otherwise.
        /// </summary>
        private bool FilterWithMarkets(OptionWatchAssistItemModel itemDataModel)
        {
            bool result = false;
            if (_dataViewModel == null)
            {
                return result;
            }
            if (_dataViewModel.FilterKey == "ExchangeFilter")
            {
                //交易所
                var market = itemDataModel.Security.Market;
                // UCFS options are matched as the OptionCommon.ShangNengYuan market, so they
                // follow that exchange's checkbox.
                if(itemDataModel.IsUCFSOption)
                {
                    market = OptionCommon.ShangNengYuan;
                }
                if (market.IsOneOf(_dataViewModel.GetSelectedMarkets()))
                {
                    result = true;
                }
            }
            else if(_dataViewModel.FilterKey == "ContractFilter")
            {
                //标的
                if (SearchTextBox.Securities.Contains(itemDataModel.Security))
                {
                    result = true;
                }
            }
            else
            {
                //自选
                if (_dataManage.SelfStock.Contains(itemDataModel.Security))
                {
                    result = true;
                }
            }
            return result;
        }
        private bool FilterWithAbnormalKinds(OptionWatchAssistItemModel itemModel)
        {
            if(_dataViewModel != null)
            {
                //异动类型
                var selectAbnormalKinds = _dataViewModel.GetSeletedAbnormalKinds();
                if (selectAbnormalKinds != null)
                {
                    // The record's unusual-activity name is compared as text against the selected
                    // kinds.
                    if (selectAbnormalKinds.Contains(itemModel.UnusualName.ToString()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private bool FilterWithOptionKinds(OptionWatchAssistItemModel itemModel)
        {
            if(_dataViewModel != null)
            {
                //标的类型
                var selectOptionKinds = _dataViewModel.GetSelectedOptionKinds();
                if (selectOptionKinds != null)
                {
                    // One selection list holds both underlying kinds and exercise kinds, so a
                    // record passes only when its kind text and its money-type text are both
                    // present.
                    if (selectOptionKinds.Contains(itemModel.OptionKindType.ToString()))
                    {
                        //行权类型
                        if (selectOptionKinds.Contains(itemModel.OptionMoneyType.ToString()))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 主题切换
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // The overlay background is rebuilt from the current theme's T2 brush at the same
            // opacity used when it was created.
            var newBackgroundBrush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.T2, 0.7); 
            if (_newDataBorder != null)
            { 
                _newDataBorder.Background = newBackgroundBrush; 
            }
        }
        /// <summary>
        /// 在启动时设置配置
        /// </summary>
        /// <param name="json"></param>
        public void SetConfigJson(string json)
        {
            // Takes effect only if called before InitWithConfig parses it; later calls just
            // replace the stored text.
            ConfigJson = json;
        }
        /// <summary>
        /// Update
        /// </summary>
        public void UpdateOptionWatchData(IDictionary<long, OptionWatchAssistItemModel> addDatas)
        {
            // Runs as DataSubscriber. An empty or null batch means the caches should be shown as
            // they are; a non-empty batch triggers a redraw only if one of its records passes the
            // filter.
            if (_optionWatchDataGrid is IOptionWatchGridInterface watchGrid)
            {
                // The grid is pointed at the manager's shared caches only when it has none yet, so
                // caches it already holds are kept.
                if (addDatas == null || addDatas.Count == 0)
                {
                    if (watchGrid.AllWatchDataCacheDic == null || watchGrid.AllWatchDataCacheDic.IsEmpty)
                    {
                        watchGrid.AllWatchDataCacheDic = _dataManage.FilterOptionWatchDataCacheDic;
                        watchGrid.AllSecurityCacheDic = _dataManage.AllSecurityCacheDic;
                    }
                    UpdateOptionWatchGrid();
                    return;
                }
                else
                {
                    // OnIsFeedFilter stops being called once one record matches, because the flag
                    // is checked first.
                    bool isContainsItem = false;
                    foreach(var item in addDatas)
                    {
                        if(!isContainsItem && OnIsFeedFilter(item.Value))
                        {
                            isContainsItem = true;
                        }
                    }
                    if (isContainsItem)
                    {
                        // While refreshes are paused, new matches only reveal the overlay, and the
                        // user's current view stays as it is.
                        if (!watchGrid.IsCanUpdate && _newDataBorder != null)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                _newDataBorder.Visibility = Visibility.Visible;

                            });
                        }
                        else
                        {
                            var task = watchGrid.FilterDataHandler;
                            task?.Invoke(true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resumes grid refreshes, hides the overlay on the UI thread and re-runs the grid filter
        /// with the live flag. The filter task is started without waiting for it.
        /// </summary>
        public void UpdateOptionWatchGrid()
        {
            if (_optionWatchDataGrid is IOptionWatchGridInterface watchGrid)
            {
                // Set before the filter runs, so live batches arriving during the redraw update
                // the grid instead of showing the overlay.
                watchGrid.IsCanUpdate = true;
                Dispatcher.Invoke(() =>
                {
                    if (_newDataBorder != null)
                    {
                        _newDataBorder.Visibility = Visibility.Hidden;
                    }
                });
                var task = watchGrid.FilterDataHandler;
                task?.Invoke(true);
            }
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does work: it releases the grid and then writes the current
        /// settings one last time.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _optionWatchDataGrid?.Dispose();
                SaveOptionWatchConfig();
            }
        }

        #endregion
    }
}
