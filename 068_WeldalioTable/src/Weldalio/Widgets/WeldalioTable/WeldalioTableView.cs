/*
 * Draws a quotation-style table directly onto a DockPanel through a collection of drawing visuals:
 * area highlight, mouse-over band, selection highlight, grid lines, divider lines, header and a
 * drag overlay, plus column visuals supplied by the active column strategy. Rows, securities and
 * cell data come from the IMediator, which holds the per-area security lists, the current page's
 * column data and a concurrent dictionary of pushed fields. Callers first compute layout with
 * CalTableRowAndColumnInfo, then draw with DrawTableLayout and DrawAllTableData, and refresh
 * single columns through the push methods. Mouse handlers turn coordinates into row indexes
 * (CalCurMouseIndex) and columns (the column strategy), keep single and multi selection, column
 * moves, column resizing and row drags, and report every outcome through the
 * WeldalioTableEventChanged callback. A timer on a background thread re-checks hovered code-cell
 * badges and redraws their column once the pointer leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;

using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Widgets.WeldalioTable.InternalModule.Base;
using Weldalio.DataModel.Business;
using Weldalio.Table.ZenleTor.InternalModule.Visuals;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Datas.Telsatix;
using HitTestResult = Weldalio.Table.HitTestResult;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// Rendering goes through Visuals, exposed by the VisualChildrenCount and GetVisualChild
    /// overrides, so anything added to that collection is drawn as a child of the panel; hosted
    /// controls such as custom rows and the order panel go into DrawingCanvas instead.
    /// </summary>
    public class WeldalioTableView : DockPanel, ITableViewInterface, IDisposable
    {
        /// <summary>
        /// First absolute row shown on screen, stored by DrawAllTableData before it marshals to the
        /// UI thread; DrawHightArea subtracts it from a custom model's absolute row numbers, so
        /// marked row 105 with RowBeginIndex 100 is drawn on screen row 5.
        /// </summary>
        public int RowBeginIndex;
        /// <summary>
        /// Backing field for ColumnCount; the setter also hands the value to the current column
        /// strategy.
        /// </summary>
        private int _ColumnCount;

        #region Member
        /// <summary>
        /// The gesture in progress between mouse down and mouse up: DragingColumnWidth is armed by
        /// a press on a header boundary, DragingColumn by moving over the header while pressed, and
        /// MouseUp acts on the stored value and resets it to None.
        /// </summary>
        private enum EnumDragingType { None, DragingColumn, DragingRow, DragingColumnWidth };
        /// <summary>
        /// Sentinels returned by CalCurMouseIndex; all are negative so they can never be confused
        /// with a real row index, which starts at 0.
        /// </summary>
        private enum RowIndex
        {
            Nothing = -3,
            Header = -2,  //index == -2 is Header rowIndex
            Other = -1,
        }

        /// <summary>
        /// Holds the style flags behind TableDisplayStyle; read through IsExistStyle as a bit mask.
        /// </summary>
        private WeldalioTableDisplayStyle _tableDisplayStyle { get; set; }
        #endregion

        #region properties

        /// <summary>
        /// The setter clears CustomModels on every assignment, even when the same style is set
        /// again. The strategy's data is cleared only when the style really changes and Visuals
        /// holds more than the built-in visuals; that strategy is picked before the new style is
        /// stored.
        /// </summary>
        public WeldalioTableDisplayStyle TableDisplayStyle { get => _tableDisplayStyle;
            set
            {
                CustomModels.Clear(); // 清楚Tab 残留组件
                if (_tableDisplayStyle != value)
                {
                    // _defaultVisualsCount is the count right after InitVisuals, so a larger count
                    // means visuals were added beyond the seven built-in ones.
                    if (Visuals.Count > _defaultVisualsCount)
                    {
                        CurrentStrategy.ClearData();
                    }
                    _tableDisplayStyle = value;
                }
            }
        }

        /// <summary>
        /// True only when every bit of style is set in TableDisplayStyle: with style A|B and only A
        /// stored, the AND gives A, which differs from A|B, so the result is false. A style with no
        /// bits set always yields true.
        /// </summary>
        public bool IsExistStyle(WeldalioTableDisplayStyle style)
        {
            return (TableDisplayStyle & style) == style;
        }

        /// <summary>
        /// Base row height in pixels; DrawGridLine adds one to it before fitting rows into the
        /// available height.
        /// </summary>
        public int RowHeight = 25;
        /// <summary>
        /// Y boundary of the header: CalCurMouseIndex treats any Y above 0 and below it as the
        /// header row, and DrawGridLine starts the first data row at this Y.
        /// </summary>
        public int RowHeaderHeight = 23;
        public double ColumnBeginWidth { get; set; }

        /// <summary>
        /// Row layout for the visible rows (top Y and height of each), rebuilt by DrawGridLine for
        /// NormalType or by the row strategy's CalcRow; hit testing, highlights, grid lines and
        /// column visuals all read the same list.
        /// </summary>
        private List<RowInfo> _listRowInfo = new List<RowInfo>();
        /// <summary>
        /// Supplies the security lists per area key, the data being drawn and the pushed-field
        /// dictionary; the view writes CurDrawData and OtherAreaColumnDatas back into it in
        /// DrawAllTableDataInUiThread.
        /// </summary>
        private IMediator _tableMediator;
        
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, which
        /// is why TimerPopup_Elapsed reaches the mouse and the visuals only through the dispatcher.
        /// The constructor sets a 200 ms interval.
        /// </summary>
        private System.Timers.Timer _timerPopup = new System.Timers.Timer();
        private SelectIndexModel _defaultSelectIndexModel = new SelectIndexModel() { Index = -1 };
        /// <summary>
        /// 计算列表数据上下文
        /// </summary>
        private List<ITableColumnStrategy> _coloumnStrategies = new List<ITableColumnStrategy>();
        /// <summary>
        /// Row strategies in priority order; CurrentRowStrategy takes the first one whose
        /// CanExecute returns true.
        /// </summary>
        private List<ITableRowStrategy> _rowStrategies = new List<ITableRowStrategy>();
        /// <summary>
        /// Re-evaluated on every access; the first registered strategy that accepts this view wins,
        /// so TShapeQuotationStrategy is preferred over DefaultTableColumnStrategy. First throws
        /// InvalidOperationException if none accepts, including before RegisterTableStrategy has
        /// run.
        /// </summary>
        internal ITableColumnStrategy CurrentStrategy => this._coloumnStrategies.First(strategy => strategy.CanExecute(this));

        /// <summary>
        /// DefaultTableRowStrategy is registered before RollingTableRowStrategy, so whenever both
        /// can execute the default one is used.
        /// </summary>
        internal ITableRowStrategy CurrentRowStrategy => this._rowStrategies.First(strategy => strategy.CanExecute());

        /// <summary>
        /// Called at the end of the constructor; the registration order here sets the priority used
        /// by CurrentStrategy and CurrentRowStrategy.
        /// </summary>
        private void RegisterTableStrategy()
        {
            this._coloumnStrategies.Add(new TShapeQuotationStrategy(this));
            this._coloumnStrategies.Add(new DefaultTableColumnStrategy(this));
            this._rowStrategies.Add(new DefaultTableRowStrategy(this));
            this._rowStrategies.Add(new RollingTableRowStrategy(this));
        }

        /// <summary>
        /// DrawGridLine rebuilds _listRowInfo itself only for NormalType; with any other value it
        /// draws whatever row layout is already in the list.
        /// </summary>
        public RowRulesType RowsHighType { get; set; }
        /// <summary>
        /// When false, Ctrl or Shift clicks fall back to single selection and dragging across rows
        /// with the button held does not extend the selection.
        /// </summary>
        public bool IsEnableMultiSelect { get; set; } = true;
        /// <summary>
        /// Models for custom rows that are shown as hosted controls; their controls are sized in
        /// ResizeCustomModels and their highlight areas drawn in DrawHighLightArea.
        /// </summary>
        internal List<CustomModelBase> CustomModels { get; set; } = new List<CustomModelBase>();

        /// <summary>
        /// Created in InitVisuals with this panel as the parent; the order of its items is the
        /// drawing order, later items on top.
        /// </summary>
        public VisualCollection Visuals { get; set; }
        /// <summary>
        /// Must be set before any custom row control or the order panel is created, since both are
        /// added to its Children.
        /// </summary>
        public Canvas DrawingCanvas { get; set; }
        public IDDtos LastColumn { get; set; }

        #region Visuals
        GridLineVisual _gridLineVisual = new GridLineVisual();
        DividerLineVisual _dividerLineVisual = new DividerLineVisual();
        /// <summary>
        /// Kept so that every DrawGridLine call can redraw the divider lines against the new row
        /// layout; null until SetDividerLines is called.
        /// </summary>
        private IReadOnlyList<DividerLineItem> _dividerLines;
        HeaderVisual _headerVisual = new HeaderVisual();
        AreaHighLightVisual _areahighLightVisual = new AreaHighLightVisual();
        HighLightVisual _highLightVisual = new HighLightVisual();
        MouseOverVisual _mouseOverVisual = new MouseOverVisual();
        DragVisual _dragVisual = new DragVisual();
        List<ColumnVisual> _listColumnVisuals = new List<ColumnVisual>();
        /// <summary>
        /// One hosted control per custom model Id, created on first use by CreateCustomControl and
        /// reused after that.
        /// </summary>
        private Dictionary<Guid, FrameworkElement> CustomUIModules = new Dictionary<Guid, FrameworkElement>();
        #endregion

        /// <summary>
        /// Passed to the highlight visuals so selected rows are drawn in their focused or unfocused
        /// form; GotFocus and LostFocus switch it and redraw.
        /// </summary>
        private bool _isFocus = true;
        private bool _isDefaultGetFocus = true;
        /// <summary>
        /// Setting it also sets _isFocus, so the selection is drawn as focused or unfocused
        /// accordingly before any focus event arrives.
        /// </summary>
        public bool IsDefaultGetFocus
        {
            get { return _isDefaultGetFocus; }
            set
            {
                _isDefaultGetFocus = value;
                _isFocus = value;
            }
        }
        /// <summary>
        /// The security the selection follows: SetFollowCode looks it up in the list to select its
        /// row again, and ResetFollowCode sets it to BadSecurity.
        /// </summary>
        public Security FollowCode { get; set; }
        private SelectIndexModel _selectRowIndex = new SelectIndexModel();
        /// <summary>
        /// The current single-row selection, used as the anchor for Shift clicks and as the source
        /// row in a row drag.
        /// </summary>
        public SelectIndexModel SelectRowIndex
        {
            get => _selectRowIndex;
            // Assigning replaces any multi-selection with this one row and redraws the highlight.
            // When the index lies inside the area's security list, that security becomes the only
            // selected one and the follow code; an out-of-range index such as -1 still clears the
            // multi-selection but leaves SelectedSecurities as it was.
            set
            {
                // Re-assigning a value equal by == to the current one while a row and a security
                // are selected does nothing, so no redraw and no event follow.
                if (value.Index >= 0 && _selectRowIndex == value &&
                    _multiSelectRowIndexs.Count > 0 && SelectedSecurities.Count > 0)
                {
                    return;
                }
                // Copied into a new set before the selection changes, so the comparison below sees
                // the previous selection.
                HashSet<Security> _oldSecurities = SelectedSecurities.ToHashSet();

                _multiSelectRowIndexs.Clear();
                _multiSelectRowIndexs.Add(value);
                _selectRowIndex = value;
                // ExecuteOnUiThread runs the redraw inline on the UI thread and otherwise waits on
                // Dispatcher.Invoke, so the setter may be called from any thread.
                ExecuteOnUiThread(() => { HighLightSelectRow(this._multiSelectRowIndexs, new SelectIndexModel()); });

                var listSecurity = _tableMediator.GetListSecurities(value.AreaKey);
                if (value.Index >= 0 && value.Index < listSecurity.Count)
                {
                    SelectedSecurities.Clear(); SelectedSecurities.Add(listSecurity[value.Index]);
                    this.FollowCode = this.SelectedSecurities.First();
                }
                // SelectChanged is raised only when the set of selected securities is non-empty
                // and differs from the one before the assignment.
                if (WeldalioTableEventChanged != null && SelectedSecurities.Count > 0 && !_oldSecurities.SetEquals(this.SelectedSecurities))
                    WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.SelectChanged, Args1 = this.SelectedSecurities.First() });
            }
        }

        /// <summary>
        /// Gates moving columns by dragging the header; the row-drag branch of MouseUp checks this
        /// flag as well.
        /// </summary>
        public bool EnableDragColumn { get; set; } = true;

        /// <summary>
        /// When on, a pressed pointer that has moved less than 3 px horizontally from the press
        /// point is ignored by MouseMove.
        /// </summary>
        public bool EnableDragRow { get; set; }

        /// <summary>
        /// Controls the hand cursor and the column-name tooltip shown when hovering the header.
        /// </summary>
        public bool EnableHeaderEdit { get; set; } = true;
        #endregion

        #region Member
        /// <summary>
        /// The press row, and the selection as it stood right after the press; each drag move
        /// restores the selection from these copies before adding the dragged range, and MouseUp
        /// clears them.
        /// </summary>
        private SelectIndexModel _firstMouseDownIndex = new SelectIndexModel();
        private HashSet<SelectIndexModel> _firstMouseDownSelectRowIndexs = new HashSet<SelectIndexModel>();
        private HashSet<Security> _firstMouseDownSelectedSecurities { get; set; } = new HashSet<Security>();
        /// <summary>
        /// Header tooltip; its Tag holds the SelectColumnInfo it was opened for, so
        /// HandleMouseHover can tell when the pointer reaches another column.
        /// </summary>
        ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// Guards _listPopupCell, which the UI thread appends to in HandleMouseOverCellItem while
        /// the timer thread reads and replaces it.
        /// </summary>
        readonly object _lockObject = new object();
        /// <summary>
        /// Pairs of field id and code cell whose badge was under the pointer; the timer redraws
        /// that column once the pointer has left the badge and drops the pair.
        /// </summary>
        private List<KeyValuePair<uint, CellDataBase>> _listPopupCell = new List<KeyValuePair<uint, CellDataBase>>();
        
        #endregion


        /// <summary>
        /// Resource key of the tooltip's default text, applied through set_ui_text.
        /// </summary>
        public static string ModifyHeaderKey = "WeldalioTable.HeaderTip";



        /// <summary>一维坐标集</summary>
        private int _lastMouseYIndex = -1;

        /// <summary>
        /// Top and bottom Y of the row cached in _lastMouseYIndex; -1 means nothing is cached yet.
        /// </summary>
        private double _lastRowUp = -1;
        private double _lastRowDown = -1;
        /// <summary>
        /// 多行选中索引
        /// </summary>
        private HashSet<SelectIndexModel> _multiSelectRowIndexs = new HashSet<SelectIndexModel>();
        /// <summary>
        /// Securities behind the selected rows. SelectAll and drag selection replace the set
        /// object, so a reference held from earlier may no longer be the live one.
        /// </summary>
        public HashSet<Security> SelectedSecurities { get; set; } = new HashSet<Security>();

        /// <summary>
        /// 头部信息
        /// </summary>
        public List<IDDtos> ListAllHeaderItems { get; set; } = new List<Table.BaseModel.IDDtos>();
        /// <summary>
        /// Positions in this list match the column positions in CurDrawData; FindFieldInListHead
        /// and FindCellDataItem turn a field id into a column index through that match.
        /// </summary>
        public List<IDDtos> ListCurrentDisplayHeaderItems { get; set; } = new List<IDDtos>();
        public Dictionary<string, List<IDDtos>> OtherDisplayHeaderItems { get; set; } = new Dictionary<string, List<IDDtos>>();

        /// <summary>
        /// Comes from the mediator's total, not from the rows laid out on screen.
        /// </summary>
        public int DataRowCount
        {
            get
            {
                return _tableMediator.TotalDataRowCount;
            }
        }
        /// <summary>
        /// 显示有多少列 0:全部显示
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return _ColumnCount;
            }
            // When the value changes, the strategy receives it; if the new count exceeds the
            // visual count measured before, the drag visual is removed and added again so it
            // becomes the last child and stays drawn above the column visuals.
            set
            {
                if (_ColumnCount != value)
                {
                    var count = CurrentStrategy.GetColumnsVisualCount();
                    CurrentStrategy.ColumnCount = value;
                    if (value > count)
                    {
                        Visuals.Remove(_dragVisual);
                        Visuals.Add(_dragVisual);
                    }
                }
                _ColumnCount = value;
            }
        }
        /// <summary>
        /// DrawGridLine lays out exactly this many rows for NormalType.
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// The rows laid out whole above the view's bottom edge.
        /// </summary>
        public int CompleteRowCount => _listRowInfo.Count(row => row.RowY + row.RowHeight <= ActualHeight);

        /// <summary>
        /// Passed to the grid and header visuals for drawing the frozen column background.
        /// </summary>
        public string FrozenbackgroundKey { get; set; }

        /// <summary>
        /// Set by a press outside the header and cleared on mouse up, or by MouseMove when the left
        /// button is no longer down.
        /// </summary>
        bool _isMouseDown = false;
        /// <summary>
        /// Press point; during a column-width drag its X is advanced to the pointer on each move so
        /// each move only adds the new distance.
        /// </summary>
        Point _mouseDownPoint = new Point(0, 0);
        EnumDragingType _dragingType = EnumDragingType.None;
        /// <summary>
        /// Column being moved or resized; set on a boundary press or on the first drag move, and
        /// cleared when a move or resize ends.
        /// </summary>
        IDDtos _dragIddtos = null;
        /// <summary>
        /// Column layout computed by CalTableRowAndColumnInfo; while it is null, GetCurSelectColumn
        /// returns an empty SelectColumnInfo and selection highlights span the full width.
        /// </summary>
        TableColumnInfo _curScreenColumnInfo = null;
        /// <summary>
        /// Sort indicator panel placed on DrawingCanvas; only the first panel passed to
        /// SetOrderPanel is kept.
        /// </summary>
        object _orderPanel = null;

        /// <summary>
        /// Number of built-in visuals added by InitVisuals; TableDisplayStyle compares
        /// Visuals.Count against it.
        /// </summary>
        private int _defaultVisualsCount;
        static object _objLock = new object();
        /// <summary>
        /// Lower limit in pixels for a column width while resizing.
        /// </summary>
        static readonly int _minWidth = 20;

        /// <summary>
        /// Visuals are built before the input handlers are attached, and the strategies are
        /// registered last, so nothing in the constructor depends on CurrentStrategy.
        /// </summary>
        public WeldalioTableView(IMediator mediator)
        {
            _tableMediator = mediator;
            SetResourceReference(BackgroundProperty, BrushKeys.F1);
            Focusable = true;
            Focus();
            InitVisuals();
            this.FocusVisualStyle = null;
            this.MouseMove += WeldalioTableView_MouseMove;
            this.MouseDown += WeldalioTableView_MouseDown;
            this.MouseUp += WeldalioTableView_MouseUp;
            this.MouseLeave += WeldalioTableView_MouseLeave;

            this._timerPopup.Interval = 200;
            this._timerPopup.Elapsed += TimerPopup_Elapsed;

            this.GotFocus += WeldalioTableView_GotFocus;
            this.LostFocus += WeldalioTableView_LostFocus;

            IsVisibleChanged += WeldalioTableView_IsVisibleChanged;

            SizeChanged += WeldalioTableView_SizeChanged;

            set_ui_text(_toolTip, ModifyHeaderKey);

            RegisterTableStrategy();
        }

        /// <summary>
        /// Returns false and leaves the content untouched for a null or empty key; otherwise binds
        /// the content to the resource key and returns true.
        /// </summary>
        public static bool set_ui_text(ContentControl cc, string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ContentControlExtension.SetContentKey(cc, key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clips drawing to the panel's own bounds so visuals laid out beyond the edges do not
        /// paint outside; a size with a zero dimension keeps the earlier clip.
        /// </summary>
        private void WeldalioTableView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
            {
                Clip = new RectangleGeometry(new Rect(0, 0, e.NewSize.Width, e.NewSize.Height), 0, 0);
            }
        }


        /// <summary>
        /// 初始化可视化控件    _defaultVisualsCount
        /// </summary>
        private void InitVisuals()
        {
            // Adds the seven built-in visuals in drawing order: the area highlight at the bottom,
            // then hover, selection, grid lines, divider lines and header, with the drag overlay
            // last so it is drawn on top; the count is recorded as _defaultVisualsCount.
            VisualCollection _ViscualCollection = new VisualCollection(this);


            _ViscualCollection.Add(_areahighLightVisual);


            _ViscualCollection.Add(_mouseOverVisual);
            _ViscualCollection.Add(_highLightVisual);
            _ViscualCollection.Add(_gridLineVisual);
            _ViscualCollection.Add(_dividerLineVisual);
            _ViscualCollection.Add(_headerVisual);

            _ViscualCollection.Add(_dragVisual);
            Visuals = _ViscualCollection;
            _defaultVisualsCount = Visuals.Count;
        }

        /// <summary>
        /// Leaving the panel redraws the hover band for an empty SelectIndexModel and closes the
        /// header tooltip.
        /// </summary>
        private void WeldalioTableView_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseOverSelectRow(new SelectIndexModel());

            if (_toolTip.IsOpen)
                _toolTip.IsOpen = false;
        }

        /// <summary>
        /// Focus and the theme refresh are queued with BeginInvoke, so they run after the
        /// visibility change has finished instead of inside its handler.
        /// </summary>
        private void WeldalioTableView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Focus();
                    this.HandleThemeColorChanged();
                }));
            }
        }

        /// <summary>
        /// Redraws the selection in its unfocused form; the mouse-over index passed is a fresh
        /// SelectIndexModel.
        /// </summary>
        private void WeldalioTableView_LostFocus(object sender, RoutedEventArgs e)
        {
            _isFocus = false;
            HighLightSelectRow(this._multiSelectRowIndexs, new SelectIndexModel());
        }

        /// <summary>
        /// Redraws the selection in its focused form, the counterpart of LostFocus.
        /// </summary>
        private void WeldalioTableView_GotFocus(object sender, RoutedEventArgs e)
        {
            _isFocus = true;
            HighLightSelectRow(this._multiSelectRowIndexs, new SelectIndexModel());
        }

        /// <summary>
        /// The hover band is limited to the rectangle the column strategy gives for the index's
        /// area key, starting at that rectangle's left edge.
        /// </summary>
        private void MouseOverSelectRow(SelectIndexModel mouseOverIndex)
        {
            var selectRect = CurrentStrategy.GetSelectAreaRect(mouseOverIndex.AreaKey);
            _mouseOverVisual.DoPlot(mouseOverIndex.Index, selectRect.Width, selectRect.Height, _listRowInfo, selectRect.Left);
        }

        /// <summary>选中当前点所在的行</summary>
        private void HighLightSelectRow(HashSet<SelectIndexModel> selectRowIndexs, SelectIndexModel mouseOverIndex)
        {
            // The full-width path is taken when more than one row is selected, before the column
            // layout exists, or when the layout has no per-area widths; with two selected rows the
            // band runs from X 0 over the whole width even if the table is split into areas.
            if (selectRowIndexs.Count > 1 || _curScreenColumnInfo == null || _curScreenColumnInfo.DictColumnWidthInfo == null)
            {
                _highLightVisual.DoPlot(selectRowIndexs.Select(m => m.Index).ToHashSet(), ActualWidth, ActualHeight, _listRowInfo, _isFocus, 0);
                _mouseOverVisual.DoPlot(mouseOverIndex.Index, ActualWidth, ActualHeight, _listRowInfo, 0);
            }
            else
            {
                MuiltiAreaHighSelectRow(selectRowIndexs.ToHashSet(), mouseOverIndex);
            }
        }

        /// <summary>
        /// The selection band uses the area of the first selected entry only, or an empty area key
        /// when nothing is selected; the hover band uses the area of the hovered index.
        /// </summary>
        private void MuiltiAreaHighSelectRow(HashSet<SelectIndexModel> selectRowIndexs, SelectIndexModel mouseOverIndex)
        {
            var indexs = selectRowIndexs.Select(m => m.Index).ToHashSet();
            var firstAreakey = selectRowIndexs.FirstOrDefault()?.AreaKey ?? string.Empty;
            var selectRect = CurrentStrategy.GetSelectAreaRect(firstAreakey);
            _highLightVisual.DoPlot(indexs, selectRect.Width, selectRect.Height, _listRowInfo, _isFocus, selectRect.Left);

            var mouseRect = CurrentStrategy.GetSelectAreaRect(mouseOverIndex.AreaKey);
            _mouseOverVisual.DoPlot(mouseOverIndex.Index, mouseRect.Width, mouseRect.Height, _listRowInfo, mouseRect.Left);
        }


        /// <summary>
        /// Collapses a multi-selection to the single current row. SelectedSecurities is cleared
        /// first so the early return in the SelectRowIndex setter, which needs a non-empty
        /// selection, does not apply and the setter reselects and redraws.
        /// </summary>
        public void SetDefaultSelectedItem()
        {
            if (_multiSelectRowIndexs.Count > 1)
            {
                _multiSelectRowIndexs.Clear();
                SelectedSecurities.Clear();
                SelectRowIndex = _selectRowIndex;
            }
        }

        /// <summary>
        /// Two paths. Without a valid follow code, one is taken from the first selected security or
        /// from the security at the current row, and the current index is assigned again. Otherwise
        /// the follow code is looked up in the area's list and that row is selected; when it is
        /// absent, IndexOf gives -1, which clears the multi-selection. SelectChanged carrying the
        /// follow code is raised whenever it is not among the selected securities afterwards.
        /// </summary>
        public void SetFollowCode()
        {
            var listSecurity = _tableMediator.GetListSecurities(SelectRowIndex.AreaKey);
            if (Security.IsNullOrBad(FollowCode))
            {
                if (_multiSelectRowIndexs.Count > 0 && SelectedSecurities.Count > 0)
                {
                    this.FollowCode = this.SelectedSecurities.First();
                }
                else if (SelectRowIndex.Index >= 0 && SelectRowIndex.Index < listSecurity.Count)
                {
                    this.FollowCode = listSecurity[SelectRowIndex.Index];
                }
                SelectRowIndex = _selectRowIndex;
            }
            else
            {
                var rowIndex = listSecurity.IndexOf(FollowCode);
                this.SelectRowIndex = new SelectIndexModel() { Index = rowIndex, AreaKey = SelectRowIndex?.AreaKey };
            }
            if (!SelectedSecurities.Contains(FollowCode) && WeldalioTableEventChanged != null)
                WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.SelectChanged, Args1 = FollowCode });
        }

        /// <summary>
        /// Clears the follow code and the selection sets without redrawing or raising any event;
        /// SelectRowIndex keeps its value.
        /// </summary>
        public void ResetFollowCode()
        {
            this.FollowCode = Security.BadSecurity;
            this._multiSelectRowIndexs.Clear();
            this.SelectedSecurities.Clear();
        }

        /// <summary>
        /// Single callback that receives every table event; SetEventHandler assigns it, replacing
        /// any handler set before.
        /// </summary>
        public Action<WeldalioTableEventArgs> WeldalioTableEventChanged;

        /// <summary>
        /// When focus is gained by this call while _isFocus is still false, the flag is set here as
        /// well.
        /// </summary>
        private void SetFocus()
        {
            this.Focus();
            if (this.IsFocused && !_isFocus)
            {
                _isFocus = true;   //捕获鼠标，无法WM_MouseActive
            }
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeldalioTableView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Steps in order: focus, double click (ends here), press point, row and column under
            // the pointer, header press (ends here), selection, snapshot for drag selection, cell
            // click. The snapshot is taken after HandleSelection, so a drag starts from a
            // selection that already holds the pressed row.
            SetFocus();

            if (HandleDoubleClick(e))
                return;

            _isMouseDown = true;
            _mouseDownPoint = e.GetPosition(this);
            var rowIndex = CalCurMouseIndex(_mouseDownPoint.Y);

            var columnInfo = GetCurSelectColumn(_mouseDownPoint.X);
            var selectIndex = new SelectIndexModel() { AreaKey = columnInfo.AreaKey, Index = rowIndex };
            if (HandleHeaderClick(selectIndex.Index, columnInfo, e))
                return;

            HandleSelection(selectIndex, e);

            _firstMouseDownIndex = selectIndex;
            _firstMouseDownSelectedSecurities = this.SelectedSecurities.ToHashSet();
            _firstMouseDownSelectRowIndexs = this._multiSelectRowIndexs.ToHashSet();

            HandleClickCellData(selectIndex, columnInfo, e);
        }

        /// <summary>
        /// The second click of a double click is consumed entirely, header included, so no
        /// selection or drag state starts; DoubleClick is raised only below the header while the
        /// current row holds a security. The first click has already selected that row.
        /// </summary>
        private bool HandleDoubleClick(MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var pointY = e.GetPosition(this).Y;
                if (pointY >= RowHeaderHeight)
                {
                    var listSecurity = _tableMediator.GetListSecurities();
                    if (WeldalioTableEventChanged != null && SelectRowIndex.Index >= 0 && SelectRowIndex.Index < listSecurity.Count)
                    {
                        WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.DoubleClick });
                    }
                }
                return true;
            }
            return false;
        }

        private bool HandleHeaderClick(int selectIndex,
             Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo columnInfo,
            MouseButtonEventArgs e)
        {
            // A header press is marked handled and stops MouseDown, so header clicks never change
            // row selection. On a column boundary it arms width dragging; ClickHeader itself is
            // raised on mouse up.
            if (selectIndex == (int)RowIndex.Header)
            {
                if (columnInfo.IsOnBoundary)
                {
                    _dragIddtos = columnInfo.IDDtos;
                    _dragingType = EnumDragingType.DragingColumnWidth;
                }
                e.Handled = true;
                return true;
            }
            return false;
        }

        private void HandleSelection(SelectIndexModel selectIndex,
            MouseButtonEventArgs e)
        {
            // With Ctrl or Shift held and multi-select on, rows are only added, never removed:
            // Shift adds every row between SelectRowIndex and the click, inclusive, and Ctrl adds
            // the clicked row. Without those keys a right click on a multi-selection keeps it; any
            // other press selects the one row.
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
            {
                if (IsKeyBoardSurported() && this.IsEnableMultiSelect)
                {
                    if (this._multiSelectRowIndexs.Count == 0)
                    {
                        this.SelectRowIndex = selectIndex;
                    }
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        if (SelectRowIndex != selectIndex)
                        {
                            // Example: anchor row 3 and Shift-click on row 7 add rows 3, 4, 5, 6
                            // and 7, all with the clicked row's area key; clicking row 3 itself
                            // adds nothing.
                            var min = Math.Min(SelectRowIndex.Index, selectIndex.Index);
                            var max = Math.Max(SelectRowIndex.Index, selectIndex.Index);
                            for (int i = min; i <= max; i++)
                            {
                                AddMutilSelectSecurity(new SelectIndexModel() { Index = i, AreaKey = selectIndex.AreaKey });
                            }
                        }
                    }
                    else
                    {
                        AddMutilSelectSecurity(selectIndex);
                    }
                    HighLightSelectRow(_multiSelectRowIndexs, selectIndex);
                }
                else
                {
                    if (e.RightButton == MouseButtonState.Pressed && this._multiSelectRowIndexs.Count > 1)
                    {
                        return;
                    }
                    // The setter has already handled the row; the security set is then emptied and
                    // refilled, so a press below the last data row ends with no selected security,
                    // although the setter would have kept the old one.
                    this.SelectRowIndex = selectIndex;
                    _multiSelectRowIndexs.Clear();
                    _multiSelectRowIndexs.Add(selectIndex);
                    SelectedSecurities.Clear();
                    var listSecurity = _tableMediator.GetListSecurities(SelectRowIndex.AreaKey);
                    if (selectIndex.Index >= 0 && selectIndex.Index < listSecurity.Count)
                    {
                        SelectedSecurities.Add(listSecurity[selectIndex.Index]);

                        this.FollowCode = this.SelectedSecurities.First();
                    }
                }
            }
        }

        /// <summary>
        /// True while either Ctrl or either Shift key is down.
        /// </summary>
        private static bool IsKeyBoardSurported()
        {
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ||
                                         Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// Only presses that are not right clicks and hit a security-name cell are passed on; the
        /// cell receives the press point and the first selected security, and the event is marked
        /// handled.
        /// </summary>
        private void HandleClickCellData(SelectIndexModel selectIndex,
            Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo columnInfo,
            MouseButtonEventArgs e)
        {
            if (columnInfo.IDDtos != null && e.RightButton != MouseButtonState.Pressed)
            {
                var cell = FindCellDataItem(selectIndex, (int)columnInfo.IDDtos.RealID) as SecurityNameCellData;
                if (cell != null)
                {
                    var security = SelectedSecurities.First();
                    if (!Security.IsNullOrBad(security))
                    {
                        cell.MouseDownTest(this._mouseDownPoint, security);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns the size of Visuals, which WPF uses together with GetVisualChild to walk and
        /// render the drawing visuals.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (Visuals.Count > 0)
                {
                    return Visuals.Count;
                }
                return 0;
            }
        }
        /// <summary>
        /// Indexes outside Visuals throw ArgumentOutOfRangeException.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index >= 0 && index < Visuals.Count)
            {
                return Visuals[index];
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// 处理ThemeColor
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // Rebuilds the drag pen, reapplies the tooltip's resource text and redraws the
            // selection, so theme brushes take effect; also run whenever the view becomes visible.
            _dragVisual.InitPen();
            if (this._toolTip == null)
            {
                this._toolTip = new System.Windows.Controls.ToolTip();
            }
            set_ui_text(this._toolTip, ModifyHeaderKey);
            HighLightSelectRow(this._multiSelectRowIndexs, new SelectIndexModel());
        }

        /// <summary>
        /// The index is added even when it lies outside the area's list, but a security only when
        /// it is inside; the follow code changes only when this entry is the first in the
        /// multi-selection.
        /// </summary>
        private void AddMutilSelectSecurity(SelectIndexModel selectIndex)
        {
            _multiSelectRowIndexs.Add(selectIndex);
            var listSecurity = _tableMediator.GetListSecurities(selectIndex.AreaKey);
            if (selectIndex.Index >= 0 && selectIndex.Index < listSecurity.Count)
            {
                SelectedSecurities.Add(listSecurity[selectIndex.Index]);
                if (_multiSelectRowIndexs.Count == 1)
                {
                    this.FollowCode = this.SelectedSecurities.First();
                }
            }
        }

        /// <summary>
        /// Selects every security of the list fetched without an area key: the set replaces
        /// SelectedSecurities and gets one index per distinct security counting from 0, with no
        /// area key. SelectRowIndex is not changed and no event is raised.
        /// </summary>
        public void SelectAll()
        {
            var list = _tableMediator.GetListSecurities();
            var hashSet = list.ToHashSet();
            this.SelectedSecurities = hashSet;
            _multiSelectRowIndexs.Clear();
            int i = 0;
            foreach (var item in hashSet)
            {
                _multiSelectRowIndexs.Add(new SelectIndexModel() { Index = i });
                i++;
            }
            HighLightSelectRow(this._multiSelectRowIndexs, this.SelectRowIndex);
        }


        /// <summary>
        /// Before any column layout has been computed, an empty SelectColumnInfo is returned
        /// instead of asking the strategy.
        /// </summary>
        private Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo GetCurSelectColumn(double pointX)
        {
            var selectInfo = new Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo();
            if (this._curScreenColumnInfo == null)
                return selectInfo;

            return CurrentStrategy.GetCurSelectColumn(pointX);
        }

        /// <summary>
        /// Press state and drag snapshots are reset for every button and mouse capture is released;
        /// a right-button release stops there, so context-menu clicks raise no table events.
        /// </summary>
        private void WeldalioTableView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this._isMouseDown = false;
            this._firstMouseDownIndex = new SelectIndexModel();
            this._firstMouseDownSelectRowIndexs.Clear();
            this._firstMouseDownSelectedSecurities.Clear();
            if (this.IsMouseCaptured)
                this.ReleaseMouseCapture();
            if (e.ChangedButton == MouseButton.Right) //右键
            {
                return;
            }

            // Dropping a moved column: the first column whose StartX lies beyond the drop X minus
            // half the dragged width picks the target header item just before it, or item 0 when
            // that column is the first or second. Example: dragged width 80, drop at X 300,
            // threshold 260; the first StartX beyond 260 is column 4, so item 3 is the target.
            // DragHeader is raised with the target and the dragged item unless they are the same.
            if (this._dragingType == EnumDragingType.DragingColumn)
            {
                this._dragingType = EnumDragingType.None;
                this._dragVisual.Clear();

                if (!EnableDragColumn)
                {
                    //事件会冒泡，，，不加会滑动表格多次
                    return;
                }

                var pointX = e.GetPosition(this).X;

                int index = 0;
                foreach (var item in this._curScreenColumnInfo.ListColumnWidthInfo)
                {
                    if (this._dragIddtos == null)
                        return;
                    if (item.StartX > pointX - (this._dragIddtos.WeldalioWidth / 2))
                    {
                        if (WeldalioTableEventChanged != null && index < _curScreenColumnInfo.ListCurrentDisplayHeaderItems.Count)
                        {
                            var dis = this._curScreenColumnInfo.ListCurrentDisplayHeaderItems[index <= 1 ? 0 : index - 1];
                            if (dis == this._dragIddtos)
                                return;
                            this.WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.DragHeader, Args1 = dis, Args2 = this._dragIddtos });
                            e.Handled = true;
                        }
                        break;
                    }
                    index++;
                }
                this._dragIddtos = null;
            }
            else if (this._dragingType == EnumDragingType.DragingRow)
            {
                this._dragingType = EnumDragingType.None;
                this._dragVisual.Clear();

                if (!EnableDragColumn)
                {
                    //事件会冒泡，，，不加会滑动表格多次
                    return;
                }

                // Dropping a dragged row raises DragRow with the securities of the current row and
                // of the drop row, taken from the list fetched without an area key; it is skipped
                // when the drop lies outside the rows or on the row right after the current one.
                var point = e.GetPosition(this);
                var selectIndex = CalCurMouseIndex(point.Y);
                var columnInfo = GetCurSelectColumn(point.X);
                var dragSelectIndex = new SelectIndexModel() { AreaKey = columnInfo.AreaKey, Index = selectIndex };
                if (WeldalioTableEventChanged != null && dragSelectIndex.Index >= 0 && dragSelectIndex.Index - SelectRowIndex.Index != 1)
                {
                    var listSecurity = _tableMediator.GetListSecurities();
                    if (listSecurity.Count > SelectRowIndex.Index && listSecurity.Count > dragSelectIndex.Index)
                    {
                        WeldalioTableEventChanged(new WeldalioTableEventArgs()
                        {
                            MessageType = WeldalioTableEventMessageType.DragRow,
                            Args1 = listSecurity[SelectRowIndex.Index],
                            Args2 = listSecurity[dragSelectIndex.Index]
                        });
                    }
                    e.Handled = true;
                }
            }
            else if (this._dragingType == EnumDragingType.DragingColumnWidth)
            {
                // Ends a resize with a single UpdateColumnWidth; the moves before it raised
                // ReSizeColumnWidth each time.
                this._dragingType = EnumDragingType.None;
                WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.UpdateColumnWidth });
                this._dragIddtos = null;
            }
            else
            {
                // Plain release: at Y 0 or above, it is only marked handled; on the header it
                // raises ClickHeader for a column whose ID is non-zero; on the body it raises
                // SelectChanged with the first selected security, even if the selection did not
                // change, and makes it the follow code.
                var selectIndex = CalCurMouseIndex(e.GetPosition(this).Y);

                if (selectIndex == (int)RowIndex.Nothing)
                {
                    e.Handled = true;
                    return;
                }
                if (selectIndex == (int)RowIndex.Header)
                {
                    var columnInfo = GetCurSelectColumn(e.GetPosition(this).X);
                    if (WeldalioTableEventChanged != null && columnInfo.IDDtos != null && columnInfo.IDDtos.ID != 0)
                    {
                        WeldalioTableEventChanged(new WeldalioTableEventArgs()
                        {
                            MessageType = WeldalioTableEventMessageType.ClickHeader,
                            Args1 = columnInfo.IDDtos
                        });
                        e.Handled = true;
                    }
                }
                else
                {
                    if (WeldalioTableEventChanged != null && this.SelectedSecurities.Count > 0)
                    {
                        WeldalioTableEventChanged(new WeldalioTableEventArgs
                        {
                            MessageType = WeldalioTableEventMessageType.SelectChanged,
                            Args1 = this.SelectedSecurities.First()
                        });
                        this.FollowCode = this.SelectedSecurities.First();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// While pressed, a move with the left button released ends the press state, since the
        /// release happened without a MouseUp here; otherwise the move drives a drag. With no press
        /// the move is treated as hover.
        /// </summary>
        private void WeldalioTableView_MouseMove(object sender, MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            if (_isMouseDown)
            {
                if (EnableDragRow && Math.Abs(point.X - this._mouseDownPoint.X) < 3)
                {
                    return;
                }
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    HandleDragging(point, e);
                }
                else
                {
                    _isMouseDown = false;
                }
            }
            else
            {
                HandleMouseHover(point, e);
            }
        }

        /// <summary>
        /// Three cases by gesture: column-width resize, column move (an active move, or the first
        /// move over the header with nothing under way), and drag selection of rows for anything
        /// else.
        /// </summary>
        private void HandleDragging(Point point, MouseEventArgs e)
        {
            if (_dragIddtos == null)
            {
                _dragIddtos = GetCurSelectColumn(point.X)?.IDDtos;
            }
            var listSecurity = _tableMediator.GetListSecurities(SelectRowIndex.AreaKey);
            var rowIndex = CalCurMouseIndex(e.GetPosition(this).Y);
            if (_dragingType == EnumDragingType.DragingColumnWidth)
            {
                #region change column width

                foreach (var item in this.ListAllHeaderItems)
                {
                    if (item != null && item.ID == this._dragIddtos?.ID)
                    {
                        // Width grows by the pointer distance since the last move, cut to a whole
                        // number toward zero, and never falls below _minWidth. Example: width 60
                        // and a move from X 200 to 185 gives 45; a further move to 150 would give
                        // 10, raised to 20.
                        item.WeldalioWidth += (int)(point.X - this._mouseDownPoint.X);
                        if (item.WeldalioWidth < _minWidth)
                        {
                            item.WeldalioWidth = _minWidth;
                        }

                        _mouseDownPoint.X = e.GetPosition(this).X;
                        break;
                    }
                }
                if (WeldalioTableEventChanged != null)
                    WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.ReSizeColumnWidth });
                e.Handled = true;
                #endregion
            }
            else if (_dragingType == EnumDragingType.DragingColumn ||
                rowIndex == (int)RowIndex.Header && _dragingType == EnumDragingType.None)
            {
                #region on header move
                if (_dragingType == EnumDragingType.None)
                {
                    _dragIddtos = GetCurSelectColumn(point.X)?.IDDtos;
                }
                _dragingType = EnumDragingType.DragingColumn;
                // Capturing the mouse keeps move and up events arriving while the pointer is
                // outside the panel.
                if (!this.IsMouseCaptured)
                    this.CaptureMouse();
                e.Handled = true;

                if (!EnableDragColumn)
                {
                    //事件会冒泡，，，不加会滑动表格多次
                    return;
                }
                if (_dragIddtos != null)
                {
                    _dragVisual.PlotDragColumnRectangle(e.GetPosition(this).X, this._curScreenColumnInfo, _dragIddtos.WeldalioWidth, _dragIddtos.FieldName, ActualHeight, RowHeaderHeight);
                }
                #endregion
            }
            else
            {
                // Each move starts again from the selection snapshot taken at the press and adds
                // every row between the pressed row and the current one, so moving back shrinks
                // the range: pressed row 2, move to 5 selects 2 to 5, back to 3 leaves 2 to 3. The
                // added indexes carry no area key.
                if (!this.IsEnableMultiSelect) return;
                if (!this.IsMouseCaptured)
                    this.CaptureMouse();

                if (rowIndex >= 0 && rowIndex < listSecurity.Count && _firstMouseDownIndex.Index >= 0)
                {
                    var min = Math.Min(_firstMouseDownIndex.Index, rowIndex);
                    var max = Math.Max(_firstMouseDownIndex.Index, rowIndex);
                    _multiSelectRowIndexs = _firstMouseDownSelectRowIndexs.ToHashSet();
                    this.SelectedSecurities = _firstMouseDownSelectedSecurities.ToHashSet();
                    for (int i = min; i <= max; i++)
                    {
                        _multiSelectRowIndexs.Add(new SelectIndexModel() { Index = i });
                        SelectedSecurities.Add(listSecurity[i]);
                    }
                }
                HighLightSelectRow(this._multiSelectRowIndexs, this.SelectRowIndex);
            }
        }

        /// <summary>
        /// Updates the hover band, cursor, header tooltip and cell badges; any exception is
        /// reported to the performance monitor and swallowed, so hover never throws out of the
        /// mouse handler.
        /// </summary>
        private void HandleMouseHover(Point point, MouseEventArgs e)
        {
            try
            {
                var rowIndex = CalCurMouseIndex(point.Y);
                Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo columnInfo = GetCurSelectColumn(point.X);
                SelectIndexModel mouseOverIndex = new SelectIndexModel() { Index = rowIndex, AreaKey = columnInfo.AreaKey };
                HighLightSelectRow(this._multiSelectRowIndexs, mouseOverIndex);

                if (columnInfo.IDDtos == null)
                {
                    if (Cursor != Cursors.Arrow)
                        Cursor = Cursors.Arrow;
                    return;
                }
                // On the header the cursor is SizeWE at a column boundary, Hand when header
                // editing is on, otherwise Arrow. The tooltip is reopened with new text only when
                // the pointer reaches a different column; within the same column it stays open
                // unchanged.
                if (rowIndex == (int)RowIndex.Header)
                {
                    if (columnInfo.IsOnBoundary)
                    {
                        Cursor = Cursors.SizeWE;
                    }
                    else if (EnableHeaderEdit)
                    {
                        Cursor = Cursors.Hand;
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
                    if (EnableHeaderEdit)
                    {
                        if (_toolTip.IsOpen)
                        {
                            var column = _toolTip.Tag as Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo;
                            if (column is not null && column.IDDtos != columnInfo.IDDtos)
                            {
                                _toolTip.IsOpen = false;
                                _toolTip.Tag = columnInfo;
                                this.UpdateToolTipText(columnInfo.IDDtos);
                                _toolTip.IsOpen = true;
                            }
                        }
                        else
                        {
                            _toolTip.Tag = columnInfo;
                            this.UpdateToolTipText(columnInfo.IDDtos);
                            _toolTip.IsOpen = true;
                        }
                    }
                }
                else
                {
                    Cursor = Cursors.Arrow;
                    if (_toolTip.IsOpen)
                        _toolTip.IsOpen = false;
                }
                HandleMouseOverCellItem(point, mouseOverIndex, columnInfo);
                e.Handled = true;

            }
            catch (Exception ex)
            {
                Weldalio.Measurablity.ToolSet.Current?.PerformanceMonitor?.OnBusinessException(
                    "WeldalioTableView", "HandleMouseHover", "Hover Error", ex);
            }
        }

        /// <summary>
        /// Wencai and Telsatix fields show their display name; any other field shows the default
        /// resource text.
        /// </summary>
        private void UpdateToolTipText(IDDtos iDDtos)
        {
            var field = TableFieldHelper.GetFieldFromIDDtos(iDDtos);
            if (field is IwencaiField)
            {
                this._toolTip.Content = (field).GetFieldDisplayName();
            }
            else if (field is TelsatixField)
            {
                this._toolTip.Content = (field as TelsatixField).DisplayName;
            }
            else
            {
                set_ui_text(this._toolTip, ModifyHeaderKey);
            }
        }

        /// <summary>
        /// 处理鼠标经过Cell 的事件
        /// </summary>
        private void HandleMouseOverCellItem(Point point, SelectIndexModel mouseOverRowIndex,
            Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo columnInfo)
        {
            // A hovered code-cell badge redraws its column and queues the cell; the timer is
            // restarted only when the queue goes from empty to one entry, so later entries join
            // the cycle already running. A hit on a security-name cell restarts the timer without
            // queuing anything.
            var item = FindCellDataItem(mouseOverRowIndex, (int)columnInfo.IDDtos.RealID);

            if (item != null)
            {
                if (item is FullCodeCellData)
                {
                    // A badge of the code cell ("陆"/"融") is under the pointer.
                    var isInEditing = (item as FullCodeCellData).HitTest(point) is HitTestResult.InCellDetail1 or HitTestResult.InCellDetail2;
                    if (isInEditing)
                    {
                        long fieldId = columnInfo.IDDtos.RealID;
                        DrawTableColumnData((uint)fieldId, true);

                        var newItem = new KeyValuePair<uint, CellDataBase>((uint)fieldId, item);
                        lock (_lockObject)
                        {
                            if (!_listPopupCell.Contains(newItem))
                            {
                                this._listPopupCell.Add(newItem);
                                if (this._listPopupCell.Count == 1)
                                {
                                    this._timerPopup.Stop();
                                    this._timerPopup.Start();
                                }
                            }
                        }
                    }
                }
                else if (item is JLRCellData)
                {
                    (item as JLRCellData).HitTest(point);
                }
                else if (item is WencaiCellData)
                {
                    (item as WencaiCellData).HitTest(point);
                }
                else if (item is SecurityNameCellData)
                {
                    if ((item as SecurityNameCellData).HitTest(point) != HitTestResult.None)
                    {
                        _timerPopup.Stop();
                        _timerPopup.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 根据行索引和字段Id来查找Cell Data
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="fieldID"></param>
        /// <returns></returns>
        private CellDataBase FindCellDataItem(SelectIndexModel rowIndex, int fieldID)
        {
            // The header position of the field is the column index into CurDrawData, or into the
            // area's own column list when the row carries a known area key. Example: a field at
            // header position 3 and row 7 gives CurDrawData[3].ListCellDataBase[7]. Exactly one
            // header must match; with none, several, or an index outside the data, the result is
            // null.
            if (this._tableMediator.CurDrawData == null)
            {
                return null;
            }
            try
            {
                var find = ListCurrentDisplayHeaderItems.Select((item, index) => new { Item = item, Index = index }).Where(entry => entry.Item.RealID == fieldID);
                if (find.Count() == 1)
                {
                    var index = find.First().Index;
                    if (!string.IsNullOrEmpty(rowIndex.AreaKey) && _tableMediator.OtherAreaColumnDatas.TryGetValue(rowIndex.AreaKey, out var listDisplayColumnData))
                    {
                        return listDisplayColumnData[index].ListCellDataBase[rowIndex.Index];
                    }
                    return _tableMediator.CurDrawData[index].ListCellDataBase[rowIndex.Index];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {//发生异常忽略
                return null;
            }
        }

        #region TimeIntervel

        /// <summary>
        /// This runs on a timer thread. The mouse position is read and cells the pointer has left
        /// are redrawn through the dispatcher; cells still under edit are kept and the timer
        /// restarted.
        /// </summary>
        private void TimerPopup_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer first prevents another Elapsed from starting while this one waits
            // on the dispatcher; the mouse position must be read on the UI thread, hence the
            // Invoke.
            Point p = new Point();
            this._timerPopup.Stop();

            this.Dispatcher.Invoke(new Action(() =>
            {
                p = Mouse.GetPosition(this);
            }));

            List<KeyValuePair<uint, CellDataBase>> tempList = new List<KeyValuePair<uint, CellDataBase>>();
            List<KeyValuePair<uint, CellDataBase>> snapshot;
            // It iterates over a copy, taken under the lock, because the UI thread may add cells
            // while this runs.
            lock (_lockObject)
            {
                snapshot = this._listPopupCell.ToList();
            }
            foreach (var item in snapshot)
            {
                if (item.Value is FullCodeCellData)
                {
                    var isInEdit = (item.Value as FullCodeCellData).HitTest(p) is HitTestResult.InCellDetail1 or HitTestResult.InCellDetail2;
                    if (!isInEdit)
                    {
                        var fieldID = item.Key;
                        // The redraw runs synchronously on the UI thread through Invoke; cells
                        // still hovered are kept for the next cycle.
                        this.Dispatcher.Invoke(new Action(() => DrawTableColumnData(fieldID, true)));
                    }
                    else
                    {
                        tempList.Add(item);
                    }
                }
            }
            int remaining;
            // Cells the UI thread added after the copy are kept.
            lock (_lockObject)
            {
                // Skip works because the UI thread only appends to the list, so entries added
                // after the copy are the ones past its length; the timer is restarted while any
                // cell remains.
                tempList.AddRange(this._listPopupCell.Skip(snapshot.Count));
                this._listPopupCell = tempList;
                remaining = this._listPopupCell.Count;
            }
            if (remaining > 0)
            {
                this._timerPopup.Start();
            }
            this.Dispatcher.Invoke(new Action(() =>
            {

            }));
        }

        #endregion

        /// <summary>
        /// 《注意该方法会发生累积误差》计算当前鼠标所在Y坐标对应的索引
        /// </summary>
        /// <param name="pointY"></param>
        /// <returns></returns>
        private int CalCurMouseIndex(double pointY)
        {
            // Example of the cache: row 4 last hit at Y 123 with height 25 covers 123 to 148, so Y
            // 130 returns 4 without asking the strategy. Both edges count, so Y 148 returns the
            // cached row even if the next row starts there.
            if (pointY <= 0)
                return (int)RowIndex.Nothing;
            if (pointY < RowHeaderHeight)
                return (int)RowIndex.Header;

            // Reuses the cached row when Y still falls inside the last hit row's band. This skips
            // the strategy lookup on every mouse move. The cache is used only while the cached
            // row in `_listRowInfo` still has the same bounds.
            if (_lastMouseYIndex >= 0 &&
              _lastMouseYIndex < _listRowInfo.Count &&
              _listRowInfo[_lastMouseYIndex].RowY == _lastRowUp &&
              _listRowInfo[_lastMouseYIndex].RowY + _listRowInfo[_lastMouseYIndex].RowHeight == _lastRowDown &&
              _lastRowUp >= 0 &&
              _lastRowDown >= 0 &&
              pointY >= _lastRowUp && pointY <= _lastRowDown)
            {
                return _lastMouseYIndex;
            }
            var checkedIndex = CurrentRowStrategy.GetSelectIndex(pointY, this._listRowInfo);
            if (checkedIndex < 0)
                return (int)RowIndex.Other;
            _lastMouseYIndex = checkedIndex;
            var lastRow = this._listRowInfo[checkedIndex];
            _lastRowUp = lastRow.RowY;
            _lastRowDown = lastRow.RowY + lastRow.RowHeight;
            return checkedIndex;
        }

        /// <summary>
        /// Walks from a guessed index one row up or down per recursive call until Y falls within
        /// the row's top and bottom; walking off either end returns -1. Example: rows at Y 23
        /// (height 26) and 49 (height 25), guess 0 and Y 60: 60 is below 49, so row 1 is tried, and
        /// 49 to 74 holds 60, giving 1.
        /// </summary>
        internal int CheckRowIndex(double pointY, int index)
        {
            if (index < 0 || index >= _listRowInfo.Count)
            {
                return -1;
            }
            var item = _listRowInfo[index];
            if (pointY < item.RowY)
            {
                index--;
                return CheckRowIndex(pointY, index);
            }
            else if (pointY > item.RowY + item.RowHeight)
            {
                index++;
                return CheckRowIndex(pointY, index);
            }
            return index;
        }


        /// <summary>
        ///  计算行高 （保证底部不留白）
        /// </summary>
        public void CalRowHeight()
        {
            // Skipped while the panel has no height, as before its first layout.
            if (ActualHeight <= 0) return;
            CurrentRowStrategy.CalcRow(this._listRowInfo);
        }

        /// <summary>
        /// Moves the model's control up or down by offsetY from its current Canvas.Top, cut to a
        /// whole pixel; the control is created first if it does not exist yet.
        /// </summary>
        internal void OffSetModel(CustomModelBase model, double offsetY)
        {
            FrameworkElement customControl = CreateCustomControl(model);
            if (customControl != null)
            {
                // 获取当前的 Canvas.Top 值
                var top = Canvas.GetTop(customControl);
                // 计算新的 Canvas.Top 值
                double newTop = top + offsetY;
                UpdateControlPositions(customControl, (int)newTop);
            }
        }
        //计算除 WeldalioTableView 内置展示 UserControl 的高度，，但保证最下一行不留白
        internal void CalculateCustomRows(ref double availableHeight, ref int lastY, IEnumerable<CustomModelBase> customModels)
        {
            // Stacks the custom controls downward from lastY at full width; lastY and
            // availableHeight come back through ref so the caller goes on laying out below them.
            // Example: lastY 23 and models of 40 and 30 put tops at 23 and 63, leave lastY at 93
            // and reduce availableHeight by 70. A model whose control cannot be created is skipped
            // and its IsVisible is not set.
            foreach (var model in customModels)
            {
                FrameworkElement customControl = CreateCustomControl(model);
                if (customControl != null)
                {
                    UpdateControlPositions(customControl, lastY);
                    model.IsVisible = true;
                    customControl.DataContext = model.DataContext;
                    customControl.Height = model.RowHeight;
                    customControl.Width = ActualWidth;
                    lastY += model.RowHeight;
                    availableHeight -= model.RowHeight;
                }
            }
        }

        /// <summary>
        /// Places the element at the left edge of the canvas with its top at lastY.
        /// </summary>
        internal static void UpdateControlPositions(FrameworkElement element, int lastY)
        {
            Canvas.SetLeft(element, 0);
            Canvas.SetTop(element, lastY);
        }

        /// <summary>
        /// The control comes from the model type's parameterless constructor and is cached by model
        /// Id and added to DrawingCanvas once; a type that is not a FrameworkElement gives null and
        /// nothing is cached, so each later call tries again.
        /// </summary>
        private FrameworkElement CreateCustomControl(CustomModelBase model)
        {
            if (!CustomUIModules.TryGetValue(model.Id, out var moduleContent))
            {
                var content = Activator.CreateInstance(model.ModuleType) as FrameworkElement;
                if (content != null)
                {
                    CustomUIModules[model.Id] = content;
                    DrawingCanvas.Children.Add(content);
                    moduleContent = content;
                }
            }
            return moduleContent;
        }
        /// <summary>
        /// For NormalType the rows are rebuilt to fill the height below the header less 2 px.
        /// Example: height 300, header 23, 10 rows, RowHeight 25: the step starts at 26 and the
        /// space is 275; CalcRowOffset raises the step to 27 with offset 5, so the first six rows
        /// are 28 px high and the other four 27 px, and the last row ends at Y 298.
        /// </summary>
        public void DrawGridLine()
        {
            if (ActualHeight <= 0 || ActualWidth <= 0)
                return;
            if (RowsHighType == RowRulesType.NormalType)
            {
                double _RowHeight = RowHeight + 1;
                var offset = CalcRowOffset(ref _RowHeight, ActualHeight - RowHeaderHeight - 2, RowCount);
                _listRowInfo.Clear();
                int rowY = RowHeaderHeight;


                _listRowInfo.Add(new RowInfo() { RowHeight = (int)_RowHeight + 1, RowY = rowY });

                for (int i = 0; i < RowCount - 1; i++)
                {
                    int thisRowPointY = (int)_RowHeight;
                    if (i < offset)
                    {
                        thisRowPointY++;
                    }
                    rowY = rowY + thisRowPointY;

                    _listRowInfo.Add(new RowInfo() { RowHeight = thisRowPointY, RowY = rowY });
                }
            }
            // Grid and divider lines are drawn from whatever _listRowInfo holds, so for other row
            // types they follow the layout set elsewhere.
            _gridLineVisual.DoPlot(RowHeaderHeight, ActualWidth, ActualHeight, _curScreenColumnInfo, _listRowInfo, FrozenbackgroundKey);
            DrawDividerLines();
        }

        /// <summary>
        /// The block's divider lines, each drawn above the row of its security while that row is shown.
        /// </summary>
        public void SetDividerLines(IReadOnlyList<DividerLineItem> items)
        {
            // Stored so DrawGridLine can redraw the lines after later layouts, and drawn at once
            // against the current rows.
            _dividerLines = items;
            DrawDividerLines();
        }

        private void DrawDividerLines()
        {
            // The full security list, fetched without an area key, lets the divider visual find
            // the row of each line's security.
            _dividerLineVisual.DoPlot(_dividerLines, ActualWidth, _listRowInfo, _tableMediator.GetListSecurities());
        }

        /// <summary>
        /// First lowers the height until all rows fit, then returns how many rows get one extra
        /// pixel; rowHeight comes back adjusted through ref.
        /// </summary>
        public static int CalcRowOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            ResetRowHeight(ref rowHeight, rowActiveHeight, dataGridContentLines);
            return CalcOffset(ref rowHeight, rowActiveHeight, dataGridContentLines);
        }

        private static int CalcOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            // offset is the leftover pixels divided by the step between the rounded height and the
            // rounded height plus one. If more pixels are left than there are rows, the height
            // grows by 1 and the count is taken again: 275 px over 10 rows of 26 leaves 15, so 27
            // is tried and leaves 5.
            var offset = (int)((rowActiveHeight - Math.Round(rowHeight) * dataGridContentLines) / (Math.Round(rowHeight + 1) - Math.Round(rowHeight)));
            if (offset > dataGridContentLines)
            {
                rowHeight += 1;
                offset = CalcOffset(ref rowHeight, rowActiveHeight, dataGridContentLines);
            }

            return offset;
        }

        private static void ResetRowHeight(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            // Lowers the height 1 px at a time until the rounded height times the row count fits
            // in the space: 10 rows of 26 in 200 px go down to 20, where nothing is left over. The
            // result is never below 0.
            for (var offset = rowActiveHeight - Math.Round(rowHeight) * dataGridContentLines; offset < 0; offset = rowActiveHeight - Math.Round(rowHeight) * dataGridContentLines)
            {
                rowHeight -= 1;
            }

            if (rowHeight < 0)
            {
                rowHeight = 0;
            }
        }

        /// <summary>
        /// Marshals to the UI thread through ExecuteOnUiThread; callers may be on any thread.
        /// </summary>
        public void DrawTableColumnData(int columnIndex, DisplayColumnData data, IDDtos iddtos, bool cleanEmptyColumn = false, string areaKey = "")
        {
            ExecuteOnUiThread(() =>
            {
                DrawTableColumnDataInUiThread(columnIndex, data, iddtos, cleanEmptyColumn, areaKey);
            });
        }

        /// <summary>
        /// 绘制Table表格数据
        /// </summary>
        /// <param name="fieldID">字段Id</param>
        public void DrawTableColumnData(uint fieldID, bool isInUiThread, bool cleanEmptyColumn = false)
        {
            // Looks the field up among the displayed headers and uses its position as the column
            // index into CurDrawData, main area only. isInUiThread tells whether the caller is
            // already on the UI thread: true draws directly, false goes through the marshaling
            // overload.
            if (this._tableMediator.CurDrawData == null)
            {
                return;
            }

            var findItem = FindFieldInListHead(fieldID);

            if (findItem.Key >= 0 &&
                findItem.Key < _tableMediator.CurDrawData.Count && findItem.Value != null)
            {
                if (isInUiThread)
                {
                    DrawTableColumnDataInUiThread(findItem.Key, _tableMediator.CurDrawData[findItem.Key], findItem.Value, cleanEmptyColumn);
                }
                else
                {
                    DrawTableColumnData(findItem.Key, _tableMediator.CurDrawData[findItem.Key], findItem.Value, cleanEmptyColumn);
                }
            }
        }

        public void DrawTableColumnData(int index, uint fieldID, bool isInUiThread, bool cleanEmptyColumn = false, string areaKey = "")
        {
            if (this._tableMediator.CurDrawData == null)
            {
                return;
            }

            var findItem = FindFieldInListHead(fieldID);

            if (findItem.Key >= 0 && findItem.Value != null)
            {
                DisplayColumnData curDrawData = _tableMediator.CurDrawData[index];
                if (_tableMediator.OtherAreaColumnDatas != null &&
                    !string.IsNullOrEmpty(areaKey) &&
                    _tableMediator.OtherAreaColumnDatas.TryGetValue(areaKey, out var listCurDrawData))
                {
                    curDrawData = listCurDrawData[index];
                }

                if (isInUiThread)
                {
                    DrawTableColumnDataInUiThread(index,
                        curDrawData,
                        findItem.Value, cleanEmptyColumn, areaKey);
                }
                else
                {
                    DrawTableColumnData(index,
                        curDrawData,
                        findItem.Value, cleanEmptyColumn, areaKey);
                }
            }
            else
            {
                if (index < CurrentStrategy.GetColumnsVisualCount())
                {
                    CurrentStrategy.GetColumnVisual(index).PlotEmpty();
                }
            }
        }

        /// <summary>
        /// 查找某个字段是否在当前表头中，并返回InDex和对应的HEadItem
        /// </summary>
        /// <param name="fieldID">iwencai 是用order</param>
        /// <returns></returns>
        private KeyValuePair<int, IDDtos> FindFieldInListHead(uint fieldID)
        {
            // A header matches on its RealID, or on the FieldID of its related Wencai or Telsatix
            // field, which is why a Wencai order value can be passed. The list is copied before
            // the loop; (-1, null) means no match.
            var index = 0;
            foreach (var item in ListCurrentDisplayHeaderItems.ToList())
            {
                if ((uint)item.RealID == fieldID)
                {
                    return new KeyValuePair<int, IDDtos>(index, item);
                }
                else if (item.RelatedObj != null)
                {
                    if (item.RelatedObj is IwencaiField wencaiField && wencaiField.FieldID == fieldID)
                    {
                        return new KeyValuePair<int, IDDtos>(index, item);
                    }
                    if (item.RelatedObj is TelsatixField telsatixField && telsatixField.FieldID == fieldID)
                    {
                        return new KeyValuePair<int, IDDtos>(index, item);
                    }
                }

                index++;
            }
            return new KeyValuePair<int, IDDtos>(-1, null);
        }

        public void DrawTableLayout(TableBaseArgs baseArgs, bool isDrawGridLine, bool isDrawHeader)
        {
            // Marshals to the UI thread; see DrawTableLayoutInUiThread for the order of the steps.
            ExecuteOnUiThread(() =>
            {
                DrawTableLayoutInUiThread(baseArgs, isDrawGridLine, isDrawHeader);
            });
        }

        public void DrawAllTableData(ITableDataInterface tableData, int rowBeginIndex, bool cleanEmptyColumn, bool drawFrozenColumns, bool drawWencaiData)
        {
            // Stored on the calling thread before the draw is marshaled, so highlight areas drawn
            // during the draw already use the new first row.
            RowBeginIndex = rowBeginIndex;
            ExecuteOnUiThread(() =>
            {
                DrawAllTableDataInUiThread(tableData, cleanEmptyColumn, drawFrozenColumns, drawWencaiData);
            });
        }
        private delegate void UiAction();

        /// <summary>
        /// Uses the application's dispatcher, not the panel's own: runs the action inline when
        /// already on that thread, otherwise blocks until it has run there.
        /// </summary>
        private void ExecuteOnUiThread(UiAction action)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        private void DrawTableColumnDataInUiThread(int columnIndex, DisplayColumnData data, 
              IDDtos iddtos, bool cleanEmptyColumn, string areaKey = "")
        {
            // A column index beyond the strategy's visuals is ignored. Empty data is plotted empty
            // only when cleanEmptyColumn is set and the field id is non-zero; otherwise the
            // column's previous drawing stays.
            if (columnIndex >= CurrentStrategy.GetColumnsVisualCount())
            {
                return;
            }
            if (data.ListCellDataBase.Count == 0)
            {
                if (cleanEmptyColumn)
                {
                    if (data.FieldIdData.FieldID != 0)
                        CurrentStrategy.GetColumnVisual(columnIndex, areaKey).PlotEmpty();
                }
            }
            else
            {
                var  columnInfo = this._curScreenColumnInfo;
                // When the layout has per-area widths for this area key, those widths are used
                // instead of the main layout.
                if(columnInfo.DictColumnWidthInfo != null && columnInfo.DictColumnWidthInfo.TryGetValue(areaKey, out var columnWidthInfo))
                {
                    columnInfo = columnWidthInfo;
                }
                CurrentStrategy.GetColumnVisual(columnIndex, areaKey).DoPlot(data, columnIndex, this.ActualWidth, this.ActualHeight, this.RowHeaderHeight, columnInfo, this._listRowInfo, iddtos);
            }
        }

        private void DrawTableLayoutInUiThread(TableBaseArgs baseArgs, bool isDrawGridLine, bool isDrawHeader)
        {
            // Grid lines come first because DrawGridLine can rebuild _listRowInfo, which the area
            // highlights and column visuals drawn afterwards depend on.
            if (isDrawGridLine)
            {
                DrawGridLine();
            }

            if (this.CustomModels != null && this.CustomModels.Count > 0)
            {
                ResizeCustomModels();
                DrawHighLightArea();
            }

            if (isDrawHeader)
            {
                // A layout passed in the arguments is used for the header; without one, the
                // current screen layout is used.
                this.DrawHeader(baseArgs.SortOrder, baseArgs.SortField, baseArgs.tableColumnInfo == null ? this._curScreenColumnInfo : baseArgs.tableColumnInfo);
            }
        }

        private void DrawHighLightArea()
        {
            // Each model's areas are drawn in turn through DrawHightArea.
            this.CustomModels.ForEach(model =>
            {
                DrawHightArea(model);
            });
        }

        private void DrawHightArea(CustomModelBase modelBase)
        {
            // All areas of the model are drawn into one drawing context, which is closed after the
            // loop; areas without a key are skipped, and row numbers are shifted by RowBeginIndex
            // onto screen rows.
            var context = _areahighLightVisual.RenderOpen();
            foreach (var highAear in modelBase.HighLightAear)
            {
                if (highAear.Key != null)
                {
                    var markIndexs = highAear.Value.Select(it => it - this.RowBeginIndex).ToHashSet();
                    var rectArea = CurrentStrategy.GetSelectAreaRect(highAear.Key);
                    _areahighLightVisual.DoPlot(context, markIndexs, rectArea.Width, rectArea.Height, _listRowInfo, _isFocus, rectArea.Left);
                }
            }
            context.Close();
        }

        private void ResizeCustomModels()
        {
            // Only models whose control already exists are updated: visibility follows IsVisible
            // and width follows the panel.
            foreach (var item in this.CustomModels)
            {
                if (CustomUIModules.TryGetValue(item.Id, out var uIElement))
                {
                    uIElement.Visibility = item.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    uIElement.Width = ActualWidth;
                }
            }
        }

        private void DrawHeader(SortOrder sortOrder, Weldalio.Core.Field sortField, TableColumnInfo tableColumnInfo)
        {
            // Skipped before the panel has a size; a sort order other than Descending or Ascending
            // shows no arrow.
            if (ActualHeight <= 0 || ActualWidth <= 0)
                return;
            string sortFlag = "";
            if (sortOrder == SortOrder.Descending)
            {
                sortFlag = "↓";
            }
            else if (sortOrder == SortOrder.Ascending)
            {
                sortFlag = "↑";
            }
            var orderRightX = _headerVisual.DoPlot(ActualWidth, tableColumnInfo, RowHeaderHeight, sortField, sortFlag, FrozenbackgroundKey);

            if (this._orderPanel != null)
            {
                // The panel is placed 2 px to the left of the X returned by the header visual, 3
                // px from the top, using 16 px as its width until it has been measured: a returned
                // X of 400 puts an unmeasured panel at 382.
                var actualWidth = (_orderPanel as FrameworkElement).ActualWidth > 0 ? (_orderPanel as FrameworkElement).ActualWidth : 16;
                Canvas.SetLeft(_orderPanel as FrameworkElement, orderRightX - actualWidth - 2);
                Canvas.SetTop(_orderPanel as FrameworkElement, 3);
            }
        }

        private void DrawAllTableDataInUiThread(ITableDataInterface tableData, bool cleanEmptyColumn, bool drawFrozenColumn, bool drawWencaiData)
        {
            // Nothing is stored while the panel has no size. Otherwise the page's data is stored
            // in the mediator before the empty check, so later cell lookups and push draws use it;
            // empty data clears the strategy's columns instead of drawing.
            if (ActualHeight <= 0 || ActualWidth <= 0)
                return;

            List<DisplayColumnData> data = tableData.CurrentPageDataColumns;
            _tableMediator.CurDrawData = data;
            _tableMediator.OtherAreaColumnDatas = tableData.OtherAreaColumnDatas;
            int startIndex = 0;
            if (!drawFrozenColumn)
            {
                // Frozen columns are left out by starting at the frozen count; other areas always
                // start at column 0.
                startIndex = this._curScreenColumnInfo.ForzenColumnCount;
            }
            if (data == null || data.Count == 0)
            {
                CurrentStrategy.ClearData();  // 清除当前表格数据
                return;
            }
            DrawAreaDatas(data, startIndex, cleanEmptyColumn, drawWencaiData);

            if (tableData.OtherAreaColumnDatas?.Count > 0)
            {
                foreach(var areaColumnData in tableData.OtherAreaColumnDatas )
                {
                    DrawAreaDatas(areaColumnData.Value, 0, cleanEmptyColumn, drawWencaiData, areaColumnData.Key);
                }
            }
        }

        private void DrawAreaDatas(List<DisplayColumnData> list, int startIndex, bool cleanEmptyColumn, bool drawWencaiData, string areaKey ="")
        {
            // i is both the index into the data list and the column visual index passed on to
            // DrawTableColumnData.
            for (int i = startIndex; i < list.Count; i++)
            {
                var item = list[i];
                if (!drawWencaiData)
                {
                    // Wencai and Telsatix columns are skipped unless their data is to be drawn.
                    if (item.FieldIdData.Field is IwencaiField || item.FieldIdData.Field is TelsatixField || item.FieldIdData.Field.IsBelongsToTelsaTix())
                    {
                        continue;
                    }
                }
                DrawTableColumnData(i, item.FieldIdData.FieldID, true, cleanEmptyColumn, areaKey);
            }
        }

        /// <summary>
        ///  按Field刷新表格数据
        /// </summary>
        public void DrawPushColumnDataByField()
        {
            // With an optimized renderer present, pushed columns are queued to it; without one
            // they are drawn directly.
            DrawPushColumns(OptimizedRenderer != null);
        }

        /// <summary>
        /// The optimized table's renderer (QuotationTableControl's optimized form sets it): pushed
        /// columns are handed to it and drawn in its timed batches instead of at once.
        /// </summary>
        internal OptimizedQuotationRenderer OptimizedRenderer { get; set; }

        /// <summary>
        /// One pushed column handed to the optimized renderer, with the layout the direct draw uses.
        /// </summary>
        private void RequestPushColumn(uint fieldID)
        {
            // Uses the same checks as the direct draw, and also skips columns with no cells, which
            // the direct draw without cleanEmptyColumn would leave unchanged as well.
            var findItem = FindFieldInListHead(fieldID);
            if (this._tableMediator.CurDrawData == null || findItem.Value == null || findItem.Key < 0
                || findItem.Key >= this._tableMediator.CurDrawData.Count || findItem.Key >= CurrentStrategy.GetColumnsVisualCount())
            {
                return;
            }
            var data = this._tableMediator.CurDrawData[findItem.Key];
            if (data.ListCellDataBase.Count > 0)
            {
                OptimizedRenderer.RequestColumn(findItem.Key, data, findItem.Value, CurrentStrategy.GetColumnVisual(findItem.Key),
                    this.ActualWidth, this.ActualHeight, this.RowHeaderHeight, this._curScreenColumnInfo, this._listRowInfo);
            }
        }

        private void DrawPushColumns(bool throughRenderer)
        {
            // Returns without dispatching when nothing has been pushed. The Invoke is synchronous,
            // and a hidden view leaves the pushed fields in the dictionary for a later call.
            if (this._tableMediator.ConcurrentPushDic.IsEmpty)
                return;
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!this.IsVisible)
                    return;
                // The keys are taken and then only those keys are removed. Fields pushed after
                // this copy wait for the next call.
                var list = this._tableMediator.ConcurrentPushDic.Keys.ToList();
                foreach (var key in list)
                {
                    this._tableMediator.ConcurrentPushDic.TryRemove(key, out _);
                }
                if (list.Count == 0) return;

                foreach (var item in list)
                {
                    if (throughRenderer)
                    {
                        RequestPushColumn(item.FieldID);
                    }
                    else
                    {
                        DrawTableColumnData(item.FieldID, true);
                    }
                }
            }));
        }

        /// <summary>
        /// The pushed columns drawn at once: the optimized renderer's queued and running batches
        /// are dropped first, so that none of them overwrites this draw.
        /// </summary>
        public void DrawPushColumnDataByFieldImmediately()
        {
            // Drops the renderer's pending work first, then draws every pushed column directly.
            OptimizedRenderer?.InvalidatePendingRenderingForImmediateDraw();
            DrawPushColumns(false);
        }

        public void DrawWarnColumnDataByField()
        {
            // Redraws the security-name column on the UI thread while the view is visible.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!this.IsVisible)
                    return;
                DrawTableColumnData(QuoteFields.security_name.FieldID, true);
            }));
        }

        public TableColumnInfo CalTableRowAndColumnInfo(int frozenColumnCount)
        {
            // Row heights are computed before the column layout; the result is kept in
            // _curScreenColumnInfo, which enables column hit testing and per-area highlights. The
            // strategy is picked with FirstOrDefault.
            CalRowHeight();
            var cloumnsStrategy = _coloumnStrategies.FirstOrDefault(strategy => strategy.CanExecute(this));
            _curScreenColumnInfo = cloumnsStrategy.CalculateColumnInfo(this, frozenColumnCount);
            return _curScreenColumnInfo;
        }

        public void SetColumnsInfo(List<IDDtos> listHeadItems)
        {
            // Replaces the list reference; width dragging changes WeldalioWidth on the objects in
            // this list.
            this.ListAllHeaderItems = listHeadItems;
        }

        public void SetEventHandler(Action<WeldalioTableEventArgs> eventChanged)
        {
            // Replaces any handler set before.
            this.WeldalioTableEventChanged = eventChanged;
        }

        public void ResetTableState()
        {
            // Redraws the selection with a fresh SelectIndexModel as the hovered row.
            HighLightSelectRow(this._multiSelectRowIndexs, new SelectIndexModel());
        }

        public void SetOrderPanel(object panel)
        {
            // Only the first panel is kept and added to DrawingCanvas; later calls are ignored.
            if (_orderPanel == null)
            {
                _orderPanel = panel;
                DrawingCanvas.Children.Add(_orderPanel as FrameworkElement);
            }
        }

        public void Dispose()
        {
            // Disposes the renderer and stops the popup timer, dropping both references.
            OptimizedRenderer?.Dispose();
            OptimizedRenderer = null;
            if (this._timerPopup != null)
            {
                this._timerPopup.Stop();
                this._timerPopup = null;
            }
        }
    }

}
