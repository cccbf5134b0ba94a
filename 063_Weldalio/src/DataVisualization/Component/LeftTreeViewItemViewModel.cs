/*
 * Backs one node of the left indicator tree, which can be a group or an indicator. Beside its
 * bound properties, a node changes files and shared lists when it is renamed, moved, marked
 * read-only, switched between main and deputy chart, or given new extra Y-axis values. Its code
 * uses IndicatorConfig, IndicatorFileHelper and system_variable_instance.instance for this. Static
 * handlers, context menus and the current edit item are shared by all nodes. The hosting view
 * installs them through SetHandler, SetMenu and SetCurrentEditIndicatorItem, and the mouse
 * handlers then read them. The tree is three levels deep: a root holds groups and groups hold
 * indicators, which CurrentGroup relies on.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    public class LeftTreeViewItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// All four handlers are static and shared by every node. SetHandler installs them, and
        /// each invocation is skipped while its handler is null.
        /// </summary>
        private static Action<LeftTreeViewItemViewModel> _addDragTabItemHandler;
        private static Action<LeftTreeViewItemViewModel> _closeIconDragTabItemHandler;
        private static Action<LeftTreeViewItemViewModel> _clickDragTabItemHandler;
        private static Action<PropertyChangedArgs> _propertyChangedHandler;
        /// <summary>
        /// 在左侧编辑器右键显示的弹出菜单（组）
        /// </summary>
        private static ContextMenu _groupRightButtonUpMenu;
        /// <summary>
        /// 在左侧编辑器右键显示的弹出菜单（指标）
        /// </summary>
        private static ContextMenu _indicatorRightButtonUpMenu;
        /// <summary>
        /// The one indicator currently flagged IsCurrentEditIndicator. A double-click moves the
        /// flag to the new node and records it here.
        /// </summary>
        private static LeftTreeViewItemViewModel _currentEditItem;
        private RangeObservableCollection<LeftTreeViewItemViewModel> _childItems;

        /// <summary>
        /// Every node starts with the formula type "MyLanguage" unless Type is set later.
        /// </summary>
        private string _type = "MyLanguage";
        private string _nodeName;
        private bool _isMainIndicator;
        private bool _isGroup;
        private bool _isSystemGroup;
        private bool _isSelected;
        private bool _isCurrentEditIndicator;
        private bool _currentIsExpanded;
        private bool _showLeftIndicatorIcon;
        private string _sourceCode;
        private bool _isReadOnly;
        /// <summary>
        /// Cached group index. The CurrentGroup getter recomputes and overwrites it, and the setter
        /// compares against it. It starts at -1, so the first move to any valid index counts as a
        /// change.
        /// </summary>
        private int _currentGroup = -1;
        /// <summary>
        /// True only for nodes built with the parameterless constructor. The other constructors set
        /// it from isTxt or to false.
        /// </summary>
        private bool _isDraft = true;
        /// <summary>
        /// While true, ExtraYAxisValue setters update their values without writing the file.
        /// SetCurrentExtraYAxisParams raises it around its four assignments.
        /// </summary>
        public bool IsModifyExtraYaxis;
        private string _extraYAxisValue1 = string.Empty;
        private string _extraYAxisValue2 = string.Empty;
        private string _extraYAxisValue3 = string.Empty;
        private string _extraYAxisValue4 = string.Empty;
        #region 构造函数
        public LeftTreeViewItemViewModel()
        {
            Parent = null;
        }
        public LeftTreeViewItemViewModel(string nodeName, bool isMain, bool isSystemGroup, bool isGroup, bool isTxt = false)
        {
            // Fields are written directly, so building a node triggers none of the list, file or
            // handler work the property setters do. A group gets no left icon.
            _nodeName = nodeName;
            _isMainIndicator = isMain;
            _isSystemGroup = isSystemGroup;
            _isGroup = isGroup;
            _showLeftIndicatorIcon = !isGroup;
            _isDraft = isTxt;
        }
        /// <summary>
        /// A node of the cloud indicator tree (016 MyLanguageEditor): its kind is the
        /// IndicatorCloudEnum.IndicatorTypeEnum description, and it carries the indicator's (or the
        /// group's) id.
        /// </summary>
        public LeftTreeViewItemViewModel(string nodeName, bool isMain, string indicatorType, bool isGroup, string indicatorId)
        {
            // This constructor leaves _isSystemGroup false, so cloud nodes always take the
            // non-system paths in the setters.
            _nodeName = nodeName;
            _isMainIndicator = isMain;
            IndicatorTypeVM = indicatorType;
            _isGroup = isGroup;
            _showLeftIndicatorIcon = !isGroup;
            _isDraft = false;
            IndicatorId = indicatorId;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 父节点
        /// </summary>
        public LeftTreeViewItemViewModel Parent { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        public RangeObservableCollection<LeftTreeViewItemViewModel> ChildItems
        {
            get
            {
                // Reading ChildItems never yields null. If null was stored through the setter, the
                // next read replaces it with an empty collection without raising a notice.
                if (_childItems == null)
                {
                    _childItems = new RangeObservableCollection<LeftTreeViewItemViewModel>();
                }
                return _childItems;
            }
            set { OnPropertyChanged(value, ref this._childItems); }
        }
        /// <summary>
        /// 节点名称
        /// </summary>
        public string NodeName
        {
            get { return this._nodeName; }
            set
            {
                // The handler is told first, while NodeName still holds the old name, and it
                // receives the new name as its value.
                _propertyChangedHandler?.Invoke(
                    new PropertyChangedArgs(this, IsMainIndicator, value, PropertyChangeType.NameChanged));
                // The old name leaves MyLanguagePackNameList before the file move and is re-added
                // under the new name afterwards. This needs Parent to be set, since
                // Parent.NodeName is read.
                system_variable_instance.instance.MyLanguagePackNameList.Remove(NodeName);
                IndicatorFileHelper.TryMoveMyLanguageIndicator(Parent.NodeName,NodeName, value, IsMainIndicator, IsSystemGroup);
                // These steps run even when value equals the current name; in that case only the
                // change notice is skipped.
                this.OnPropertyChanged(value, ref this._nodeName);
                // The Contains check keeps the list free of a duplicate when the new name is
                // already listed.
                if (!system_variable_instance.instance.MyLanguagePackNameList.Contains(NodeName))
                {
                    system_variable_instance.instance.MyLanguagePackNameList.Add(NodeName);
                }
                // SaveIndicator runs after the field update, so it looks up the model by the new
                // name.
                SaveIndicator();
            }
        }
        /// <summary>
        /// 是否为主图指标
        /// </summary>
        public bool IsMainIndicator
        {
            get { return this._isMainIndicator; }
            set
            {
                // The old flag is kept so the handler can receive it and the file work can run
                // only on a real switch.
                var isMain = _isMainIndicator;
                this.OnPropertyChanged(value, ref this._isMainIndicator);
                if (value != isMain)
                {
                    // The handler receives the old flag as its second argument and the new one as
                    // text, for example "True" when moving to the main chart.
                    _propertyChangedHandler?.Invoke(
                        new PropertyChangedArgs(this, isMain, value.ToString(), PropertyChangeType.MainVicePlotPosition));
                    if (!IsSystemGroup)
                    {
                        // System-group indicators are not written back. For others, the stored
                        // model is saved only when its IsMain differs, which avoids rewriting an
                        // unchanged file.
                        var model = IndicatorConfig.GetIndicatorModel(NodeName, false);
                        if (model != null && model.IsMain != value)
                        {
                            model.IsMain = value;
                            IndicatorFileHelper.TrySaveCustomIndicatorModelToFile(model);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 是否分组
        /// </summary>
        public bool IsGroup
        {
            get { return this._isGroup; }
            set { this.OnPropertyChanged(value, ref this._isGroup); }
        }
        /// <summary>
        /// 公式类型
        /// </summary>
        public string Type
        {
            get { return this._type; }
            set
            {
                this.OnPropertyChanged(value, ref this._type);
            }
        }
        /// <summary>
        /// 是否系统自带分组
        /// </summary>
        public bool IsSystemGroup
        {
            get { return this._isSystemGroup; }
            set { this.OnPropertyChanged(value, ref this._isSystemGroup); }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool CurrentSelected
        {
            get { return this._isSelected; }
            set
            {
                this.OnPropertyChanged(value, ref this._isSelected);
            }
        }
        /// <summary>
        /// 是否当前正在编辑的指标
        /// </summary>
        public bool IsCurrentEditIndicator
        {
            get { return this._isCurrentEditIndicator; }
            set
            {
                this.OnPropertyChanged(value, ref this._isCurrentEditIndicator);
            }
        }
        /// <summary>
        /// 是否展开组
        /// </summary>
        public bool CurrentIsExpanded
        {
            get { return this._currentIsExpanded; }
            set
            {
                this.OnPropertyChanged(value, ref this._currentIsExpanded);
            }
        }
        /// <summary>
        /// 左侧指标显示首字母
        /// </summary>
        public bool ShowLeftIndicatorIcon
        {
            get { return this._showLeftIndicatorIcon; }
            set
            {
                this.OnPropertyChanged(value, ref this._showLeftIndicatorIcon);
            }
        }
        /// <summary>
        /// 所属组
        /// </summary>
        public int CurrentGroup
        {
            get
            {
                // For a group, the result is its index among its parent's children. For an
                // indicator, it is its group's index among the root's children. When the needed
                // parents are missing, it is 0. Example: a root with groups [A, B, C] and the node
                // inside C gives 2. IndexOf gives -1 if the node is not found.
                _currentGroup = 0;
                if (IsGroup)
                {
                    if (Parent != null)
                    {
                        _currentGroup = Parent.ChildItems.IndexOf(this);
                    }
                }
                else
                {
                    if (Parent != null && Parent.Parent != null)
                    {
                        _currentGroup = Parent.Parent.ChildItems.IndexOf(Parent);
                    }
                }
                return _currentGroup;
            }
            set
            {
                // Groups cannot be moved through this setter, and negative indexes are ignored.
                if (this._isGroup || value < 0)
                {
                    return;
                }
                // The grandparent is read before any change, so Parent and Parent.Parent must both
                // be set for an indicator.
                LeftTreeViewItemViewModel groupParent = Parent.Parent;
                // The comparison is against the cached index, which is refreshed on each getter
                // read.
                if (this._currentGroup != value)
                {
                    //指标移动，首先判断是否是系统分组
                    if (IsSystemGroup)
                    {
                        // A system-group indicator is never moved. Its index is only recorded and
                        // raised.
                        if (_currentGroup != value) 
                            OnPropertyChanged(value, ref this._currentGroup);
                        return;
                    }
                    // The node leaves its old group, joins the group at index value under the
                    // root, and has its file moved under the same name. value must be below the
                    // root's child count, or the indexer throws ArgumentOutOfRangeException.
                    Parent.ChildItems.Remove(this);
                    Parent = groupParent.ChildItems[value];
                    groupParent.ChildItems[value].ChildItems.Add(this);
                    IndicatorFileHelper.TryMoveMyLanguageIndicator(Parent.NodeName, NodeName, NodeName, IsMainIndicator, IsSystemGroup);
                    OnPropertyChanged(value, ref this._currentGroup);
                }
            } }
        /// <summary>
        /// 指标源码
        /// </summary>
        public string SourceCode
        {
            get { return this._sourceCode; }
            set
            {
                this.OnPropertyChanged(value, ref this._sourceCode);
            }
        }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool IsDraft
        {
            get { return this._isDraft; }
            set { this.OnPropertyChanged(value, ref this._isDraft); }
        }
        /// <summary>
        /// 指标只读
        /// </summary>
        public bool IsReadOnly
        {
            get { return this._isReadOnly; }
            set
            {
                // Clearing read-only always removes the name from the shared read-only list and
                // saves that list, even if the name was not listed.
                if (value == false)
                {
                    system_variable_instance.instance.UserMyLanguageReadonlyPackNameList.Remove(NodeName);
                    IndicatorFileHelper.SaveReadonlyIndicatorToFile();
                }
                else
                {
                    // Drafts are never added to the read-only list. They still get the flag set
                    // below, so a draft can show as read-only without being persisted.
                    if (!IsDraft)
                    {
                        if (!system_variable_instance.instance.UserMyLanguageReadonlyPackNameList.Contains(NodeName))
                        {
                            system_variable_instance.instance.UserMyLanguageReadonlyPackNameList.Add(NodeName);
                        }
                        IndicatorFileHelper.SaveReadonlyIndicatorToFile();
                    }

                }
                // The flag is stored after the list work, so listeners see it change only once the
                // file has been written.
                this.OnPropertyChanged(value, ref this._isReadOnly);
            }
        }

        /// <summary>
        /// <para>值：绘制扩展Y轴线，例如12,23,88</para>
        /// <para>回调:捕抓自定义统计图回调，扩展Y轴接受3个返回值</para>
        /// </summary>
        public string ExtraYAxisValue1
        {
            get { return this._extraYAxisValue1; }
            set
            {
                // An equal value returns before anything happens, so re-assigning a value neither
                // notifies nor saves.
                if (value == _extraYAxisValue1)
                {
                    return;
                }
                this.OnPropertyChanged(value, ref this._extraYAxisValue1);
                // Each separate assignment saves all four values together, unless
                // IsModifyExtraYaxis is holding saves back.
                if (!IsModifyExtraYaxis)
                {
                    SaveExtraYAxisParamsToFile();
                }
            }
        }
        /// <summary>
        /// <para>值：绘制扩展Y轴线，例如12,23,88</para>
        /// <para>回调:捕抓自定义统计图回调，扩展Y轴接受3个返回值</para>
        /// </summary>
        public string ExtraYAxisValue2
        {
            get { return this._extraYAxisValue2; }
            set
            {
                // Same as the first value: an unchanged value is ignored, and any other one
                // triggers a full save of the four values.
                if (value == _extraYAxisValue2)
                {
                    return;
                }
                this.OnPropertyChanged(value, ref this._extraYAxisValue2);
                if (!IsModifyExtraYaxis)
                {
                    SaveExtraYAxisParamsToFile();
                }
            }
        }
        /// <summary>
        /// <para>值：绘制扩展Y轴线，例如12,23,88</para>
        /// <para>回调:捕抓自定义统计图回调，扩展Y轴接受3个返回值</para>
        /// </summary>
        public string ExtraYAxisValue3
        {
            get { return this._extraYAxisValue3; }
            set
            {
                // Same as the first value: an unchanged value is ignored, and any other one
                // triggers a full save of the four values.
                if (value == _extraYAxisValue3)
                {
                    return;
                }
                this.OnPropertyChanged(value, ref this._extraYAxisValue3);
                if (!IsModifyExtraYaxis)
                {
                    SaveExtraYAxisParamsToFile();
                }
            }
        }
        /// <summary>
        /// <para>值：绘制扩展Y轴线，例如12,23,88</para>
        /// <para>回调:捕抓自定义统计图回调，扩展Y轴接受3个返回值</para>
        /// </summary>
        public string ExtraYAxisValue4
        {
            get { return this._extraYAxisValue4; }
            set
            {
                // Same as the first value: an unchanged value is ignored, and any other one
                // triggers a full save of the four values.
                if (value == _extraYAxisValue4)
                {
                    return;
                }
                this.OnPropertyChanged(value, ref this._extraYAxisValue4);
                if (!IsModifyExtraYaxis)
                {
                    SaveExtraYAxisParamsToFile();
                }
            }
        }

       

        #endregion

        #region 云指标
        /// <summary>
        /// Starts as an empty collection, so a node without notices still binds to a non-null list.
        /// </summary>
        private RangeObservableCollection<NoticeViewModel> _noticeVMCollection = new RangeObservableCollection<NoticeViewModel>();
        private bool _isAddedToChart;
        private bool _sourceCodeHasChanged;
        private bool _isUploadToSquare;
        private bool _isShowBacktestingIcon;
        private bool _restoreEnabled = true;
        private bool _isCanModify = true;

        /// <summary>The indicator's cloud (or temporary) id; a group's id.</summary>
        public string IndicatorId { get; set; }
        /// <summary>The IndicatorCloudEnum.IndicatorTypeEnum description of the node's kind.</summary>
        public string IndicatorTypeVM { get; set; }
        /// <summary>The name of the group the indicator is listed in.</summary>
        public string Category { get; set; }
        /// <summary>IsCloudSyncEnum: 0 kept locally, 1 in the cloud.</summary>
        public long IsCloudSync { get; set; }
        /// <summary>
        /// Like the other auto-properties in this region, these raise no change notice, so bound
        /// views are not told when they change.
        /// </summary>
        public string Description { get; set; }
        public string IndicatorKey { get; set; }
        /// <summary>The indicator's name, which its node shows.</summary>
        public string IndicatorName => NodeName;
        /// <summary>A top node of a tree (main chart, deputy chart, custom, system, square).</summary>
        public bool IsRootGroup { get; set; }
        public int Digit { get; set; }
        /// <summary>For a main-chart indicator: 1 when it is drawn on the candles' own axis.</summary>
        public int AttachedType { get; set; }
        public int IndicatorVersion { get; set; }
        /// <summary>The placeholder row of an empty square group that invites adding one.</summary>
        public bool IsShowSquareAddTip { get; set; }

        /// <summary>The notice functions the indicator's source calls.</summary>
        public RangeObservableCollection<NoticeViewModel> NoticeVMCollection
        {
            get { return _noticeVMCollection; }
            set { OnPropertyChanged(value, ref _noticeVMCollection); }
        }
        /// <summary>The indicator is drawn on the chart the editor was opened from.</summary>
        public bool IsAddedToChart
        {
            get { return _isAddedToChart; }
            set { OnPropertyChanged(value, ref _isAddedToChart); }
        }
        /// <summary>The source was edited since it was last applied.</summary>
        public bool SourceCodeHasChanged
        {
            get { return _sourceCodeHasChanged; }
            set { OnPropertyChanged(value, ref _sourceCodeHasChanged); }
        }
        public bool IsUploadToSquare
        {
            get { return _isUploadToSquare; }
            set { OnPropertyChanged(value, ref _isUploadToSquare); }
        }
        public bool IsShowBacktestingIcon
        {
            get { return _isShowBacktestingIcon; }
            set { OnPropertyChanged(value, ref _isShowBacktestingIcon); }
        }
        /// <summary>A system indicator's restore-to-default is offered.</summary>
        public bool RestoreEnabled
        {
            get { return _restoreEnabled; }
            set { OnPropertyChanged(value, ref _restoreEnabled); }
        }
        /// <summary>The user may edit the indicator (not a system or encrypted one).</summary>
        public bool IsCanModify
        {
            get { return _isCanModify; }
            set { OnPropertyChanged(value, ref _isCanModify); }
        }

        /// <summary>Fills what an indicator node shows beside its name, without the file writes of the IsReadOnly setter.</summary>
        public void InitOtherData(string category, bool isReadOnly, int digit, string sourceCode, string indicatorKey, int attachedType)
        {
            // SourceCode goes through its property and raises a notice. The other values are
            // written without one, and _isReadOnly is set directly to bypass the read-only list
            // and its file.
            Category = category;
            _isReadOnly = isReadOnly;
            Digit = digit;
            SourceCode = sourceCode;
            IndicatorKey = indicatorKey;
            AttachedType = attachedType;
        }

        /// <summary>Records the index of the group the indicator is listed in, telling the group picker only when asked.</summary>
        public void SetCurrentGroup(int groupIndex, bool isNeedNotify)
        {
            // The index is stored only in the cache. The node is not moved, and the CurrentGroup
            // getter will still recompute from the tree.
            _currentGroup = groupIndex;
            if (isNeedNotify)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentGroup)));
            }
        }
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged<T>(T value, ref T result,
            [CallerMemberName] string propertyName = null)
        {
            // Assigns and raises the caller's property name only when object.Equals sees a
            // difference. The setters that do file work run it whether or not this reports a
            // change.
            if (!object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }

        #endregion
        /// <summary>
        /// 保存指标
        /// </summary>
        private void SaveIndicator()
        {
            // A name with no stored model is not saved. System-group nodes pass IsSystemGroup so
            // the save can tell them apart.
            var indicatorModel = IndicatorConfig.GetIndicatorModel(NodeName, false);
            if (indicatorModel != null)
            {
                IndicatorFileHelper.TrySaveMyLanguageFile(indicatorModel, IsSystemGroup);
            }
        }
        /// <summary>
        /// 保存扩展轴参数到文件
        /// </summary>
        private void SaveExtraYAxisParamsToFile()
        {
            // System-group indicators never have their extra Y-axis values written, and neither do
            // names with no stored model.
            if (IsSystemGroup)
            {
                return;
            }
            var model = IndicatorConfig.GetIndicatorModel(NodeName, false);
            if (model != null)
            {
                // The four values are joined in order with commas, keeping empty ones. For example
                // "12", "23", "" and "" become "12,23,,".
                var extraYLinesStr = ExtraYAxisValue1 + "," + ExtraYAxisValue2 + "," + ExtraYAxisValue3 + "," + ExtraYAxisValue4;
                model.ExtraYLines = extraYLinesStr;
                IndicatorFileHelper.TrySaveCustomIndicatorModelToFile(model);
            }
        }

        /// <summary>
        /// 设置组和指标右键弹出菜单的UI引用
        /// </summary>
        /// <param name="groupMenu"></param>
        /// <param name="indicatorMenu"></param>
        public static void SetMenu(ContextMenu groupMenu, ContextMenu indicatorMenu)
        {
            // A null argument keeps the menu already held, so each menu can be supplied on its
            // own. The menus are static and shared by every node.
            if (groupMenu != null && groupMenu != _groupRightButtonUpMenu)
            {
                _groupRightButtonUpMenu = groupMenu;
            }
            if (indicatorMenu != null && indicatorMenu != _indicatorRightButtonUpMenu)
            {
                _indicatorRightButtonUpMenu = indicatorMenu;
            }
        }

        public static void SetCurrentEditIndicatorItem(LeftTreeViewItemViewModel leftTreeViewItem)
        {
            // Lets the view set or clear the edit item directly. The next double-click on a
            // different node clears this item's edit flag.
            _currentEditItem = leftTreeViewItem;
        }
        /// <summary>
        /// 设置拖动TabItem和处理拖动事件
        /// </summary>
        /// <param name="addDragTabItemHandler">拖动TabItem处理方法</param>
        /// <param name="closeDragTabItemHandler">关闭TabItem处理方法</param>
        /// <param name="clickDragTabItemHandler">单击TabItem处理方法</param>
        /// <param name="propertyChangedHandler">指标属性修改处理方法</param>
        public static void SetHandler(Action<LeftTreeViewItemViewModel> addDragTabItemHandler
            , Action<LeftTreeViewItemViewModel> closeDragTabItemHandler
            , Action<LeftTreeViewItemViewModel> clickDragTabItemHandler
            , Action<PropertyChangedArgs> propertyChangedHandler)
        {
            // Each null argument leaves the matching handler unchanged, so the handlers can be
            // installed in separate calls.
            if (addDragTabItemHandler != null)
            {
                _addDragTabItemHandler = addDragTabItemHandler;
            }
            if (closeDragTabItemHandler != null)
            {
                _closeIconDragTabItemHandler = closeDragTabItemHandler;
            }
            if (clickDragTabItemHandler != null)
            {
                _clickDragTabItemHandler = clickDragTabItemHandler;
            }
            if (propertyChangedHandler != null)
            {
                _propertyChangedHandler = propertyChangedHandler;
            }
        }

        /// <summary>
        /// 左侧树节点右键弹出菜单事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TreeViewItemRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid grid)
            {
                if (((FrameworkElement)sender).DataContext is LeftTreeViewItemViewModel leftTreeViewItem)
                {
                    // The event is marked handled for every node with a tree DataContext, even
                    // when no menu opens.
                    e.Handled = true;
                    if (leftTreeViewItem.IsGroup)
                    {
                        // System groups get no menu, and neither does a group menu that was never
                        // supplied through SetMenu.
                        if (!leftTreeViewItem.IsSystemGroup)
                        {
                            if (_groupRightButtonUpMenu == null)
                            {
                                return;
                            }
                            // The menu's third and fourth items are disabled for the group named
                            // "默认分组" and enabled for every other group. The test reads this node's
                            // name, while the other tests read the Grid's DataContext.
                            if (this.NodeName == "默认分组")
                            {
                                ((_groupRightButtonUpMenu.Items[2] as MenuItem)).IsEnabled = false;
                                ((_groupRightButtonUpMenu.Items[3] as MenuItem)).IsEnabled = false;
                            }
                            else
                            {
                                ((_groupRightButtonUpMenu.Items[2] as MenuItem)).IsEnabled = true;
                                ((_groupRightButtonUpMenu.Items[3] as MenuItem)).IsEnabled = true;
                            }
                            // The menu opens at the mouse position over the clicked Grid.
                            _groupRightButtonUpMenu.PlacementTarget = grid;
                            _groupRightButtonUpMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                            _groupRightButtonUpMenu.IsOpen = true;
                        }
                    }
                    else
                    {
                        // Indicators in a system group get no context menu.
                        if (_indicatorRightButtonUpMenu == null || leftTreeViewItem.IsSystemGroup)
                        {
                            return;
                        }
                        _indicatorRightButtonUpMenu.PlacementTarget = grid;
                        _indicatorRightButtonUpMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                        _indicatorRightButtonUpMenu.IsOpen = true;
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标按下左侧树节点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TreeViewItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(sender is Grid)
            {
                if(((FrameworkElement)sender).DataContext is LeftTreeViewItemViewModel viewItem)
                {
                    // A right-button press selects the node first, so the context menu opened on
                    // button-up acts on that node.
                    if (e.RightButton == MouseButtonState.Pressed)
                    {
                        viewItem.CurrentSelected = true;
                    }
                    if (!viewItem.IsGroup)
                    {
                        // Only a double-click opens an indicator for editing. It moves the edit
                        // flag and hands the node to the add-tab handler.
                        if (e.ClickCount == 2)
                        {
                            //标记当前指标正在被编辑
                            if (_currentEditItem != null && this != _currentEditItem)
                            {
                                // The previous edit item is cleared only when it is not the node
                                // whose handler runs. viewItem then becomes the edit item either
                                // way.
                                _currentEditItem.IsCurrentEditIndicator = false;
                            }
                            viewItem.IsCurrentEditIndicator = true;
                            _currentEditItem = viewItem;
                            _addDragTabItemHandler?.Invoke(viewItem);
                        }
                    }
                    else
                    {
                        // 当目录文件夹的时候 单击的事件判断 单击文件文件夹
                        if (!(e.Source is System.Windows.Controls.Primitives.ToggleButton))
                        {
                            // A left click on a group's row flips its expansion unless the
                            // ToggleButton was the source. A right click leaves the group's
                            // expansion as it is.
                            if (e.RightButton != MouseButtonState.Pressed)
                            {
                                viewItem.CurrentIsExpanded = !viewItem.CurrentIsExpanded;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 拖拉编辑value关闭按钮鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DragTabItemCloseIconPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs only when the sender is the WeldalioIcon and the event comes from an icon. The
            // close handler then receives the tab's node.
            if (sender is Weldalio.UI.Controls.WeldalioIcon)
            {
                if (((FrameworkElement)sender).DataContext is LeftTreeViewItemViewModel viewItem)
                {
                    if (e.Source is Weldalio.UI.Controls.WeldalioIcon)
                    {
                        _closeIconDragTabItemHandler?.Invoke(viewItem);
                        // 阻止进入外面的grid绑定来处理当前选中的tabItem DragEditMouseLeftButtonDownHandler
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// 拖拉编辑区域点击的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DragTabItemLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Together with the close icon's handler marking the event handled, this check keeps a
            // click on the close icon from also activating the tab.
            if (sender is Border)
            {
                if (((FrameworkElement)sender).DataContext is LeftTreeViewItemViewModel viewItem)
                {
                    // 避免点击关闭触发到这个事件
                    if (!(e.Source is Weldalio.UI.Controls.WeldalioIcon))
                    {
                        _clickDragTabItemHandler?.Invoke(viewItem);
                    }
                }
            }
        }
        /// <summary>
        /// 设置扩展指标的参数
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="val3"></param>
        /// <param name="val4"></param>
        public void SetCurrentExtraYAxisParams(string val1, string val2, string val3, string val4)
        {
            // The flag is held true for all four assignments, so the values update and notify but
            // nothing is written to the file. Changed values are then unsaved until a later single
            // assignment saves all four.
            IsModifyExtraYaxis = true;
            ExtraYAxisValue1 = val1;
            ExtraYAxisValue2 = val2;
            ExtraYAxisValue3 = val3;
            ExtraYAxisValue4 = val4;
            IsModifyExtraYaxis = false;
        }
    }
}
