/*
 * Drives an editor for indicator formulas: a WPF Border that hosts an AvalonEdit text editor, a
 * left-hand tree of indicator groups, a function library, parameter rows and pickers for icons and
 * colors. The constructor merges a resource dictionary, builds the XAML, and then runs a fixed
 * series of setup calls, so the icon list is filled before the icon picker is built on top of it.
 * The function library loads asynchronously and may finish after the constructor returns. When an
 * indicator is picked, the Load methods copy its source code, description, extra Y-axis lines and
 * parameters from an IndicatorModel into the tree view model and the editor. LoadCurrentGroup then
 * finds the group that holds the indicator and brings it into view.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Windows.Interop;
using CefSharp;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using ICSharpCode.AvalonEdit;
using Microsoft.Win32;
using Point = System.Windows.Point;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using TreeView = System.Windows.Controls.TreeView;
using Weldalio.Util;
using FuncModel = Weldalio.DataVisualization.Component.FuncModel;
using IndicatorFileManager = Weldalio.DataVisualization.Component.IndicatorFileManager;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

#endregion

namespace Weldalio.CompositeControl
{
    /// <summary>
    ///     MyLanguageEditor.xaml 的交互逻辑
    /// </summary>
    public partial class MyLanguageEditor : Border, IFuncEditor
    {
        public bool IsInitFinished { get; private set; }
        public bool IsBtnClick { get; set; }

        #region Private fields

        /// <summary>
        /// Roots of the two left-hand trees. The bottom root's children are the groups that
        /// LoadCurrentGroup searches for the selected indicator's category.
        /// </summary>
        private readonly LeftTreeViewItemViewModel _leftBottomRootVM = new LeftTreeViewItemViewModel();
        private readonly LeftTreeViewItemViewModel _leftTopRootVM = new LeftTreeViewItemViewModel();

        /// <summary>
        /// Root of the function library tree. InitFunctionLibrary adds one child node per function
        /// category under it, each holding that category's functions.
        /// </summary>
        private readonly FuncLibViewModel _defaultFuncLibViewModel = new FuncLibViewModel();

        //默认代码编辑器
        private readonly TextEditorOptions _textEditorOption = new TextEditorOptions()
        {
            CutCopyWholeLine = true,
            ShowSpaces = false
        };

        /// <summary>
        /// The single formula editor. LoadFormulaSourceCode replaces its Text whenever another
        /// indicator's source is shown.
        /// </summary>
        private readonly TextEditor _currentFormulaEditor = new TextEditor()
        {
            FontSize = 12,
            ShowLineNumbers = true,
            WordWrap = true
        };

        //自动浮动窗口
        private readonly CodeCompletionBehaviour _codeCompletionBehaviour = new CodeCompletionBehaviour();

        //函数、指标预览（popup）
        private readonly System.Windows.Controls.Primitives.Popup _previewPopup =
            new System.Windows.Controls.Primitives.Popup();

        private readonly System.Windows.Controls.TextBlock _textBlock = new System.Windows.Controls.TextBlock();

        private List<string> _tempCache = new List<string>();
        private List<string> _newAddedIndicator = new List<string>();
        private List<string> _hadShownDraftWindowList = new List<string>();

        //右键菜单
        private ContextMenu _moreOptionMenu;
        private ContextMenu _groupMenu;
        private ContextMenu _indicatorMenu;
        private Point _lastMouseDownPoint = new Point(0, 0);

        //拖动树----
        private LeftTreeViewItemViewModel _draggedItem = null;
        private LeftTreeViewItemViewModel _targetItem = null;

        //图标库
        private IconLibControl _iconLibControl;

        private readonly object _objLockReresh = new object();
        private readonly AsyncLock _syncApply = new AsyncLock();
        private readonly AsyncLock _syncDeleteGroup = new AsyncLock();
        /// <summary>
        /// Highest numeric suffix found among existing new-indicator names. It starts at 0, and
        /// LoadCurrentGroupMaxIndicatorIndex only ever raises it.
        /// </summary>
        private int _lastNewIndicatorIndex;

        //icon列表缓存
        private ObservableCollection<IconLibViewModel> IconLibViewModels { get; set; } =
            new ObservableCollection<IconLibViewModel>();

        //参数设置
        private ObservableCollection<PropertySettingViewModel> PropertySettingViewModels { get; set; } =
            new ObservableCollection<PropertySettingViewModel>();

        private ObservableCollection<LeftTreeViewItemViewModel> DragTabItemViewModels { get; set; } =
            new ObservableCollection<LeftTreeViewItemViewModel>();

        private Widget _candleChartGroup = null;
        private IFormulaGettable _formulaGettableInterface = null;
        private DockPanel _colorDockPanel;
        private ColorPaletteControl _colorPalette;
        private WeldalioWindow _colorWindow;
        private DockPanel _iconDockPanel;
        private WeldalioWindow _iconSelectWindow;
        private WeldalioWindow _formulaSelectWindow;
        private FuncLibControl _funcLibControl;

        //tab栏缓存,左下角点击树（指标元素点击）标记
        private EditorClickFrom _lastClickFrom;
        private string _pageName;
        private WeldalioWindow _parentWindow;

        //Notice: 编译模式 ---- 代码编辑框激活模式
        private LeftTreeViewItemViewModel _lastClickVM;

        private List<string> _dragTabCollectionsCache;
        private List<string> _customGroupOrderListCache;
        private bool _brushKeyOrOpacityChanged;
        private int _lastMouseUpSelectionIndex;
        private Period _currentPeriod;
        private Grid _tipSelfIndicatorNameChange;
        private LeftTreeViewItemViewModel _firstChangeNameTipViewModel;
        private CefWPFBrowser _cefWinform;
        private WeldalioWindow _webWindow;
        private Security _localSecurity;
        private IndicatorManagerFromType _indicatorManagerFromType;
        private List<string> _addedIndicatorList;
        private IndicatorDetailWindow _indicatorDetailWindow;
        private bool _loadIndicatorFinished = true;
        private bool _isEnableIndicatorPublishBtn = true;
        private int _isCloudSyncComboBoxSelectedIndex = -1;

        #endregion

        /// <summary>
        /// The resource dictionary is merged before InitializeComponent so that resource lookups
        /// made while the XAML is built can resolve against it.
        /// </summary>
        public MyLanguageEditor(Security security)
        {
            _localSecurity = security;
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio;component/IndicatorEditor/MyLanguage/Resource/MyLanguageResourceDictionary.xaml")
            });
            InitializeComponent();
            // The Loaded handler runs later, once the control enters the visual tree. Everything
            // below it runs right away, in this order.
            Loaded += MyLanguageEditor_Loaded;
            LoadTextEditorExtraResources();
            InitializeControlEvent();
            // This must run before InitOtherContorl, because the icon library control built there
            // is handed IconLibViewModels, which this call fills.
            InitializeCollections();
            InitOtherContorl();
            // This is an async void call, so construction continues while the function list is
            // still loading. Its failures are logged inside the method rather than thrown here.
            InitFunctionLibrary();
            InitPreviewPopup();
            InitIndicatorSquareBtnEnable();
        }

        #region private Method

        private void InitIndicatorSquareBtnEnable()
        {
            // The operation config is fetched synchronously during construction.
            OperationConfig operationConfig = OperationManager.Getinstance().GetOperationConfigSync(FutureOperationType.IndicatorSquarePublish);
            // The publish button flag is cleared only when the operation config exists and reports
            // available as 0; otherwise it keeps its default of true.
            if ((operationConfig != null) && (operationConfig.IsAvailable == 0))
            {
                _isEnableIndicatorPublishBtn = false;
            }
        }

        private void InitializeControlEvent()
        {
            MouseDown += MyLanguageEditor_MouseDown;
        }

        /// <summary>
        /// Rebuilds the icon view models from the icon file list. Clearing first means a repeated
        /// call does not duplicate entries.
        /// </summary>
        private void InitializeCollections()
        {
            IconLibViewModels.Clear();
            List<string> iconFiles = IndicatorFileHelper.GetMyLanguageIconList();
            foreach (string iconFile in iconFiles)
            {
                IconLibViewModels.Add(new IconLibViewModel(iconFile));
            }
        }

        //获取函数库数据
        private async void InitFunctionLibrary()
        {
            try
            {
                // The insert handler is set through the FuncLibViewModel type itself, before any
                // function node is created.
                FuncLibViewModel.SetInsertFuncToEdtiorHandler(InsertFuncToEditor);
                List<FuncModel> allFuncList = await IndicatorFileManager.GetSystemFunInfoListAsync();
                Dictionary<string, FuncLibViewModel> childNodeDictionary = new Dictionary<string, FuncLibViewModel>();
                string isNeedToShowHelpTips = FuncGuideConfigManager.instance.GetValue("IsShowTradeFunctionTips");
                // Tips are shown when the stored value is empty or exactly "True". Any other text,
                // including "true" in lowercase or "False", hides them.
                bool isShowPopTeach = string.IsNullOrEmpty(isNeedToShowHelpTips) || isNeedToShowHelpTips == "True" ? true : false;
                foreach (FuncModel func in allFuncList)
                {
                    // Functions are grouped by Category. The first function of a category creates
                    // its node, and later functions with the same category reuse that node.
                    if (!childNodeDictionary.ContainsKey(func.Category))
                    {
                        childNodeDictionary[func.Category] =
                            new FuncLibViewModel(func.Category, true, null, func.Category, string.Empty, isShowPopTeach);
                    }
                    FuncLibViewModel nodeItem = childNodeDictionary[func.Category];
                    // The tooltip joins the function name and its short definition with a space.
                    // For example, "MA" and "(X,N)" give "MA (X,N)".
                    string tooltipName = $"{func.Name} {func.short_define}";
                    nodeItem.ChildItems.Add(new FuncLibViewModel(func.Name, false, nodeItem, tooltipName,
                        IndicatorFileManager.GetComposedFullDesp(func), isShowPopTeach));
                }
                // Category nodes are attached to the library root only after all functions are
                // grouped. A failure while fetching or grouping therefore adds no categories at
                // all.
                foreach (KeyValuePair<string, FuncLibViewModel> child in childNodeDictionary)
                {
                    _defaultFuncLibViewModel.ChildItems.Add(child.Value);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "InitFunctionLibrary", "");
            }
        }

        //---------------左侧树右键菜单初始化-----------------------
        private void InitOtherContorl()
        {
            // Builds three context menus for the left tree: a general one, one for groups and one
            // for indicators. Every item reacts on PreviewMouseLeftButtonDown.
            _moreOptionMenu = new ContextMenu {Width = 110};
            MenuItem newIndicatorItem = new MenuItem();
            //"新建指标"
            newIndicatorItem.SetHeaderText("MyLanguage.NewIndicator");
            newIndicatorItem.PreviewMouseLeftButtonDown += NewIndicatorMenuItem_PreviewMouseLeftButtonDown;
            _moreOptionMenu.Items.Add(newIndicatorItem);
            MenuItem newGroupItem = new MenuItem();
            newGroupItem.SetHeaderText("MyLanguage.NewGroup"); //"新建组合"
            newGroupItem.PreviewMouseLeftButtonDown += AddGroupMenuItem_PreviewMouseLeftButtonDown;
            _moreOptionMenu.Items.Add(newGroupItem);

            _groupMenu = new ContextMenu {Width = 110};
            MenuItem newIndicator = new MenuItem();
            newIndicator.SetHeaderText("MyLanguage.NewIndicator"); //"新建指标"
            newIndicator.PreviewMouseLeftButtonDown += GroupRightNewIndicator_PreviewMouseLeftButtonDown;
            _groupMenu.Items.Add(newIndicator);
            MenuItem addGroup = new MenuItem();
            addGroup.SetHeaderText("MyLanguage.NewGroup"); //"新建组合"
            addGroup.PreviewMouseLeftButtonDown += GroupNewGroup_PreviewMouseLeftButtonDown;
            _groupMenu.Items.Add(addGroup);
            MenuItem reName = new MenuItem();
            reName.SetHeaderText("MyLanguage.ReName"); //"重命名"
            reName.PreviewMouseLeftButtonDown += GroupReName_PreviewMouseLeftButtonDown;
            _groupMenu.Items.Add(reName);
            MenuItem deleteGroup = new MenuItem();
            deleteGroup.SetHeaderText("MyLanguage.DeleteGroup"); //"删除组合"
            deleteGroup.PreviewMouseLeftButtonDown += GroupDeleteGroup_PreviewMouseLeftButtonDown;
            _groupMenu.Items.Add(deleteGroup);

            _indicatorMenu = new ContextMenu {Width = 110};
            MenuItem indicatorNew = new MenuItem();
            indicatorNew.SetHeaderText("MyLanguage.NewIndicator"); //"新建指标"
            indicatorNew.PreviewMouseLeftButtonDown += IndicatorNew_PreviewMouseLeftButtonDown;
            _indicatorMenu.Items.Add(indicatorNew);
            MenuItem deleteIndicator = new MenuItem();
            deleteIndicator.SetHeaderText("MyLanguage.DeleteIndicator"); //"删除指标"
            deleteIndicator.PreviewMouseLeftButtonDown += IndicatorDelete_PreviewMouseLeftButtonDown;
            _indicatorMenu.Items.Add(deleteIndicator);

            // The color picker panel docks the palette and its confirm button both to the top, so
            // the button sits under the palette.
            _colorPalette = new ColorPaletteControl {VerticalContentAlignment = VerticalAlignment.Top};
            _colorPalette.BrushKeyChangedEvent += _colorPalette_BrushKeyChangedEvent;
            _colorPalette.OpacityChangedEvent += _colorPalette_OpacityChangedEvent;
            OkButton colorConfirmBtn = new OkButton
            {
                Content = "确定",
                HorizontalAlignment = HorizontalAlignment.Right,
                Width = 80
            };
            colorConfirmBtn.PreviewMouseLeftButtonDown += ConfirmBtn_PreviewMouseLeftButtonDown;
            _colorDockPanel = new DockPanel();
            _colorDockPanel.Children.Add(_colorPalette);
            _colorDockPanel.Children.Add(colorConfirmBtn);
            DockPanel.SetDock(_colorPalette, Dock.Top);
            DockPanel.SetDock(colorConfirmBtn, Dock.Top);

            // The icon picker is bound to IconLibViewModels, which InitializeCollections has
            // already filled by this point.
            _iconLibControl = new IconLibControl(IconLibViewModels, null);
            OkButton iconConfirmBtn = new OkButton
            {
                Content = "确定",
                HorizontalAlignment = HorizontalAlignment.Right,
                Width = 80
            };
            iconConfirmBtn.PreviewMouseLeftButtonDown += IconConfirmBtn_PreviewMouseLeftButtonDown;
            _iconDockPanel = new DockPanel();
            _iconDockPanel.Children.Add(_iconLibControl);
            _iconDockPanel.Children.Add(iconConfirmBtn);
            DockPanel.SetDock(_iconLibControl, Dock.Top);
            DockPanel.SetDock(iconConfirmBtn, Dock.Top);
        }

        private void IconConfirmBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen, and the range check then skips the
            // insert. Icon names are 1-based, so index 0 becomes 'ICO1' and index 4 becomes
            // 'ICO5'. The window closes whether or not an icon was inserted, so _iconSelectWindow
            // must already be set.
            int iconFileIndex = _iconLibControl.IconLibListBox.SelectedIndex;
            if ((iconFileIndex >= 0) && (iconFileIndex < IndicatorFileHelper.IconStr.Count))
            {
                string iconName = $"'ICO{iconFileIndex + 1}'";
                InsertIconToEditor(iconName);
            }
            _iconSelectWindow.Close();
        }

        private void LoadCurrentGroupMaxIndicatorIndex()
        {
            // Scans the user's indicators for names that start with DefaultNewIndicatorName. It
            // skips the first four characters and parses the rest as an integer, and names whose
            // remainder is not an integer are ignored. For example, a remainder of "7" with a
            // current maximum of 5 raises the maximum to 7.
            foreach (var item in IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic)
            {
                if ((item.Value != null) && item.Value.Name.StartsWith(DefaultNewIndicatorName) &&
                    int.TryParse(item.Value.Name.Substring(4, item.Value.Name.Length - 4), out int itemIndex))
                {
                    _lastNewIndicatorIndex = Math.Max(itemIndex, _lastNewIndicatorIndex);
                }
            }
        }

        //参数设置模块加载
        private void LoadFormulaParamCollections(LeftTreeViewItemViewModel viewModel)
        {
            // The rows are rebuilt from scratch for the indicator and the current period. A null
            // parameter list leaves only the blank padding rows.
            PropertySettingViewModels.Clear();
            List<IndicatorParamModel> curIndicatorParamModels = IndicatorParameterManager.Instance.GetIndicatorParamModels(viewModel.IndicatorId, _currentPeriod);
            if (curIndicatorParamModels != null)
            {
                foreach (IndicatorParamModel curParamModel in curIndicatorParamModels)
                {
                    PropertySettingViewModel curPSVM = new PropertySettingViewModel(curParamModel.ParamName, curParamModel.Default.ToString(), curParamModel.High.ToString(), curParamModel.Low.ToString());
                    // Parameters with an empty name are dropped here, before the padding count is
                    // worked out.
                    if (!string.IsNullOrEmpty(curPSVM.ParamName))
                    {
                        PropertySettingViewModels.Add(curPSVM);
                    }
                }
            }
            // Pads the grid to at least four rows. One real parameter gets three blank rows, and
            // five or more parameters are kept as they are with no padding.
            if (PropertySettingViewModels.Count < 4)
            {
                int neededLineCount = 4 - PropertySettingViewModels.Count;
                for (int i = 0; i < neededLineCount; i++)
                {
                    PropertySettingViewModel newObj = new PropertySettingViewModel(string.Empty, string.Empty, string.Empty, string.Empty);
                    PropertySettingViewModels.Add(newObj);
                }
            }
        }

        private void LoadFormulaSourceCode(LeftTreeViewItemViewModel viewModel, IndicatorModel indicatorModel)
        {
            if (indicatorModel != null)
            {
                // Encrypted indicators show a placeholder instead of their source. In that case
                // the notice list is left as it was rather than cleared.
                if (indicatorModel.SourceCodeEncrypt)
                {
                    viewModel.SourceCode = IndicatorConfig.NoSourceCodeStr;
                }
                else
                {
                    viewModel.SourceCode = indicatorModel.SourceCode;
                    viewModel.NoticeVMCollection.Clear();
                    viewModel.NoticeVMCollection.AddRange(ConvertNoticeListToVMList(indicatorModel.NoticeFunctions));
                }
            }
            // The editor text is replaced only when it differs. With a null model, the view
            // model's existing SourceCode is still pushed into the editor.
            if (viewModel.SourceCode != _currentFormulaEditor.Text)
            {
                _currentFormulaEditor.Text = viewModel.SourceCode;
            }
        }

        private void LoadFormulaDescription(LeftTreeViewItemViewModel viewModel, IndicatorModel indicatorModel)
        {
            if (indicatorModel != null)
            {
                viewModel.Description = indicatorModel.Description;
            }
        }

        private void LoadFormulaExtraYAxisParams(LeftTreeViewItemViewModel viewModel, IndicatorModel indicatorModel)
        {
            // Returns with no change when there is no model or no extra-line string.
            if (indicatorModel == null || indicatorModel.ExtraYLines == null)
            {
                return;
            }
            // The string must split into exactly four comma-separated parts, such as "a,b,c,d".
            // Any other count leaves the view model's current values untouched.
            var strExtraYLines = indicatorModel.ExtraYLines.Split(',');
            try
            {
                if (strExtraYLines.Length == 4)
                {
                    viewModel.SetCurrentExtraYAxisParams(strExtraYLines[0], strExtraYLines[1], strExtraYLines[2], strExtraYLines[3]);
                    return;
                }
            }
            catch (Exception e)
            {
                // An exception thrown while applying the four values is logged and not passed on.
                APMLogger.AddQuoteExceptionAndLocal(e, "LoadFormulaExtraYAxisParams.MyLanguageEditor", "");
            }
        }

        /// <summary>
        /// Finds the group that contains the given indicator and brings the indicator into view. It
        /// also selects that group's index on the view model and binds formulaCurrentGroup to the
        /// sibling nodes.
        /// </summary>
        private void LoadCurrentGroup(LeftTreeViewItemViewModel currentVM, bool isNeedNotify)
        {
            if (currentVM == null)
            {
                return;
            }
            int itemCurrentIndex = 0;
            // System indicators are looked up in any group other than the custom-type group, but
            // only when more than one group exists. All other cases fall back to the first group.
            if (IndicatorConfig.IsSystemIndicator(currentVM.IndicatorTypeVM) && (_leftBottomRootVM.ChildItems.Count > 1))
            {
                foreach (LeftTreeViewItemViewModel customGroup in _leftBottomRootVM.ChildItems)
                {
                    // The custom indicator group is skipped, because only system category nodes
                    // are matched in this branch.
                    if (customGroup.IndicatorTypeVM == IndicatorCloudEnum.IndicatorTypeEnum.CustomIndicatorType.GetDescription())
                        continue;
                    bool isFindGroupSuccess = false;
                    foreach (LeftTreeViewItemViewModel child in customGroup.ChildItems)
                    {
                        // A category node matches when it is a system node and its NodeName equals
                        // the indicator's Category. The indicator's position inside that node
                        // becomes the scroll index.
                        if (IndicatorConfig.IsSystemIndicator(child.IndicatorTypeVM) && (child.NodeName == currentVM.Category))
                        {
                            currentVM.SetCurrentGroup(customGroup.ChildItems.IndexOf(child), isNeedNotify);
                            itemCurrentIndex = child.ChildItems.IndexOf(currentVM);
                            child.CurrentIsExpanded = true;
                            formulaCurrentGroup.ItemsSource = customGroup.ChildItems;
                            isFindGroupSuccess = true;
                            break;
                        }
                    }
                    // The search stops at the first group that contains a match.
                    if (isFindGroupSuccess)
                    {
                        break;
                    }
                }
            }
            else if (_leftBottomRootVM.ChildItems.Count > 0)
            {
                // In the fallback, the first group is expanded and bound even when none of its
                // category nodes matches.
                _leftBottomRootVM.ChildItems[0].CurrentIsExpanded = true;
                formulaCurrentGroup.ItemsSource = _leftBottomRootVM.ChildItems[0].ChildItems;
                foreach (LeftTreeViewItemViewModel child in _leftBottomRootVM.ChildItems[0].ChildItems)
                {
                    if (child.NodeName == currentVM.Category)
                    {
                        child.CurrentIsExpanded = true;
                        itemCurrentIndex = child.ChildItems.IndexOf(currentVM);
                        currentVM.SetCurrentGroup(_leftBottomRootVM.ChildItems[0].ChildItems.IndexOf(child), isNeedNotify);
                        break;
                    }
                }
            }
            // This is reached even when no category matched, and itemCurrentIndex then stays 0. If
            // the category matched but the indicator is not among its children, IndexOf gives -1.
            BringCurrentIndicatorToView(currentVM, itemCurrentIndex);
        }

        #endregion
    }
}
