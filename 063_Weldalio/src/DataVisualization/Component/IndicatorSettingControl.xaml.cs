/*
 * A WPF user control that edits the numeric parameters and line styles of chart indicators for one
 * chart period. When the period is neither trend nor tick, the constructor builds a two-root tree
 * (main chart, then sub chart) from the visible toggle buttons of the chart group. For trend and
 * tick it loads only the indicator named in the arguments and hides the tree and the editor
 * button. The selected item in _currentSelectedVM is the shared state: loading fills two list
 * boxes from IndicatorParameterManager, and every edit sets _currentSettingHasModified and replots
 * through a draft save. A real save serializes the lists into the indicator model and writes a
 * custom file. Switching items, opening the source editor and closing the dialog all go through
 * ShowCustomConfirmWindow, which saves or discards pending edits before anything else happens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.BusinessModule;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 指标参数设置
    /// </summary>
    public partial class IndicatorSettingControl : UserControl
    {
        /// <summary>
        /// Assigned by the constructor before any loading call and read throughout for period,
        /// security, chart group and pack name.
        /// </summary>
        private IndicatorSettingArgs? _indicatorSettingArgs;

        /// <summary>
        /// Bound to leftTreeView. After LoadLeftTreeViewDataSource it holds exactly two roots, main
        /// at index 0 and sub chart at index 1, and BringCurrentIndicatorParamToView relies on that
        /// order. It stays empty in the single-indicator mode for trend and tick.
        /// </summary>
        private ObservableCollection<LeftTreeViewItemViewModel> _treeViewCollections = new ObservableCollection<LeftTreeViewItemViewModel>();
    
        /// <summary>
        /// The indicator whose parameters and line styles are shown on the right. It is null when
        /// no visible indicator was found, when the model lookup failed, or after CloseDialog.
        /// </summary>
        private LeftTreeViewItemViewModel? _currentSelectedVM;

        /// <summary>
        /// Set by UpdateModifiedStatus on any edit. It is cleared by a non-draft save and when the
        /// selection switches. ShowCustomConfirmWindow prompts only while it is true, and
        /// SaveCurrentParameterConfig returns early without writing anything while it is false.
        /// </summary>
        private bool _currentSettingHasModified; //参数是否修改过，需要保存到内存中

        /// <summary>
        /// Called with the node name, the is-main flag and the system-group flag of the current
        /// item when the source editor button is pressed.
        /// </summary>
        private Action<string, bool, bool>? _openIndicatorManagerHandler;
        /// <summary>
        /// Receives a newly built IndicatorSettingArgs every time ReplotIndicator runs. It may be
        /// null, in which case nothing is redrawn.
        /// </summary>
        private Action<IndicatorSettingArgs>? _replotIndicatorHandler;

        /// <summary>
        /// The arguments must be non-null because indicatorSettingArg.period is read directly;
        /// either handler may be null.
        /// </summary>
        public IndicatorSettingControl(IndicatorSettingArgs indicatorSettingArg,Action<string, bool, bool>? openIndicatorManagerHandler, Action<IndicatorSettingArgs>? replotIndicatorHandler)
        {
            // 添加语言资源字典  
            var languageDictionaryUri = new Uri("pack://Application:,,,/Weldalio.DataVisualization.Component;component/IndicatorManager/MyLanguage/Resource/MyLanguageResourceDictionary.xaml");
            // The dictionary is merged into the application only once, however many times this
            // control is constructed, because of the Source comparison.
            if (!Application.Current.Resources.MergedDictionaries.Any(d => d.Source == languageDictionaryUri))
            {
                Application.Current.Resources.MergedDictionaries.Add(
                    new System.Windows.ResourceDictionary
                    {
                        Source = languageDictionaryUri
                    });
            }
            // Assigned before the loading calls below, which all read it.
            _indicatorSettingArgs = indicatorSettingArg;
            InitializeComponent();
            // For trend and tick only the passed indicator is shown. Hiding the tree and editor
            // button keeps the user on that single item.
            if (indicatorSettingArg.period!=Periods.trend && indicatorSettingArg.period!=Periods.tick) //分时和TICK不允许修改，所以这里不需要锁定其他的条件
            {
                // Passing false means this is not a restore reload, so
                // PageNameToCandleIndicatorsDic is left untouched.
                LoadLeftTreeViewDataSource(indicatorSettingArg.PackName, false); 
            }
            else
            {
                // With no tree, _currentSelectedVM comes straight from the pack name in the
                // arguments.
                LoadCurrentViewModel();
                editorSourceCodeBtn.Visibility = Visibility.Hidden;
                leftTreeView.Visibility = Visibility.Hidden;
            }
            
            // Runs after either branch so that _currentSelectedVM is already decided when the
            // lists are filled.
            LoadIndicatorParamAndStyle();
            // Adding the style with the ScrollViewer type as its key makes it the implicit style
            // for every ScrollViewer inside this control. If the resource is not a Style, a null
            // value is added.
            Style style= Application.Current.Resources["DiyScrollViewer"] as Style;
            Resources.Add(typeof(ScrollViewer), style);
            _openIndicatorManagerHandler = openIndicatorManagerHandler;
            _replotIndicatorHandler = replotIndicatorHandler;
            // The collection was filled before this assignment. Later Clear and Add calls still
            // reach the tree because it is the same ObservableCollection instance.
            leftTreeView.ItemsSource = _treeViewCollections;
        }

        /// <summary>
        /// The right-hand panel binds to the selected item, so this must be called again each time
        /// _currentSelectedVM is replaced.
        /// </summary>
        private void BindDataContext()
        {
            rightContainer.DataContext = _currentSelectedVM;
        }

        /// <summary>
        /// 加载当前参数和Line样式
        /// </summary>
        private void LoadIndicatorParamAndStyle()
        {
            // The two lists must be loaded before the buttons and the title are updated, because
            // all of them read the same _currentSelectedVM. The title is only set if the control
            // is already parented by a WeldalioWindow.
            LoadCurrentIndicatorParameter();
            LoadCurrentLineStyle();
            UpdateBtnAvailableStatus();
            if (_currentSelectedVM != null)
            {
                (this.Parent as WeldalioWindow)?.SetTitleContent(_currentSelectedVM.NodeName + " (" + _indicatorSettingArgs.period.name + ") 指标设置");
            }
        }

        /// <summary>
        /// 更新按钮是否可用
        /// </summary>
        private void UpdateBtnAvailableStatus()
        {
            // With no selection, both buttons keep their previous enabled state.
            if (_currentSelectedVM == null)
            {
                return;
            }
            // Apply-to-all-periods is disabled when the indicator already supports all periods.
            // Source editing is disabled for sealed system indicators.
            var isSupportAllPeriod = IndicatorParameterManager.Instance.IsSupportAllPeriod(_currentSelectedVM.NodeName); //到所有周期
            applyToAllPeriodBtn.IsEnabled = !isSupportAllPeriod;
            editorSourceCodeBtn.IsEnabled = !IndicatorConfig.Instance.SystemSealedIndicators.Contains(_currentSelectedVM.IndicatorKey);
        }

        /// <summary>
        /// 加载当前参数
        /// </summary>
        private void LoadCurrentIndicatorParameter()
        {
            // A fresh collection is always assigned, even with no selection, so that a previous
            // indicator's parameters never stay visible.
            var indicatorParameterViewModelList = new ObservableCollection<PropertySettingViewModel>();
            if (_currentSelectedVM == null)
            {
                paramListBox.ItemsSource = indicatorParameterViewModelList;
                return;
            }
            // The values come from the manager for this period, not from the list box, so any
            // unsaved draft in the UI is replaced.
            List<IndicatorParamModel>? indicatorParamModels = IndicatorParameterManager.Instance.GetIndicatorParamModels(_currentSelectedVM.NodeName, _indicatorSettingArgs.period);
            if (indicatorParamModels != null)
            {
                foreach (var indicatorParamModel in indicatorParamModels)
                {
                    // The constructor takes name, default, high and low in that order. For
                    // example, a parameter N with default 12, low 1 and high 100 becomes ("N",
                    // "12", "100", "1").
                    PropertySettingViewModel indicatorParameterViewModel = new PropertySettingViewModel(indicatorParamModel.ParamName,
                        indicatorParamModel.Default.ToString(), indicatorParamModel.High.ToString(), indicatorParamModel.Low.ToString());
                    // Entries with an empty name are dropped, so they are neither shown nor saved.
                    if (!string.IsNullOrEmpty(indicatorParameterViewModel.ParamName))
                    {
                        indicatorParameterViewModelList.Add(indicatorParameterViewModel);
                    }
                }
            }
           
            // Hidden rather than Collapsed, so the panel keeps its layout space. Indicators marked
            // not modifiable hide the panel even when they have parameters.
            if (indicatorParameterViewModelList.Count > 0 && _currentSelectedVM.IsCanModify)
            {
                ParamContainer.Visibility = Visibility.Visible;
            }
            else
            {
                ParamContainer.Visibility = Visibility.Hidden;
            }

            paramListBox.ItemsSource = indicatorParameterViewModelList;
        }


        /// <summary>
        /// 加载当前线形样式
        /// </summary>
        private void LoadCurrentLineStyle()
        {
            // Same pattern as the parameter list: a fresh collection is assigned, filled from the
            // manager for the current period, and unnamed lines are skipped.
            var lineStyleList = new ObservableCollection<LineStyleViewModel>();
            if (_currentSelectedVM== null)
            {
                lineStyleListBox.ItemsSource = lineStyleList;
                return;
            }
            List<IndicatorLineInfoModel>? indicatorLineInfoModels =
                IndicatorParameterManager.Instance.GetIndicatorLineInfoModels(_currentSelectedVM.NodeName, _indicatorSettingArgs.period);
            if (indicatorLineInfoModels != null)
            {
                foreach (var indicatorLineInfoModel in indicatorLineInfoModels)
                {
                    LineStyleViewModel lineStyle = new LineStyleViewModel(indicatorLineInfoModel.LineName,
                        indicatorLineInfoModel.LineThick.ToString(), indicatorLineInfoModel.ColorKey,
                        Convert.ToBoolean(indicatorLineInfoModel.IsSelected), indicatorLineInfoModel.Opacity);
                    if (!string.IsNullOrEmpty(lineStyle.LineName))
                    {
                        lineStyleList.Add(lineStyle);
                    }
                }
            }
            
            if (lineStyleList.Count > 0 && _currentSelectedVM.IsCanModify)
            {
                LineStyleContainer.Visibility = Visibility.Visible;
            }
            else
            {
                LineStyleContainer.Visibility = Visibility.Hidden;
            }

            // This runs after the IsCanModify check above, so for CandleCommodityPack the line
            // styles stay editable even when the indicator is marked not modifiable, as long as it
            // has at least one line.
            if (lineStyleList.Count > 0 && _currentSelectedVM.IndicatorKey == IndicatorKeys.CandleCommodityPack && LineStyleContainer.Visibility== Visibility.Hidden) //固定代码处理，终身期货主连放开设置
            {
                LineStyleContainer.Visibility = Visibility.Visible;
            }

            lineStyleListBox.ItemsSource = lineStyleList;
        }

        /// <summary>
        /// 单个显示，不带树
        /// </summary>
        private void LoadCurrentViewModel()
        {
            // Used only for trend and tick. If no model is found for the pack name,
            // _currentSelectedVM stays null and both lists end up empty.
            if (_indicatorSettingArgs == null)
            {
                return;
            }
            string indicatorName = _indicatorSettingArgs.PackName;
            IndicatorModel? indicatorModel = IndicatorConfig.GetIndicatorModel(indicatorName, false);
            if (indicatorModel != null)
            {
                // Here "system" means present in the system MyLanguage dictionary. The tree path
                // checks SystemAllPackNameSet instead.
                bool isSystemIndicator = IndicatorConfig.Instance.SystemMyLanguagePackNameToIndicatoModelDic.ContainsKey(indicatorName);
                _currentSelectedVM = new LeftTreeViewItemViewModel(indicatorName, indicatorModel.IsMain, isSystemIndicator,false)
                    {
                        IsDraft = false, IsAddedToChart = true
                    };
                if (indicatorModel != null)
                {
                    _currentSelectedVM.Category = indicatorModel.Category;
                    _currentSelectedVM.IsReadOnly = indicatorModel.IsReadonly;
                    _currentSelectedVM.Digit = indicatorModel.Digit;
                    _currentSelectedVM.SourceCode = indicatorModel.SourceCode;
                    _currentSelectedVM.IndicatorKey = indicatorModel.IndicatorKey;
                    _currentSelectedVM.Description = indicatorModel.Description;
                }

                // Restore is offered only when a user override exists for an indicator of the
                // system group.
                if (IndicatorConfig.Instance.UserMyLanguagePackNameToIndicatorModelDic.ContainsKey(_currentSelectedVM.NodeName) &&
                    _currentSelectedVM.IsSystemGroup)
                {
                    _currentSelectedVM.RestoreEnabled = true;
                }
            }
            // Called even when no model was found, which leaves the right panel with a null
            // context.
            BindDataContext();
        }

        /// <summary>
        /// 加载左边树的数据源
        /// </summary>
        private void LoadLeftTreeViewDataSource(string openedIndicatorName, bool isFromRestoreReload)
        {
            // Clearing the collection removes the tree selection; leftTreeView_SelectedItemChanged
            // then sees a null item and returns without prompting.
            _treeViewCollections.Clear();
            // Existing comment covers why it is reset; the fallback further down picks a new item.
            _currentSelectedVM = null; //代码如果没有进入到 foreach中，当前选择的会为空则出问题，需要重置一下
            IIndicatorManage chartGroupInterface = _indicatorSettingArgs.ChartGroupInterface;

            LeftTreeViewItemViewModel rootMainIndicator = new LeftTreeViewItemViewModel("主图", true,true, true)
                { CurrentIsExpanded = true, IsHideToggle = true };
            rootMainIndicator.SetHandler(null,null,null,null,null,null);
            _treeViewCollections.Add(rootMainIndicator);  
            // Collects the keys of all visible toggle buttons on both lists. It is written to
            // PageNameToCandleIndicatorsDic only on a restore reload for over-day periods.
            HashSet<string> indicatorKeyHashSet = new HashSet<string>();

            foreach (var toggleButton in chartGroupInterface.AllMainToggleBtnList)
            {
                string indicatorKey = toggleButton.Tag.ToString();
                if (toggleButton.Visibility != Visibility.Hidden && !string.IsNullOrEmpty(indicatorKey))
                {
                    var isSystemIndicator = IndicatorConfig.Instance.SystemAllPackNameSet.Contains(indicatorKey);
                    string? indicatorName;
                    // If the key has no mapping, indicatorName stays null and the item is still
                    // added to the tree.
                    IndicatorConfig.Instance.IndicatorKeyToPackName.TryGetValue(indicatorKey, out indicatorName);
                    LeftTreeViewItemViewModel leftTreeViewItemViewModelMain = new LeftTreeViewItemViewModel(indicatorName, true, isSystemIndicator, false)
                        {
                            IsDraft = false, IsAddedToChart = true
                        };
                    IndicatorModel? indicatorModel =IndicatorConfig.GetIndicatorModel(indicatorName, false);
                    if (indicatorModel != null)
                    {
                        leftTreeViewItemViewModelMain.Description = indicatorModel.Description;
                        // Main items get 1 when the model's attached type is FollowStock and 0
                        // otherwise. Sub-chart items always pass 2.
                        int attachedType = 0;
                        if (indicatorModel.AttachedType== EnumIndicatorAttachedType.FollowStock)
                        {
                            attachedType = 1;
                        }

                        leftTreeViewItemViewModelMain.InitOtherData(indicatorModel.Category, indicatorModel.IsReadonly, indicatorModel.Digit, indicatorModel.SourceCode,
                            indicatorModel.IndicatorKey, attachedType);
                        // Sealed system indicators appear in the tree but their parameter and line
                        // panels stay hidden, because IsCanModify is false.
                        if (IndicatorConfig.Instance.SystemSealedIndicators.Contains(indicatorModel.IndicatorKey))
                        {
                            leftTreeViewItemViewModelMain.IsCanModify = false;
                        }
                    }

                    // Matching by pack name picks the item to open. If a name occurs in both
                    // lists, the later one wins.
                    if (indicatorName == openedIndicatorName)
                    {
                        _currentSelectedVM = leftTreeViewItemViewModelMain;
                    }
                    rootMainIndicator.ChildItems.Add(leftTreeViewItemViewModelMain);
                    indicatorKeyHashSet.Add(indicatorKey);
                }
            }

            LeftTreeViewItemViewModel rootDeputyIndicator = new LeftTreeViewItemViewModel("副图", false,true, true)
                            { CurrentIsExpanded = true, IsHideToggle = true };
            _treeViewCollections.Add(rootDeputyIndicator); 
            foreach (var toggleButton in chartGroupInterface.AllDeputyToggleBtnList)
            {
                string indicatorKey = toggleButton.Tag.ToString();
                if (toggleButton.Visibility != Visibility.Hidden && !string.IsNullOrEmpty(indicatorKey))
                {
                    // The key is recorded before the filter below, so the CandleFutureQZXPack key
                    // still reaches the hash set even when its item is not listed.
                    indicatorKeyHashSet.Add(indicatorKey);
                    // CandleFutureQZXPack is shown only when the chart's security is a treasury
                    // future. All other keys pass through.
                    if (indicatorKey != IndicatorKeys.CandleFutureQZXPack || SecurityHelper.IsTreasuryFuture(chartGroupInterface.security))
                    {
                        var isSystemIndicator = IndicatorConfig.Instance.SystemAllPackNameSet.Contains(indicatorKey);
                        string? indicatorName;
                        IndicatorConfig.Instance.IndicatorKeyToPackName.TryGetValue(indicatorKey, out indicatorName);
                        LeftTreeViewItemViewModel leftTreeViewItemViewModelDeputy = new LeftTreeViewItemViewModel(indicatorName, false, isSystemIndicator, false)
                            {
                                IsDraft = false, IsAddedToChart = true
                            };
                        IndicatorModel? indicatorModel = IndicatorConfig.GetIndicatorModel(indicatorName, false);
                        if (indicatorModel != null)
                        {
                            leftTreeViewItemViewModelDeputy.Description = indicatorModel.Description;
                            leftTreeViewItemViewModelDeputy.InitOtherData(indicatorModel.Category, indicatorModel.IsReadonly, indicatorModel.Digit, indicatorModel.SourceCode,
                                indicatorModel.IndicatorKey, 2);
                            if (IndicatorConfig.Instance.SystemSealedIndicators.Contains(indicatorModel.IndicatorKey))
                            {
                                leftTreeViewItemViewModelDeputy.IsCanModify = false;
                            }
                        }
                        if (indicatorName == openedIndicatorName)
                        {
                            _currentSelectedVM = leftTreeViewItemViewModelDeputy;
                        }
                        rootDeputyIndicator.ChildItems.Add(leftTreeViewItemViewModelDeputy);
                    }
                }
            }

            // Fallback when the requested name was not found: the first main item, otherwise the
            // first sub-chart item. If both roots are empty, the selection stays null.
            if (_currentSelectedVM == null)
            {
                if (rootMainIndicator.ChildItems.Count>0)
                {
                    _currentSelectedVM = rootMainIndicator.ChildItems[0];
                }
                else if (rootDeputyIndicator.ChildItems.Count > 0)
                {
                    _currentSelectedVM = rootDeputyIndicator.ChildItems[0];
                }
            }

            if (_currentSelectedVM!=null)
            {
                if (IndicatorConfig.Instance.UserMyLanguagePackNameToIndicatorModelDic.ContainsKey(_currentSelectedVM.NodeName) && _currentSelectedVM.IsSystemGroup)
                {
                    _currentSelectedVM.RestoreEnabled = true;
                }
                // Marks the item in the view model; the container itself is selected later by
                // BringCurrentIndicatorParamToView.
                _currentSelectedVM.CurrentSelected = true;
                BringCurrentIndicatorParamToView(_currentSelectedVM);
            }
            BindDataContext();

            // Only a restore that moved an indicator between main and sub chart reaches here with
            // true. The set for the page is replaced wholesale with the keys gathered above.
            if (isFromRestoreReload && _indicatorSettingArgs.period.IsOverDay)
            {
                // The page name comes from the arguments first. The security lookup runs only when
                // that is empty and the security is valid; with neither, nothing is written.
                string chartGroupPageName = _indicatorSettingArgs.OpenedChartgoupName;
                if (string.IsNullOrEmpty(chartGroupPageName) && !_indicatorSettingArgs.security.IsBad())
                {
                    chartGroupPageName = FutureHelper.GetPageNameBySecurity(_indicatorSettingArgs.security);  //突破修改指标需要用到
                }
                if (!string.IsNullOrEmpty(chartGroupPageName))
                {
                    IndicatorConfig.Instance.PageNameToCandleIndicatorsDic[chartGroupPageName] = indicatorKeyHashSet;
                }
            }
           
        }


        /// <summary>
        /// 新打开指标时把参数指标树带到可视区
        /// </summary>
        private void BringCurrentIndicatorParamToView(LeftTreeViewItemViewModel currentViewModel)
        {
            // Tree containers do not exist yet right after the collection changes, so the lookup
            // is queued on the dispatcher. Existing comment notes that the first attempt fails
            // otherwise.
            if (currentViewModel == null)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                // Relies on the fixed root order built in LoadLeftTreeViewDataSource: main at 0,
                // sub chart at 1.
                int rootIndex = currentViewModel.IsMainIndicator ? 0 : 1;
                int currentIndex = _treeViewCollections[rootIndex].ChildItems.IndexOf(currentViewModel);
                // If the item is not under the expected root, for example a filtered-out entry,
                // nothing happens.
                if (currentIndex>-1)
                {
                    TreeViewItem? rootContainer = leftTreeView.ItemContainerGenerator.ContainerFromIndex(rootIndex) as TreeViewItem;
                    if (rootContainer != null)
                    {
                        TreeViewItem? currentContainer = rootContainer.ItemContainerGenerator.ContainerFromIndex(currentIndex) as TreeViewItem;
                        // ContainerFromIndex returns null for containers not yet generated, in
                        // which case the item is neither scrolled to nor selected.
                        if (currentContainer != null)
                        {
                            currentContainer.BringIntoView();
                            // Selecting the container raises leftTreeView_SelectedItemChanged.
                            // That handler returns at once because the node name equals the
                            // current selection, so this causes no prompt and no reload.
                            currentContainer.IsSelected = true;
                        }
                    }
                }
            }, DispatcherPriority.Render); //不是这样写首次带到可视区会失败
        }

        /// <summary>
        /// 关闭窗口-窗口本来自带有关闭方法，多调用一步自带关闭是为了隐藏树
        /// </summary>
        public void CloseDialog()
        {
            // If the user neither saves successfully nor discards, the window stays open and the
            // selection is kept.
            if (ShowCustomConfirmWindow())
            {
                _currentSelectedVM = null;
                (this.Parent as WeldalioWindow)?.Close();
            }
        }

        /// <summary>
        /// 关闭窗口时需要保存提示
        /// </summary>
        private bool ShowCustomConfirmWindow()
        {
            // Returns true without a prompt when there is no selection or nothing was modified.
            // True means the caller may go on; false means stay on the current item.
            bool result = true;
            if (_currentSelectedVM != null && _currentSettingHasModified)
            {
                var dialogResult = DialogWindowShow.Show($"\"{_currentSelectedVM.NodeName}\" 指标参数已修改，是否保存修改内容？", "指标参数已修改",
                    "保存", "取消");
                if (dialogResult == StandardDialogResult.OK)
                {
                    // The result is the save's success. A parameter or line with HasError makes it
                    // false, so the dialog or selection is kept.
                    result = SaveCurrentParameterConfig(false, false, _indicatorSettingArgs.period.Id().ToString(), true);
                }
                else
                {
                    // Only the second button, "取消", counts as discard. Any other dialog result
                    // returns false and keeps the unsaved edits.
                    result = dialogResult == StandardDialogResult.Cancel;
                    if (result)
                    {
                        // The null second argument differs from the string.Empty passed by the
                        // restore button.
                        IndicatorParameterManager.Instance.RemoveIndicatorParameter(_currentSelectedVM.NodeName, null);
                        LoadIndicatorParamAndStyle();
                        // _currentSettingHasModified is still true here. ReplotIndicator's
                        // non-draft save with isModified false therefore writes the reloaded
                        // values back to the manager for this period without a file, and clears
                        // the flag.
                        ReplotIndicator(false, false);
                        _currentSelectedVM.RestoreEnabled = false;
                        _currentSelectedVM.SourceCodeHasChanged = false;
                    }
                }
            }
            return result;
        }

        private void editorSourceCodeBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentSelectedVM == null)
            {
                return;
            }

            // The editor opens only once the user has saved or discarded the edits.
            if (!ShowCustomConfirmWindow())
            {
                return;
            }
            // Cleared before the handler so that no later prompt refers to edits that were just
            // saved or discarded.
            _currentSettingHasModified = false;
            _openIndicatorManagerHandler?.Invoke(_currentSelectedVM.NodeName, _currentSelectedVM.IsMainIndicator,
                _currentSelectedVM.IsSystemGroup);
            // The tree and lists are rebuilt after the handler returns, keeping the same node
            // name, so any change made through the manager is shown.
            LoadLeftTreeViewDataSource(_currentSelectedVM.NodeName, false);
            LoadIndicatorParamAndStyle();
        }

        private void restoreDefaultBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentSelectedVM == null)
            {
                return;
            }
            // Read before the override is removed, so its AttachedType can be compared with the
            // restored model below.
            var oldIndicatorModel = IndicatorConfig.GetIndicatorModel(_currentSelectedVM.NodeName, false);
            //恢复默认删除缓存中的自定义配置，管钱指标,自选指标代码目前特殊处理删除标记
            //删除内存中的参数值
            IndicatorParameterManager.Instance.RemoveIndicatorParameter(_currentSelectedVM.NodeName, string.Empty);
            //删除内存中的自定义指标模型函数
            IndicatorConfig.Instance.UserMyLanguagePackNameToIndicatorModelDic.Remove(_currentSelectedVM.NodeName);
            //删除本地的自定义文件
            IndicatorFileHelper.TryDeleteCustomIndicatorModelFile(_currentSelectedVM.NodeName);
            //重新加载所有内存中的最新值
            IndicatorParameterManager.Instance.LoadIndicatorModelToCache(_currentSelectedVM.NodeName, "ALL", true); //会自动合并默认和系统
            // The model is fetched again after LoadIndicatorModelToCache, which is the point where
            // IsMain and AttachedType may change.
            var currentIndicatorModel= IndicatorConfig.GetIndicatorModel(_currentSelectedVM.NodeName, false); //再取一次
            // Keeps IndicatorKeyMainHashSet in step with the restored IsMain flag, so the key is
            // either added or removed.
            if (currentIndicatorModel.IsMain)
            {
                IndicatorConfig.Instance.IndicatorKeyMainHashSet.Add(currentIndicatorModel.IndicatorKey);
            }
            else
            {
                IndicatorConfig.Instance.IndicatorKeyMainHashSet.Remove(currentIndicatorModel.IndicatorKey);
            }

            LoadIndicatorParamAndStyle();
            // A reload is needed when the indicator changes between main and sub chart, or when
            // its attached type changes. For example, an override that had moved a main indicator
            // to the sub chart gives true here.
            bool isNeedReload = _currentSelectedVM.IsMainIndicator != currentIndicatorModel.IsMain || oldIndicatorModel.AttachedType!= currentIndicatorModel.AttachedType;
            // This non-draft replot saves nothing when _currentSettingHasModified is false; it
            // then only redraws with the restored values.
            ReplotIndicator(false, isNeedReload);
            _currentSelectedVM.RestoreEnabled = false;
            _currentSelectedVM.SourceCodeHasChanged = false;
            // Disabled because no edits remain to apply to other periods; the next edit enables it
            // again.
            applyToAllPeriodBtn.IsEnabled = false;
            if (isNeedReload)
            {
                // Passing true also refreshes PageNameToCandleIndicatorsDic for over-day periods,
                // as the indicator now sits under the other root.
                LoadLeftTreeViewDataSource(_currentSelectedVM.NodeName, true); //需要从右边移动到左边/或者左边移动到右边 需要重新加载
            }
        }

        private void saveBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_indicatorSettingArgs != null)
            {
                // Saves for the current period only, shows tips, and writes the custom file
                // because isModified is true.
                SaveCurrentParameterConfig(true, false, _indicatorSettingArgs.period.Id().ToString(), true);
            }
        }

          /// <summary>
        /// 获取当前参数值，取不到返回false
        /// </summary>
        private bool GetCurrentIndicatorParamModels(bool isShowTip, out List<double> paramValList,
            out List<IndicatorParamModel> indicatorParamModels,out List<string> paramNameList, out List<KeyValuePair<double,double>> paramMinMaxList)
        {
            // All outputs are created before the try, so callers always receive non-null lists,
            // even on failure.
            paramValList = new List<double>();
            paramNameList = new List<string>();
            paramMinMaxList = new List<KeyValuePair<double, double>>();
            indicatorParamModels = new List<IndicatorParamModel>();
            try
            {
                // Values are read back from the bound view models, not from the manager, so they
                // reflect what the user typed.
                ObservableCollection<PropertySettingViewModel>? indicatorCustomerParameterVM =
                    paramListBox.ItemsSource as ObservableCollection<PropertySettingViewModel>;
                // An empty or missing list returns true with four empty lists, and the caller then
                // skips the parameter part of the save.
                if (indicatorCustomerParameterVM is { Count: > 0 })
                {
                    foreach (var customerParameterViewModel in indicatorCustomerParameterVM)
                    {
                        if (!string.IsNullOrEmpty(customerParameterViewModel.ParamName))
                        {
                            // Existing comment says one bad value rejects all. The returned lists
                            // may already hold the entries before the bad one, but callers stop as
                            // soon as false comes back.
                            if (customerParameterViewModel.HasError) //只要一个值有校验问题，全都退回
                            {
                                if (isShowTip)
                                {
                                    TippBox.Show("", "参数非法", this);
                                }
                                return false;
                            }
                            IndicatorParamModel indicatorParamModel = new IndicatorParamModel()
                            {
                                ParamName = customerParameterViewModel.ParamName,
                                Default = customerParameterViewModel.Val.ValueAsDouble(),
                                Low = customerParameterViewModel.MinVal.ValueAsDouble(),
                                High = customerParameterViewModel.MaxVal.ValueAsDouble()
                            };
                            indicatorParamModels.Add(indicatorParamModel);
                            // The three flat lists stay parallel to indicatorParamModels: the same
                            // index refers to the same parameter.
                            paramValList.Add(indicatorParamModel.Default);
                            paramNameList.Add(indicatorParamModel.ParamName);
                            paramMinMaxList.Add(new KeyValuePair<double, double>(indicatorParamModel.Low, indicatorParamModel.High));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A conversion failure is logged and reported as false; no tip is shown in that
                // case.
                APMLogger.AddQuoteExceptionAndLocal(e, "IndicatorSettingControl.GetCurrentIndicatorParamModels failed: ");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取当前线形样式值，取不到返回false
        /// </summary>
        private bool GetCurrentIndicatorLineInfoModels(bool isShowTip, out List<IndicatorLineInfoModel> indicatorLineInfoModels)
        {
            // Same shape as the parameter reader: null and empty lists give true, a HasError line
            // gives false, and unnamed lines are skipped.
            indicatorLineInfoModels = new List<IndicatorLineInfoModel>();
            try
            {
                ObservableCollection<LineStyleViewModel>? indicatorCustomerParameterVM =
                    lineStyleListBox.ItemsSource as ObservableCollection<LineStyleViewModel>;
                if (indicatorCustomerParameterVM is { Count: > 0 })
                {
                    foreach (var lineStyleViewModel in indicatorCustomerParameterVM)
                    {
                        if (!string.IsNullOrEmpty(lineStyleViewModel.LineName))
                        {
                            if (lineStyleViewModel.HasError) //只要一个值有校验问题，全都退回
                            {
                                if (isShowTip)
                                {
                                    TippBox.Show("", "参数非法", this);
                                }
                                return false;
                            }
                            IndicatorLineInfoModel indicatorLineInfoModel = new IndicatorLineInfoModel()
                            {
                                LineName = lineStyleViewModel.LineName,
                                LineThick = lineStyleViewModel.LineThick.ValueAsInt32(),
                                IsSelected = Convert.ToInt32(lineStyleViewModel.IsSelected),
                                ColorKey = lineStyleViewModel.ColorStr,
                                Opacity = lineStyleViewModel.Opacity
                            };
                            indicatorLineInfoModels.Add(indicatorLineInfoModel);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "IndicatorSettingControl.GetCurrentIndicatorLineInfoModels failed: ");
                // Reset so that callers never get a partly filled list after an exception.
                indicatorLineInfoModels = new List<IndicatorLineInfoModel>();
                return false;
            }
            return true;
        }


        /// <summary>
        /// 保存当前配置,并刷新图形
        /// 只修改缓存中的指标函数默认参数，修改后台保存其余参数
        /// </summary>
        private bool SaveCurrentParameterConfig(bool isShowTip, bool isSaveToDraftModel, string periodStr,bool isModified)
        {
            // isSaveToDraftModel true updates only the manager's in-memory values for replotting.
            // False also rewrites the model's Params and LineStyles strings and clears the
            // modified flag. isModified decides whether the file is written. periodStr is a period
            // id or "ALL".
            if (_currentSelectedVM == null)
            {
                return true;
            }

            // Nothing changed, so nothing is written; with a tip the user still sees the success
            // message.
            if (!_currentSettingHasModified)
            {
                if (isShowTip)
                {
                    TippBox.Show("", "保存指标参数成功", this);
                }
                return true;
            }
            // The object returned by ShallowCopy is the one whose Params and LineStyles are
            // rewritten and saved to file.
            var indicatorMy = IndicatorConfig.GetIndicatorModel(_currentSelectedVM.NodeName, false)?.ShallowCopy();
            if (indicatorMy == null)
            {
                return true;
            }
            // A parameter error returns before the line styles are read, so neither part is
            // stored.
            if (!GetCurrentIndicatorParamModels(isShowTip, out var paramValList, out var indicatorParamModels,out var paramNameList, out var paramMinMaxList))
            {
                return false;
            }
            if (indicatorParamModels.Count>0)
            {
                if (!isSaveToDraftModel)
                {
                    // The serialized list is merged into the existing Params string for the given
                    // period key. With "ALL", it goes under that key instead of the current
                    // period.
                    string paramStr =
                        IndicatorConfig.GetParamPeriodStr(periodStr, JsonParser.Instanse.Serialize(indicatorParamModels), indicatorMy.Params);
                    indicatorMy.Params = paramStr;
                }
                IndicatorParameterManager.Instance.SetParamValList(indicatorMy.Name, periodStr, paramValList, paramNameList, paramMinMaxList, indicatorParamModels);
            }

            if (!GetCurrentIndicatorLineInfoModels(isShowTip, out var indicatorLineInfoModels))
            {
                return false;
            }
            if (indicatorLineInfoModels.Count>0)
            {
                if (!isSaveToDraftModel)
                {
                    string lineStylePeriodStr =
                        IndicatorConfig.GetLineStylePeriodStr(periodStr, JsonParser.Instanse.Serialize(indicatorLineInfoModels),
                            indicatorMy.LineStyles); //策略研究可能不同驼峰有问题，现在统一使用
                    indicatorMy.LineStyles = lineStylePeriodStr;
                }
                IndicatorParameterManager.Instance.SetLineInfoList(indicatorMy.Name, indicatorLineInfoModels, periodStr);
            }

            // Draft saves never touch the file, even when isModified is true, as ReplotIndicator
            // passes for edits.
            if (isModified && !isSaveToDraftModel)
            {
                IndicatorFileHelper.TrySaveCustomIndicatorModelToFile(indicatorMy, false);
            }

            // In draft mode the flag stays set, so leaving the item still triggers the save
            // prompt.
            if (!isSaveToDraftModel)
            {
                _currentSettingHasModified = false;
                _currentSelectedVM.SourceCodeHasChanged = false;
            }
            if (isShowTip)
            {
                TippBox.Show("", "保存指标参数成功", this);
            }
            return true;
        }

        /// <summary>
        /// UI 设置被修改标题
        /// </summary>
        private void UpdateModifiedStatus()
        {
            // Every edit handler in this class calls this. It enables restore and apply-to-all,
            // then replots at once from the draft values.
            if (_currentSelectedVM != null)
            {
                _currentSettingHasModified = true;
                _currentSelectedVM.RestoreEnabled = true;
                _currentSelectedVM.SourceCodeHasChanged = true;
                applyToAllPeriodBtn.IsEnabled = true; //可以设置为全周期
                ReplotIndicator(true, false);
            }

        }

        /// <summary>
        /// 重新绘制指标
        /// </summary>
        private void ReplotIndicator(bool isSaveToDraft, bool isNeedReload)
        {
            // Every caller in this class checks that _currentSelectedVM is non-null first.
            // Security, period and chart group come from the original arguments; only key and name
            // follow the current selection.
            var indicatorSettingArgs = new IndicatorSettingArgs(_currentSelectedVM.IndicatorKey, _currentSelectedVM.NodeName, _indicatorSettingArgs.security, _indicatorSettingArgs.period,
                (int)_indicatorSettingArgs.ParamMax, _indicatorSettingArgs.ChartGroupInterface, isNeedReload, string.Empty);
            // Saving first puts the new values in the manager before the handler redraws. A draft
            // save that fails on invalid input returns false silently, and the handler still
            // redraws with the manager's previous values.
            SaveCurrentParameterConfig(false, isSaveToDraft, _indicatorSettingArgs.period.Id().ToString(), isSaveToDraft); //先保存到内存中的草稿中，重新绘制指标使用
            _replotIndicatorHandler?.Invoke(indicatorSettingArgs);
        }

        /// <summary>
        /// 线形颜色选择
        /// </summary>
        private void ColorAndOpacityButton_OpacityChangedEvent(ColorAndOpacityButton arg1, double arg2)
        {
            // Only reacts when the opacity actually changed and the button has a brush key.
            LineStyleViewModel? lineStyleViewModel = arg1.DataContext as LineStyleViewModel;
            if (lineStyleViewModel != null)
            {
                if (lineStyleViewModel.Opacity != arg2)
                {
                    if (arg1.BrushKey != null)
                    {
                        lineStyleViewModel.Opacity = arg2;
                        // Keys starting with "Brush." are passed to MakeOpacityBrush directly. Any
                        // other value is first turned into a temporary key from the selected
                        // brush's string.
                        if (arg1.BrushKey.StartsWith("Brush."))
                        {
                            // ColorStr receives the blended color's WPF string form, "#AARRGGBB",
                            // instead of a key.
                            lineStyleViewModel.ColorStr = SolidColorBrushes.MakeOpacityBrush(arg1.BrushKey, arg2).Color.ToString();
                        }
                        else
                        {
                            string key = SolidColorBrushes.GetTempBrushKeyFromColorStr(arg1.SelectedBrush.ToString());
                            string colorStr = SolidColorBrushes.MakeOpacityBrush(key, arg2).Color.ToString();
                            lineStyleViewModel.ColorStr = colorStr;
                        }

                        UpdateModifiedStatus();
                    }
                }
            }
        }

        private void ColorAndOpacityButton_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string arg2)
        {
            // Reacts only when the new key differs from the stored ColorStr. The brush is built
            // from arg1.BrushKey, not from the arg2 parameter.
            LineStyleViewModel? lineStyleViewModel = arg1.DataContext as LineStyleViewModel;
            if (lineStyleViewModel != null)
            {
                if (lineStyleViewModel.ColorStr != arg2)
                {
                    // With full opacity the key itself is stored; otherwise the color with opacity
                    // applied is stored. For example, opacity 0.5 stores "#80RRGGBB". So ColorStr
                    // can hold either a key or a color string.
                    if (lineStyleViewModel.Opacity != 1)
                    {
                        SolidColorBrush brush = SolidColorBrushes.MakeOpacityBrush(arg1.BrushKey, lineStyleViewModel.Opacity);
                        lineStyleViewModel.ColorStr = brush.Color.ToString();
                    }
                    else
                    {
                        lineStyleViewModel.ColorStr = arg1.BrushKey;
                    }
                    UpdateModifiedStatus();
                }
            }
        }

        private void ColorAndOpacityButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Pushes the stored ColorStr and Opacity back into the button, so its displayed brush
            // matches the view model.
            var control = sender as ColorAndOpacityButton;
            if (control != null)
            {
                LineStyleViewModel? lineStyleViewModel = control.DataContext as LineStyleViewModel;
                if (lineStyleViewModel != null)
                {
                    control.BrushKey = lineStyleViewModel.ColorStr;
                    control.BrushOpacity = lineStyleViewModel.Opacity;
                }
            }
        }

        /// <summary>
        /// Checking or unchecking marks the item modified and replots, just like a text edit.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateModifiedStatus();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateModifiedStatus();
        }

        private void leftTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null item, the same node again (including the reselection from
            // BringCurrentIndicatorParamToView) and the two group roots are ignored.
            var selectedItem = (sender as TreeView)?.SelectedItem as LeftTreeViewItemViewModel;
            if (selectedItem != null)
            {
                if (_currentSelectedVM != null && _currentSelectedVM.NodeName==selectedItem.NodeName)
                {
                    return;
                }
                if (selectedItem.IsGroup)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // If the user keeps the unsaved edits, the tree's highlight has already moved.
            // Reselecting the old container puts it back, while _currentSelectedVM never changed.
            if (!ShowCustomConfirmWindow())
            {
                BringCurrentIndicatorParamToView(_currentSelectedVM);
                return;
            }

            // Cleared because pending edits were just saved or discarded.
            _currentSettingHasModified = false;
            _currentSelectedVM = selectedItem;
            if (IndicatorConfig.Instance.UserMyLanguagePackNameToIndicatorModelDic.ContainsKey(_currentSelectedVM.NodeName) &&
                _currentSelectedVM.IsSystemGroup)
            {
                _currentSelectedVM.RestoreEnabled = true;
            }
            LoadIndicatorParamAndStyle();
            // The lists are reloaded before the DataContext is rebound, and the right panel
            // scrolls back to the top for the new item.
            BindDataContext();
            rightContainerScroll.ScrollToTop();
        }

        /// <summary>
        /// The value is valid only when non-empty and within [MinVal, MaxVal], both ends included.
        /// With Min 1 and Max 100, "0" and "101" are errors while "1" and "100" pass.
        /// </summary>
        private void paramValInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            FrameworkElement control = sender as FrameworkElement;
            if (control != null)
            {
                PropertySettingViewModel? customerParameterViewModel = control.DataContext as PropertySettingViewModel;
                if (customerParameterViewModel != null)
                {
                    if (string.IsNullOrEmpty(customerParameterViewModel.Val))
                    {
                        customerParameterViewModel.HasError = true;
                    }
                    else if (customerParameterViewModel.Val.ValueAsDouble() > customerParameterViewModel.MaxVal.ValueAsDouble() ||
                             customerParameterViewModel.Val.ValueAsDouble() < customerParameterViewModel.MinVal.ValueAsDouble())
                    {
                        customerParameterViewModel.HasError = true;
                    }
                    else
                    {
                        customerParameterViewModel.HasError = false;
                    }
                    // Runs even when the value is invalid. The draft save then fails without a
                    // tip, and the redraw uses the last valid values.
                    UpdateModifiedStatus();
                }
            }
        }

        private void applyToAllPeriodBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // "ALL" stores the values under the all-periods key and writes the file. The button is
            // disabled only when the save succeeds.
            _currentSettingHasModified = true; //让下边的保存成功
            if (SaveCurrentParameterConfig(false, false, "ALL",true))
            {
                applyToAllPeriodBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Valid widths are above 0 and at most 9. "0" and "9.5" are errors, while "1" and "9"
        /// pass.
        /// </summary>
        private void lineWidthInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            FrameworkElement control = sender as FrameworkElement;
            if (control != null)
            {
                LineStyleViewModel? lineStyleViewModel = control.DataContext as LineStyleViewModel;
                if (lineStyleViewModel != null)
                {
                    if (string.IsNullOrEmpty(lineStyleViewModel.LineThick))
                    {
                        lineStyleViewModel.HasError = true;
                    }
                    else if (lineStyleViewModel.LineThick.ValueAsDouble() > 9 ||
                             lineStyleViewModel.LineThick.ValueAsDouble() <=0)
                    {
                        lineStyleViewModel.HasError = true;
                    }
                    else
                    {
                        lineStyleViewModel.HasError = false;
                    }
                    UpdateModifiedStatus();
                }
            }
        }

        /// <summary>
        /// Only acts when the width was left empty and the line has a name; any other text, even
        /// invalid, stays as typed.
        /// </summary>
        private void lineWidthInput_LostFocus(object sender, RoutedEventArgs e)
        {
            FrameworkElement control = sender as FrameworkElement;
            if (control != null)
            {
                LineStyleViewModel? lineStyleViewModel = control.DataContext as LineStyleViewModel;
                if (lineStyleViewModel != null)
                {
                    if (!string.IsNullOrEmpty(lineStyleViewModel.LineThick) || string.IsNullOrEmpty(lineStyleViewModel.LineName))
                    {
                        return;
                    }

                    //自选指标代码特殊判断
                    IndicatorParameterManager.Instance.LoadIndicatorModelToCache(_currentSelectedVM.NodeName,
                        _indicatorSettingArgs.period.Id().ToString(), false);
                    List<IndicatorLineInfoModel>? indicatorLineInfoModels =
                        IndicatorParameterManager.Instance.GetIndicatorLineInfoModels(_currentSelectedVM.NodeName, _indicatorSettingArgs.period);
                    if (indicatorLineInfoModels != null)
                    {
                        foreach (var indicatorLineInfoModel in indicatorLineInfoModels)
                        {
                            if (indicatorLineInfoModel.LineName == lineStyleViewModel.LineName)
                            {
                                lineStyleViewModel.LineThick = indicatorLineInfoModel.LineThick.ToString();
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of lineWidthInput_LostFocus for parameters. An empty value is replaced by the
        /// cached default of the parameter with the same name for the current period.
        /// </summary>
        private void paramValInput_LostFocus(object sender, RoutedEventArgs e)
        {
            FrameworkElement control = sender as FrameworkElement;
            if (control != null)
            {
                PropertySettingViewModel? customerParameterViewModel = control.DataContext as PropertySettingViewModel;
                if (customerParameterViewModel != null)
                {
                    if (!string.IsNullOrEmpty(customerParameterViewModel.Val))
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(customerParameterViewModel.ParamName))
                    {
                        //自选指标代码特殊判断
                        IndicatorParameterManager.Instance.LoadIndicatorModelToCache(_currentSelectedVM.NodeName,
                            _indicatorSettingArgs.period.Id().ToString(),false);
                        List<IndicatorParamModel>? indicatorParamModels =
                            IndicatorParameterManager.Instance.GetIndicatorParamModels(_currentSelectedVM.NodeName, _indicatorSettingArgs.period);
                        if (indicatorParamModels != null)
                        {
                            foreach (var indicatorParamModel in indicatorParamModels)
                            {
                                if (customerParameterViewModel.ParamName == indicatorParamModel.ParamName)
                                {
                                    customerParameterViewModel.Val = indicatorParamModel.Default.ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
