/*
 * Draws a quote grid inside a WPF panel. The panel's visual children are layered visuals:
 * background, header, grid lines, a drag overlay, and pooled per-row visuals. Mouse events from
 * the constructor's handlers are hit-tested against header columns or row indexes. They become
 * hover, selection, column resize, column reorder and row-drag actions. Most of these are written
 * into the shared GridDataProvider, which every visual also reads, and are reported to the host
 * through DrawingPanelNotifyHostEvent. SetColumnFieldDefintions fills the column maps that the hit
 * tests and the drag code read. SetDrawingArea decides which row visuals exist, and most Replot
 * methods draw only while the panel is visible.
 */
#region
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Realtime;
using Weldalio.Api.Quotes.Session;
using Weldalio.BusinessModule.QuotationPage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
#endregion
namespace Weldalio.DataVisualization
{
    /// <summary>
    /// DataGridDrawingPanel
    /// </summary>
    public class DataGridDrawingPanel : Panel, IPaintGridContainer
    {
        #region Fields
        /// <summary>
        /// Lower bound for a splitter drag. It starts at 0 and is set by SetColumnMinWidth each
        /// time the pointer hovers a splitter, so a drag uses the minimum of the column last
        /// hovered.
        /// </summary>
        private int _columnMinWidth  ;
        /// <summary>
        /// Minimum widths that SetColumnMinWidth chooses from: the security name column, ordinary
        /// columns, and the filter column.
        /// </summary>
        private readonly int _nameFieldMinWidth = 70;
        private readonly int _otherFieldMinWidth = 36;
        private readonly int _filterFieldMinWidth = 60;
        /// <summary>
        /// Compared with the name of a column whose id is QuoteFields.zero to recognise the filter
        /// column; SetColumnFieldDefintions also blanks the header text of such a column.
        /// </summary>
        private readonly string _filterFieldName = "筛选";
        /// <summary>
        /// Row visuals currently in use, keyed by row index. UpdateVisibleRowRange keeps the keys
        /// matched to the visible range, and ReplotSpecificRows looks rows up here.
        /// </summary>
        private readonly Dictionary<int, GridRowVisual> _visibleRowVisuals = new Dictionary<int, GridRowVisual>();
        /// <summary>
        /// Pool of recycled row visuals. They stay in Visuals, so CreateRowVisual can reuse one
        /// without adding it as a child again.
        /// </summary>
        private readonly Queue<GridRowVisual> _recycledRowVisuals = new Queue<GridRowVisual>();
        private GridDataProvider _dataProvider;
        private OptionDataProvider _optionDataProvider;
        private OptionUnusualDataProvider _optionUnusualDataProvider;
        private GridLineBaseVisual _gridLineVisual;
        private GridHeaderVisual _gridHeaderVisual;
        private BackgroundVisual _gridBackgroundVisual;
        private DragVisual _dragVisual;
        /// <summary>
        /// What the pointer was last over: header, splitter or row content. It is set during hover
        /// and mouse down, and MouseUpHandler chooses its branch from it.
        /// </summary>
        private MouseSelectedType _selectedType = MouseSelectedType.None;
        /// <summary>
        /// X at mouse down. A header click sorts only when the button comes up within 0.1 px of
        /// this.
        /// </summary>
        private double _lastMouseX;
        private int _selectedFieldWidth;
        private Field _selectedField;
        private double _draggedHeadMiddlePointX;
        /// <summary>
        /// Column whose position the dragged header takes on drop. It is found by
        /// ColumnOrderChanged and applied in MouseUpHandler.
        /// </summary>
        private Field _targetFeild;
        /// <summary>
        /// Set once a pressed move passes the system drag distance; the mouse stays captured from
        /// then until MouseUpHandler releases it.
        /// </summary>
        private bool _isDragging;
        private Point _dragStartPoint;
        /// <summary>
        /// Copied at mouse down; it picks the handler in ProcessDragOperation for every pressed
        /// move of that gesture.
        /// </summary>
        private MouseSelectedType _dragOperation = MouseSelectedType.None;
        /// <summary>
        /// Column width at mouse down. Splitter drags add the total pointer offset to this value,
        /// not to the live width, so repeated moves never accumulate.
        /// </summary>
        private int _dragStartFieldWidth;
        /// <summary>
        /// X at mouse down, used as the base for splitter offsets and for the header-move
        /// threshold.
        /// </summary>
        private double _dragStartMouseX;
        private Grid _elementMask;
        /// <summary>
        /// True when the last hover was in the header, so the cursor is reset to an arrow once when
        /// the pointer moves into the content.
        /// </summary>
        private bool _previousPointIsInHeader;
        /// <summary>
        /// Anchor row for shift ranges and drag selection; -1 means no anchor.
        /// </summary>
        private int _selectedStartIndex = -1;
        /// <summary>
        /// Row last reached by a selection drag; reset to -1 on each mouse down.
        /// </summary>
        private int _selectedEndIndex = -1;
        /// <summary>
        /// Index of the column from the last successful hit test, used as a key into
        /// DisplayedColumnOrder.
        /// </summary>
        private int _selectedFieldIndex = -1;
        /// <summary>
        /// The splitter hit band reaches this many pixels on each side of a column edge, and a
        /// header drag must move more than this before reordering starts.
        /// </summary>
        private int _hitWidth = 3; // Used to calculate the thickness of head divider
        #region 鼠标高亮节流 
        /// <summary>
        /// Hover background replots are dropped when fewer than 16 ms have passed since the last
        /// one. For example, a move 10 ms after an update changes nothing until a later move.
        /// </summary>
        private DateTime _lastHoverUpdate = DateTime.MinValue;
        private const int MinHoverUpdateIntervalMs = 16;
        #endregion
        #endregion 
        /// <summary>
        /// Read by GetSelectedRowBrush to choose the selected-row brush.
        /// </summary>
        public bool IsGridFocused { get; private set; }
        /// <summary>
        /// Does nothing when the state is unchanged; otherwise redraws the background so selected
        /// rows pick up the other brush.
        /// </summary>
        public void UpdateFocusState(bool isFocused)
        {
            if (IsGridFocused == isFocused)
                return;

            IsGridFocused = isFocused;
            RefreshSelectedRowsBackground();
        }

        /// <summary>
        /// Replots the background only when at least one row is selected; unlike
        /// ReplotBackgroundVisual it does not check IsVisible.
        /// </summary>
        private void RefreshSelectedRowsBackground()
        {
            if (_dataProvider.SelectedRowIndexes.Count > 0)
                _gridBackgroundVisual?.DoPlot();
        }

        /// <summary>
        /// T2 brush when the grid has focus, T1 brush when it does not.
        /// </summary>
        public Brush GetSelectedRowBrush()
        {
            if (!IsGridFocused)
                return Theme.Brushes[BrushKeys.T1];

            return Theme.Brushes[BrushKeys.T2];
        }

        /// <summary>
        /// Every visual child of the panel; VisualChildrenCount and GetVisualChild read from it, so
        /// anything drawn must be added here. WPF renders later children on top, and row visuals
        /// are appended after the four fixed layers.
        /// </summary>
        private VisualCollection Visuals { get; }
        #region Constructor  事件处理
        /// <summary>
        /// 构造函数
        /// </summary>
        public DataGridDrawingPanel(GridDataProvider dataProvider, Grid elementMask)
        {
            // A resource reference, not a fixed brush, so the background follows a theme switch.
            SetResourceReference(BackgroundProperty, BrushKeys.F1);
            Visuals = new VisualCollection(this);

            this._dataProvider = dataProvider;
            this._elementMask = elementMask;
            this._gridLineVisual = new GridLineBaseVisual(dataProvider, this);
            this._gridBackgroundVisual = new BackgroundVisual(dataProvider, this);
            // Field
            this._gridHeaderVisual = new GridHeaderVisual(dataProvider, this);
            // The drag overlay starts hidden and is shown only during column or row drags.
            this._dragVisual = new DragVisual(dataProvider);
            this._dragVisual.IsVisible = false;

            Visuals.Add(_gridBackgroundVisual);
            Visuals.Add(_gridHeaderVisual);
            Visuals.Add(_gridLineVisual);
            Visuals.Add(_dragVisual);
            // MouseDown takes single clicks of any button, so right clicks also go through
            // MouseDownHandler; MouseLeftButtonDown is used only for double clicks.
            this.MouseDown += DataGridPanel_MouseDown;
            this.MouseLeftButtonDown += DataGridPanel_MouseLeftButtonDown; // Event:mouse double click
            this.MouseLeftButtonUp += DataGridPanel_MouseLeftButtonUp;
            this.MouseMove += DataGridPanel_MouseMove;
            this.MouseLeave += DataGridDrawingPanel_MouseLeave;
        }

        /// <summary>
        /// Tells the host the pointer left the control, with no event arguments.
        /// </summary>
        private void DataGridDrawingPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.MouseOutControl, this, null);
        }


        /// <summary>
        /// Acts only on the second click and marks the event handled; single clicks are left to
        /// DataGridPanel_MouseDown.
        /// </summary>
        private void DataGridPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var point = e.GetPosition(this);
                MouseDoubleClickHandler(point);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Passes the release to MouseUpHandler only when the event reports a click count of one.
        /// </summary>
        private void DataGridPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                var point = e.GetPosition(this);
                MouseUpHandler(point);
            }
        }

        /// <summary>
        /// Passes the event arguments along so MouseDownHandler can tell a right click from a left
        /// one.
        /// </summary>
        private void DataGridPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                var point = e.GetPosition(this); 
                MouseDownHandler(point,e);
            }
        }

        private void DataGridPanel_MouseMove(object sender, MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            // The left-button state decides whether the move is treated as a drag or as a hover.
            bool isPressed = e.LeftButton == MouseButtonState.Pressed;
            MouseMovehandler(point, isPressed);
        }
        #endregion

        /// <summary>
        /// Rebuilds the selection from the half-open range [begin, end); for example begin 2 and
        /// end 5 selects rows 2, 3 and 4. Out-of-range rows and null, bad or unsupported securities
        /// are skipped, so the index list can have gaps. The host is told the new selection with
        /// begin as the anchor, even when nothing was added.
        /// </summary>
        private void SelectedRowsChanged(int begin, int end, bool needReplot)
        {
            _dataProvider.SelectedRowIndexes.Clear();
            _dataProvider.SelectedSecurities.Clear();
            for (int i = begin; i < end; i++)
            {
                int index = i;
                if (index < 0 || index >= _dataProvider.DisplayedDataOrder.Count)
                    continue;
                Security security = _dataProvider.DisplayedDataOrder[index];
                if (!Security.IsNullOrBad(security) && !security.isUnsurpport)
                {
                    _dataProvider.SelectedSecurities.Add(security);
                    _dataProvider.SelectedRowIndexes.Add(i);
                }
            }

            if (needReplot)
            {
                ReplotBackgroundVisual();
            }

            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.SelectedSecuritiesChanged, this,
                new SelectedSecuritiesArgs(_dataProvider.SelectedSecurities, begin));
        }

     

        #region Cursor & ColumnChanged

        /// <summary>
        /// Cursor changes are requested from the host through the event rather than set on the
        /// panel.
        /// </summary>
        private void SetCursor(Cursor cursor)
        {
            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.SetCursor, this, new GridCursorArgs(cursor));
        }

        /// <summary>
        /// Runs on every header-drag move past the threshold. It finds the column under the pointer
        /// by adding widths from the scrolled start, stores it as _targetFeild, and draws a
        /// floating header centred on the pointer. It then tells the host with DragFinished false;
        /// the real reorder happens in MouseUpHandler.
        /// </summary>
        private void ColumnOrderChanged(double currentMouseX)
        {
            if (!_dataProvider.ColumnDraggable || _selectedField == null ||
                !_dataProvider.DisplayedColumnOrder.ContainsKey(_selectedFieldIndex))
            {
                return;
            }
            if (_selectedField != null && !_selectedField.Equals(QuoteFields.zero))
            {

                _dragVisual.IsVisible = true;
                _dragVisual.DragType = DragType.Column;
                // Starting from minus the horizontal offset puts the running right edges in panel
                // coordinates.
                double columnLeft = -_dataProvider.HorizontalOffset; //当前所在位置 
                double columnRight = currentMouseX;
                _targetFeild = null;
                // calculate target column index
                Field tempfield = null;
                int tempIndex = -1;
                // With widths 80, 60, 50, no offset and the pointer at 100: after the first column
                // the edge is 80, after the second it is 140 > 100, so the loop stops with
                // tempIndex 1. A pointer past every column leaves the last column chosen.
                for (int index = 0; index < _dataProvider.HeaderOrderedColumns.Count; index++)
                {
                    Field field = _dataProvider.HeaderOrderedColumns[index];
                    if (_dataProvider.ColumnDefinitions.ContainsKey(field))
                    {
                        RelatedQuotationDefinition column = _dataProvider.ColumnDefinitions[field];
                        columnLeft += column.width;
                        tempIndex = index;
                        tempfield = field;

                        if (columnRight < columnLeft)
                            break;
                    }
                }

                if (tempIndex >= 0 && tempfield != null)
                {
                    if (columnRight <= -_dataProvider.HorizontalOffset + _dataProvider.ColumnDefinitions[tempfield].width)
                        _targetFeild = tempfield;
                    else
                        _targetFeild = tempfield;
                }

                if (_targetFeild != null && tempfield != null && !tempfield.Equals(QuoteFields.zero) 
                    && !_targetFeild.Equals(QuoteFields.zero))
                {

                    // Right edge of the target column in panel coordinates: 140 in the example
                    // above. It is passed to DrawDragColumn.
                    double columnStart = -_dataProvider.HorizontalOffset;
                    for (int index = 0; index <= tempIndex; index++)
                    {
                        Field field = _dataProvider.HeaderOrderedColumns[index];
                        if (_dataProvider.ColumnDefinitions.ContainsKey(field))
                            columnStart += _dataProvider.ColumnDefinitions[field].width;
                    }

                    // The ghost header is as wide as the dragged column and centred on the
                    // pointer, using integer halving; a 60 px column with the pointer at 100
                    // starts at 70.
                    Rect headRectangle =
                        new Rect(currentMouseX - _selectedFieldWidth / 2, 1, _selectedFieldWidth,
                            ActualHeight - 1);
                    _dragVisual.DrawDragColumn(headRectangle, columnStart,
                        _dataProvider.DisplayedColumnOrder[_selectedFieldIndex],
                        _dataProvider.ColumnDefinitions[_selectedField]);
                }

                DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.ColumnOrderChanged, this,
                    new ColumnArgs(_selectedField, _selectedFieldIndex){DragFinished = false});
            }
        }

        /// <summary>
        /// The panel does not resize the column itself; the host receives the new width through
        /// SetColumnWidth.
        /// </summary>
        private void ColumnWidthChanged(int width)
        {
            if (_selectedField == null)
                return;
            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.SetColumnWidth, this,
                new ColumnArgs(_selectedField, _selectedFieldIndex) {ColumnWidth = width});

        }

        #endregion

        #region 控件鼠标事件处理

        /// <summary>
        /// Row index is (Y − HeaderHeight) / RowHeight, truncated. With a 24 px header and 26 px
        /// rows, Y = 80 gives 56 / 26 = row 2. Points on or above the header give -1, and no event
        /// is raised. Bad securities are not filtered here.
        /// </summary>
        public void MouseDoubleClickHandler(Point point)
        {
            int selectedRowIndex = -1;
            int headHeight = _dataProvider.HeaderHeight;
            if ((point.Y - headHeight) > 0)
            {
                selectedRowIndex = (int) ((point.Y - headHeight) / _dataProvider.RowHeight);
            }

            if (selectedRowIndex >= 0 && selectedRowIndex < _dataProvider.DisplayedDataOrder.Count)
            {
                DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.DoubleClickedRow, this,
                    new QuotationPageSecurityArgs(_dataProvider.DisplayedDataOrder[selectedRowIndex]));
            }
        }

        public void MouseDownHandler(Point point, MouseButtonEventArgs e)
        {
            // Starting state for a possible drag is recorded before the hit test, because the drag
            // code compares later pointer positions with it.
            _lastMouseX = point.X;
            _dragStartPoint = point;
            _dragStartMouseX = point.X;
            _isDragging = false;
            _selectedEndIndex = -1;
            // The drag kind and start width come from the last hover first; a successful header
            // hit test below overwrites them.
            _dragOperation = _selectedType;
            _dragStartFieldWidth = _selectedFieldWidth;

            // 判断点击区域:是头还是内容
            int selectedRowIndex = -1;
            // A header hit updates the selected column and returns before any row selection. A
            // header miss falls through to the row-content check.
            if (IsPointInHeaderArea(point))
            {
                //mousepoint is in head area ,pos HitTest -> operate column & drag & etc
                ColumnHitResult hitResult = DetermineColumnHitTest(point);
                if (hitResult.HitType != MouseSelectedType.None && hitResult.Field != null)
                {
                    _selectedFieldIndex = hitResult.ColumnIndex;
                    _selectedField = hitResult.Field;
                    _selectedFieldWidth = hitResult.FieldWidth;
                    _draggedHeadMiddlePointX = point.X - _selectedFieldWidth / 2;
                    _selectedType = hitResult.HitType;
                    _dragOperation = hitResult.HitType;
                    return;
                }
            }

            //点击内容区域,检查鼠标是否点击在内容区域(除表头和表尾)
            if (_selectedType != MouseSelectedType.RowContent)
            {
                return;
            }

            int titleHeight = _dataProvider.HeaderHeight;
            // Clears the hover row without a replot of its own; the selection change below redraws
            // the background.
            _dataProvider.MouseEnterRowIndex = -1;
            if ((point.Y - titleHeight) > 0)
            {
                selectedRowIndex = (int) ((point.Y - titleHeight) / _dataProvider.RowHeight);
            }

            // A right click on a row that is already selected keeps the current selection, only
            // hides a visible drag overlay, and returns before DraggingRowIndex is set.
            if (e.ChangedButton == MouseButton.Right && _dataProvider.SelectedRowIndexes.Contains(selectedRowIndex))
            {
                //if in selected row area, keep the seleted rows.
                if (_dragVisual != null && _dragVisual.IsVisible)
                {
                    _dragVisual.Recycle();
                }

                return;
            }

            bool isCtrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            bool isShift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            // Shift selects the inclusive range between the anchor and the clicked row, and leaves
            // the anchor unchanged. With anchor 3 and a click on row 1, the range is 1..3, passed
            // as (1, 4). A -1 row index is dropped by the range check.
            if (isShift && _selectedStartIndex >= 0)
            {
                int begin = Math.Min(_selectedStartIndex, selectedRowIndex);
                int end = Math.Max(_selectedStartIndex, selectedRowIndex);
                SelectedRowsChanged(begin, end + 1, true);
            }
            else if (isCtrl)
            {
                // control key is Pressed
                if (_dataProvider.SelectedRowIndexes.Contains(selectedRowIndex))
                {
                    _dataProvider.SelectedRowIndexes.Remove(selectedRowIndex);
                    if (selectedRowIndex >= 0 && selectedRowIndex < _dataProvider.DisplayedDataOrder.Count)
                        _dataProvider.SelectedSecurities.Remove(_dataProvider.DisplayedDataOrder[selectedRowIndex]);
                }
                else
                {
                    _selectedStartIndex = selectedRowIndex;
                    if (selectedRowIndex >= 0 && selectedRowIndex < _dataProvider.DisplayedDataOrder.Count)
                    {
                        Security security = _dataProvider.DisplayedDataOrder[selectedRowIndex];
                        if (!Security.IsNullOrBad(security) && !security.isUnsurpport)
                        {
                            _dataProvider.SelectedSecurities.Add(security);
                            _dataProvider.SelectedRowIndexes.Add(selectedRowIndex);
                        }

                    }
                }

                DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.SelectedSecuritiesChanged, this,
                    new SelectedSecuritiesArgs(_dataProvider.SelectedSecurities, _selectedStartIndex));
            }
            else
            {
                // A plain click makes the clicked row the anchor even when it is out of range. An
                // out-of-range click only hides the overlay and returns, and the earlier selection
                // stays.
                _selectedStartIndex = selectedRowIndex;
                //Trigger Showing Circle
                if (_dataProvider.DisplayedDataOrder.Count <= selectedRowIndex || selectedRowIndex < 0)
                {
                    if (_dragVisual != null && _dragVisual.IsVisible)
                    {
                        _dragVisual.Recycle();
                    }
                    return;
                }
                Security selectedSecurity = _dataProvider.DisplayedDataOrder[selectedRowIndex];
                // Before selecting the row, the host gets a RowMouseMoved notice carrying a new
                // dictionary that copies the row's cells as interface values.
                if (_dataProvider.AllDisplayedData.TryGetValue(selectedSecurity, out ConcurrentDictionary<uint, CellDataModel> cellModelDic))
                {
                    MouseMoveArgs dataMouseClickedArgs = (new MouseMoveArgs(selectedSecurity, cellModelDic.ToDictionary(k => k.Key, v => (IPaintGridCellModel)v.Value),
                        point));
                    DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.RowMouseMoved, this,
                        dataMouseClickedArgs);
                }

                SelectedRowsChanged(selectedRowIndex, selectedRowIndex + 1, true);
            }

            // Also reached after shift and ctrl clicks; it records the source row that
            // HandleRowDragging hands to the drag overlay.
            if (_selectedType == MouseSelectedType.RowContent && _dataProvider.RowDraggable && selectedRowIndex >= 0)
            {
                _dataProvider.DraggingRowIndex = selectedRowIndex;
            }
        }

        public void MouseMovehandler(Point point, bool isPressed)
        {
            int headHeight = _dataProvider.HeaderHeight;
            int selectedRowIndex = CalculateRowIndex(point, headHeight);

            if (isPressed)
            {
                HandleMouseDrag(point, selectedRowIndex);
            }
            else
            {
                HandleMouseHover(point, selectedRowIndex);
            }
        }

        /// <summary>
        /// Returns -1 for points on or above the header bottom. There is no upper bound, so callers
        /// check the row index against DisplayedDataOrder.
        /// </summary>
        private int CalculateRowIndex(Point point, int headHeight)
        {
            return (point.Y - headHeight) > 0
                ? (int)((point.Y - headHeight) / _dataProvider.RowHeight)
                : -1;
        }

        #region Mouse Drag Handlers

        /// <summary>
        /// The drag starts once the threshold is passed, and the mouse is captured so moves outside
        /// the panel still arrive. ProcessDragOperation runs on every pressed move, even before the
        /// threshold.
        /// </summary>
        private void HandleMouseDrag(Point point, int rowIndex)
        {
            if (!_isDragging && ShouldStartDrag(point))
            {
                _isDragging = true;
                CaptureMouse();
            }

            ProcessDragOperation(point, rowIndex);
        }

        /// <summary>
        /// Either axis passing the system minimum drag distance is enough.
        /// </summary>
        private bool ShouldStartDrag(Point point)
        {
            var dragOffsetX = Math.Abs(point.X - _dragStartPoint.X);
            var dragOffsetY = Math.Abs(point.Y - _dragStartPoint.Y);

            return dragOffsetX > SystemParameters.MinimumHorizontalDragDistance ||
                   dragOffsetY > SystemParameters.MinimumVerticalDragDistance;
        }

        /// <summary>
        /// When the drag kind is None, for example after a press on empty space, no handler runs.
        /// </summary>
        private void ProcessDragOperation(Point point, int rowIndex)
        {
            switch (_dragOperation)
            {
                case MouseSelectedType.ColumnHeader:
                    var currentPointX = point.X;
                    HandleColumnHeaderDrag(currentPointX);
                    break;

                case MouseSelectedType.ColumnSplitter:
                    // Offset from the mouse-down X, truncated to an int.
                    var offset = (int)(point.X - _dragStartMouseX);
                    HandleColumnSplitterDrag(offset);
                    break;

                case MouseSelectedType.RowContent:
                    // 行拖拽和行选择使用相同的逻辑，都是基于rowIndex
                    HandleRowDragging(rowIndex, point);
                    break;
            }
        }

        /// <summary>
        /// With row dragging disabled, pressed moves extend the selection. With it enabled, nothing
        /// is drawn until the threshold is passed. After that, each move notifies the host, sets
        /// the drop target and redraws the preview.
        /// </summary>
        private void HandleRowDragging(int rowIndex, Point point)
        {
            // 如果行拖拽功能被禁用，则不显示拖拽效果
            if (!_dataProvider.RowDraggable)
            {
                // 使用简单的行选择逻辑
                HandleRowSelectionDrag(rowIndex);
                return;
            }

            if (_isDragging)
            {
                // The upper bound includes Count, so a drop just after the last row is allowed.
                if (rowIndex >= 0 && rowIndex <= _dataProvider.DisplayedDataOrder.Count)
                {
                    _dragVisual.IsVisible = true;
                    _dragVisual.DragType = DragType.Row;
                    _dragVisual.DragRowIndex = _dataProvider.DraggingRowIndex;
                    _dragVisual.DrawingArea = DrawingArea;
                    // The host is notified before TargetRowIndex is updated for this move.
                    DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.DragStartCalcDropTarget, this, null);
                    _dragVisual.TargetRowIndex = rowIndex;
                    _dragVisual.UpdateDragPreview(point);
                    _dragVisual.DoPlot();
                }
            }
            else if (_dragVisual.IsVisible)
            {
                _dragVisual.Recycle();
            }
        }

        /// <summary>
        /// An offset of 0 is ignored. Otherwise the width is the start width plus the offset,
        /// clamped to _columnMinWidth. For example, start 80 and offset -60 give 20, which is
        /// raised to 36 for an ordinary column.
        /// </summary>
        private void HandleColumnSplitterDrag(int offset)
        {
            if(Math.Abs(offset) < 1) return;

            var modifiedFieldWidth = _dragStartFieldWidth + offset;
            if (modifiedFieldWidth < _columnMinWidth) modifiedFieldWidth = _columnMinWidth;

            ColumnWidthChanged(modifiedFieldWidth);
        }

        /// <summary>
        /// Small moves of up to _hitWidth pixels still count as a click, so MouseUpHandler can
        /// treat them as a sort.
        /// </summary>
        private void HandleColumnHeaderDrag(double currentPointX)
        {
            var moveDistance = Math.Abs(currentPointX - _dragStartMouseX);

            if (moveDistance > _hitWidth)  // Is moved column => change column order and refresh table header
            {
                ColumnOrderChanged(currentPointX);
            }
        }

        /// <summary>
        /// Selects the inclusive range from the anchor to the current row. Nothing happens when the
        /// row equals the last end or the anchor. With anchor 2, moving to row 5 selects rows 2 to
        /// 5; moving back to row 2 leaves that range.
        /// </summary>
        private void HandleRowSelectionDrag(int rowIndex)
        {
            if (rowIndex != _selectedEndIndex && rowIndex != _selectedStartIndex)
            {
                _selectedEndIndex = rowIndex;
                int begin = Math.Min(_selectedStartIndex, _selectedEndIndex);
                int end = Math.Max(_selectedStartIndex, _selectedEndIndex);
                SelectedRowsChanged(begin, end + 1, true);
            }
        }
        #endregion

        #region Mouse Hover Handlers
        private void HandleMouseHover(Point point, int rowIndex)
        {
            if (IsPointInHeaderArea(point))
            {
                _previousPointIsInHeader = true;
                HandleHeaderAreaHover(point);
                return;
            }

            HandleContentAreaHover(point, rowIndex);
            _previousPointIsInHeader = false;
        }

        /// <summary>
        /// Uses the fixed band 0 &lt; Y &lt; 23, not HeaderHeight; a hidden header makes every
        /// point count as content.
        /// </summary>
        private bool IsPointInHeaderArea(Point point)
        {
            return point.Y > 0 && point.Y < 23 && !_dataProvider.GridHeaderIsHide;
        }

        /// <summary>
        /// When sorting, resizing and dragging are all off, header hover sets no cursor and sends
        /// no notice.
        /// </summary>
        private void HandleHeaderAreaHover(Point point)
        {
            if (!_dataProvider.ColumnSortable && !_dataProvider.ColumnWidthChangeable && !_dataProvider.ColumnDraggable)
            {
                return;
            }

            ProcessHeaderColumnHover(point);
            // Header hover is reported with a null security and null cells.
            NotifyMouseMoveInHeader(point, null, null);
        }

        /// <summary>
        /// Skipped while dragging, so the selected column stays fixed for the whole gesture. On a
        /// miss, _selectedType and the selected column keep their earlier values.
        /// </summary>
        private void ProcessHeaderColumnHover(Point point)
        {
            if (_isDragging)
            {
                return;
            }

            ColumnHitResult hitResult = DetermineColumnHitTest(point);

            if (hitResult.HitType != MouseSelectedType.None && hitResult.Field != null)
            {
                _selectedFieldIndex = hitResult.ColumnIndex;
                _selectedField = hitResult.Field;
                _selectedFieldWidth = hitResult.FieldWidth;
                _draggedHeadMiddlePointX = point.X - _selectedFieldWidth / 2;

                if (hitResult.HitType == MouseSelectedType.ColumnSplitter)
                {
                    SetCursorAndType(Cursors.SizeWE, MouseSelectedType.ColumnSplitter);
                    SetColumnMinWidth(hitResult.Field);
                }
                else if (hitResult.HitType == MouseSelectedType.ColumnHeader)
                {
                    var canSort = !_dataProvider.ForbidSortFields.Contains(hitResult.Field);
                    // & binds tighter than ||, so the hand cursor shows when the column is
                    // sortable and not forbidden, or when columns are draggable.
                    if (_dataProvider.ColumnSortable & canSort || _dataProvider.ColumnDraggable)
                    {
                        SetCursorAndType(Cursors.Hand, MouseSelectedType.ColumnHeader);
                    }
                    else
                    {
                        // Only the cursor changes here; _selectedType keeps its earlier value.
                        SetCursor(Cursors.Arrow);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the columns in header order, adding widths in columnEnd. Columns with index below
        /// FrozenColumnCount ignore the horizontal offset. Each column after the first has a
        /// splitter band of ±_hitWidth around its left edge, and a hit there resizes the previous
        /// column. With widths 80 and 60 and no offset, X = 79 falls in [77, 83), so column 0 is
        /// resized; X = 90 is a header hit on column 1.
        /// </summary>
        private ColumnHitResult DetermineColumnHitTest(Point point)
        {
            double columnEnd = 0;
            int index = -1;
            var horizontalOffset = 0d;

            foreach (var field in _dataProvider.HeaderOrderedColumns)
            {
                // Skipped columns still advance the index, so indexes match positions in
                // HeaderOrderedColumns.
                index++;

                if (ShouldSkipColumn(field))
                    continue;

                if (index < _dataProvider.FrozenColumnCount)
                {
                    horizontalOffset = 0;
                }
                else
                {
                    horizontalOffset = _dataProvider.HorizontalOffset;
                }

                RelatedQuotationDefinition column = _dataProvider.ColumnDefinitions[field];
                var columnStart = columnEnd - horizontalOffset;
                var columnRight = columnEnd - horizontalOffset + column.width;

                var columnSpliterHitRect = index > 0;
                var columnHeaderHitRect = !columnSpliterHitRect;

                // is columnSpliterHitRect
                if (columnSpliterHitRect)
                {
                    var columnSpliterLeft = columnEnd - horizontalOffset - _hitWidth;
                    var columnSpliterRight = columnEnd - horizontalOffset + _hitWidth;

                    if (point.X >= columnSpliterLeft && point.X < columnSpliterRight)
                    {
                        return new ColumnHitResult(
                            index - 1,
                            _dataProvider.HeaderOrderedColumns[index - 1],
                            _dataProvider.ColumnDefinitions[_dataProvider.HeaderOrderedColumns[index - 1]].width,
                            MouseSelectedType.ColumnSplitter);
                    }
                }

                // is columnHeaderHitRect
                if (point.X > columnStart + _hitWidth && point.X < columnRight)
                {
                    return new ColumnHitResult(index, field, column.width, MouseSelectedType.ColumnHeader);
                }

                // next
                columnEnd += column.width;
            }

            // No column matched, for example a point to the right of the last column.
            return ColumnHitResult.Empty;
        }

        private bool ShouldSkipColumn(Field field)
        {
            return !_dataProvider.ColumnDefinitions.ContainsKey(field);
        }

        private void SetCursorAndType(Cursor cursor, MouseSelectedType selectedType)
        {
            SetCursor(cursor);
            _selectedType = selectedType;
        }

        /// <summary>
        /// Name column 70, filter column (id zero with the filter name) 60, every other column 36.
        /// </summary>
        private void SetColumnMinWidth(Field field)
        {
            if (field.FieldID == QuoteFields.security_name.FieldID)
            {
                _columnMinWidth = _nameFieldMinWidth;
            }
            else if (field.FieldID == QuoteFields.zero.FieldID && _dataProvider.ColumnDefinitions.ContainsKey(field)
                     && _dataProvider.ColumnDefinitions[field].name == _filterFieldName)
            {
                _columnMinWidth = _filterFieldMinWidth;
            }
            else
            {
                _columnMinWidth = _otherFieldMinWidth;
            }
        }

        /// <summary>
        /// Also used for row hover, where it carries the row's security and cells.
        /// </summary>
        private void NotifyMouseMoveInHeader(Point point, Security security, Dictionary<uint, IPaintGridCellModel> cellDataModelDic)
        {
            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.MouseMoveInHeader, this,
                new MouseMoveArgs(security, cellDataModelDic, point));
        }

        /// <summary>
        /// Acts only inside DrawingArea, checked on its right and bottom edges. Marking the pointer
        /// as RowContent here is what lets the next mouse down select rows. The host is told about
        /// every move over a valid row without throttling; only the background hover change is
        /// throttled.
        /// </summary>
        private void HandleContentAreaHover(Point point, int rowIndex)
        {
            if (!IsPointInDrawingArea(point))
            {
                return;
            }

            _selectedType = MouseSelectedType.RowContent;

            if (_previousPointIsInHeader)
            {
                SetCursor(Cursors.Arrow);
            }

            if (IsValidRowIndex(rowIndex))
            {
                NotifyRowMouseMove(point, rowIndex);
            }

            // The hover highlight moves only onto rows with a usable security that has data;
            // otherwise MouseEnterRowIndex keeps its earlier value.
            if (!IsRowDataReady(rowIndex))
                return;

            // 更新鼠标悬浮效果
            // 鼠标Hover渲染节流
            var now = DateTime.Now;
            // A dropped update is not retried; the highlight catches up on the next qualifying
            // move.
            if ((now - _lastHoverUpdate).TotalMilliseconds < MinHoverUpdateIntervalMs)
            {
                return;
            }

            _lastHoverUpdate = now;
            UpdateRowHoverEffect(rowIndex);
        }

        private bool IsRowDataReady(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= _dataProvider.DisplayedDataOrder.Count)
                return false;

            var security = _dataProvider.DisplayedDataOrder[rowIndex];
            if (Security.IsNullOrBad(security) || security.isUnsurpport)
                return false;

            return _dataProvider.AllDisplayedData.ContainsKey(security);
        }

        /// <summary>
        /// Only the right and bottom edges are checked.
        /// </summary>
        private bool IsPointInDrawingArea(Point point)
        {
            return point.X < DrawingArea.Right && point.Y < DrawingArea.Bottom;
        }

        /// <summary>
        /// Replots only when the hover row changes.
        /// </summary>
        private void UpdateRowHoverEffect(int rowIndex)
        {
            if (rowIndex != _dataProvider.MouseEnterRowIndex)
            {
                _dataProvider.MouseEnterRowIndex = rowIndex;
                ReplotBackgroundVisual();
            }
        }

        private bool IsValidRowIndex(int rowIndex)
        {
            return rowIndex >= 0 && rowIndex < _dataProvider.DisplayedDataOrder.Count;
        }

        /// <summary>
        /// Cells stay null when the security has no data; otherwise they are copied into a plain
        /// dictionary of interface values.
        /// </summary>
        private void NotifyRowMouseMove(Point point, int rowIndex)
        {
            var security = _dataProvider.DisplayedDataOrder[rowIndex];
            Dictionary<uint, IPaintGridCellModel> cellDataModelDic = null;

            if (_dataProvider.AllDisplayedData.TryGetValue(security, out var cellModelDic))
            {
                cellDataModelDic = cellModelDic.ToDictionary(k => k.Key, v => (IPaintGridCellModel)v.Value);
            }

            NotifyMouseMoveInHeader(point, security, cellDataModelDic);
        }
        #endregion

        /*
        实现检测指针可能所在的列。
        根据指针位置和可能的头的宽度，预测所在的列。
        根据预测，把当前头向预测位置拖动拖动虚线框或者交换头
         */

        #region Mouse Up handler

        private void MouseUpHandler(Point point)
        {
            // Capture is released first, matching the CaptureMouse call in HandleMouseDrag.
            ReleaseMouseCapture();
            if (_isDragging)
            {
                // The end of a splitter drag is reported with a null sender and no arguments.
                if (_dragOperation == MouseSelectedType.ColumnSplitter)
                {
                    DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.ApplyConditionModifyFilter, null, null);
                }
            }
            else
            {
                if (_dragVisual != null && _dragVisual.IsVisible)
                {
                    _dragVisual.Recycle();
                }
            }

            // A visible overlay means a reorder drag. The target's index is read before the
            // dragged column is removed. With A,B,C,D, dragging A onto C gives index 2, then
            // B,C,D, then B,C,A,D; dragging D onto B gives index 1 and A,D,B,C. So a move to the
            // right lands after the target and a move to the left lands before it.
            if (_selectedType == MouseSelectedType.ColumnHeader)
            {
                if (_selectedField != null)
                {
                    if (_dragVisual.IsVisible)
                    {
                        _dragVisual.Recycle();
                        if (_targetFeild != null && !_targetFeild.Equals(QuoteFields.zero))
                        {
                            int targetIndex = _dataProvider.HeaderOrderedColumns.IndexOf(_targetFeild);
                            _dataProvider.HeaderOrderedColumns.Remove(_selectedField);
                            _dataProvider.HeaderOrderedColumns.Insert(targetIndex, _selectedField);
                        }

                        DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.ColumnOrderChanged, this,
                            new ColumnArgs(_selectedField, _selectedFieldIndex) {DragFinished = true});
                        _selectedEndIndex = -1;
                        _selectedField = null;
                        SetCursor(Cursors.Arrow);
                    }
                    else
                    {
                        // A sort click needs sorting enabled, an unforbidden non-zero field, no
                        // drag and no movement since mouse down.
                        if (_dataProvider.ColumnSortable
                            && !_dataProvider.ForbidSortFields.Contains(_selectedField)
                            && !_isDragging
                            && Math.Abs(point.X - _lastMouseX) < 0.1
                            && !_selectedField.Equals(QuoteFields.zero))
                        {
                            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.ColumnHeaderClicked, this,
                                new ColumnSortArgs(_selectedField, true, true));
                        }
                    }
                }
            }
            else if (_selectedType == MouseSelectedType.RowContent && _isDragging)
            {
                // A row drop is applied only while the current sort field is the default one,
                // compared by reference. Otherwise the preview is cleared, and _isDragging is left
                // for the next mouse down to reset.
                if (ReferenceEquals(_dataProvider.SortField, _dataProvider.DefaultSortField))
                {
                    if (_dragVisual.IsVisible && _dragVisual.TargetRowIndex >= 0 && _dragVisual.DragRowIndex >= 0 &&
                        _dragVisual.TargetRowIndex != _dragVisual.DragRowIndex)
                    {
                        var dragIndex = _dragVisual.DragRowIndex;
                        var targetIndex = _dragVisual.TargetRowIndex;
                        var count = _dataProvider.DisplayedDataOrder.Count;

                        // A target past the end is clamped to Count. A downward move steps back
                        // one, so the target names the row the dragged row lands after.
                        if (targetIndex > count)
                        {
                            targetIndex = count;
                        }

                        // Worked cases with 10 rows: dragging row 1 to target 4 gives target 3,
                        // row 3's security and isDragUp false; dragging row 5 to target 2 gives
                        // row 2 and isDragUp true; dragging row 3 to target 10 gives row 9.
                        var isDragUp = targetIndex < dragIndex;

                        if (!isDragUp)
                        {
                            targetIndex--;
                        }

                        Security lastSecurity = null;
                        if (targetIndex < count)
                        {
                            lastSecurity = _dataProvider.DisplayedDataOrder[targetIndex];
                        }
                        else if (count > 0)
                        {
                            lastSecurity = _dataProvider.DisplayedDataOrder[count - 1];
                        }

                        if (dragIndex < count && targetIndex >= 0 && targetIndex <= count)
                        {
                            var dragSecurity = _dataProvider.DisplayedDataOrder[dragIndex];
                            _selectedStartIndex = targetIndex;
                            if (lastSecurity != null)
                            {
                                DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.DragEndCalcResult, this,
                                    new RowDragArgs(lastSecurity, dragSecurity, isDragUp));
                            }

                            // Selecting the landing row is queued on the dispatcher, so it runs
                            // after this handler and the host's DragEndCalcResult handling return.
                            Dispatcher.InvokeAsync(() => SelectedRowsChanged(targetIndex, targetIndex + 1, true));
                        }
                    }

                    _dragVisual.Recycle();
                    _dataProvider.DraggingRowIndex = -1;
                    SetCursor(Cursors.Arrow);
                    _isDragging = false;
                    _dragOperation = MouseSelectedType.None;
                }
                else
                {
                    _dragVisual.Recycle();
                    _dataProvider.DraggingRowIndex = -1;
                }
            }

            // Header and splitter state is reset after every release, while a RowContent state is
            // kept so the next click on the rows still selects.
            if (_selectedType == MouseSelectedType.ColumnHeader || _selectedType == MouseSelectedType.ColumnSplitter)
            {
                _selectedType = MouseSelectedType.None;
                _selectedField = null;
                _selectedFieldIndex = -1;
                _isDragging = false;
                _dragOperation = MouseSelectedType.None;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// A pooled visual is already a child, so only a new visual is added to Visuals. Any
        /// existing map entry for the row is overwritten.
        /// </summary>
        private void CreateRowVisual(int rowIndex)
        {
            GridRowVisual visual;
            
            // 使用回收池中的 Visual
            if (_recycledRowVisuals.Count > 0)
            {
                visual = _recycledRowVisuals.Dequeue();
                visual.SetRowIndex(rowIndex);
            }
            else
            {
                visual = new GridRowVisual(_dataProvider, this);
                visual.SetRowIndex(rowIndex);
                Visuals.Add(visual);
            }

            _visibleRowVisuals[rowIndex] = visual;
        }

        /// <summary>
        /// The caller removes the map entry; this method only clears the visual and pools it.
        /// </summary>
        private void RecycleRowVisual(GridRowVisual visual)
        {
            visual.Recycle();
            _recycledRowVisuals.Enqueue(visual);
        }


        #region Draw

        /// <summary>
        /// WPF reads these two members to find the panel's visual children.
        /// </summary>
        protected override int VisualChildrenCount => Visuals.Count;
        
        protected override Visual GetVisualChild(int index)
        {
            return Visuals[index];
        }
        
        public Panel GetPaintPanel()
        {
            return this;
        }

        public Grid GetParentGrid()
        {
            return _elementMask;
        }

        /// <summary>
        /// Sum of the widths of the frozen columns, rebuilt by SetColumnFieldDefintions.
        /// </summary>
        public int FrozonColumnWidth { get; set; }


        /// <summary>
        /// Null means every row visual in the map. Otherwise only listed rows that have a visual
        /// are redrawn, and the rest are ignored. Nothing happens while the panel is hidden.
        /// </summary>
        public void ReplotSpecificRows(IEnumerable<int> rowIndexes)
        {
            if (!IsVisible)
                return;
            if (rowIndexes == null)
            {
                foreach (var visual in _visibleRowVisuals)
                {
                    visual.Value?.DoPlot();
                }
            }
            else
            {
                foreach (var rowIndex in rowIndexes)
                {
                    if (_visibleRowVisuals.TryGetValue(rowIndex,out var visual))
                    {
                        visual.DoPlot();
                    }
                }
            }
        }

        /// <summary>
        /// 失效行列缓存（在表头内容变化时调用）
        /// </summary>
        public void InvalidateRowColumnCache()
        {
            // Only visuals in the map are touched; pooled visuals are not.
            foreach (var visual in _visibleRowVisuals)
            {
                visual.Value?.InvalidateColumnCache();
            }
        }

        /// <summary>
        /// Redraws only the fixed-column part of each row visual in the map.
        /// </summary>
        public void ReplotPartialColumns()
        {
            if (!IsVisible)
                return;
            foreach (var visual in _visibleRowVisuals)
            {
                visual.Value?.DoPlotFixedColumnsOnly();
            }
        }
        
        /// <summary>
        /// The vertical offset is held at 0, so for a non-negative header height the first row is
        /// 0. With a 300 px view, a 24 px header and 26 px rows, the last row is 276 / 26 = 10.
        /// Adding the 5-row buffer makes it 15, capped at RowCount − 1. Rows outside the range are
        /// pooled, and rows inside it that have no visual get one.
        /// </summary>
        private void UpdateVisibleRowRange()
        {
            int headHeight = _dataProvider.HeaderHeight;
            double viewHeight = ActualHeight;
            double verticalOffset = 0;

            int firstVisibleRow = Math.Max(0, (int)((verticalOffset - headHeight) / _dataProvider.RowHeight));
            int lastVisibleRow = Math.Min(_dataProvider.RowCount - 1,
                (int)((verticalOffset + viewHeight - headHeight) / _dataProvider.RowHeight));

            int visibleRowBuffer = 5;
            firstVisibleRow = Math.Max(0, firstVisibleRow - visibleRowBuffer);
            lastVisibleRow = Math.Min(_dataProvider.RowCount - 1, lastVisibleRow + visibleRowBuffer);

            List<int> invisibleRows = new List<int>();
            foreach (var kvp in _visibleRowVisuals)
            {
                if (kvp.Key < firstVisibleRow || kvp.Key > lastVisibleRow)
                {
                    RecycleRowVisual(kvp.Value);
                    invisibleRows.Add(kvp.Key);
                }
            }

            // Entries are removed after the loop because a dictionary cannot change while it is
            // being enumerated.
            foreach (var rowIndex in invisibleRows)
            {
                _visibleRowVisuals.Remove(rowIndex);
            }

            for (int i = firstVisibleRow; i <= lastVisibleRow; i++)
            {
                if (!_visibleRowVisuals.ContainsKey(i))
                {
                    CreateRowVisual(i);
                }
            }
        }

        #region --- Theme ---

        /// <summary>
        /// Rebuilds the option in-money and out-of-money backgrounds at 4% opacity, refreshes the
        /// drag brush and the shared helper; nothing is replotted here.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            if (OptionDataProvider != null)
            {
                OptionDataProvider.InMoneyBackground = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, 0.04);
                OptionDataProvider.OutMoneyBackground = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, 0.04);
            }
            _dragVisual.UpdateBrush();
            GridVisualHelper.Instance.HandleThemeColorChanged();
        }

        #endregion

        /// <summary>
        /// UpdateVisibleRowRange reads RowCount and RowHeight, so their values at call time decide
        /// how many row visuals exist.
        /// </summary>
        public void SetDrawingArea(double width, double height)
        {
            DrawingArea = new Rect(0, 0, width, height);
            UpdateVisibleRowRange();
        }

        /// <summary>
        /// RowCount is the available height divided by the row height, truncated; the row height is
        /// 26 when CustomRowHeight is NaN. If the division leaves a remainder, rows are stretched
        /// to fill the space: 300 px minus a 24 px header gives 276, so 10 rows at 27.6 px. With no
        /// whole row, the base height is kept.
        /// </summary>
        public void CacluateCurrentVisibleRowCount(double height)
        {
            double drawingHegiht = height -_dataProvider.HeaderHeight;
            double rowHeight = double.IsNaN(_dataProvider.CustomRowHeight)? 26 : _dataProvider.CustomRowHeight ;
            _dataProvider.RowCount =  (int)(drawingHegiht / rowHeight);
            if(drawingHegiht % rowHeight == 0 || _dataProvider.RowCount <= 0)
                _dataProvider.SetRowHeight(rowHeight);
            else
                _dataProvider.SetRowHeight(drawingHegiht / _dataProvider.RowCount);
        }

        #endregion
        #region Selected Color

        /// <summary>
        /// A negative index clears the selection at once and queues the replot on the application
        /// dispatcher. Otherwise the anchor is set now and the selection change is queued.
        /// </summary>
        public void SetSelectedRowIndex(int rowIndex, bool needReplot)
        {
            if (rowIndex < 0)
            {
                _selectedStartIndex = -1;
                _dataProvider.SelectedRowIndexes.Clear();
                _dataProvider.SelectedSecurities.Clear();
                if (needReplot)
                {
                    Application.Current.Dispatcher.InvokeAsync(ReplotBackgroundVisual);
                }
                return;
            }

            _selectedStartIndex = rowIndex;
            Dispatcher.InvokeAsync(() => { SelectedRowsChanged(rowIndex, rowIndex + 1, needReplot); });
        }

        /// <summary>
        /// Clears and rebuilds every column map from the list. An entry with empty itext becomes a
        /// plain QuoteField keyed by its id. Any other entry becomes an IwencaiField, taken from
        /// related_obj or parsed from its texts, and is keyed by IwcId. Entries that give no field
        /// are skipped and add nothing to the widths.
        /// </summary>
        public void SetColumnFieldDefintions(List<RelatedQuotationDefinition> headList)
        {
            _dataProvider.DisplayedColumnOrder.Clear();
            _dataProvider.ColumnBelongFixed.Clear();
            _dataProvider.ColumnDefinitions.Clear();
            _dataProvider.HeaderOrderedColumns.Clear();
            TotalWidth = 0;
            FrozonColumnWidth = 0;
            var curOrder = 0;
            var curFixOrder = 0;
            foreach (var model in headList)
            {
                var headName = model.name;
                var isNoHeadText = false;
                // Columns with the zero id and one of these two names draw no header text.
                if (model.id == (long)QuoteFields.zero.FieldID)
                {
                    if (model.name.Equals("排序") || model.name.Equals(_filterFieldName))
                    {
                        isNoHeadText = true;
                        headName = string.Empty;
                    }
                }
                Field field = null;
                var fieldId = (uint) model.id;
                if (string.IsNullOrEmpty(model.itext))
                {
                    field = new QuoteField((uint) model.id, headName, FieldDataType.Unknown, 1);
                }
                else
                {
                    if (model.related_obj != null && model.related_obj is IwencaiField)
                    {
                        field = model.related_obj as IwencaiField;
                    }
                    else
                    {
                        field = IwencaiField.from_ui_text(model.name, model.itext);
                    }

                    IwencaiField iwencaiField = field as IwencaiField;
                    if (iwencaiField == null)
                    {
                        continue;
                    }
                    fieldId = (uint)iwencaiField.IwcId;
                }
                

                if (field == null)
                {
                    continue;
                }

                // TotalWidth adds up only the columns that are kept.
                TotalWidth += model.width;
                _dataProvider.ColumnDefinitions.Add(field, model);
                _dataProvider.HeaderOrderedColumns.Add(field);
                var cellModel = new CellDataModel(field, null);
                cellModel.DisplayText = field.DisplayName;
                // The key is the column's position among the kept columns, the same as its index
                // in HeaderOrderedColumns.
                _dataProvider.DisplayedColumnOrder.Add(curOrder, cellModel);

                // Columns without header text step the counter back first, so they are frozen
                // without using up a frozen slot. With FrozenColumnCount 2 and a sort column
                // followed by name, code and price, the sort, name and code columns are frozen.
                if (isNoHeadText)
                {
                    curFixOrder--;
                }
                if (curFixOrder < _dataProvider.FrozenColumnCount)
                {
                    FrozonColumnWidth += model.width;
           
                    _dataProvider.ColumnBelongFixed.Add( fieldId, true);
                }
                else
                {
                  
                    _dataProvider.ColumnBelongFixed.Add(fieldId, false);
                }

                curFixOrder++;
                
                curOrder++;
            }
        }

        /// <summary>
        /// Replots only when a hover row was set.
        /// </summary>
        public void ClearMouseOverColor()
        {
            if (_dataProvider.MouseEnterRowIndex != -1)
            {
                _dataProvider.MouseEnterRowIndex = -1;
                ReplotBackgroundVisual();
            }
        }

        /// <summary>
        /// Anchors and selection lists are reset at once. The background visual's Recycle is queued
        /// on the dispatcher rather than a replot.
        /// </summary>
        public void ClearSelectedColor()
        {
            _selectedStartIndex = -1;
            _selectedEndIndex = -1;
            if (_dataProvider.SelectedRowIndexes.Count > 0 || _dataProvider.SelectedSecurities.Count > 0)
            {
                _dataProvider.SelectedRowIndexes.Clear();
                _dataProvider.SelectedSecurities.Clear();
            }

            Dispatcher.InvokeAsync(() => { _gridBackgroundVisual.Recycle(); });
        }

        #endregion
        #region Replot Visual

        /// <summary>
        /// Background, header, then rows, followed by RepaintAllCompleted. While the panel is
        /// hidden everything is skipped, including the event.
        /// </summary>
        public void ReplotDataVisual(IEnumerable<int> rowIndexes)
        {
            if (!IsVisible)
                return;
            ReplotBackgroundVisual();
            ReplotGridHeader();  //表头内容发生变化时重绘
            ReplotSpecificRows(rowIndexes);
            
            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.RepaintAllCompleted, this, null);
        }

        public OptionDataProvider OptionDataProvider
        {
            get => _optionDataProvider; set
            {
                // The background visual gets the same provider.
                _optionDataProvider = value; _gridBackgroundVisual.OptionDataProvider = value;


            }
        }

        public OptionUnusualDataProvider OptionUnusualDataProvider
        {
            get => _optionUnusualDataProvider;
            set
            {
                // Only the row visuals in the map at the time of the set are given the new
                // provider.
                _optionUnusualDataProvider = value;
                foreach (var visual in _visibleRowVisuals)
                {
                    visual.Value.OptionUnusualDataProvider = value;
                }
            }
        }

        public double PreActualHeight { get; set; }
        public double PreActualWidth { get; set; }
        public int TotalWidth { get; set; }
        public Rect DrawingArea { get; set; }

        public void ReplotBackgroundVisual()
        {
            if(IsVisible )
                _gridBackgroundVisual.DoPlot();
        }

        public void UpdateBackgroundSecList(List<Security> updateIndexes)
        {
           
            // Hands the list to the background visual without redrawing.
            _gridBackgroundVisual.SetUpdateSecurityList(updateIndexes);
        }
        public void ReplotGridLines(bool isDrawHeaderGridLine, bool isDrawDataColumnLines)
        {
            
            // While the panel is hidden, the line flags are not stored either.
            if (IsVisible)
            {
                _gridLineVisual.IsDrawGridDataLines = isDrawDataColumnLines;
                _gridLineVisual.IsDrawGridHeaderLines = isDrawHeaderGridLine;
                _gridLineVisual.DoPlot();
            }
        }

        public void ReplotGridHeader()
        {
            if (IsVisible)
                _gridHeaderVisual.DoPlot();
        }
        /// <summary>
        /// Row visuals are cleared but stay in the map rather than going to the pool.
        /// RepaintAllCompleted is raised whether or not the panel is visible.
        /// </summary>
        public void RecycleAllVisuals()
        {
            foreach (var visual in _visibleRowVisuals)
            {
                visual.Value?.Recycle();
            }
            _gridLineVisual?.Recycle();
            _gridBackgroundVisual?.Recycle();
            _dragVisual?.Recycle();
            _gridHeaderVisual?.Recycle();
            DrawingPanelNotifyHostEvent?.Invoke(PaintGridEventType.RepaintAllCompleted, this, null);
        }

        /// <summary>
        /// The single channel for every notice to the host. The sender is this panel, except for
        /// ApplyConditionModifyFilter, which is sent with null.
        /// </summary>
        public event GridNotifyHostEventHandler DrawingPanelNotifyHostEvent;

        #endregion
    }
}
