/*
 * Drives a WPF board that lists temporary option contracts grouped by underlying and month, with
 * one button per group and a stacked option chain below. A background task fetches the contracts,
 * keeps those whose exercise day passes OptionCommon.IsTemporaryOption, resolves each underlying
 * and builds sorted buttons keyed by underlying, month and serial flag. Selecting a button awaits
 * that task, stops quote pushes, rebuilds the grids, scrolls the chain to the group and raises the
 * selected-security notification. Scrolling is debounced and fills only the groups within the
 * visible height. Group heights come from exercise price counts, so scroll offsets, scroll extent
 * and border placement agree.
 */
using Weldalio.DataModel.Business;
namespace Weldalio.CompositeControl.OptionControl
{
    using Flight.Base;
    using Weldalio.Core;
    using Weldalio.UI;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Jalsavan.Sdk;
    using Weldalio.Interface;
    using Weldalio.Sdk;
    using Weldalio.Util;
    using System.IO;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls.Primitives;

    /// <summary>
    ///   TemporaryOptionCtl.xaml 的交互逻辑，临时合约公共控件
    /// </summary>
    public partial class TemporaryOptionCtl : OptionDataFilterBaseCtl, INewThemeColorChangedInterface, IDisposable
    {
        #region Property

        /// <summary>
        /// Fixed width that is subtracted from the control width, along with the button panel's
        /// left margin, before the fold list is laid out.
        /// </summary>
        private static readonly double LeftSpaceWidth = 47;

        public TemporaryOptionConfigModel TemporaryOptionModel
        {
            get
            {
                if (_config == null)
                {
                    this._config = new TemporaryOptionConfigModel();
                }
                // If the stored config is some other model type, a fresh model is returned on each
                // call without being stored, so changes made to it are not kept.
                return _config as TemporaryOptionConfigModel ?? new TemporaryOptionConfigModel();
            }
        }
        /// <summary>
        /// 折叠栏合约切换命令
        /// </summary>
        public RelayCommand OptionKindSelectionChanged { get; set; }

        #endregion

        #region variable
        /// <summary>
        /// Holds the background load of option kinds and buttons; the selection and update paths
        /// await it so they never run against a half-built button list.
        /// </summary>
        private Task _getTemporaryOptionKindsTask;
        /// <summary>
        /// Key of the selected button, in the same form as the button keys and the keys of
        /// _varityFutureSecurityDic.
        /// </summary>
        private string _selectedKey = string.Empty;

        /// <summary>
        /// True until the first visibility change; while it is true, scroll events schedule no
        /// fills and a cached contract list is reused.
        /// </summary>
        private bool _isFirstLoaded = true;

        /// <summary>
        /// Debounce delay in milliseconds that is applied to scroll events before grids are filled.
        /// </summary>
        private int _delayTime = 200;

        List<Task> _initOptionGridListTask = new List<Task>();

        /// <summary>
        /// Replaced on every scroll event after the old one is cancelled, so only the last pending
        /// fill in a burst survives.
        /// </summary>
        private CancellationTokenSource _cancellationToken = new CancellationTokenSource(); // 用于停止之前的任务

        /// <summary>
        /// Quote fields per temporary option contract, filled by GetTemporarySecuritiesAsync and
        /// read to build the buttons.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _fieldDic = new Dictionary<Security, Dictionary<Field, object>>();

        /// <summary>
        /// Maps each button key to its underlying security; it also serves as the duplicate check,
        /// so each key yields one button.
        /// </summary>
        private Dictionary<string, Security> _varityFutureSecurityDic = new Dictionary<string, Security>();

        /// <summary>
        /// Keys of groups whose grids FillGridsDataAsync created; SetGridVisibility lays out only
        /// these groups, plus those whose underlying is a future or spot.
        /// </summary>
        private List<string> _loadedKeys = new List<string>();

        #endregion

        #region Method

        public TemporaryOptionCtl(LayoutWindow ownerWindow, bool isDiy)
        {
            InitializeComponent();
            this._ownerWindow = ownerWindow;
            this._isDiy = isDiy;
            // Key under which the base class stores this board's config.
            this._configKey = "TemporaryOptionConfig";
            this._boardType = OptionDataBoardType.Temporary;

            this._optionFieldsList = new List<QuoteField>
            {
                QuoteFields.full_code,
                QuoteFields.security_name,
                QuoteFields.latest,
                QuoteFields.option_exercise_day,
                QuoteFields.option_expire_day,
                QuoteFields.option_callput_flag,
                QuoteFields.option_exercise_price,
                QuoteFields.transaction_volume
            };

            // Hands the combo box to the base class, whose fold-list logic fills it with the
            // buttons that do not fit inline.
            this.FoldModelComBox = this.TemporaryItemCombox;

            // The task returned by the handler is discarded, so the command does not observe
            // errors raised inside it.
            this.OptionKindSelectionChanged = new RelayCommand(null, o => _ = this.OptionKindSelectionChangedHandler(o));

            this.DataContext = this;
            // The local config file is read only for a real owner window outside DIY mode;
            // otherwise the getter above creates a config on demand.
            if (ownerWindow != null && !isDiy)
            {
                // 获取本地配置
                if (File.Exists(ConfigfilePath))
                {
                    var json = File.ReadAllText(ConfigfilePath);
                    this.SetConfigJson(json);
                }
                else
                {
                    this._config = new TemporaryOptionConfigModel();
                }
            }

            // 合约选择界面
            this._optionGridCtl = new OptionChainCtl(false)
            {
                IsJumpEnable = true,
                IsDiy = isDiy,
                GridHeaderIsHide = true,
                BoardType = OptionDataBoardType.Temporary
            };
            // Seeds the chain's sort direction from the config before any grid is built, so the
            // first layout uses the stored order.
            if (this._config != null)
            {
                this._optionGridCtl.SortOrderAscending = this._config.OrderAscending;
            }
            this._optionGridCtl.SortOrderTypeChanged += OptionGridCtl_SortOrderTypeChanged;
            this._optionGridCtl.SecuritySelectionChangedEvent += OptionGridCtl_SecuritySelectionChangedEvent;
            this._optionGridCtl.SendProcessMessage += SendProcessMessageEvent;
            this._optionGridCtl.LastPriceChangedEvent += OptionGridCtl_LastPriceChangedEvent;

            this._optionGridCtl.FixBoardCollapsedEvent += OptionGridCtl_FixBoardCollapsedEvent;
            this._optionGridCtl.ScrollChangedEvent += OptionGridCtl_ScrollChangedEvent;

            // 修改涨跌显示模式
            DistributedEventBus.Instance.Subscribe<GridHeaderChangedEventArg>(this.OptionCommon_GridHeaderChangedEvent);

            // Fold and unfold requests raised through the base class go to the same handlers as
            // the chain's own collapse event.
            this.CollapsedSecurityGridEvent += CollapsedCallOptionSecurityGrid;
            this.VisibleSecurityGridEvent += VisibleCallOptionSecurityGridEvent;
            this.ContentBorder.Child = this._optionGridCtl;

            // Starts the background load right away; the task is kept so that later calls can
            // await it.
            this.GetTemporaryOptionKinds();

            this.IsVisibleChanged += TemporaryOptionCtl_IsVisibleChanged;

            // A change of the rise-and-fall display mode forces a reload, so price colours follow
            // the new mode.
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, this.RiseTypeChangedAsync);

            this.HandleThemeColorChanged();
        }

        private async void TemporaryOptionCtl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible triggers a reload, and UpdateDataAsync still skips it if the
            // last request was less than a minute ago.
            if ((bool)e.NewValue)
            {
                await this.UpdateDataAsync(false);
            }
            // Cleared after the first change either way, which enables scroll-driven fills and
            // makes later loads refetch the contracts.
            this._isFirstLoaded = false;
        }

        private void FoldMonthCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.TemporaryItemCombox.SelectedItem == null)
            {
                return;
            }
            if (this.TemporaryItemCombox.SelectedItem is TemporaryButtonModel buttonModel)
            {
                // The MORE entry is a placeholder for the overflow buttons and selects nothing.
                if (buttonModel.ComboboxText == MORE)
                {
                    return;
                }

                this.SetFoldSelectedOptionKind(buttonModel);
            }
        }

        private void OptionDataFilterBaseCtl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width changes after load matter, because the number of buttons that fit inline
            // depends on the width.
            if (e.WidthChanged && this.IsLoaded)
            {
                this.SetFolderModelList(this.ActualWidth - this.TemporaryOptionItems.Margin.Left - LeftSpaceWidth);
            }
        }

        private void OptionGridCtl_FixBoardCollapsedEvent(string btnKey, Security security, bool isSerialOption)
        {
            this.CollapsedCallOptionSecurityGrid(btnKey, security, isSerialOption);
        }

        /// <summary>
        /// 合约切换按钮事件
        /// </summary>
        /// <param name="o"></param>
        private async Task OptionKindSelectionChangedHandler(object o)
        {
            if (o is TemporaryButtonModel selectedModel)
            {
                // Re-selecting the current group is ignored, so the grids are not rebuilt for
                // nothing.
                if (selectedModel.Key == _selectedKey)
                {
                    return;
                }
                await this.SetSelectionVarietyAsync(selectedModel.Key);
                // Linked controls hear of the switch only in DIY mode with linking enabled; the
                // flag is then set true so later switches notify again.
                if (this._isDiy && this._needlinkOtherCtl)
                {
                    MonthSelectionChangedEvent?.Invoke(this._selectedOption?.market_code ?? string.Empty, this._selectedOption?.display_name ?? string.Empty, selectedModel.DisplayText, selectedModel.ExtraText, selectedModel.Security);
                }
                this._needlinkOtherCtl = true;
            }
        }

        private async void CollapsedCallOptionSecurityGrid(string btnKey, Security security, bool isSerialOption)
        {
            // Collapsing removes the group key from VisibleMonths, which drops the extra row from
            // its height; only this group is then refilled folded and the layout recomputed.
            var key = OptionCommon.GetSecuirtyKey(security, btnKey, isSerialOption);
            if (this._optionGridCtl != null && this._optionGridCtl.VisibleMonths.Contains(key))
            {
                this._optionGridCtl.VisibleMonths.Remove(key);
            }
            await this.FillGridData(btnKey, security, isSerialOption, false, true, priceCount: 1);
            this.SetGridVisibility(true, false);
        }

        private async void VisibleCallOptionSecurityGridEvent(string btnKey, Security security, bool isSerialOption)
        {
            // Mirrors the collapse path: it adds the key so the group gets its extra row, then
            // refills the group unfolded.
            var key = OptionCommon.GetSecuirtyKey(security, btnKey, isSerialOption);
            if (this._optionGridCtl != null && !this._optionGridCtl.VisibleMonths.Contains(key))
            {
                this._optionGridCtl.VisibleMonths.Add(key);
            }
            await this.FillGridData(btnKey, security, isSerialOption, false, false, priceCount: 1);
            this.SetGridVisibility(true, false);
        }

        private void OptionGridCtl_ScrollChangedEvent()
        {
            // 去掉首次加载的计划任务
            if (!this._isFirstLoaded)
            {
                // Cancelling the old source skips its continuation if it is still waiting; for
                // example, three scroll events 50 ms apart produce a single fill 200 ms after the
                // third.
                this._cancellationToken.Cancel();
                this._cancellationToken = new CancellationTokenSource();
                Task.Delay(this._delayTime).ContinueWith(async task =>
                {
                    if (this._cancellationToken.IsCancellationRequested == false)
                    {
                        await this.FillGridsDataAsync();
                        // The continuation runs on the UI synchronization context, so the
                        // visibility change is made directly.
                        this.SetGridVisibility(false, false);  // 加载完后，设置表格是否可见
                    }
                }, this._cancellationToken.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// 获取临时期权合约列表
        /// </summary>
        private void GetTemporaryOptionKinds()
        {
            // Runs on the thread pool, so the kind list is loaded first and the buttons are built
            // off the UI thread.
            this._getTemporaryOptionKindsTask = Task.Run(async () =>
            {
                await OptionCommon.GetAllOptionKindsAsync();
                await this.GetTemporaryOptionKindsAsync();
            });
        }

        /// <summary>
        /// 涨跌模式改变时，更新表格价格颜色
        /// </summary>
        private async void RiseTypeChangedAsync()
        {
            try
            {
                if (this.IsVisible)
                {
                    await this.UpdateDataAsync(true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here because an async void method would otherwise let them
                // escape to the dispatcher.
                APMLogger.AddQuoteExceptionAndLocal(ex, "TemporaryOptionCtl.RiseTypeChangedAsync", "RsieType changed error：" + ex.ToString() + ".");
            }
        }

        //窗口可见时更新数据并停止订阅
        private async Task UpdateDataAsync(bool isForceUpdate = false)
        {
            // Non-short-circuit OR: forced calls always pass, and others pass only after more than
            // a minute since the last request; for example, a visibility toggle 40 seconds after a
            // load does nothing.
            if ((DateTime.Now - this._lastRequestFilteDataTime).TotalMinutes > 1 | isForceUpdate)
            {
                if (_getTemporaryOptionKindsTask != null)
                {
                    // Waits for the buttons to exist; otherwise AllOptionBtnList could still be
                    // empty and nothing would be selected.
                    await _getTemporaryOptionKindsTask;
                }
                // The time is taken before the reload, so the next one-minute window counts from
                // when this request started.
                var now = DateTime.Now;
                if (this.AllOptionBtnList.Any())
                {
                    // Stops the current quote pushes before the grids are rebuilt for the first
                    // group.
                    this.PushStop();
                    if (this.AllOptionBtnList.First() is TemporaryButtonModel temporaryButtonModel)
                    {
                        // Selects the first button without scrolling, so the chain keeps its
                        // position.
                        await this.SetSelectionVarietyAsync(temporaryButtonModel.Key, false);
                    }
                }
                this._lastRequestFilteDataTime = now;
            }
        }

        /// <summary>
        /// 获取临时期权的标的，将标的和到期日绑定
        /// </summary>
        private async Task GetTemporaryOptionKindsAsync()
        {
            // Both collections are rebuilt from scratch because the key dictionary doubles as the
            // duplicate filter below.
            this._varityFutureSecurityDic.Clear();
            this.AllOptionBtnList.Clear();
            List<Security> securitiesList = new List<Security>();

            await this.GetTemporarySecuritiesAsync();

            foreach (var keyValue in this._fieldDic)
            {
                // Each contract is resolved to its underlying; contracts without a valid
                // underlying are skipped.
                var targetSecurity = await OptionCommon.GetTargetSecurityAsync(keyValue.Key);
                if (Security.IsGood(targetSecurity))
                {
                    var isfutures = targetSecurity.Market.IsFutureOrSpot();
                    var kindCode = targetSecurity.Code.ToString();
                    // For futures and spot underlyings the last four characters are dropped to get
                    // the product code, so a code "ab2405" gives "ab"; codes of four characters or
                    // fewer are used whole.
                    if (kindCode.Length > 4 && isfutures)
                    {
                        kindCode = targetSecurity.Code.ToString().Substring(0, targetSecurity.Code.ToString().Length - 4);
                    }
                    // Matches the kind by linked code, or for futures by product code, so all
                    // months of one future map to the same kind.
                    var kind = OptionCommon.AllOptionKinds.Find(d => d.link_code == targetSecurity.Code.ToString() || (isfutures && d.futures_code == kindCode));

                    bool isSerial = OptionCommon.IsSerialOption(keyValue.Key);
                    var month = string.Empty;
                    // For futures the month is read from the underlying code; for other
                    // underlyings it is taken from the option contract.
                    if (isfutures)
                    {
                        month = OptionCommon.GetMonthFromCode(targetSecurity.Code.ToString());
                    }
                    else
                    {
                        month = await OptionCommon.GetMonthFromOptionCodeAsync(keyValue.Key);
                    }
                    var key = OptionCommon.GetSecuirtyKey(targetSecurity, month, isSerial);
                    // A button is created only when a kind exists, the contract has an exercise
                    // day and the key is new; the first contract seen for a key sets its expiry
                    // text.
                    if (kind != null && keyValue.Value.TryGetValue(QuoteFields.option_exercise_day, out var expireDate) && !this._varityFutureSecurityDic.ContainsKey(key))
                    {
                        this._varityFutureSecurityDic[key] = targetSecurity;
                        var btn = new TemporaryButtonModel()
                        {
                            DisplayText = kind.display_name,
                            OptionKind = kind,
                            Security = targetSecurity,
                            IsSelected = this._selectedKey == key,
                            ExpireDateStr = expireDate.ToString(),
                            Key = key
                        };

                        if (isSerial)
                        {
                            btn.ExtraText = OptionCommon.SerialText;
                            btn.IsSerial = isSerial;
                        }
                        this.AllOptionBtnList.Add(btn);
                        if (!securitiesList.Contains(targetSecurity))
                        {
                            securitiesList.Add(targetSecurity);
                        }
                    }
                }
            }

            // Requests the underlyings sorted by full code ascending, which gives a stable order
            // among groups with the same expiry.
            var rep = new RealtimeReplyData(await DataCenterWrap.RequestSortedSecuritiesV2(securitiesList, 0, -1, QuoteFields.full_code, SortOrder.Asc));
            if (rep.data != null && rep.data.Any())
            {
                var securities = rep.data.Keys.ToList();
                // Buttons are ordered by expiry text, compared as strings, then by position in the
                // sorted reply; an underlying missing from the reply gets index -1 and comes first
                // within its date.
                this.AllOptionBtnList = AllOptionBtnList
                    .OrderBy(btn => btn.ExpireDateStr)
                    .ThenBy(btn => securities.IndexOf(btn.Security)).ToList();
            }

            // UI elements are touched through the dispatcher because this method runs on a
            // thread-pool thread.
            await this.Dispatcher.BeginInvoke(() => {
                this.SetFolderModelList(this.ActualWidth - this.TemporaryOptionItems.Margin.Left - LeftSpaceWidth);
                // The empty-data placeholder is shown when no group was found.
                this.EmptyDataBorder.Visibility = _varityFutureSecurityDic.Any() ? Visibility.Collapsed : Visibility.Visible;
                
            });
        }

        private async Task GetTemporarySecuritiesAsync()
        {
            // On first load a filled cache is reused; later calls always refetch.
            if (this._isFirstLoaded && this._fieldDic.Any())
            {
                return;
            }
            this._fieldDic.Clear();

            // Contracts are requested sorted by exercise day ascending, which the break below
            // depends on.
            var rep = new RealtimeReplyData(await DataCenterWrap.RequestMarketsSecurityListV2Async(OptionCommon.TemporaryOptionMarkets, 0, -1, QuoteFields.option_exercise_day, SortOrder.Asc).ConfigureAwait(false));
            if (rep.data != null && rep.data.Any())
            {
                foreach (var keyValue in rep.data)
                {
                    var expireDate = keyValue.Value[QuoteFields.option_exercise_day].ToString();
                    if (!OptionCommon.IsTemporaryOption(expireDate))
                    {
                        // Because the dates ascend, the first date that is not temporary ends the
                        // scan and every later contract is ignored.
                        break;
                    }
                    if (!this._fieldDic.ContainsKey(keyValue.Key))
                    {
                        this._fieldDic.Add(keyValue.Key, keyValue.Value);
                    }

                    // For these markets the month is cut from the exercise day and cached;
                    // "20240315" gives "2403" and "20090315" gives 903, and values shorter than
                    // six characters or not numeric there are skipped.
                    if (keyValue.Key.Market.IsOneOf(Markets.SHENFOption, Markets.SHANGFOption, Markets.IndexOption)
                        && expireDate?.Length >= 6 && int.TryParse(expireDate.Substring(2, 4), out var month))
                    {
                        OptionCommon.OptionSecuritesMonthDic[keyValue.Key] = month.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// 重置所有表格控件数据
        /// </summary>
        protected override async Task ResetGridDataAsync()
        {
            // Rebuilds every group's grid while keeping its fold state; a group without an
            // existing call control is folded by default.
            this.PushStop();
            foreach (var btn in this.AllOptionBtnList)
            {
                if (btn is TemporaryButtonModel temporaryButtonModel)
                {
                    var serial = btn.ExtraText == OptionCommon.SerialText;
                    var isFold = true; // 默认折叠
                    // The key splits on underscores into three parts, and the middle part is the
                    // month used to find and fill the grid; keys of any other shape are skipped.
                    var keys = temporaryButtonModel.Key.Split('_');
                    if (keys.Length == 3)
                    {
                        if (this._optionGridCtl != null)
                        {
                            foreach (var item in this._optionGridCtl.CallCtls)
                            {
                                if (item.BtnKey == keys[1] && item.FutureSecurity == btn.Security)
                                {
                                    isFold = item.IsFold;
                                    break;
                                }
                            }
                        }
                        // Each group is awaited in turn, so the grids fill in button order.
                        await this.FillGridData(keys[1], btn.Security, serial, false, isFold, priceCount: 1);
                    }
                }
            }
            // Lays out every group and restores the selected group's highlight.
            this.SetGridVisibility(true, true);
        }

        /// <summary>
        /// 折叠按钮点击事件
        /// </summary>
        /// <param name="buttonModel"></param>
        private async void SetFoldSelectedOptionKind(TemporaryButtonModel buttonModel)
        {
            // async void, so failures are logged here and the grids hidden rather than leaving a
            // half-switched view.
            try
            {
                if (this._optionGridCtl != null)
                {
                    // Cleared before the switch; SetSelectionVarietyAsync sets it back to true.
                    this._optionGridCtl.IsSelectedAll = false;
                }
                this.HideAllGridControls();
                foreach (OptionButtonModel b in this.AllOptionBtnList)
                {
                    b.IsSelected = false;
                }
                buttonModel.IsSelected = true;
                await this.SetSelectionVarietyAsync(buttonModel.Key);
                this.IsBorderHighLight = true;


                // The config is saved after the switch, so the stored state reflects the new
                // selection.
                this.SaveOptionConfig(TemporaryOptionModel);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"Temporary Option board SetFoldSelectedOptionKind error:" + ex.ToString(), "");
                this.HideAllGridControls();
            }
        } // SetFoldSelectedOptionKind

        /// <summary>
        /// 折叠栏按钮切换
        /// </summary>
        /// <param name="key"></param>
        private async Task SetSelectionVarietyAsync(string key, bool isResetPosi = true)
        {
            if (_getTemporaryOptionKindsTask != null)
            {
                // Selection must wait for the button list because the keys are matched against it
                // below.
                await _getTemporaryOptionKindsTask;
            }
            this._selectedKey = key;

            // 取消所有行情订阅
            this.HideAllGridControls();

            //删除保存的按钮处于高亮状态
            this.IsBorderHighLight = false;
            // When the fold combo box is shown and the key is not among its items, every fold item
            // is unselected and the box shows MORE.
            if (this.TemporaryItemCombox.Visibility == Visibility.Visible &&
                !FoldOptionBtnList.Any(item => item is TemporaryButtonModel model && model.Key == key))
            {
                foreach (var item in FoldOptionBtnList)
                {
                    item.IsSelected = false;
                }
                this.TemporaryItemCombox.Text = MORE;
            }
            if (this._optionGridCtl != null)
            {
                this._optionGridCtl.IsSelectedAll = true;
            }
            // Stays BadSecurity when no button has the key, and that value is still passed to the
            // notification below.
            Security selectedSecurity = Security.BadSecurity;
            foreach (OptionButtonModel b in this.AllOptionBtnList)
            {
                if (b is TemporaryButtonModel temporaryButtonModel)
                {
                    if (temporaryButtonModel.Key == key)
                    {
                        b.IsSelected = true;
                        selectedSecurity = b.Security;
                    }
                    else
                    {
                        b.IsSelected = false;
                    }
                }
            }

            // 更新表格
            await this.InitOptionGridsAsync();
            // A full layout with selection handling, which highlights the latest price in the
            // selected group's call grid.
            this.SetGridVisibility(true, true);

            if (isResetPosi)
            {
                // UpdateDataAsync skips this step, so a timed reload does not move the scroll
                // position.
                this.MoveToSpecifiedPosition(key);
            }
            // The notification is raised on the UI thread after the grids are in place.
            await this.Dispatcher.BeginInvoke(() =>
            {
                this.OnSelectedFuturesSecurityChanged(selectedSecurity);
            });
        } // SetSelectionVerite

        /// <summary>
        /// 初始化期权表格数据
        /// </summary>
        private async Task InitOptionGridsAsync()
        {
            // Pushes are stopped even when the method returns early.
            this.PushStop();
            if ((DateTime.Now - this._lastRequestFilteDataTime).TotalMinutes > 1)
            {
                await this.UpdateAllData(false);
            }
            else
            {
                // Within a minute of the last request no grid is rebuilt.
                return;
            }

            await Task.WhenAll(this._initOptionGridListTask);

            await this.FillGridsDataAsync();
        }

        /// <summary>
        /// 移动到指定位置
        /// </summary>
        private void MoveToSpecifiedPosition(string key)
        {
            // The scroll offset is the sum of the heights of every group ordered before the key; a
            // button of another type ends the sum early.
            double height = 0;
            foreach (var btn in this.AllOptionBtnList)
            {
                if (btn is TemporaryButtonModel temporaryButtonModel)
                {
                    if (temporaryButtonModel.Key != key)
                    {
                        var keys = temporaryButtonModel.Key.Split('_');
                        if (this._varityFutureSecurityDic.ContainsKey(temporaryButtonModel.Key) && keys.Length == 3)
                        {
                            Security security = this._varityFutureSecurityDic[temporaryButtonModel.Key];
                            // With title height T and row height R, an expanded group of 5 prices
                            // before the key adds T + 6R, and a collapsed group of 3 adds T + 3R.
                            height += this.GetSecurityGridHeight(security, keys[1], temporaryButtonModel.IsSerial);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            // If the key is not found, the offset is the total height of all groups.
            this._optionGridCtl?.SetVerScrollToSpecifyPosi(height);
        }

        /// <summary>
        /// 填充表格数据
        /// </summary>
        private async Task FillGridsDataAsync()
        {
            if (this._optionGridCtl != null)
            {
                // Unhooked during the fill so that layout changes made here do not schedule
                // another debounced fill; it is hooked again at the end.
                this._optionGridCtl.ScrollChangedEvent -= this.OptionGridCtl_ScrollChangedEvent;
                // Only groups whose top lies at or above this end position are created.
                var endHeight = this._optionGridCtl.GetVerScrollEndPosi();
                double currentHeight = 0;
                foreach (var btn in this.AllOptionBtnList)
                {
                    if (btn is TemporaryButtonModel temporaryButtonModel)
                    {
                        // A key with no underlying yields the default pair, so security is null
                        // here.
                        var keyValue = this._varityFutureSecurityDic.FirstOrDefault(f => f.Key == temporaryButtonModel.Key);
                        var security = keyValue.Value;
                        var keys = temporaryButtonModel.Key.Split('_');
                        if (keys.Length == 3)
                        {
                            string month = keys[1];
                            if (currentHeight <= endHeight)
                            {
                                var isHas = false;
                                foreach (var ctl in this._optionGridCtl.CallCtls)
                                {
                                    // A group is created only once; an existing call control with
                                    // the same month, underlying and serial flag is left as it is.
                                    if (ctl.BtnKey == month && ctl.FutureSecurity == security && ctl.IsSerialOption == btn.IsSerial)
                                    {
                                        isHas = true;
                                        break;
                                    }
                                }
                                if (!isHas)
                                {
                                    await this.InitOptionSecuritiesAsync(month, security, btn.IsSerial, true);
                                    await this.FillGridData(month, security, btn.IsSerial, true, true, priceCount: 1);
                                    // Recorded so that SetGridVisibility lays this group out.
                                    this._loadedKeys.Add(temporaryButtonModel.Key);
                                }
                            }
                            // The heights of all groups are summed, loaded or not, so the total
                            // reflects the full list.
                            currentHeight += this.GetSecurityGridHeight(security, month, btn.IsSerial);
                        }
                    }
                }

                // The full total is passed, so the scroll range also covers groups not yet
                // created.
                this.SetScrollViewerHeight(currentHeight);
                this._optionGridCtl.ScrollChangedEvent += OptionGridCtl_ScrollChangedEvent;
            }
        }

        private void SetScrollViewerHeight(double height)
        {
            if (this._optionGridCtl != null)
            {
                // Once every group has a call control, NaN is passed instead of the computed
                // total.
                if (this._optionGridCtl.CallCtls.Count == this.AllOptionBtnList.Count)
                {
                    this._optionGridCtl.SetScrollViewerHeight(double.NaN);
                }
                else
                {
                    this._optionGridCtl.SetScrollViewerHeight(height);
                }
            }
            
        }

        /// <summary>
        /// 获取该标的下到期日高度
        /// </summary>
        /// <param name="security"></param>
        /// <param name="btnKey"></param>
        /// <param name="isSerial"></param>
        /// <returns></returns>
        private double GetSecurityGridHeight(Security security, string btnKey, bool isSerial)
        {
            // Every group counts its title; rows are added only once exercise prices and a latest
            // price exist for its key.
            double height = OptionChainCtl.TitleHeight;
            var keyStr = OptionCommon.GetSecuirtyKey(security, btnKey, isSerial);
            if (this._optionGridCtl != null && this._optionGridCtl.ExercisePriceDic.ContainsKey(keyStr) && this._latestPriceDic.ContainsKey(keyStr))
            {
                if (this._optionGridCtl.VisibleMonths.Contains(keyStr))
                {
                    // An expanded group has one row beyond its exercise prices, so 8 prices give 9
                    // rows.
                    height += (this._optionGridCtl.ExercisePriceDic[keyStr].Count + 1) * OptionChainCtl.RowHeight;
                }
                else
                {
                    height += this._optionGridCtl.ExercisePriceDic[keyStr].Count * OptionChainCtl.RowHeight;
                }
            }

            return height;
        }

        /// <summary>
        /// 设置表格可见性
        /// </summary>
        private void SetGridVisibility(bool isSetAllGrid, bool isSelectedKey)
        {
            if (this._optionGridCtl == null)
            {
                return;
            }

            // Running top offset for the group borders; it starts one pixel above the title height
            // and SetSecurityInfoBorder advances it.
            double maxHeight = OptionChainCtl.TitleHeight - 1;
            var leftIndex = 0;   // 控制行情拉取顺序，近月在前
            var rightIndex = 0;

            foreach (var btn in this.AllOptionBtnList)
            {
                if (btn is TemporaryButtonModel temporaryButtonModel)
                {
                    Security targetSecurity = btn.Security;
                    // A group is laid out only after FillGridsDataAsync has loaded it, or always
                    // when its underlying is a future or spot.
                    if (this._loadedKeys.Contains(temporaryButtonModel.Key) || targetSecurity.Market.IsFutureOrSpot())
                    {
                        var btnKey = temporaryButtonModel.Key;
                        var keys = temporaryButtonModel.Key.Split('_');
                        // Needs the expiry recorded for the key; groups without one are skipped.
                        if (keys.Length == 3 && this._expireDateDic.ContainsKey(btnKey))
                        {
                            var callCtl = this._optionGridCtl.GetCallOptionCtl(targetSecurity, keys[1], temporaryButtonModel.IsSerial, this._expireDateDic[btnKey], true);
                            var putCtl = this._optionGridCtl.GetPutOptionCtl(targetSecurity, keys[1], temporaryButtonModel.IsSerial, this._expireDateDic[btnKey]);
                            var exerciseCtl = this._optionGridCtl.GetExercisePriceCtl(targetSecurity, keys[1], temporaryButtonModel.IsSerial, this._expireDateDic[btnKey]);
                            var futureCtl = this._optionGridCtl.GetFutureSecurityBorder(targetSecurity, keys[1], temporaryButtonModel.IsSerial, this._expireDateDic[btnKey]);
                            // All four parts must exist; a group missing any of them is left
                            // untouched.
                            if (callCtl != null && putCtl != null && exerciseCtl != null && futureCtl != null)
                            {
                                // Without isSetAllGrid, only groups whose call grid is hidden are
                                // laid out, so visible ones keep their state.
                                if (isSetAllGrid || !callCtl.IsVisible)
                                {
                                    this.SetExerciseCtl(exerciseCtl, true, true);
                                    this.SetSecurityInfoBorder(futureCtl, ref maxHeight, true, true);
                                    this.SetCallSecurityCtl(callCtl, ref leftIndex, true, true);
                                    this.SetPutSecurityCtl(putCtl, ref rightIndex, true, true);

                                    if (isSelectedKey)
                                    {
                                        // With selection handling, put grids are cleared and only
                                        // the selected group's call grid highlights its latest
                                        // price.
                                        putCtl.ClearSelection();
                                        if (temporaryButtonModel.Key == _selectedKey)
                                        {
                                            callCtl.SelectedLatestPriceSecurity();
                                        }
                                        else
                                        {
                                            callCtl.ClearSelection();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        protected override bool GetFilterData(string key, double lastPrice, ref List<string> exerciseList, ref Dictionary<Security, string> callExercisePriceDic, ref Dictionary<Security, string> putExercisePriceDic, bool isFold = true)
        {
            // Returning false tells the caller that no filtered data was produced.
            if (this._optionGridCtl == null)
            {
                return false;
            }

            // All three price dictionaries must hold the key; otherwise no filter is produced.
            if (!this._exercisePriceDic.ContainsKey(key) || !this._callExercisePriceDic.ContainsKey(key) || !this._putExercisePriceDic.ContainsKey(key))
            {
                return false;
            }
            if (isFold)
            {
                // Folded groups are filtered on real-type options around the last price, matched
                // against the call and put volume dictionaries by transaction volume; unfolded
                // groups use the base filter.
                this.GetOptionTypeData(key, lastPrice, OptionType.RealType, out var callExercisePrice, out var putExercisePrice);
                this.GetMatchedKeyValuePair(false, key, OptionType.RealType, 1, lastPrice, callExercisePrice, putExercisePrice, this._callVolumeDic, this._putVolumeDic, QuoteFields.transaction_volume, ref exerciseList, ref callExercisePriceDic, ref putExercisePriceDic);
                return true;
            }
            return base.GetFilterData(key, lastPrice, ref exerciseList, ref callExercisePriceDic, ref putExercisePriceDic, isFold);
        }

        protected override void SetSecurityInfoBorder(FutureSecurityCtl item, ref double height, bool isSelectedNormalOption = true, bool isSelectedSerialOption = true)
        {
            var keyStr = OptionCommon.GetSecuirtyKey(item.FutureSecurity, item.BtnKey, item.IsSerialOption);
            // A group without exercise prices or a latest price leaves both the border and the
            // height unchanged.
            if (this._optionGridCtl != null && this._optionGridCtl.ExercisePriceDic.ContainsKey(keyStr) && this._latestPriceDic.ContainsKey(keyStr))
            {
                if (this._optionGridCtl.VisibleMonths.Contains(keyStr))
                {
                    // Expanded: the border is shown, positioned at the current offset and
                    // subscribed, and the offset grows by one row more than the price count.
                    item.Visibility = Visibility.Visible;
                    item.VisibleStatus = true;
                    item.IsFold = false;

                    // The expanded border is placed and its height added only when a config
                    // exists, because the order direction comes from it.
                    if (this._config != null)
                    {
                        this._optionGridCtl.ProcessSecurityInfoBorderPosition(height, this._optionGridCtl.ExercisePriceDic[keyStr], this._latestPriceDic[keyStr], item, this._config.OrderAscending);
                        item.SubscribeAsync();
                        height += (this._optionGridCtl.ExercisePriceDic[keyStr].Count + 1) * OptionChainCtl.RowHeight;
                    }

                }
                else
                {
                    // Folded: the border is collapsed, but the offset still grows by the price
                    // rows, which matches GetSecurityGridHeight.
                    item.Visibility = Visibility.Collapsed;
                    item.VisibleStatus = true;
                    item.IsFold = true;
                    height += this._optionGridCtl.ExercisePriceDic[keyStr].Count * OptionChainCtl.RowHeight;
                }
                // The title height is added for every group with data, consistent with
                // GetSecurityGridHeight.
                height += OptionChainCtl.TitleHeight;
            }
        }

        public override async Task RefreshPageAsync()
        {
            // All caches are cleared, so the next load rebuilds the contracts, buttons and loaded
            // keys.
            this.AllOptionBtnList.Clear();
            this._varityFutureSecurityDic.Clear();
            this._fieldDic.Clear();
            this._loadedKeys.Clear();
            // Starts a new background load; UpdateDataAsync awaits it but still applies the
            // one-minute check.
            this.GetTemporaryOptionKinds();
            await this.UpdateDataAsync(false);
        }

        public void SetConfigJson(string json)
        {
            // Replaces the current config with the model that the base class helper reads from the
            // JSON.
            this._config = this.GetModelWithConfigJson<TemporaryOptionConfigModel>(json);
        }

        /// <summary>
        /// Hides the base member with new; because the class re-declares IDisposable, calls through
        /// the interface land here.
        /// </summary>
        public new void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops pushes, then detaches from the event bus and the config accessor so this
                // control gets no further callbacks.
                this.PushStop();
                // 取消表头修改事件
                DistributedEventBus.Instance.Unsubscribe<GridHeaderChangedEventArg>(this.OptionCommon_GridHeaderChangedEvent);
                AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, this.RiseTypeChangedAsync);
                this._cancellationToken.Dispose();
            }
        }

        #endregion

        #region INewThemeColorChangedInterface Implementation

        /// <summary>
        /// 主题色切换调用
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // The dark image is the default; only the theme name "ThemeLight" switches to the
            // white variant.
            string resourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\EmptyData\\Dark\\搜索为空.png");
            if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
            {
                resourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\EmptyData\\White\\搜索为空.png");
            }
            EmptyDataImage.Source = new BitmapImage(new Uri(resourcePath));
        }

        #endregion
    }
}
