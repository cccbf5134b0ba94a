/*
 * Shows a WPF settings panel for chart indicators. It lists the indicators visible on a chart's
 * main and sub panes as a two-group tree, and for the selected one it shows editable parameter
 * values and line styles. Every edit marks the panel as modified, writes a draft into
 * IndicatorParameterManager and calls the replot callback. Saving, apply-to-all, closing or
 * switching indicators persist the values to the indicator model and then to a local custom file
 * or a cloud save. All handlers share _currentSelectedVM and _currentSettingHasModified, so async
 * paths re-check the selection after awaiting, because the user may switch indicators meanwhile.
 */
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// IndicatorSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class IndicatorSettingControl : UserControl, IDisposable
    {
        /// <summary>
        /// openIndicatorManagerHandler receives the name, main-pane flag, system-indicator flag and
        /// id when the formula editor is requested. replotIndicatorHandler receives freshly built
        /// settings arguments whenever the chart must redraw. The constructor subscribes to a
        /// console event, so Dispose must be called to detach it.
        /// </summary>
        public IndicatorSettingControl(IndicatorSettingArgs indicatorSettingArg,
            Action<string, bool, bool, string> openIndicatorManagerHandler, Action<IndicatorSettingArgs> replotIndicatorHandler)
        {
            Uri languageDictionaryUri = new Uri("pack://Application:,,,/Weldalio.CompositeControl;component/IndicatorEditor/MyLanguage/Resource/MyLanguageResourceDictionary.xaml");
            // The language dictionary is merged into the application resources once. The Any check
            // on Source keeps repeated panel openings from stacking duplicate copies.
            if (!Application.Current.Resources.MergedDictionaries.Any(d => d.Source == languageDictionaryUri))
            {
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = languageDictionaryUri });
            }
            // Stored before either load path below runs, because both read the period, PackId and
            // chart interface from it.
            this._indicatorSettingArgs = indicatorSettingArg;

            InitializeComponent();

            // For periods other than trend and tick, the whole tree is built with PackId
            // preselected. For those two periods only the single PackId indicator is loaded, and
            // the tree and formula editor button are hidden. Neither load is awaited, so parts
            // after their first await may still be running when the constructor returns.
            if (indicatorSettingArg.period != Weldalio.Core.Periods.trend && indicatorSettingArg.period != Weldalio.Core.Periods.tick)
            {
                LoadLeftTreeViewDataSource(indicatorSettingArg.PackId, false);
            }
            else
            {
                LoadCurrentViewModel();
                this.editorSourceCodeBtn.Visibility = Visibility.Collapsed;
                this.leftTreeView.Visibility = Visibility.Collapsed;
            }

            // Adding the style under the key typeof(ScrollViewer) makes it the implicit style for
            // every ScrollViewer inside this control.
            Style scrollStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            this.Resources.Add(typeof(ScrollViewer), scrollStyle);

            this._openIndicatorManagerHandler = openIndicatorManagerHandler;
            this._replotIndicatorHandler = replotIndicatorHandler;

            // Assigning ItemsSource after the load has started still works: the load clears and
            // refills this same collection instance and never replaces it.
            leftTreeView.ItemsSource = this._treeViewCollections;
            // Dispose removes this subscription. While it exists, the event source holds a
            // reference to this control.
            Jalsavan.Sdk.AppService.ConsoleEvent.RestoreIndicatorPanelHandler += ConsoleEvents_RestoreIndicatorPanelHandler;
        }

        /// <summary>
        /// On a restore notification the tree is rebuilt with the current indicator kept selected,
        /// and then its lists are reloaded. Both event arguments are ignored. Passing false means
        /// the page-to-indicator map is not rewritten here.
        /// </summary>
        private async void ConsoleEvents_RestoreIndicatorPanelHandler(HashSet<string> arg1, string arg2)
        {
            if (this._currentSelectedVM != null)
            {
                await LoadLeftTreeViewDataSource(this._currentSelectedVM.IndicatorId, false);
                LoadIndicatorParamAndStyle();
            }
        }

        /// <summary>
        /// The right-hand panel binds to the selected tree item, so this must run again every time
        /// _currentSelectedVM is replaced.
        /// </summary>
        private void BindDataContext()
        {
            this.rightContainer.DataContext = _currentSelectedVM;
        }

        /// <summary>
        /// Refreshes both lists, the button states and the host window title for the current
        /// selection. Both list loaders handle a null selection by showing empty lists.
        /// </summary>
        private void LoadIndicatorParamAndStyle()
        {
            this.LoadCurrentIndicatorParameter();
            this.LoadCurrentLineStyle();
            this.UpdateBtnAvailableStatus();

            // The title is set only when the parent is a WeldalioWindow. It combines the
            // indicator's node name, the period name and a fixed suffix.
            if (_currentSelectedVM != null)
            {
                (this.Parent as WeldalioWindow)?.SetTitleContent(_currentSelectedVM.NodeName + " (" + this._indicatorSettingArgs.period.name + ") 指标设置");
            }
        }

        private void UpdateBtnAvailableStatus()
        {
            if (this._currentSelectedVM == null)
            {
                return;
            }

            // The apply-to-all button is enabled exactly when IsSupportAllPeriod returns false for
            // this id. Later, any edit enables it again, and a successful apply-to-all or restore
            // disables it.
            bool isSupportApplyToAll = IndicatorParameterManager.Instance.IsSupportAllPeriod(this._currentSelectedVM.IndicatorId);
            this.applyToAllPeriodBtn.IsEnabled = !isSupportApplyToAll;
            this.editorSourceCodeBtn.IsEnabled = true;
        }

        /// <summary>
        /// Builds the parameter rows for the selected indicator and chart period. A fresh
        /// collection is assigned on every path, so rows from the previously selected indicator
        /// never remain. GetCurrentIndicatorParamModels reads the rows back by casting ItemsSource,
        /// so it must stay an ObservableCollection of PropertySettingViewModel.
        /// </summary>
        private void LoadCurrentIndicatorParameter()
        {
            ObservableCollection<PropertySettingViewModel> resultCollection = new ObservableCollection<PropertySettingViewModel>();
            if (this._currentSelectedVM == null)
            {
                this.paramListBox.ItemsSource = resultCollection;
                return;
            }

            var paramList = IndicatorParameterManager.Instance.GetIndicatorParamModels(this._currentSelectedVM.IndicatorId, this._indicatorSettingArgs.period);
            if (paramList != null)
            {
                foreach (var paramModel in paramList)
                {
                    // Numeric Default, High and Low are turned into strings for the text boxes;
                    // note the constructor order is name, default, high, low. Rows whose name
                    // comes out empty are dropped below.
                    PropertySettingViewModel viewModel = new PropertySettingViewModel(paramModel.ParamName, paramModel.Default.ToString(), paramModel.High.ToString(), paramModel.Low.ToString());
                    if (!string.IsNullOrEmpty(viewModel.ParamName))
                    {
                        resultCollection.Add(viewModel);
                    }
                }
            }

            // The parameter section is hidden when no named parameter remains, for example for an
            // indicator that has only lines.
            if (resultCollection.Count > 0)
            {
                ParamContainer.Visibility = Visibility.Visible;
            }
            else
            {
                ParamContainer.Visibility = Visibility.Collapsed;
            }

            this.paramListBox.ItemsSource = resultCollection;
        }

        /// <summary>
        /// Builds the line style rows for the selected indicator and period, falling back to the
        /// LineStyles text stored on the indicator model when the manager has none. The collection
        /// type must match the cast in GetCurrentIndicatorLineInfoModels.
        /// </summary>
        private void LoadCurrentLineStyle()
        {
            ObservableCollection<LineStyleViewModel> resultCollection = new ObservableCollection<LineStyleViewModel>();
            if (this._currentSelectedVM == null)
            {
                this.lineStyleListBox.ItemsSource = resultCollection;
                return;
            }

            var lineInfoList = IndicatorParameterManager.Instance.GetIndicatorLineInfoModels(this._currentSelectedVM.IndicatorId, this._indicatorSettingArgs.period);
            if (lineInfoList == null || lineInfoList.Count < 1)
            {
                var indTemp = IndicatorConfig.GetIndicatorModelById(this._currentSelectedVM.IndicatorId);
                if (indTemp != null && !string.IsNullOrEmpty(indTemp.LineStyles))
                {
                    // LineStyles may hold a dictionary keyed by period string or a plain list. The
                    // text is first read as a dictionary and its "ALL" entry is taken; TryGetValue
                    // leaves lineInfoList null when that key is absent. When the dictionary read
                    // returns null, the same text is read as a plain list.
                    var allPeriod = JsonParser.Instanse.DeserializeToObjectWithNoLog<Dictionary<string, List<IndicatorLineInfoModel>>>(indTemp.LineStyles);
                    if (allPeriod == null)
                    {
                        lineInfoList = JsonParser.Instanse.DeserializeToObjectWithNoLog<List<IndicatorLineInfoModel>>(indTemp.LineStyles);
                    }
                    else
                    {
                        allPeriod.TryGetValue("ALL", out lineInfoList);
                    }
                }
            }
            if (lineInfoList != null)
            {
                foreach (var lineModel in lineInfoList)
                {
                    //括号颜色只能选择两种颜色
                    LineStyleViewModel viewModel = new LineStyleViewModel(lineModel.LineName, lineModel.LineThick.ToString(), lineModel.ColorKey, Convert.ToBoolean(lineModel.IsSelected), lineModel.Opacity);

                    if (!string.IsNullOrEmpty(viewModel.LineName))
                    {
                        resultCollection.Add(viewModel);
                    }
                }
            }
            if (resultCollection.Count > 0)
            {
                this.LineStyleContainer.Visibility = Visibility.Visible;
            }
            else
            {
                this.LineStyleContainer.Visibility = Visibility.Collapsed;
            }

            if (resultCollection.Count > 0 && this._currentSelectedVM.IndicatorId == IndicatorIds.CandleCommodityIndicatorId & this.LineStyleContainer.Visibility == Visibility.Collapsed)
            {
                this.LineStyleContainer.Visibility = Visibility.Visible;
            }

            this.lineStyleListBox.ItemsSource = resultCollection;
        }

        /// <summary>
        /// Handles the trend and tick periods, where no tree is shown. It builds one standalone
        /// view model for PackId, makes it the selection, binds it and loads its lists. If the id
        /// is not found, the selection stays as it was, which is null during construction, and
        /// empty lists are shown.
        /// </summary>
        private async Task LoadCurrentViewModel()
        {
            if (this._indicatorSettingArgs == null)
            {
                return;
            }

            string indicatorId = this._indicatorSettingArgs.PackId;
            IndicatorModel indTemp = IndicatorConfig.GetIndicatorModelById(indicatorId);
            if (indTemp != null)
            {
                if (this._indicatorSettingArgs.period == Weldalio.Core.Periods.trend)
                {
                    // Only in the trend period, a cloud-synced indicator (IsCloudSync 1) with no
                    // description has its cache entry refreshed first. The model is then fetched
                    // again so the new description is used.
                    if (indTemp.IsCloudSync.Equals(1) && string.IsNullOrEmpty(indTemp.Description))
                    {
                        await IndicatorConfig.UpdateCloudIndicatorCacheAsync(new List<IndicatorModel>() { new IndicatorModel() { IndicatorId = indTemp.IndicatorId, IndicatorType = indTemp.IndicatorType } });
                        indTemp = IndicatorConfig.GetIndicatorModelById(indTemp.IndicatorId);
                    }
                }

                // Marked as already added to the chart and not a draft, like the items the tree
                // builds.
                LeftTreeViewItemViewModel indViewModel = new LeftTreeViewItemViewModel(indTemp.Name, indTemp.IsMain, indTemp.IndicatorType, false, indicatorId) { IsDraft = false, IsAddedToChart = true };
                if (indTemp != null)
                {
                    indViewModel.Category = indTemp.Category;
                    indViewModel.IsReadOnly = indTemp.IsReadonly;
                    indViewModel.Digit = indTemp.Digit;
                    indViewModel.SourceCode = indTemp.SourceCode;
                    indViewModel.IndicatorKey = indTemp.IndicatorKey;

                    indViewModel.Description = indTemp.Description; //描述
                    indViewModel.IndicatorId = indTemp.IndicatorId; //id
                    indViewModel.IsCloudSync = indTemp.IsCloudSync; //是否是新的
                    indViewModel.AttachedType = indTemp.AttachedType; //挂接类型
                    indViewModel.IsMainIndicator = indTemp.IsMain; //主副图
                    indViewModel.InitOtherData(indTemp.Category, indTemp.IsReadonly, indTemp.Digit, indTemp.SourceCode, indTemp.IndicatorKey, indTemp.AttachedType);
                }

                this._currentSelectedVM = indViewModel;
                // System indicators always offer restore-to-default, even before any edit.
                if (IndicatorConfig.IsSystemIndicator(this._currentSelectedVM.IndicatorTypeVM))
                {
                    this._currentSelectedVM.RestoreEnabled = true;
                }
            }

            this.BindDataContext();
            this.LoadIndicatorParamAndStyle();
        }

        /// <summary>
        /// Tree roots: index 0 is the main-pane group and index 1 the sub-pane group.
        /// BringCurrentIndicatorParamToView relies on this order to find containers.
        /// </summary>
        private readonly ObservableCollection<LeftTreeViewItemViewModel> _treeViewCollections = new ObservableCollection<LeftTreeViewItemViewModel>();

        /// <summary>
        /// Rebuilds the tree from the chart's visible indicator toggle buttons. The indicator with
        /// id openedIndicatorId is selected, or else the first main-pane child, or else the first
        /// sub-pane child. The ids seen are collected, and for a restore reload in an over-day
        /// period they are stored as the chart page's indicator set. The selection is cleared
        /// first, so if no indicator is found the panel ends up with empty lists.
        /// </summary>
        private async Task LoadLeftTreeViewDataSource(string openedIndicatorId, bool isFromRestoreReload)
        {
            _treeViewCollections.Clear();
            this._currentSelectedVM = null;
            string typeName;
            LeftTreeViewItemViewModel itemTemp;

            // The chart interface supplies the main and sub toggle button lists whose Tag values
            // are indicator ids.
            IIndicatorManage indicatorManager = this._indicatorSettingArgs.ChartGroupInterface;

            // Group header for main-pane indicators: expanded and without a toggle. The handlers
            // passed to SetHandler are all null.
            var mainNodeTemp1 = new LeftTreeViewItemViewModel("主图", true, IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription(), true, "主图") { CurrentIsExpanded = true };
            mainNodeTemp1.IsHideToggle = true;
            mainNodeTemp1.IsCloudSync = 0;
            mainNodeTemp1.SetHandler(null, null, null, null, null);
            this._treeViewCollections.Add(mainNodeTemp1);

            HashSet<string> indicatorIdHashSet = new HashSet<string>();
            foreach (var mainIndicatorToggleButton in indicatorManager?.AllMainToggleBtnList)
            {
                var idTemp = mainIndicatorToggleButton.Tag.ToString();
                // Buttons that are collapsed or have an empty Tag are skipped. For main-pane
                // buttons, an id is recorded in the set only when IndicatorConfig knows the model.
                if (mainIndicatorToggleButton.Visibility != Visibility.Collapsed && !string.IsNullOrEmpty(idTemp))
                {
                    var model = IndicatorConfig.GetIndicatorModelById(idTemp);
                    if (model != null)
                    {
                        itemTemp = new LeftTreeViewItemViewModel(model.Name, true, model.IndicatorType, false, idTemp) { IsDraft = false, IsAddedToChart = true };
                        itemTemp.Description = model.Description;
                        itemTemp.IsCloudSync = model.IsCloudSync;
                        itemTemp.InitOtherData(model.Category, model.IsReadonly, model.Digit, model.SourceCode, model.IndicatorKey, model.AttachedType);
                        // Built-in system indicators are marked as not modifiable.
                        if (IndicatorConfig.IsSystemIndicator(model.IndicatorType))
                        {
                            itemTemp.IsCanModify = false;
                        }
                        if (model.IndicatorId == openedIndicatorId)
                        {
                            this._currentSelectedVM = itemTemp;
                        }

                        mainNodeTemp1.ChildItems.Add(itemTemp);
                        indicatorIdHashSet.Add(idTemp);
                    }
                }
            }

            var shadowNodeTemp1 = new LeftTreeViewItemViewModel("副图", false, IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription(), true, "副图") { CurrentIsExpanded = true };
            shadowNodeTemp1.IsHideToggle = true;
            shadowNodeTemp1.IsCloudSync = 0;
            this._treeViewCollections.Add(shadowNodeTemp1);

            foreach (var deputyIndicatorToggleButton in indicatorManager?.AllDeputyToggleBtnList)
            {
                var idTemp = deputyIndicatorToggleButton.Tag.ToString();
                if (deputyIndicatorToggleButton.Visibility != Visibility.Collapsed && !string.IsNullOrEmpty(idTemp))
                {
                    // Unlike the main pane, sub-pane ids are recorded before any filtering. An id
                    // whose model is missing, or the QZX candle id skipped for a
                    // non-treasury-future security, is still saved in the page set.
                    indicatorIdHashSet.Add(idTemp);
                    if (idTemp == IndicatorIds.CandleFutureQZXIndicatorId && !Jalsavan.Sdk.SecurityHelper.IsTreasuryFuture(indicatorManager.security))
                    {
                        continue;
                    }
                    var model = IndicatorConfig.GetIndicatorModelById(idTemp);
                    if (model != null)
                    {
                        typeName = model.IndicatorType;
                        bool isSystemIndicator = IndicatorConfig.IsSystemIndicator(typeName);
                        itemTemp = new LeftTreeViewItemViewModel(model.Name, false, model.IndicatorType, false, idTemp) { IsDraft = false, IsAddedToChart = true };
                        itemTemp.Description = model.Description;
                        itemTemp.IsCloudSync = model.IsCloudSync;
                        itemTemp.InitOtherData(model.Category, model.IsReadonly, model.Digit, model.SourceCode, model.IndicatorKey, model.AttachedType);
                        if (isSystemIndicator)
                        {
                            itemTemp.IsCanModify = false;
                        }
                        if (model?.IndicatorId == openedIndicatorId)
                        {
                            this._currentSelectedVM = itemTemp;
                        }

                        shadowNodeTemp1.ChildItems.Add(itemTemp);
                    }
                }
            }

            // Fallback when openedIndicatorId matched nothing. For example, if the opened
            // indicator was removed from the chart, the first main-pane indicator is selected
            // instead.
            if (this._currentSelectedVM == null)
            {
                if (mainNodeTemp1.ChildItems.Count > 0)
                {
                    this._currentSelectedVM = mainNodeTemp1.ChildItems[0];
                }
                else if (shadowNodeTemp1.ChildItems.Count > 0)
                {
                    this._currentSelectedVM = shadowNodeTemp1.ChildItems[0];
                }
            }
            if (this._currentSelectedVM != null)
            {
                if (IndicatorConfig.IsSystemIndicator(this._currentSelectedVM.IndicatorTypeVM))
                {
                    this._currentSelectedVM.RestoreEnabled = true;
                }

                // Marks the item and schedules the tree to select and scroll to it.
                // leftTreeView_SelectedItemChanged then sees the same NodeName and returns without
                // prompting.
                this._currentSelectedVM.CurrentSelected = true;
                this.BringCurrentIndicatorParamToView(this._currentSelectedVM);
            }
            if (this._currentSelectedVM != null)
            {
                // A cloud indicator with an empty description is refreshed in the cache for this
                // one id, and its description is copied onto the item before binding.
                if (this._currentSelectedVM.IsCloudSync.Equals(1) && string.IsNullOrEmpty(this._currentSelectedVM.Description))
                {
                    await IndicatorConfig.UpdateCloudIndicatorCacheAsync(new List<IndicatorModel>() { new IndicatorModel() { IndicatorId = this._currentSelectedVM.IndicatorId, IndicatorType = this._currentSelectedVM.IndicatorTypeVM } });
                    IndicatorModel indTemp = IndicatorConfig.GetIndicatorModelById(this._currentSelectedVM.IndicatorId);
                    if (indTemp != null)
                    {
                        this._currentSelectedVM.Description = indTemp.Description;
                    }
                }
            }

            BindDataContext();

            //保存 当前已添加的指标ID
            if (isFromRestoreReload && this._indicatorSettingArgs.period.IsOverDay)
            {
                string chartGroupName = this._indicatorSettingArgs.OpenedChartgoupName;
                if (string.IsNullOrEmpty(chartGroupName) && !this._indicatorSettingArgs.security.IsBad())
                {
                    chartGroupName = FutureHelper.GetPageNameBySecurity(this._indicatorSettingArgs.security);
                }
                if (!string.IsNullOrEmpty(chartGroupName))
                {
                    // Replaces any earlier set stored for the same page.
                    IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic[chartGroupName] = indicatorIdHashSet;
                }
            }

            // Runs after binding, so the lists and title match the final selection.
            LoadIndicatorParamAndStyle();
        }

        /// <summary>
        /// Selects and scrolls to the tree item for a view model. It is deferred at Render priority
        /// so that item containers for newly added items may exist by then. ContainerFromIndex
        /// returns null for a container not yet generated, in which case nothing happens.
        /// </summary>
        private void BringCurrentIndicatorParamToView(LeftTreeViewItemViewModel currentViewModel)
        {
            if (currentViewModel == null)
            {
                return;
            }

            this.Dispatcher.InvokeAsync(() =>
            {
                // Example: a sub-pane indicator that is third in its group gives groupIndex 1 and
                // index 2. The group container is looked up first, then the child container inside
                // it.
                var groupIndex = currentViewModel.IsMainIndicator ? 0 : 1;
                var index = _treeViewCollections[groupIndex].ChildItems.IndexOf(currentViewModel);
                if (index > -1)
                {
                    var rootContainer = this.leftTreeView.ItemContainerGenerator.ContainerFromIndex(groupIndex) as TreeViewItem;
                    if (rootContainer != null)
                    {
                        var container = rootContainer.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;
                        if (container != null)
                        {
                            container.BringIntoView();
                            container.IsSelected = true;
                        }
                    }
                }
            },
            System.Windows.Threading.DispatcherPriority.Render);
        }

        #region 关闭页面
        /// <summary>
        /// Closes the host window once the unsaved-changes prompt allows it. Clearing the selection
        /// first makes pending async paths that re-check _currentSelectedVM stop early.
        /// </summary>
        public async Task CloseDialogAsync()
        {
            bool isSure = await this.ShowCustomConfirmWindowAsync();
            if (isSure)
            {
                _currentSelectedVM = null;
                if (this.Parent is WeldalioWindow window)
                {
                    window.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when the caller may leave the current indicator. There is no prompt unless
        /// something is selected and modified. Ok saves and proceeds only if the save succeeded.
        /// Cancel discards the changes and proceeds. Any other dialog result returns false, so the
        /// caller stays.
        /// </summary>
        private async Task<bool> ShowCustomConfirmWindowAsync()
        {
            bool isNeedCloseWindow = true;
            if (this._currentSelectedVM != null && this._currentSettingHasModified)
            {
                StandardDialogResult result = DialogWindowShow.Show($"\"{this._currentSelectedVM.NodeName}\" 指标参数已修改，是否保存修改内容？",
                    "指标参数已修改",
                    "保存",
                    "取消");
                if (result == StandardDialogResult.Ok) //保存设置，并重绘指标
                {
                    // The save is a full one (not draft, persisted) under the current period's id
                    // string, with no tip shown.
                    isNeedCloseWindow = await this.SaveCurrentParameterConfigAsync(false, false, _indicatorSettingArgs.period.Id().ToString(), true);
                }
                else //不保存设置，只关闭窗体
                {
                    isNeedCloseWindow = result == StandardDialogResult.Cancel;
                    if (isNeedCloseWindow)
                    {
                        // Discarding removes the indicator's stored parameters from the manager,
                        // reloads the lists and replots as non-draft. The flag is still set, so
                        // that replot's save writes the reloaded values into the model without
                        // persisting them. It then clears _currentSettingHasModified.
                        await IndicatorParameterManager.Instance.RemoveIndicatorParameterAsync(this._currentSelectedVM.IndicatorId);
                        this.LoadIndicatorParamAndStyle();
                        await ReplotIndicatorAsync(false, false);
                        this._currentSelectedVM.RestoreEnabled = false;
                        this._currentSelectedVM.SourceCodeHasChanged = false;
                    }
                }
            }

            return isNeedCloseWindow;
        }
        #endregion

        #region 编辑公式
        private async void editorSourceCodeBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._currentSelectedVM == null)
            {
                return;
            }

            bool isSure = await this.ShowCustomConfirmWindowAsync();
            // The selection is checked again because it may have been cleared while the prompt and
            // any save were awaited.
            if (!isSure || this._currentSelectedVM == null)
            {
                return;
            }
            // Resets the flag before handing over to the formula editor, so that later prompts do
            // not ask about changes already saved or discarded.
            this._currentSettingHasModified = false;
            this._openIndicatorManagerHandler?.Invoke(this._currentSelectedVM.NodeName, this._currentSelectedVM.IsMainIndicator, IndicatorConfig.IsSystemIndicator(this._currentSelectedVM.IndicatorTypeVM), this._currentSelectedVM.IndicatorId);
        }
        #endregion

        #region 参数恢复默认
        /// <summary>
        /// Restores the selected indicator's defaults. Failures are logged and otherwise ignored.
        /// </summary>
        private async void restoreDefaultBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._currentSelectedVM == null)
            {
                return;
            }

            try
            {
                string indicatorId = this._currentSelectedVM.IndicatorId;
                IndicatorModel indModel = IndicatorConfig.GetIndicatorModelById(indicatorId);
                if (indModel == null)
                {
                    return;
                }

                await RestoreIndicatorToDefault(indicatorId, indModel);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "IndicatorSettingControl.restoreDefaultBtn_PreviewMouseDown failed: ");
            }
        }

        /// <summary>
        /// Brings an indicator back to its original definition. The original model is requested and
        /// the cached model and stored parameters are removed. The original is put back in the
        /// cache and loaded for "ALL", then the panel reloads and replots. The tree is rebuilt when
        /// the pane placement changed.
        /// </summary>
        private async Task RestoreIndicatorToDefault(string indicatorId, IndicatorModel currentModel)
        {
            //由于异步原因，回来发现当前选择的已经切换了，因此验证一下
            if (this._currentSelectedVM == null || indicatorId != this._currentSelectedVM.IndicatorId)
            {
                return;
            }

            // The original model is requested by id, type and the current model's Version.
            IndicatorModel originalIndicatorModel = await IndicatorRequestHelper.RequestSingleIndicatorAsync(indicatorId, this._currentSelectedVM.IndicatorTypeVM, currentModel.Version);
            if (this._currentSelectedVM == null || indicatorId != this._currentSelectedVM.IndicatorId)
            {
                return;
            }

            //PC业绩类指标不需要完成这一步，已经固定写死的
            bool isPcAchieveIndicator = IndicatorConfig.IsPcAchieveIndicator(indicatorId);
            // Without an original model, nothing is restored, except for PC achievement
            // indicators, which continue with the cache removal and reload below.
            if (originalIndicatorModel == null && !isPcAchieveIndicator)
            {
                return;
            }

            // Both the cached model and the stored per-period parameters are dropped before the
            // original is re-added, so no customised values survive the restore.
            IndicatorConfig.RemoveCacheIndicatorModel(currentModel);
            await IndicatorParameterManager.Instance.RemoveIndicatorParameterAsync(indicatorId);
            if (this._currentSelectedVM == null || indicatorId != this._currentSelectedVM.IndicatorId)
            {
                return;
            }

            if (!isPcAchieveIndicator && originalIndicatorModel != null)
            {
                IndicatorConfig.AddIndicatorToCache(originalIndicatorModel);
            }
            // Reloads the manager's cache for this id under the "ALL" key so the list loaders
            // below read the restored values.
            IndicatorParameterManager.Instance.LoadIndicatorModelToCache(indicatorId, "ALL");

            this.LoadIndicatorParamAndStyle();

            // Example: if the panel shows the indicator on the main pane but the original model
            // has IsMain false, a reload is needed. The replot then asks the chart to reload, and
            // the tree is rebuilt with the restore flag set.
            bool isNeedReload = originalIndicatorModel != null
                && (this._currentSelectedVM.IsMainIndicator != originalIndicatorModel.IsMain || originalIndicatorModel.AttachedType != this._currentSelectedVM.AttachedType); //是否需要该改变指标主副图的重新加载一次
            await ReplotIndicatorAsync(false, isNeedReload); //重绘指标
            if (this._currentSelectedVM == null || indicatorId != this._currentSelectedVM.IndicatorId)
            {
                return;
            }

            this._currentSelectedVM.RestoreEnabled = false;
            this._currentSelectedVM.SourceCodeHasChanged = false;
            // After a restore there is nothing to apply to other periods until the next edit.
            this.applyToAllPeriodBtn.IsEnabled = false;

            if (isNeedReload)
            {
                // Passing true also rewrites the page's indicator id set when the period is
                // over-day.
                await this.LoadLeftTreeViewDataSource(indicatorId, true); //左边指标库重新加载
            }
        }
        #endregion

        #region 保存
        private async void saveBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._indicatorSettingArgs != null)
            {
                // The save button performs a full save for the current period and shows the result
                // tip.
                await this.SaveCurrentParameterConfigAsync(true, false, this._indicatorSettingArgs.period.Id().ToString(), true);
            }
        }

        /// <summary>
        /// Reads the parameter rows back into models and three lists, all kept in the same order.
        /// The first row with HasError stops the read and returns false, showing an
        /// invalid-parameter tip when isShowTip is set. Rows already read stay in the lists.
        /// </summary>
        private bool GetCurrentIndicatorParamModels(bool isShowTip, out List<double> paramValList, out List<IndicatorParamModel> indicatorParamModels, out List<string> paramNameList, out List<KeyValuePair<double, double>> paramMinMaxList)
        {
            paramValList = new List<double>();
            paramNameList = new List<string>();
            paramMinMaxList = new List<KeyValuePair<double, double>>();
            indicatorParamModels = new List<IndicatorParamModel>();
            try
            {
                var models = this.paramListBox.ItemsSource as ObservableCollection<PropertySettingViewModel>;
                if (models != null && models.Count > 0)
                {
                    foreach (var viewModel in models)
                    {
                        if (!string.IsNullOrEmpty(viewModel.ParamName))
                        {
                            if (viewModel.HasError)
                            {
                                if (isShowTip)
                                {
                                    TippBox.Show("", "参数非法", this, System.Windows.Controls.Primitives.PlacementMode.Center, 1);
                                }
                                return false;
                            }
                            // Example: a row named N with value 12, min 1 and max 100 gives
                            // Default 12, Low 1, High 100. That adds 12 to the values, N to the
                            // names and the pair (1, 100) to the ranges.
                            IndicatorParamModel indParam = new IndicatorParamModel()
                            {
                                ParamName = viewModel.ParamName,
                                Default = ((object)viewModel.Val).ValueAsDouble(),
                                Low = ((object)viewModel.MinVal).ValueAsDouble(),
                                High = ((object)viewModel.MaxVal).ValueAsDouble()
                            };

                            indicatorParamModels.Add(indParam);

                            paramValList.Add(indParam.Default);
                            paramNameList.Add(indParam.ParamName);
                            paramMinMaxList.Add(new KeyValuePair<double, double>(indParam.Low, indParam.High));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "IndicatorSettingControl.GetCurrentIndicatorParamModels failed: ");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the line style rows back into models. An invalid row stops the read with false. On
        /// an exception the list is reset to empty.
        /// </summary>
        private bool GetCurrentIndicatorLineInfoModels(bool isShowTip, out List<IndicatorLineInfoModel> indicatorLineInfoModels)
        {
            indicatorLineInfoModels = new List<IndicatorLineInfoModel>();
            try
            {
                var models = this.lineStyleListBox.ItemsSource as ObservableCollection<LineStyleViewModel>;
                if (models != null && models.Count > 0)
                {
                    foreach (var viewModel in models)
                    {
                        if (!string.IsNullOrEmpty(viewModel.LineName))
                        {
                            if (viewModel.HasError)
                            {
                                if (isShowTip)
                                {
                                    TippBox.Show("", "参数非法", this, System.Windows.Controls.Primitives.PlacementMode.Center, 1);
                                }
                                return false;
                            }
                            // Thickness text becomes an integer, the checkbox becomes 1 or 0, and
                            // ColorStr is stored as the color key. ColorStr may be either a brush
                            // key or a color string; see the color handlers.
                            IndicatorLineInfoModel indLine = new IndicatorLineInfoModel
                            {
                                LineName = viewModel.LineName,
                                LineThick = ((object)viewModel.LineThick).ValueAsInt32(),
                                IsSelected = Convert.ToInt32(viewModel.IsSelected),
                                ColorKey = viewModel.ColorStr,
                                Opacity = viewModel.Opacity
                            };
                            indicatorLineInfoModels.Add(indLine);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "IndicatorSettingControl.GetCurrentIndicatorLineInfoModels failed: ");
                indicatorLineInfoModels = new List<IndicatorLineInfoModel>();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 保存当前指标的参数和描述
        /// </summary>
        /// <param name="isShowTip">是否需要TIPPBOX提示</param>
        /// <param name="isSaveToDraftModel">true: 保存的指标参数设置不与本地文件交互;false:保存的指标参数设置与本地化交互</param>
        /// <returns></returns>
        private async Task<bool> SaveCurrentParameterConfigAsync(bool isShowTip, bool isSaveToDraftModel, string periodStr, bool isModified)
        {
            // No selection counts as success, so callers such as the close prompt are not blocked.
            if (this._currentSelectedVM == null || string.IsNullOrEmpty(this._currentSelectedVM.IndicatorId))
            {
                return true;
            }

            // The selection is captured, so every later step works on the indicator that was
            // current when the save began, even if the user switches meanwhile.
            var tempCurrentSelectedVM = _currentSelectedVM;
            //指标的参数或者公式没有修改过时直接返回
            if (!this._currentSettingHasModified)
            {
                // With no changes the success tip is still shown, so the save button always gives
                // feedback.
                if (isShowTip)
                {
                    TippBox.Show("", "保存指标参数成功", this, System.Windows.Controls.Primitives.PlacementMode.Center, 1);
                }

                return true;
            }

            IndicatorModel originalIndicatorModel = IndicatorConfig.GetIndicatorModelById(tempCurrentSelectedVM.IndicatorId);
            if (originalIndicatorModel == null)
            {
                return true;
            }

            // Parameters are validated and applied before line styles are read. If parameters pass
            // but a line row fails, the parameter values already pushed to the manager stay
            // applied and false is returned.
            var result = this.GetCurrentIndicatorParamModels(isShowTip, out var paramValList, out List<IndicatorParamModel> indicatorParamModels, out List<string> paramNameList, out List<KeyValuePair<double, double>> paramMinMaxList);
            if (!result)
            {
                return false;
            }
            if (indicatorParamModels != null && indicatorParamModels.Count > 0)
            {
                // A draft save updates only the manager. A full save also merges the new values
                // into the model's Params text under periodStr, keeping entries stored for other
                // periods.
                if (!isSaveToDraftModel)
                {
                    string paramStr = IndicatorConfig.GetParamPeriodStr(periodStr, JsonParser.Instanse.Serialize(indicatorParamModels), originalIndicatorModel.Params);
                    originalIndicatorModel.Params = paramStr;
                }

                IndicatorParameterManager.Instance.SetParamValList(originalIndicatorModel.IndicatorId, periodStr, paramValList, paramNameList, paramMinMaxList, indicatorParamModels);
            }

            result = this.GetCurrentIndicatorLineInfoModels(isShowTip, out var indicatorLineInfoModels);
            if (!result)
            {
                return false;
            }

            if (indicatorLineInfoModels != null && indicatorLineInfoModels.Count > 0)
            {
                if (!isSaveToDraftModel)
                {
                    // Line styles are merged into the model's LineStyles text per period in the
                    // same way.
                    string paramStr = IndicatorConfig.GetLineStylePeriodStr(periodStr, JsonParser.Instanse.Serialize(indicatorLineInfoModels), originalIndicatorModel.LineStyles);
                    originalIndicatorModel.LineStyles = paramStr;
                }

                IndicatorParameterManager.Instance.SetLineInfoList(originalIndicatorModel.IndicatorId, indicatorLineInfoModels, periodStr);
            }

            // Persistence happens only for a full save with isModified set. Replots of discarded
            // or restored values pass false here, so they change the in-memory model but write
            // nothing out.
            if (isModified && !isSaveToDraftModel)
            {
                // Local indicators (IsCloudSync 0) are written to their custom file, and clients
                // are told to refresh this indicator. Cloud indicators are saved through the
                // manager's cloud parameter save instead.
                if (originalIndicatorModel.IsCloudSync.Equals(0))
                {
                    await IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(originalIndicatorModel);
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokeIndicatorParameterForceUpdateEvent(originalIndicatorModel.IndicatorId); //通知客户端更新下当前指标
                }
                else
                {
                    await IndicatorParameterManager.Instance.SaveCloudParamAsync(originalIndicatorModel.IndicatorId);
                }
            }

            if (!isSaveToDraftModel)
            {
                //如果在保存过程中用户切换到其他指标了，就不用修改该指标的修改状态了
                if (this._currentSelectedVM != null && tempCurrentSelectedVM.IndicatorId.Equals(this._currentSelectedVM.IndicatorId))
                {
                    this._currentSettingHasModified = false;
                }

                // Cleared on the captured view model even when the selection has moved on.
                tempCurrentSelectedVM.SourceCodeHasChanged = false;
            }

            if (isShowTip)
            {
                TippBox.Show("", "保存指标参数成功", this, System.Windows.Controls.Primitives.PlacementMode.Center, 1);
            }

            return true;
        }
        #endregion

        #region 左侧线属性设置和参数修改
        /// <summary>
        /// Called from every edit handler without awaiting. It marks the panel modified, enables
        /// restore and apply-to-all, and redraws the chart from a draft save. The draft keeps
        /// _currentSettingHasModified set, so a later prompt or the save button still persists the
        /// edit.
        /// </summary>
        private async Task UpdateModifiedStatusAsync()
        {
            if (this._currentSelectedVM != null)
            {
                this._currentSettingHasModified = true;
                this._currentSelectedVM.RestoreEnabled = true;
                this._currentSelectedVM.SourceCodeHasChanged = true;
                this.applyToAllPeriodBtn.IsEnabled = true;

                await ReplotIndicatorAsync(true, false);
            }
        }

        /// <summary>
        /// Rebuilds the chart settings from the current selection and the original arguments, then
        /// saves and invokes the replot callback. _currentSelectedVM must not be null, because the
        /// first line dereferences it.
        /// </summary>
        private async Task ReplotIndicatorAsync(bool isSaveToDraft, bool isNeedReload)
        {
            var obj = new IndicatorSettingArgs(this._currentSelectedVM.IndicatorKey, this._currentSelectedVM.NodeName, this._indicatorSettingArgs.security,
                    this._indicatorSettingArgs.period, (int)this._indicatorSettingArgs.ParamMax, this._indicatorSettingArgs.ChartGroupInterface, isNeedReload, string.Empty, this._indicatorSettingArgs.PackId);

            // isSaveToDraft is passed both as the draft flag and as isModified. A draft replot
            // (true, true) updates only the manager. A non-draft replot (false, false) updates the
            // model text but does not persist it or show a tip.
            await this.SaveCurrentParameterConfigAsync(false, isSaveToDraft, this._indicatorSettingArgs.period.Id().ToString(), isSaveToDraft);

            // The arguments were built before the save, but they carry only identity, period and
            // reload data, not the edited values.
            this._replotIndicatorHandler?.Invoke(obj);
        }

        #region event handle
        /// <summary>
        /// Applies an opacity change from the color button to the line row. It does nothing when
        /// the opacity is unchanged or the button has no brush key.
        /// </summary>
        private void ColorAndOpacityButton_OpacityChangedEvent(ColorAndOpacityButton arg1, double arg2)
        {
            LineStyleViewModel viewModel = arg1.DataContext as LineStyleViewModel;
            if (viewModel != null && viewModel.Opacity != arg2 && arg1.BrushKey != null)
            {
                viewModel.Opacity = arg2;
                // Keys starting with "Brush." name theme brushes and are combined with the opacity
                // directly. Any other key is first mapped back from the button's selected brush
                // color. ColorStr then holds a color string in WPF's #AARRGGBB form.
                if (arg1.BrushKey.StartsWith("Brush."))
                {
                    viewModel.ColorStr = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(arg1.BrushKey, arg2).Color.ToString();
                }
                else
                {
                    string brushKey = Weldalio.UI.Theme.SolidColorBrushes.GetTempBrushKeyFromColorStr(arg1.SelectedBrush.ToString());
                    string colorStr = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(brushKey, arg2).Color.ToString();
                    viewModel.ColorStr = colorStr;
                }

                this.UpdateModifiedStatusAsync();
            }
        }

        /// <summary>
        /// Applies a new brush key to the line row when it differs from the stored ColorStr.
        /// </summary>
        private void ColorAndOpacityButton_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string arg2)
        {
            LineStyleViewModel viewModel = arg1.DataContext as LineStyleViewModel;
            if (viewModel != null && viewModel.ColorStr != arg2)
            {
                // With partial opacity, the opacity is baked into a color string. At full opacity
                // the plain brush key is stored, so ColorStr can hold either form.
                if (viewModel.Opacity != 1)
                {
                    var colorStr = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(arg1.BrushKey, viewModel.Opacity);
                    viewModel.ColorStr = colorStr.Color.ToString();
                }
                else
                {
                    viewModel.ColorStr = arg1.BrushKey;
                }

                this.UpdateModifiedStatusAsync();
            }
        }

        /// <summary>
        /// ColorAndOpacityButton列表左键，需更新ColorAndOpacityButton的信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorAndOpacityButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ColorAndOpacityButton colorAndOpacityBtn = sender as ColorAndOpacityButton;
            if (colorAndOpacityBtn is ColorAndOpacityButton)
            {
                LineStyleViewModel viewModel = colorAndOpacityBtn.DataContext as LineStyleViewModel;
                if (viewModel != null)
                {
                    colorAndOpacityBtn.BrushKey = viewModel.ColorStr;
                    colorAndOpacityBtn.BrushOpacity = viewModel.Opacity;
                }
            }
        }
        #endregion

        #region  线风格和参数设置
        /// <summary>
        /// Toggling a line's visibility checkbox counts as an edit and triggers a draft replot.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateModifiedStatusAsync();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateModifiedStatusAsync();
        }

        /// <summary>
        /// Switches the panel to the indicator chosen in the tree, after the unsaved-changes prompt
        /// allows it.
        /// </summary>
        private async void leftTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vs = (sender as TreeView).SelectedItem;
            var vm = vs as LeftTreeViewItemViewModel;
            if (vm != null)
            {
                // Items are compared by NodeName. This also catches the programmatic reselect from
                // BringCurrentIndicatorParamToView, so that no prompt appears.
                if (this._currentSelectedVM != null && this._currentSelectedVM.NodeName == vm.NodeName)
                {
                    return;
                }

                // Group headers cannot be edited, so selecting one leaves the panel unchanged.
                if (vm.IsGroup)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            bool isSure = await this.ShowCustomConfirmWindowAsync();
            if (!isSure)
            {
                // If the user chose to stay, the tree selection is moved back to the indicator
                // still shown on the right.
                BringCurrentIndicatorParamToView(this._currentSelectedVM);
            }
            else
            {
                if (vm != null)
                {
                    // Fills in a missing description for a cloud indicator before it is shown, as
                    // the tree load does for the initial selection.
                    if (vm.IsCloudSync.Equals(1) && string.IsNullOrEmpty(vm.Description))
                    {
                        await IndicatorConfig.UpdateCloudIndicatorCacheAsync(new List<IndicatorModel>() { new IndicatorModel() { IndicatorId = vm.IndicatorId, IndicatorType = vm.IndicatorTypeVM } });
                        IndicatorModel indTemp = IndicatorConfig.GetIndicatorModelById(vm.IndicatorId);
                        if (indTemp != null)
                        {
                            vm.Description = indTemp.Description;
                        }
                    }
                }

                // The flag is reset before switching, so the new indicator starts unmodified.
                this._currentSettingHasModified = false;
                this._currentSelectedVM = vm;
                this.LoadIndicatorParamAndStyle();
                BindDataContext();
                this.rightContainerScroll.ScrollToTop();
            }
        }

        /// <summary>
        /// Validates a parameter value on every keystroke and then marks the panel modified.
        /// </summary>
        private void paramValInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            FrameworkElement textbox = sender as FrameworkElement;
            if (textbox != null)
            {
                PropertySettingViewModel viewModel = textbox.DataContext as PropertySettingViewModel;
                if (viewModel != null)
                {
                    if (string.IsNullOrEmpty(viewModel.Val))
                    {
                        viewModel.HasError = true;
                    }
                    else
                    {
                        // The bounds are inclusive. Example: with min 1 and max 100, "100" is
                        // valid, while "101" and "0" set HasError, and an empty text is always an
                        // error.
                        if ((viewModel.Val).ValueAsDouble() > (viewModel.MaxVal).ValueAsDouble() ||
                            (viewModel.Val).ValueAsDouble() < (viewModel.MinVal).ValueAsDouble())
                        {
                            viewModel.HasError = true;
                        }
                        else
                        {
                            viewModel.HasError = false;
                        }
                    }

                    UpdateModifiedStatusAsync();
                }
            }
        }

        /// <summary>
        /// Forces the modified flag so the save does not return early. It then saves the current
        /// values under "ALL" as a full save and disables the button on success.
        /// </summary>
        private async void applyToAllPeriodBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this._currentSettingHasModified = true;
            bool isSuccess = await this.SaveCurrentParameterConfigAsync(false, false, "ALL", true);
            if (isSuccess)
            {
                this.applyToAllPeriodBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Validates a line width on every keystroke: it must be above 0 and at most 9. For example
        /// "9" is valid, and "0" or "10" set HasError.
        /// </summary>
        private void lineWidthInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            FrameworkElement textbox = sender as FrameworkElement;
            if (textbox != null)
            {
                LineStyleViewModel viewModel = textbox.DataContext as LineStyleViewModel;
                if (viewModel != null)
                {
                    if (string.IsNullOrEmpty(viewModel.LineThick))
                    {
                        viewModel.HasError = true;
                    }
                    else
                    {
                        if ((viewModel.LineThick).ValueAsDouble() > 9 ||
                            (viewModel.LineThick).ValueAsDouble() <= 0)
                        {
                            viewModel.HasError = true;
                        }
                        else
                        {
                            viewModel.HasError = false;
                        }
                    }

                    UpdateModifiedStatusAsync();
                }
            }
        }

        /// <summary>
        /// When a width box loses focus while empty, the stored width for that line is restored.
        /// Lines without a name, or with text present, are left alone.
        /// </summary>
        private void lineWidthInput_LostFocus(object sender, RoutedEventArgs e)
        {
            FrameworkElement textbox = sender as FrameworkElement;
            if (textbox != null)
            {
                LineStyleViewModel viewModel = textbox.DataContext as LineStyleViewModel;
                if (viewModel != null)
                {
                    if (!string.IsNullOrEmpty(viewModel.LineThick) || string.IsNullOrEmpty(viewModel.LineName))
                    {
                        return;
                    }

                    // The manager's cache for the current period is reloaded before reading, and
                    // the line is matched by LineName.
                    IndicatorParameterManager.Instance.LoadIndicatorModelToCache(this._currentSelectedVM.IndicatorId, this._indicatorSettingArgs.period.Id().ToString());
                    var lineInfoList = IndicatorParameterManager.Instance.GetIndicatorLineInfoModels(this._currentSelectedVM.IndicatorId, this._indicatorSettingArgs.period);
                    if (lineInfoList != null)
                    {
                        foreach (var lineModel in lineInfoList)
                        {
                            if (lineModel.LineName == viewModel.LineName)
                            {
                                viewModel.LineThick = lineModel.LineThick.ToString();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When a parameter box loses focus while empty, the stored default for that parameter name
        /// is put back, in the same way as for line widths.
        /// </summary>
        private void paramValInput_LostFocus(object sender, RoutedEventArgs e)
        {
            FrameworkElement textbox = sender as FrameworkElement;
            if (textbox != null)
            {
                PropertySettingViewModel viewModel = textbox.DataContext as PropertySettingViewModel;
                if (viewModel != null)
                {
                    if (!string.IsNullOrEmpty(viewModel.Val) || string.IsNullOrEmpty(viewModel.ParamName))
                    {
                        return;
                    }

                    IndicatorParameterManager.Instance.LoadIndicatorModelToCache(this._currentSelectedVM.IndicatorId, this._indicatorSettingArgs.period.Id().ToString());
                    var paramList = IndicatorParameterManager.Instance.GetIndicatorParamModels(this._currentSelectedVM.IndicatorId, this._indicatorSettingArgs.period);
                    if (paramList != null)
                    {
                        foreach (var paramModel in paramList)
                        {
                            if (viewModel.ParamName == paramModel.ParamName)
                            {
                                viewModel.Val = paramModel.Default.ToString();
                                return;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region 重要方法
        /// <summary>
        /// Set by edits and apply-to-all. Cleared by a full save on the same indicator, by a
        /// discard, by switching indicators and by opening the formula editor.
        /// </summary>
        private bool _currentSettingHasModified; //当前是否修改过参数
        private Action<string, bool, bool, string> _openIndicatorManagerHandler;
        private Action<IndicatorSettingArgs> _replotIndicatorHandler;
        /// <summary>
        /// Null means no indicator is shown. Async paths compare its IndicatorId with a captured id
        /// to detect that the user switched indicators.
        /// </summary>
        private LeftTreeViewItemViewModel _currentSelectedVM;
        /// <summary>
        /// Held for the panel's lifetime and read for the period, security, chart interface and
        /// PackId.
        /// </summary>
        private IndicatorSettingArgs _indicatorSettingArgs;

        /// <summary>
        /// Detaches the console restore handler, so that this control no longer receives restore
        /// events or stays referenced by the event source.
        /// </summary>
        public void Dispose()
        {
            Jalsavan.Sdk.AppService.ConsoleEvent.RestoreIndicatorPanelHandler -= ConsoleEvents_RestoreIndicatorPanelHandler;
        }
        #endregion
    }
}
