using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets.NewSecurityGrid
{
    /// <summary>
    /// The paint grid's drawing surface (108's generation: its visuals take the grid's
    /// GridDataProvider). It holds the column scheme's widths, draws the background, lines, header
    /// and the shown rows' cells, and turns mouse input into the grid's events for its host
    /// (DrawingPanelNotifyHostEvent): cursor, row selection, double click, column sort, width and
    /// drag-and-drop of columns.
    /// </summary>
    public class DataGridDrawingPanel : Panel, IPaintGridContainer
    {
        private const int SplitterHitWidth = 3;
        private const int MinColumnWidth = 36;
        private const double DragStartDistance = 4;

        private readonly GridDataProvider _dataProvider;
        private readonly Grid _parentGrid;
        private readonly UIElement _host;
        private readonly VisualCollection _visuals;
        private readonly BackgroundVisual _backgroundVisual;
        private readonly GridLineBaseVisual _gridLineVisual;
        private readonly DrawingVisual _contentVisual = new DrawingVisual();
        private readonly ColumnDragVisual _columnDragVisual;
        private readonly ColumnDragLineVisual _columnDragLineVisual;

        private enum PressKind { None, Row, Header, Splitter }

        private PressKind _pressKind = PressKind.None;
        private Point _pressPoint;
        private GridColumnLayout.Slot _pressColumn;
        private bool _isColumnDragging;
        private int _dragTargetIndex = -1;
        private int _selectionAnchor = -1;
        private OptionDataProvider _optionDataProvider;

        public DataGridDrawingPanel(GridDataProvider dataProvider, Grid parentGrid, UIElement host)
        {
            _dataProvider = dataProvider;
            _parentGrid = parentGrid;
            _host = host;
            _backgroundVisual = new BackgroundVisual(dataProvider);
            _gridLineVisual = new GridLineBaseVisual(dataProvider);
            _columnDragVisual = new ColumnDragVisual(dataProvider) { IsVisible = false };
            _columnDragLineVisual = new ColumnDragLineVisual(dataProvider) { IsVisible = false };
            // Drawing order: background, lines, cells, then the drag previews above them.
            _visuals = new VisualCollection(this) { _backgroundVisual, _gridLineVisual, _contentVisual, _columnDragLineVisual, _columnDragVisual };
            SetResourceReference(BackgroundProperty, BrushKeys.F1);
            ClipToBounds = true;

            MouseLeftButtonDown += OnMouseLeftButtonDown;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
            MouseMove += OnMouseMove;
            MouseLeave += (s, e) =>
            {
                ClearMouseOverColor();
                Notify(PaintGridEventType.PaintGridEvent_HideToolTip, null);
            };
        }

        public event GridNotifyHostEventHandler DrawingPanelNotifyHostEvent;

        /// <summary>The fields each registered component handles itself (their cells' cursor is theirs).</summary>
        public Dictionary<PaintGridComponentType, HashSet<Field>> ComponentSupportFieldDic { get; } = new Dictionary<PaintGridComponentType, HashSet<Field>>();

        public OptionDataProvider OptionDataProvider
        {
            get => _optionDataProvider;
            set
            {
                _optionDataProvider = value;
                _backgroundVisual.OptionDataProvider = value;
            }
        }

        /// <summary>When set, the rows are the option watch's unusual-activity rows, by time stamp.</summary>
        public OptionUnusualDataProvider OptionUnusualDataProvider { get; set; }

        public double PreActualWidth { get; set; }

        public double PreActualHeight { get; set; }

        /// <summary>The shown columns' width.</summary>
        public int TotalWidth { get; set; }

        /// <summary>The frozen columns' width.</summary>
        public int FixedWidth { get; set; }

        public int FrozonColumnWidth
        {
            get => FixedWidth;
            set => FixedWidth = value;
        }

        public Rect DrawingArea { get; set; }

        public Panel GetPaintPanel() => this;

        public Grid GetParentGrid() => _parentGrid;

        protected override int VisualChildrenCount => _visuals.Count + InternalChildren.Count;

        protected override Visual GetVisualChild(int index)
        {
            return index < _visuals.Count ? _visuals[index] : InternalChildren[index - _visuals.Count];
        }

        #region Layout

        public void SetDrawingArea(double width, double height)
        {
            DrawingArea = new Rect(0, 0, Math.Max(0, width), Math.Max(0, height));
            _backgroundVisual.DrawingArea = DrawingArea;
            _gridLineVisual.DrawingArea = DrawingArea;
            _columnDragVisual.DrawingArea = DrawingArea;
            _columnDragLineVisual.DrawingArea = DrawingArea;
        }

        /// <summary>
        /// The whole rows that fit under the header; the row height is stretched so that they fill
        /// the height exactly.
        /// </summary>
        public void CacluateCurrentVisibleRowCount(double height)
        {
            double rowsHeight = height - _dataProvider.HeaderHeight;
            int rowCount = (int)(rowsHeight / _dataProvider.RowHeight);
            if (rowCount < 1)
            {
                _dataProvider.RowCount = 1;
                return;
            }
            _dataProvider.RowCount = rowCount;
            _dataProvider.RowHeight = rowsHeight / rowCount;
        }

        /// <summary>
        /// Takes a column scheme: the columns in order with their definitions and header cells, the
        /// first FrozenColumnCount shown columns frozen, and the total and frozen widths.
        /// </summary>
        public void SetColumnFieldDefintions(List<RelatedQuotationDefinition> headList)
        {
            if (headList == null)
            {
                return;
            }
            _dataProvider.DisplayedColumnOrder.Clear();
            _dataProvider.ColumnBelongFixed.Clear();
            _dataProvider.ColumnDefinitions.Clear();
            _dataProvider.HeaderOrderedColumns.Clear();
            TotalWidth = 0;
            FixedWidth = 0;
            int shownCount = 0;
            foreach (RelatedQuotationDefinition definition in headList)
            {
                Field field = string.IsNullOrEmpty(definition.itext)
                    ? new QuoteField((uint)definition.id, definition.name)
                    : definition.related_obj as IwencaiField ?? IwencaiField.from_ui_text(definition.name, definition.itext);
                if (_dataProvider.ColumnDefinitions.ContainsKey(field))
                {
                    continue;
                }
                _dataProvider.DisplayedColumnOrder.Add(_dataProvider.HeaderOrderedColumns.Count, new CellDataModel(field) { DisplayText = definition.name });
                _dataProvider.HeaderOrderedColumns.Add(field);
                _dataProvider.ColumnDefinitions.Add(field, definition);
                bool isHidden = _dataProvider.HiddenHeaderColumns.Contains(field.FieldID);
                bool isFixed = !isHidden && shownCount < _dataProvider.FrozenColumnCount;
                _dataProvider.ColumnBelongFixed[field.FieldID] = isFixed;
                if (!isHidden)
                {
                    TotalWidth += definition.width;
                    FixedWidth += isFixed ? definition.width : 0;
                    shownCount++;
                }
            }
        }

        #endregion

        #region Drawing

        public void ReplotBackgroundVisual()
        {
            _backgroundVisual.DrawingArea = DrawingArea;
            _backgroundVisual.DoPlot();
        }

        public void ReplotGridLines(bool needDrawFixedData)
        {
            _gridLineVisual.DrawingArea = DrawingArea;
            _gridLineVisual.FixedWidth = FixedWidth;
            _gridLineVisual.DoPlot();
        }

        /// <summary>
        /// Draws the header cells (the sort column marked) and the shown rows' cells, each clipped to
        /// its column; scrolled columns are not drawn over the frozen ones.
        /// </summary>
        public void ReplotDataVisual()
        {
            List<GridColumnLayout.Slot> columns = GridColumnLayout.Columns(_dataProvider, DrawingArea.Left, FixedWidth);
            double headerHeight = _dataProvider.HeaderHeight;
            double rowHeight = _dataProvider.RowHeight;
            int rowCount = Math.Min(_dataProvider.RowCount, RowCountShown);
            _dataProvider.HeadersDrawArea.Clear();
            using (DrawingContext dc = _contentVisual.RenderOpen())
            {
                foreach (var column in columns)
                {
                    double clipLeft = column.IsFixed ? column.Left : Math.Max(column.Left, DrawingArea.Left + FixedWidth);
                    if (column.Right <= clipLeft || clipLeft >= DrawingArea.Right)
                    {
                        continue;
                    }
                    var columnRect = new Rect(clipLeft, 0, Math.Min(column.Right, DrawingArea.Right) - clipLeft, DrawingArea.Height);
                    dc.PushClip(new RectangleGeometry(columnRect));
                    if (headerHeight > 0)
                    {
                        _dataProvider.HeadersDrawArea[column.Field] = new Rect(column.Left, 0, column.Definition.width, headerHeight);
                        if (_dataProvider.DisplayedColumnOrder.TryGetValue(column.Index, out CellDataModel headerCell))
                        {
                            GridVisualHelper.Instance.DrawText(dc, headerCell, column.Left, column.Definition.alignment, column.Definition.width, 0, true, headerHeight);
                        }
                        if (column.Field.Equals(_dataProvider.SortField) && !_dataProvider.ForbidSortFields.Contains(column.Field))
                        {
                            DrawSortMark(dc, column.Right - 8, headerHeight / 2, _dataProvider.SortOrderType == SortOrder.Ascending);
                        }
                    }
                    for (int row = 0; row < rowCount; row++)
                    {
                        if (!TryGetCell(row, column.Field.FieldID, out IPaintGridCellModel cell))
                        {
                            continue;
                        }
                        double top = headerHeight + row * rowHeight;
                        cell.CurrentCellRect = new Rect(column.Left, top, column.Definition.width, rowHeight);
                        if (!string.IsNullOrEmpty(cell.BackgroundBrushKey))
                        {
                            dc.DrawRectangle(Theme.Brushes[cell.BackgroundBrushKey], null, cell.CurrentCellRect);
                        }
                        GridVisualHelper.Instance.DrawText(dc, cell, column.Left, column.Definition.alignment, column.Definition.width, top, false, rowHeight);
                    }
                    dc.Pop();
                }
            }
        }

        private static void DrawSortMark(DrawingContext dc, double centerX, double centerY, bool isAscending)
        {
            double tip = isAscending ? -3 : 3;
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(new Point(centerX - 3, centerY - tip), true, true);
                context.LineTo(new Point(centerX + 3, centerY - tip), true, false);
                context.LineTo(new Point(centerX, centerY + tip), true, false);
            }
            geometry.Freeze();
            dc.DrawGeometry(Theme.Brushes[BrushKeys.C2], null, geometry);
        }

        private int RowCountShown => OptionUnusualDataProvider != null
            ? OptionUnusualDataProvider.AllDateTimeList.Count
            : _dataProvider.DisplayedDataOrder.Count;

        private bool TryGetCell(int row, uint fieldId, out IPaintGridCellModel cell)
        {
            cell = null;
            if (OptionUnusualDataProvider != null)
            {
                return row < OptionUnusualDataProvider.AllDateTimeList.Count
                    && OptionUnusualDataProvider.UnusualAllDisplayedData.TryGetValue(OptionUnusualDataProvider.AllDateTimeList[row], out var unusualRow)
                    && unusualRow.TryGetValue(fieldId, out cell);
            }
            if (row < _dataProvider.DisplayedDataOrder.Count
                && _dataProvider.AllDisplayedData.TryGetValue(_dataProvider.DisplayedDataOrder[row], out var cells)
                && cells.TryGetValue(fieldId, out CellDataModel model))
            {
                cell = model;
            }
            return cell != null;
        }

        public void HandleThemeColorChanged()
        {
            GridVisualHelper.Instance.HandleThemeColorChanged();
            _backgroundVisual.UpdateBrush();
            ReplotGridLines(true);
            ReplotDataVisual();
        }

        #endregion

        #region Selection

        /// <summary>
        /// Selects one shown row (a negative index clears the selection) and tells the host when the
        /// row holds a security.
        /// </summary>
        public void SetSelectedRowIndex(int rowIndex, bool needReplot)
        {
            if (rowIndex < 0)
            {
                ClearSelection();
            }
            else
            {
                SelectRows(rowIndex, rowIndex);
            }
            if (needReplot)
            {
                ReplotBackgroundVisual();
            }
        }

        public void ClearMouseOverColor()
        {
            if (_dataProvider.MouseEnterRowIndex != -1)
            {
                _dataProvider.MouseEnterRowIndex = -1;
                ReplotBackgroundVisual();
            }
        }

        public void ClearSelectedColor()
        {
            ClearSelection();
            ReplotBackgroundVisual();
        }

        private void ClearSelection()
        {
            _selectionAnchor = -1;
            _dataProvider.SelectedRowIndexes.Clear();
            _dataProvider.SelectedSecurities.Clear();
        }

        private void SelectRows(int from, int to)
        {
            int first = Math.Max(0, Math.Min(from, to));
            int last = Math.Min(_dataProvider.DisplayedDataOrder.Count - 1, Math.Max(from, to));
            if (first > last)
            {
                return;
            }
            _dataProvider.SelectedRowIndexes.Clear();
            _dataProvider.SelectedSecurities.Clear();
            for (int row = first; row <= last; row++)
            {
                _dataProvider.SelectedRowIndexes.Add(row);
                _dataProvider.SelectedSecurities.Add(_dataProvider.DisplayedDataOrder[row]);
            }
            Notify(PaintGridEventType.PaintGridEvent_SelectionChanged, new SelectedSecuritiesArgs(_dataProvider.SelectedSecurities, first));
        }

        #endregion

        #region Mouse

        private void Notify(PaintGridEventType type, DataGridBaseEventArgs args)
        {
            DrawingPanelNotifyHostEvent?.Invoke(type, this, args);
        }

        private void SetCursor(Cursor cursor)
        {
            Notify(PaintGridEventType.PaintGridEvent_CursorChange, new GridCursorArgs(cursor));
        }

        /// <summary>
        /// Hands the functions the row under the mouse with its cells (the tool tip, the option grids' bid/ask hover);
        /// off the rows, the tool tip is hidden.
        /// </summary>
        private void NotifyRowMouseMove(int row, Point point)
        {
            var args = OptionUnusualDataProvider == null ? RowArgs(row, point) : null;
            if (args == null)
            {
                Notify(PaintGridEventType.PaintGridEvent_HideToolTip, null);
                return;
            }
            Notify(PaintGridEventType.PaintGridEvent_ShowToolTip, args);
            Notify(PaintGridEventType.PaintGridEvent_TradeManager, args);
        }

        /// <summary>
        /// The row's security with its cells and the point; null off the rows or for a row with no data.
        /// </summary>
        private MouseMoveArgs RowArgs(int row, Point point)
        {
            if (row < 0 || row >= _dataProvider.DisplayedDataOrder.Count
                || !_dataProvider.AllDisplayedData.TryGetValue(_dataProvider.DisplayedDataOrder[row], out var cells))
            {
                return null;
            }
            return new MouseMoveArgs(_dataProvider.DisplayedDataOrder[row], cells.ToDictionary(it => it.Key, it => (IPaintGridCellModel)it.Value), point);
        }

        private int RowAt(Point point)
        {
            if (point.Y < _dataProvider.HeaderHeight)
            {
                return -1;
            }
            int row = (int)((point.Y - _dataProvider.HeaderHeight) / _dataProvider.RowHeight);
            return row < RowCountShown ? row : -1;
        }

        /// <summary>The shown column under x (scrolled columns only right of the frozen part).</summary>
        private bool TryGetColumnAt(double x, out GridColumnLayout.Slot column)
        {
            foreach (var slot in GridColumnLayout.Columns(_dataProvider, DrawingArea.Left, FixedWidth))
            {
                if (x >= slot.Left && x < slot.Right && (slot.IsFixed || x >= DrawingArea.Left + FixedWidth))
                {
                    column = slot;
                    return true;
                }
            }
            column = default;
            return false;
        }

        /// <summary>The column whose right edge is within the splitter's reach of x.</summary>
        private bool TryGetSplitterAt(double x, out GridColumnLayout.Slot column)
        {
            foreach (var slot in GridColumnLayout.Columns(_dataProvider, DrawingArea.Left, FixedWidth))
            {
                if (Math.Abs(x - slot.Right) <= SplitterHitWidth && (slot.IsFixed || slot.Right > DrawingArea.Left + FixedWidth))
                {
                    column = slot;
                    return true;
                }
            }
            column = default;
            return false;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _host?.Focus();
            Point point = e.GetPosition(this);
            _pressPoint = point;
            _isColumnDragging = false;
            if (point.Y < _dataProvider.HeaderHeight)
            {
                if (_dataProvider.ColumnWidthChangeable && TryGetSplitterAt(point.X, out _pressColumn))
                {
                    _pressKind = PressKind.Splitter;
                }
                else if (TryGetColumnAt(point.X, out _pressColumn))
                {
                    _pressKind = PressKind.Header;
                }
                CaptureMouse();
                return;
            }
            int row = RowAt(point);
            if (row < 0 || OptionUnusualDataProvider != null && row >= _dataProvider.DisplayedDataOrder.Count)
            {
                return;
            }
            _pressKind = PressKind.Row;
            if (e.ClickCount == 2)
            {
                Notify(PaintGridEventType.PaintGridEvent_ClickDoubleClick, new QuotationPageSecurityArgs(_dataProvider.DisplayedDataOrder[row]));
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 && _selectionAnchor >= 0)
            {
                SelectRows(_selectionAnchor, row);
            }
            else
            {
                _selectionAnchor = row;
                SelectRows(row, row);
            }
            // the clicked row with its cells and the point goes to the functions (the option grids' bid/ask click)
            var args = RowArgs(row, point);
            if (args != null)
            {
                Notify(PaintGridEventType.RowMouseMoved, args);
            }
            ReplotBackgroundVisual();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed && _pressKind == PressKind.Splitter)
            {
                int width = Math.Max(MinColumnWidth, (int)(_pressColumn.Definition.width + point.X - _pressPoint.X));
                if (width != _pressColumn.Definition.width)
                {
                    Notify(PaintGridEventType.PaintGridEvent_DragColumnWidth, new ColumnArgs(_pressColumn.Field, _pressColumn.Index) { ColumnWidth = width });
                    _pressPoint = new Point(_pressPoint.X + width - _pressColumn.Definition.width, _pressPoint.Y);
                }
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed && _pressKind == PressKind.Header && _dataProvider.ColumnDraggable)
            {
                DragColumn(point);
                return;
            }
            if (point.Y < _dataProvider.HeaderHeight)
            {
                ClearMouseOverColor();
                SetCursor(_dataProvider.ColumnWidthChangeable && TryGetSplitterAt(point.X, out _) ? Cursors.SizeWE : Cursors.Arrow);
                return;
            }
            int row = RowAt(point);
            if (row != _dataProvider.MouseEnterRowIndex)
            {
                _dataProvider.MouseEnterRowIndex = row;
                ReplotBackgroundVisual();
            }
            NotifyRowMouseMove(row, point);
            // A column that a registered component handles keeps the cursor that component sets.
            if (!(TryGetColumnAt(point.X, out var column) && ComponentSupportFieldDic.Values.Any(fields => fields != null && fields.Contains(column.Field))))
            {
                SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// A header pressed and moved past a few pixels drags its column: the host frees the frozen
        /// columns, the preview follows the mouse and the drop place is the column edge nearest it.
        /// </summary>
        private void DragColumn(Point point)
        {
            if (!_isColumnDragging)
            {
                if (Math.Abs(point.X - _pressPoint.X) < DragStartDistance)
                {
                    return;
                }
                _isColumnDragging = true;
                Notify(PaintGridEventType.PaintGridEvent_ColumnDragDrop, new ColumnArgs(_pressColumn.Field, _pressColumn.Index) { DragFinished = false });
            }
            List<GridColumnLayout.Slot> columns = GridColumnLayout.Columns(_dataProvider, DrawingArea.Left, FixedWidth);
            double lineX = DrawingArea.Left;
            _dragTargetIndex = columns.Count > 0 ? columns[0].Index : -1;
            foreach (var slot in columns)
            {
                if (point.X >= slot.Left + slot.Definition.width / 2.0)
                {
                    lineX = slot.Right;
                    _dragTargetIndex = slot.Index + 1;
                }
            }
            double left = point.X - (_pressPoint.X - _pressColumn.Left);
            _dataProvider.DisplayedColumnOrder.TryGetValue(_pressColumn.Index, out CellDataModel headerCell);
            _columnDragVisual.IsVisible = true;
            _columnDragVisual.DrawDragColumn(new Rect(left, 1, _pressColumn.Definition.width, Math.Max(1, DrawingArea.Height - 1)), lineX, headerCell ?? new CellDataModel(_pressColumn.Field) { DisplayText = _pressColumn.Field.DisplayName }, _pressColumn.Definition);
            _columnDragLineVisual.IsVisible = true;
            _columnDragLineVisual.DoPlot();
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PressKind pressKind = _pressKind;
            _pressKind = PressKind.None;
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            if (pressKind != PressKind.Header)
            {
                return;
            }
            if (_isColumnDragging)
            {
                _isColumnDragging = false;
                _columnDragVisual.HideVisual();
                _columnDragLineVisual.HideVisual();
                MoveColumn(_pressColumn.Index, _dragTargetIndex);
                Notify(PaintGridEventType.PaintGridEvent_ColumnDragDrop, new ColumnArgs(_pressColumn.Field, _pressColumn.Index) { DragFinished = true });
            }
            else if (_dataProvider.ColumnSortable && !_dataProvider.ForbidSortFields.Contains(_pressColumn.Field))
            {
                Notify(PaintGridEventType.PaintGridEvent_SortSecurities, new ColumnSortArgs(_pressColumn.Field, true, true));
            }
        }

        /// <summary>Moves a column of HeaderOrderedColumns in front of the column that stood at target.</summary>
        private void MoveColumn(int from, int target)
        {
            List<Field> order = _dataProvider.HeaderOrderedColumns;
            if (from < 0 || from >= order.Count || target < 0 || target == from || target == from + 1)
            {
                return;
            }
            Field field = order[from];
            order.RemoveAt(from);
            order.Insert(target > from ? target - 1 : target, field);
        }

        #endregion
    }
}
