/*
 * Draws a whole table on one WPF panel using DrawingVisuals instead of child controls. There is a
 * grid-line layer, a header layer, a highlight layer, a mouse-over layer and a drag layer, plus
 * one ColumnVisual per displayed column, all held in Visuals. CalTableRowAndColumnInfo decides
 * which header items fit on screen, given the frozen columns and the horizontal offset.
 * DrawGridLine builds the pixel span of every row, and the Draw methods paint cells from the
 * mediator's CurDrawData. Mouse handlers map points to rows through _listRowInfo and to columns
 * through _curScreenColumnInfo. They handle selection, column and row dragging, column resizing
 * and hover popups, and report results through WeldalioTableEventChanged. Hit testing only finds
 * rows or columns after DrawGridLine and CalTableRowAndColumnInfo have run.
 */
using System;
using System.Collections.Generic; 
using System.Linq; 
using System.Timers; 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Protocols; 
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json;
using Style = System.Windows.Style;

namespace Weldalio.Widgets.WeldalioTable; 
public class WeldalioTableView : DockPanel, ITableViewInterface, IDisposable
{ 
    /// <summary>
    /// Static, so ResetVisuals in every instance of this table takes the same lock.
    /// </summary>
    private static object _objLock = new object();
    /// <summary>
    /// Nominal row height. CalRowHeight uses it for the row count and MouseUp uses it for the
    /// row-drop index, while the real row spans come from DrawGridLine.
    /// </summary>
    private const int _rowHeight = 25;
    /// <summary>
    /// Height of the header band: CalCurMouseIndex reports any Y below this value, and above zero,
    /// as the header.
    /// </summary>
    private const int _rowHeaderHeight = 23;
    /// <summary>
    /// Smallest width CalTableRowAndColumnInfo lets a column keep; HandleDragging applies the
    /// literal 20 as the same floor while resizing.
    /// </summary>
    private const int _minWidth = 20;
    /// <summary>
    /// DrawAllTableData stores its rowBeginIndex here before it dispatches the drawing.
    /// </summary>
    public int RowBeginIndex = 0; 
    /// <summary>
    /// Horizontal scroll offset in pixels that applies only to columns after the frozen ones;
    /// GetCurSelectColumn and CalTableRowAndColumnInfo both subtract it at the first non-frozen
    /// column.
    /// </summary>
    public double ColumnBeginWidth { get; set; } = 0;

    /// <summary>
    /// Set by CalTableRowAndColumnInfo to the original (not copied) header item of the last column
    /// whose right edge ends before ActualWidth.
    /// </summary>
    public IDDtos LastColumn { get; set; }

    /// <summary>
    /// Source of the current security list, CurDrawData and the push dictionary that the draw and
    /// hit-test methods read.
    /// </summary>
    private IMediator _tableMediator;
    /// <summary>
    /// Written by CalRowHeight; DrawGridLine builds this many rows after the first entry.
    /// </summary>
    public int RowCount { get; set; }

    private int _ColumnCount = 0;

    /// <summary>
    /// When the value changes, adds or removes ColumnVisuals until their count matches, comparing
    /// against the visual list rather than _ColumnCount. Example: 3 visuals and a value of 5 give
    /// diff 2, so ResetVisuals appends visuals numbered 3 and 4.
    /// </summary>
    public int ColumnCount
    {
        get => _ColumnCount;
        set
        {
            if (_ColumnCount != value)
            {
                var curCount = _listColumnVisuals.Count;
                int diff = value - curCount;
                if (diff == 0) return;
                ResetVisuals(diff, curCount);
            }
            _ColumnCount = value;
        }
    }

    /// <summary>
    /// Owned by this panel; its order is drawing order, so later entries paint over earlier ones.
    /// </summary>
    public VisualCollection Visuals { get; }
    public Canvas DrawingCanvas { get; set; }

    /// <summary>
    /// Together with GetVisualChild, this exposes Visuals to WPF so the visuals render and take
    /// part in hit testing.
    /// </summary>
    protected override int VisualChildrenCount => Visuals.Count;

    protected override Visual GetVisualChild(int index)
    {
        if (index >= 0 && index < Visuals.Count)
        {
            return Visuals[index];
        }
        throw new ArgumentOutOfRangeException();
    }

    /// <summary>
    /// Pixel span of each row, rebuilt by DrawGridLine; CalCurMouseIndex returns indexes into this
    /// list, and the highlight, mouse-over, drag and column visuals draw from it.
    /// </summary>
    private List<RowInfo> _listRowInfo = new List<RowInfo>();
    /// <summary>
    /// A System.Timers.Timer, so Elapsed runs on a pool thread; that is why TimerPopup_Elapsed uses
    /// Dispatcher.Invoke and _lockObject. The constructor sets its interval to 200 ms.
    /// </summary>
    private System.Timers.Timer _timerPopup = new System.Timers.Timer();
    private GridLineVisual _gridLineVisual = new GridLineVisual();  
    private HeaderVisual _headerVisual = new HeaderVisual(); 
    private HighLightVisual _highLightVisual = new HighLightVisual();
    private MouseOverVisual _mouseOverVisual = new MouseOverVisual();
    private DragVisual _dragVisual = new DragVisual();
    /// <summary>
    /// One visual per displayed column; position i matches ListCurrentDisplayHeaderItems[i] and
    /// CurDrawData[i].
    /// </summary>
    private List<ColumnVisual> _listColumnVisuals = new List<ColumnVisual>();
    
    /// <summary>
    /// Anchor row for selection and for shift-click ranges; -1 until something is selected.
    /// </summary>
    private int _selectRowIndex = -1; //所有选中的行索引
    /// <summary>
    /// Passed to the highlight visual so the selection is drawn with the current focus state; the
    /// focus handlers flip it and redraw.
    /// </summary>
    private bool _isFocus = true;
    public HashSet<Security> SelectedSecurities { get; set; } = new HashSet<Security>();

    /// <summary>
    /// Highlighted row indexes. SelectedSecurities holds the securities at those indexes that fall
    /// inside the current list.
    /// </summary>
    private HashSet<int> _multiSelectRowIndexs = new HashSet<int>();

    /// <summary>
    /// Gates the header tooltip shown in HandleMouseHover.
    /// </summary>
    public bool EnableHeaderEdit { get; set; } = true;
    /// <summary>
    /// Visuals starts with the mouse-over layer at the bottom and the drag layer on top.
    /// ResetVisuals later inserts column visuals and moves the drag layer back to the end.
    /// </summary>
    public WeldalioTableView(IMediator mediator ) 
    {
        _tableMediator = mediator;
        SetResourceReference(BackgroundProperty, BrushKeys.F1);
        Focusable = true;
        Focus();
        Visuals = new VisualCollection(this) { _mouseOverVisual, _highLightVisual, _gridLineVisual, _headerVisual, _dragVisual };
        FocusVisualStyle = null;
        MouseMove += WeldalioTableView_MouseMove;
        MouseDown += WeldalioTableView_MouseDown;
        MouseUp += WeldalioTableView_MouseUp;
        MouseLeave += WeldalioTableView_MouseLeave; 
        _timerPopup.Interval = 200;
        _timerPopup.Elapsed += TimerPopup_Elapsed;
        GotFocus += WeldalioTableView_GotFocus;
        LostFocus += WeldalioTableView_LostFocus;
        IsVisibleChanged += WeldalioTableView_IsVisibleChanged;
        // Gives the header tooltip its default text by key; UpdateToolTipText falls back to the
        // same key.
        UiTextExtension.set_ui_text(_toolTip, "WeldalioTable.HeaderTip");
    }
     
    /// <summary>
    /// Passing -1 removes the hover band while the selection highlight stays.
    /// </summary>
    private void WeldalioTableView_MouseLeave(object sender, MouseEventArgs e)
    {
        HighLightSelectRow(_multiSelectRowIndexs, -1);
        if (_toolTip.IsOpen)
        {
            _toolTip.IsOpen = false;
        }
    }

    /// <summary>
    /// The focus and theme refresh are queued with BeginInvoke, so they run after the visibility
    /// change has been processed rather than inside it.
    /// </summary>
    private void WeldalioTableView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            { 
                base.Focus();
                HandleThemeColorChanged();
            }));
            
        }
    }
 
    /// <summary>
    /// Redraws so the selection reflects the unfocused state.
    /// </summary>
    private void WeldalioTableView_LostFocus(object sender, RoutedEventArgs e)
    {
        _isFocus = false; 
        HighLightSelectRow(_multiSelectRowIndexs, -1);
    }

    private void WeldalioTableView_GotFocus(object sender, RoutedEventArgs e)
    {
        _isFocus = true; 
        HighLightSelectRow(_multiSelectRowIndexs, -1);
    }

    /// <summary>
    /// Redraws the selection layer and the hover layer together; callers pass -1 when no row is
    /// hovered.
    /// </summary>
    private void HighLightSelectRow(HashSet<int> selectRowIndexs, int mouseOverIndex)
    {
        _highLightVisual.DoPlot(selectRowIndexs, ActualWidth, ActualHeight, _listRowInfo, _isFocus);
        _mouseOverVisual.DoPlot(mouseOverIndex, ActualWidth, ActualHeight, _listRowInfo);
    }

    /// <summary>
    /// The security the selection follows; ResetFollowCode sets it to Security.BadSecurity to mean
    /// none.
    /// </summary>
    public Security FollowCode { get; set; } 

    /// <summary>
    /// 所有选中行
    /// </summary>
    public int SelectRowIndex
    {
        get => _selectRowIndex;
        set
        {   
            if (value >= 0 && _selectRowIndex == value
                && _multiSelectRowIndexs.Count > 0 && SelectedSecurities.Count > 0)
            {
                return;
            }
            // The copy is taken before the sets are changed so the comparison at the end can tell
            // whether the selection really moved.
            var oldSet = SelectedSecurities.ToHashSet();
            _multiSelectRowIndexs.Clear();
            _multiSelectRowIndexs.Add(value); 
            _selectRowIndex = value;
            // ExecuteOnUiThread lets this setter run from any thread while the highlight is drawn
            // on the dispatcher thread.
            ExecuteOnUiThread(() =>
            {
                HighLightSelectRow(_multiSelectRowIndexs, -1);
            });
            List<Security> securities = _tableMediator.GetListSecurities();
            if (value >=0 && value < securities.Count )
            {
                SelectedSecurities.Clear();
                SelectedSecurities.Add(securities[value]);
                FollowCode=SelectedSecurities.First();
            }
            if (WeldalioTableEventChanged!=null && SelectedSecurities.Count>0 && !oldSet.SetEquals(SelectedSecurities))
            {
                WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.SelectChanged, Args1 = SelectedSecurities.First() });
            }  
        }
    } 
    
    /// <summary>
    /// Collapses a multi-selection back to the anchor row. Clearing both sets first defeats the
    /// setter's early return, so the anchor is re-selected and SelectChanged fires when its
    /// security is in range.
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
    /// If FollowCode is unset, it is taken from the current selection or the anchor row, and the
    /// anchor is re-applied. Otherwise the row holding FollowCode is selected; IndexOf returns -1
    /// when the security has left the list. Afterwards SelectChanged is raised with FollowCode if
    /// it is not among the selected securities.
    /// </summary>
    public void SetFollowCode()
    { 
        var securities = _tableMediator.GetListSecurities();  
        if (Security.IsNullOrBad(FollowCode))
        {
            if (_multiSelectRowIndexs.Count > 0 && SelectedSecurities.Count > 0)
            {
                FollowCode =  SelectedSecurities.First();
            }
            else if (SelectRowIndex >= 0 && SelectRowIndex < securities.Count)
            {
                FollowCode =  securities[SelectRowIndex];
            } 
            SelectRowIndex = _selectRowIndex;
        }
        else
        {
            int index = securities.IndexOf(FollowCode);
            SelectRowIndex = index; 
        }
        if (!SelectedSecurities.Contains(FollowCode) && WeldalioTableEventChanged != null)
        {
            WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.SelectChanged, Args1= FollowCode });
        } 
    }

    /// <summary>
    /// Clears the follow target and both selection sets but leaves the anchor index and the drawn
    /// highlight unchanged.
    /// </summary>
    public void ResetFollowCode()
    { 
        FollowCode = Security.BadSecurity;
        _multiSelectRowIndexs.Clear();
        SelectedSecurities.Clear();
    }

    /// <summary>
    /// When true, a press-and-drag on a data row moves the anchor row instead of extending the
    /// selection.
    /// </summary>
    public bool EnableDragRow { get; set; }

    #region 鼠标事件
    /// <summary>
    /// True between a press inside the table and its release; MouseMove also clears it if the left
    /// button is found released.
    /// </summary>
    private bool _isMouseDown;

    /// <summary>
    /// Press position; during a column resize it is moved along with the pointer so each move adds
    /// only the new distance.
    /// </summary>
    private Point _mouseDownPoint;
    private enum EnumDragingType
    {
        None,
        DragingColumn,
        DragingRow,
        DragingColumnWidth,
    }

    /// <summary>
    /// Negative codes that CalCurMouseIndex returns instead of a row: Nothing for Y at or above the
    /// top edge, Header for the header band, Other for points outside every row span.
    /// </summary>
    private enum RowIndex
    {
        Nothing = -3,
        Header = -2,
        Other = -1,
    }
    /// <summary>
    /// Column being dragged or resized; HandleDragging fills it on the first move if it is still
    /// null.
    /// </summary>
    private IDDtos _dragIddtos = null;
    private EnumDragingType _dragingType = EnumDragingType.None;


    /// <summary>
    /// Layout from the last CalTableRowAndColumnInfo call; while it is null, GetCurSelectColumn
    /// finds no column.
    /// </summary>
    private TableColumnInfo _curScreenColumnInfo = null;

    /// <summary>
    /// A double click ends handling early. A header press may start a width drag and also stops
    /// here. Otherwise the selection is updated first and then snapshotted, so a following
    /// drag-select extends from what this click produced. The click is then offered to a
    /// security-name cell.
    /// </summary>
    private void WeldalioTableView_MouseDown(object sender, MouseButtonEventArgs e)
    {
        Focus();
        if (HandleDoubleClick(e))
        {
            return;
        }
        if (SourcePopupHelper.PopupIsVisible())
        {
            SourcePopupHelper.PopupHide();
        }
        _isMouseDown = true;
        _mouseDownPoint = e.GetPosition(this);
        int selectIndex = CalCurMouseIndex(e.GetPosition(this).Y);

        var columnInfo = GetCurSelectColumn(e.GetPosition(this).X);
        if (HandleHeaderClick(selectIndex, columnInfo, e))
        {
            return;
        }

        HandleSelection(selectIndex, e);

        _firstMouseDownIndex = selectIndex;
        _firstMouseDownSelectedSecurities = SelectedSecurities.ToHashSet();
        _firstMouseDownSelectRowIndexs = _multiSelectRowIndexs.ToHashSet();
        HandleClickCellData(selectIndex, columnInfo, e);
    }

    /// <summary>
    /// Any second click is consumed, even in the header. DoubleClick is raised only below the
    /// header and only when the anchor row has a security; the event carries no security, so
    /// listeners read the current selection.
    /// </summary>
    private bool HandleDoubleClick(MouseButtonEventArgs e)
    {
        if (e.ClickCount == 2)
        {
            if (e.GetPosition(this).Y >= _rowHeaderHeight)
            {
                List<Security> securities = _tableMediator.GetListSecurities();
                if (WeldalioTableEventChanged != null && SelectRowIndex >= 0 && SelectRowIndex < securities.Count)
                {
                    WeldalioTableEventChanged(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.DoubleClick });
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// A press within 5 px of a column's right edge starts a width drag. Any other header press is
    /// only marked handled; column moving starts later in HandleDragging.
    /// </summary>
    private bool HandleHeaderClick(int selectIndex, SelectColumnInfo columnInfo, MouseButtonEventArgs e)
    {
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

    /// <summary>
    /// Shift adds the whole range between the anchor and the clicked row, and Ctrl adds the one
    /// row; rows already selected stay selected. Example: anchor 2 and a shift-click on 5 add rows
    /// 2, 3, 4 and 5. A right click inside a multi-selection keeps it intact. A plain click selects
    /// one row, and a click below the last security empties SelectedSecurities.
    /// </summary>
    private void HandleSelection(int selectIndex, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed||e.RightButton== MouseButtonState.Pressed)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // With nothing selected, a modified click first becomes a plain selection and sets
                // the anchor.
                if (_multiSelectRowIndexs.Count == 0)
                {
                    SelectRowIndex = selectIndex;
                }

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // A shift-click on the anchor itself adds nothing.
                    if (SelectRowIndex != selectIndex)
                    {
                        for (int i = Math.Min(SelectRowIndex, selectIndex); i <= Math.Max(SelectRowIndex, selectIndex); i++)
                        {
                            AddMutilSelectSecurity(i);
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
                if (e.RightButton == MouseButtonState.Pressed && _multiSelectRowIndexs.Count > 1)
                {
                    return;
                }
                SelectRowIndex = selectIndex;
                _multiSelectRowIndexs.Clear();
                _multiSelectRowIndexs.Add(selectIndex);
                SelectedSecurities.Clear();
                List<Security> securities = _tableMediator.GetListSecurities();
                if (selectIndex >= 0 && selectIndex < securities.Count)
                {
                    SelectedSecurities.Add(securities[selectIndex]);
                    FollowCode = SelectedSecurities.First();
                } 
            }
        }
    }

    /// <summary>
    /// Right clicks are not forwarded. A negative or out-of-range row gives null through
    /// FindCellDataItem's catch, so nothing happens.
    /// </summary>
    private void HandleClickCellData(int selectIndex, SelectColumnInfo columnInfo, MouseButtonEventArgs e)
    {
        if (columnInfo.IDDtos != null && e.RightButton != MouseButtonState.Pressed)
        {
            if (FindCellDataItem(selectIndex, (int)columnInfo.IDDtos.RealID) is SecurityNameCellData securityCellData)
            {
                securityCellData.MouseDownTest(_mouseDownPoint, SelectedSecurities.FirstOrDefault());
                e.Handled = true;
            }
        } 
    }

    /// <summary>
    /// FollowCode is changed only when this call created the first selected index.
    /// </summary>
    private void AddMutilSelectSecurity(int selectIndex)
    {
        _multiSelectRowIndexs.Add(selectIndex);
        List<Security> securities = _tableMediator.GetListSecurities();
        if (selectIndex >= 0 && selectIndex < securities.Count )
        {
            SelectedSecurities.Add(securities[selectIndex]);
            if (_multiSelectRowIndexs.Count == 1)
            {
                FollowCode = SelectedSecurities.First();
            }
        }   
    }

    /// <summary>
    /// -1 when the last press was not on a data row; HandleDragging only drag-selects from a
    /// non-negative value.
    /// </summary>
    private int _firstMouseDownIndex = -1; //第一个鼠标按下的位置, 按下的时候。
    /// <summary>
    /// Selection as it stood right after the press; each drag move restores it before adding the
    /// range, so shrinking the drag also removes rows.
    /// </summary>
    private HashSet<int> _firstMouseDownSelectRowIndexs = new HashSet<int>();
    private HashSet<Security> _firstMouseDownSelectedSecurities { get; set; } = new HashSet<Security>();


    /// <summary>
    /// 全选
    /// </summary>
    public void SelectAll()
    {
        var allSecus = _tableMediator.GetListSecurities().ToHashSet();
        SelectedSecurities = allSecus;
        _multiSelectRowIndexs.Clear();
        int index = 0;
        foreach (var _ in allSecus)
        {
            _multiSelectRowIndexs.Add(index);
            index++;
        }
        HighLightSelectRow(_multiSelectRowIndexs, SelectRowIndex);
    }
    /// <summary>
    /// Result of GetCurSelectColumn: the header item under the point, or null, plus whether the
    /// point is near that item's right edge.
    /// </summary>
    class SelectColumnInfo
    {
        public IDDtos IDDtos;
        public bool IsOnBoundary;
    }

    /// <summary>
    /// Walks ListAllHeaderItems adding up widths and subtracts ColumnBeginWidth once, at the first
    /// non-frozen column. Example: one frozen column, widths 80, 100 and 100, an offset of 50 and x
    /// = 120: the first end is 80, then 80 - 50 + 100 = 130. So column 1 is chosen, and it is not a
    /// boundary because 130 - 120 = 10 is more than 5. x = 127 would be a boundary. The walk stops
    /// once the running edge passes ActualWidth.
    /// </summary>
    private SelectColumnInfo GetCurSelectColumn( double pointX)
    {
        SelectColumnInfo selectColumn = new SelectColumnInfo();
         
        double colStart = 0;
        int index = 0;

        if (_curScreenColumnInfo == null)
        {
            return selectColumn;
        }
        foreach (var prop in ListAllHeaderItems)
        { 
            if (index == _curScreenColumnInfo.ForzenColumnCount)
            {// 如果是拖动的列。
                colStart -= ColumnBeginWidth;
            }
            colStart += prop.WeldalioWidth;
            index++; 
            if (pointX < colStart)
            {
                selectColumn.IDDtos = prop;
                if (Math.Abs(colStart - pointX) <= 5)
                {
                    selectColumn.IsOnBoundary = true;
                }
                break;
            }
            else if(colStart>ActualWidth)
            {//超出屏幕，不选中
                break;
            }
        } 
        return selectColumn; 
    } 

    /// <summary>
    /// Press state, snapshots and mouse capture are reset first. A right-button release then
    /// returns, so a pending drag is resolved only by a left release. After that, each drag mode
    /// finishes its own way, and a release with no drag mode is treated as a click.
    /// </summary>
    private void WeldalioTableView_MouseUp(object sender, MouseButtonEventArgs e)
    {
        _isMouseDown = false;
        _firstMouseDownIndex = -1;
        _firstMouseDownSelectRowIndexs.Clear();
        _firstMouseDownSelectedSecurities.Clear();
        if (IsMouseCaptured)
        { 
            ReleaseMouseCapture();
        }
        if (e.ChangedButton == MouseButton.Right) return;

        // The drop target is the display item before the first visible column whose StartX is
        // right of the pointer minus half the dragged width. Example: StartX values 0, 80, 180 and
        // 280, a dragged width of 100 and a drop at x = 240 give a threshold of 190. The first
        // match is index 3, so the target is item 2. Dropping on the dragged column itself raises
        // nothing.
        if (_dragingType == EnumDragingType.DragingColumn)
        { 
            _dragingType = EnumDragingType.None;
            _dragVisual.Clear();
            double pointX = e.GetPosition(this).X;
            int index = 0;
            foreach (var column in _curScreenColumnInfo.ListColumnWidthInfo)
            {
                if (_dragIddtos == null)
                {
                    return;
                }
                if (column.StartX > pointX - _dragIddtos.WeldalioWidth / 2)
                { 

                    if(WeldalioTableEventChanged!=null && index < _curScreenColumnInfo.ListCurrentDisplayHeaderItems.Count)
                    {
                        IDDtos tagetColumn = _curScreenColumnInfo.ListCurrentDisplayHeaderItems[index<=1?0: index-1];//拖拽移动会有2个重叠区域。
                        if (tagetColumn == _dragIddtos)
                        {
                            return;
                        }
                        WeldalioTableEventChanged(new WeldalioTableEventArgs()
                        {
                            MessageType= WeldalioTableEventMessageType.DragHeader,
                            Args1=tagetColumn,
                            Args2= _dragIddtos,
                        });
                        e.Handled = true;
                    }
                    break;
                }
                index++;
            }
            _dragIddtos = null;
        }
        else if (_dragingType == EnumDragingType.DragingRow)
        {
            _dragingType = EnumDragingType.None;
            _dragVisual.Clear();
            // Adds half a nominal row before dividing, so a release in the lower half of a row
            // points at the next row. Example: y = 140 gives (140 + 12 - 23) / 25 = 5.16, which
            // becomes 5.
            int newIndex = (int)Math.Floor((e.GetPosition(this).Y + _rowHeight / 2 - _rowHeaderHeight) / _rowHeight);
            // A drop just below the dragged row, at anchor + 1, is skipped. Args1 is the dragged
            // security and Args2 is the security at the drop row.
            if (WeldalioTableEventChanged != null && newIndex >= 0 && (newIndex - SelectRowIndex) != 1)// mark。。除去在下一条 
            {
                var securities = _tableMediator.GetListSecurities();
                if (securities.Count > SelectRowIndex && securities.Count > newIndex)
                {
                    WeldalioTableEventChanged(new WeldalioTableEventArgs()
                    {
                        MessageType = WeldalioTableEventMessageType.DragRow,
                        Args1 = securities[SelectRowIndex],
                        Args2 = securities[newIndex],
                    });
                }
                e.Handled = true;
            }

        }
        else if (_dragingType == EnumDragingType.DragingColumnWidth)
        {
            _dragingType = EnumDragingType.None;
            WeldalioTableEventChanged(new WeldalioTableEventArgs()
            {
                MessageType = WeldalioTableEventMessageType.UpdateColumnWidth,
            });
            _dragIddtos = null;
        }
        else
        {
            int selectIndex = CalCurMouseIndex(e.GetPosition(this).Y);
            if (selectIndex == (int)RowIndex.Nothing)
            {
                e.Handled = true;
                return;
            }
            if (selectIndex == (int)RowIndex.Header)
            {
                var columnInfo = GetCurSelectColumn(e.GetPosition(this).X);
                if (WeldalioTableEventChanged != null && columnInfo.IDDtos != null && columnInfo.IDDtos.ID!=0)
                {
                    WeldalioTableEventChanged(new WeldalioTableEventArgs()
                    {
                        MessageType = WeldalioTableEventMessageType.ClickHeader,
                        Args1 = columnInfo.IDDtos
                    });
                    e.Handled = true;
                }
            }
            else if (WeldalioTableEventChanged != null && SelectedSecurities.Count>0)
            {
                WeldalioTableEventChanged(new WeldalioTableEventArgs()
                {
                    MessageType = WeldalioTableEventMessageType.SelectChanged,
                    Args1 = SelectedSecurities.First(), 
                });
                FollowCode = SelectedSecurities.First();
                e.Handled = true;
            }

        }
    }

    /// <summary>
    /// With EnableDragRow set, a pressed pointer does nothing until it has moved at least 3 px
    /// horizontally from the press point. A left button found released ends the press state, for
    /// example after a release outside the panel.
    /// </summary>
    private void WeldalioTableView_MouseMove(object sender, MouseEventArgs e)
    {
        Point curPoint = e.GetPosition(this);
        if (_isMouseDown)
        {
            if (EnableDragRow && Math.Abs(curPoint.X - _mouseDownPoint.X) < 3)
            {//如果开启了拖拽行，范围行内的拖拽不处理。否则可以横向移动。
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                HandleDragging(curPoint, e);
            }
            else
            {
                _isMouseDown = false;
            }
        }
        else
        {
            HandleMouseHover(curPoint, e);
        }
    }

    /// <summary>
    /// There are three modes. The first, column resizing, adds the distance moved since the last
    /// move and clamps the width at 20. Example: width 100, pressed at 300, move to 310 gives 110;
    /// then move to 305 gives 105. A column move starts when the pointer moves in the header with
    /// no mode set. Anything else is a row drag or a drag-select.
    /// </summary>
    private void HandleDragging(Point point, MouseEventArgs e)
    {
        if (_dragIddtos == null)
        {
            _dragIddtos = GetCurSelectColumn(point.X)?.IDDtos;
        }

        List<Security> securities = _tableMediator.GetListSecurities();
        int curSelectIndex = CalCurMouseIndex(e.GetPosition(this).Y);

        // ReSizeColumnWidth is raised on every move so the listener can lay the table out again
        // while the width changes.
        if (_dragingType == EnumDragingType.DragingColumnWidth)
        {
            foreach (var item in ListAllHeaderItems)
            {
                if (item != null && item.ID == _dragIddtos?.ID)
                {
                    item.WeldalioWidth += (int)(point.X - _mouseDownPoint.X);
                    if(item.WeldalioWidth<20)
                    { 
                        item.WeldalioWidth = 20;
                    }
                    _mouseDownPoint.X = e.GetPosition(this).X;
                    break;
                }
            } 
            if (WeldalioTableEventChanged != null)
            {
                WeldalioTableEventChanged(new WeldalioTableEventArgs()
                {
                    MessageType = WeldalioTableEventMessageType.ReSizeColumnWidth,
                });
            }
            e.Handled = true;
        }
        else if (_dragingType == EnumDragingType.DragingColumn||
            ((int)curSelectIndex == (int)RowIndex.Header && _dragingType == EnumDragingType.None))
        {
            if (_dragingType == EnumDragingType.None)
            {
                _dragIddtos = GetCurSelectColumn(point.X)?.IDDtos;
            }
            _dragingType = EnumDragingType.DragingColumn;

            // Capturing keeps MouseMove and MouseUp arriving while the pointer leaves the panel.
            if (!IsMouseCaptured) CaptureMouse();
            e.Handled = true;

            if (_dragIddtos != null)
            {
                _dragVisual.PlotDragColumnRectangle(e.GetPosition(this).X, _curScreenColumnInfo, _dragIddtos.WeldalioWidth, _dragIddtos.FieldName, ActualHeight, _rowHeaderHeight);
            }
        }
        else
        {
            if (!IsMouseCaptured)
                CaptureMouse();

            // A row drag needs a real security at the anchor. Its label joins the row under the
            // pointer, the code and the name, and the drag bar is drawn at the header edge while
            // the pointer is above the rows.
            if (EnableDragRow && SelectRowIndex < securities.Count && SelectRowIndex >= 0)
            {
                Security security = securities.ElementAtOrDefault(SelectRowIndex);
                if (Security.IsNullOrBad(security))
                {
                    _dragingType = EnumDragingType.None;
                    return;
                }
                _dragingType = EnumDragingType.DragingRow;
                object obj = DataPool.GetValue(security, QuoteFields.security_name); 
                string name = $"{curSelectIndex} {security.Code} {obj}";
                if (curSelectIndex < 0)
                    _dragVisual.PlotDragRowRectangle(_rowHeaderHeight, name, ActualWidth, _listRowInfo);
                else 
                    _dragVisual.PlotDragRowRectangle(e.GetPosition(this).Y, name, ActualWidth, _listRowInfo);
                return;
            }

            // Drag-select rebuilds the selection from the press snapshot plus the range from the
            // press row to the current row. Example: pressing row 2 and moving to 5 gives {2, 3,
            // 4, 5}; moving back to 3 gives {2, 3}.
            if (curSelectIndex >= 0 && curSelectIndex < securities.Count && _firstMouseDownIndex >= 0)
            {
                int minIndex = Math.Min(_firstMouseDownIndex, curSelectIndex);
                int maxIndex = Math.Max(_firstMouseDownIndex, curSelectIndex);
                _multiSelectRowIndexs = _firstMouseDownSelectRowIndexs.ToHashSet();
                SelectedSecurities = _firstMouseDownSelectedSecurities.ToHashSet();
                for (int i = minIndex; i <= maxIndex; i++)
                {
                    _multiSelectRowIndexs.Add(i);
                    SelectedSecurities.Add(securities[i]);
                }
            }
            HighLightSelectRow(_multiSelectRowIndexs, SelectRowIndex);
        }
    }

    /// <summary>
    /// The cursor is an arrow off any column, SizeWE on a header boundary and a hand elsewhere in
    /// the header. When the header column under the pointer changes, the tooltip is closed and
    /// reopened with the new text. Exceptions are reported to the APM centre and not rethrown.
    /// </summary>
    private void HandleMouseHover(Point point, MouseEventArgs e)
    {
        try
        {
            int mouseOverRowIndex = CalCurMouseIndex(point.Y);
            HighLightSelectRow(_multiSelectRowIndexs, mouseOverRowIndex);

            var columnInfo = GetCurSelectColumn(point.X);
            if (columnInfo.IDDtos == null)
            {
                if (Cursor != Cursors.Arrow)
                { 
                    Cursor = Cursors.Arrow;
                }
                return;
            }

            if (mouseOverRowIndex == (int)RowIndex.Header)
            {
                if (columnInfo.IsOnBoundary)
                {
                    Cursor = Cursors.SizeWE;
                }
                else
                {
                    Cursor = Cursors.Hand;
                }

                if (EnableHeaderEdit)
                {
                    if (_toolTip.IsOpen)
                    {
                        if (_toolTip.Tag is SelectColumnInfo tooltipColumnInfo && tooltipColumnInfo.IDDtos != columnInfo.IDDtos)
                        {
                            _toolTip.IsOpen = false;
                            _toolTip.Tag = columnInfo;
                            UpdateToolTipText(columnInfo.IDDtos);
                            _toolTip.IsOpen = true;
                        }
                    }
                    else
                    {
                        _toolTip.Tag = columnInfo;
                        UpdateToolTipText(columnInfo.IDDtos);
                        _toolTip.IsOpen = true;
                    }
                }
            }
            else
            {
                Cursor = Cursors.Arrow;
                if (_toolTip.IsOpen)
                {
                    _toolTip.IsOpen = false;
                }
            }

            HandleMouseOverCellItem(point, mouseOverRowIndex, columnInfo);
            e.Handled = true;
        }
        catch (Exception ex)
        {
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(WeldalioTableView), Business = nameof(WeldalioTableView_MouseMove) }, ex);
        }
    }

    private ToolTip _toolTip = new ToolTip(); 
    /// <summary>
    /// Uses the field's display name for Iwencai and Telsatix fields and the default text key for
    /// anything else.
    /// </summary>
    private void UpdateToolTipText(IDDtos iDDtos)
    {
        var field = TableFieldHelper.GetFieldFromIDDtos(iDDtos);
        if(field is IwencaiField wencaiField)
        {// 取显示名 DisplayName
            _toolTip.Content = wencaiField.GetFieldDisplayName();
        }
        else if(field is TelsatixField telsatixField)
        {// 取显示名 DisplayName
            _toolTip.Content = ((Field)telsatixField).DisplayName;
        }
        else
        {
            UiTextExtension.set_ui_text(_toolTip, "WeldalioTable.HeaderTip");
        }
    } 

    /// <summary>
    /// A hit on a full-code cell redraws its column and records the cell for the popup timer
    /// without duplicates. The timer starts only when the list goes from empty to one entry, so
    /// later additions do not push the check back. A security-name hit restarts the timer each
    /// time. Other cell types hide a visible source popup.
    /// </summary>
    private void HandleMouseOverCellItem(Point point, int mouseOverRowIndex, SelectColumnInfo columnInfo)
    { 
        var cellItem = FindCellDataItem(mouseOverRowIndex, (int)columnInfo.IDDtos.RealID);
        if (cellItem != null) 
        {
            if (cellItem is FullCodeCellData fullCodeItem)
            {
                fullCodeItem.SetDepencyObject(this);
                bool popupFlag = false;
                if (fullCodeItem.HitTest(point, ref popupFlag))
                {
                    var fieldId = columnInfo.IDDtos.RealID;
                    DrawTableColumnData((uint)fieldId, true);
                    var kvPair = new KeyValuePair<uint, CellDataBase>((uint)fieldId, cellItem);
                    lock (_lockObject)
                    {
                        bool isAdded = _listPopupCell.TryAddWithoutDuplicates(kvPair);
                        if (isAdded)
                        {
                            if (_listPopupCell.Count == 1) 
                            {
                                _timerPopup.Stop();
                                _timerPopup.Start(); 
                            }
                        }
                    }
                } 
            }
            else if (cellItem is JLRCellData jlrItem)
            {
                jlrItem.SetDepencyObject(this);
                jlrItem.HitTest(point);
            }
            else if (cellItem is WencaiCellData wencaiItem)
            {
                wencaiItem.SetDepencyObject(this);
                wencaiItem.HitTest(point);
            }
            else if (cellItem is SecurityNameCellData securityCellData)
            {
                securityCellData.SetDepencyObject(this);
                if (securityCellData.HitTest(point))
                {
                    _timerPopup.Stop();
                    _timerPopup.Start();
                }
            }
            else if (SourcePopupHelper.PopupIsVisible())
            {
                SourcePopupHelper.PopupHide();
            }
        }
    }

 
    #endregion

    #region timer

    /// <summary>
    /// Finds the display position of fieldID, used only when exactly one displayed column has it,
    /// then reads that column of CurDrawData at rowIndex. This assumes CurDrawData is ordered like
    /// ListCurrentDisplayHeaderItems. An index out of range, including negative row codes, is
    /// caught and gives null.
    /// </summary>
    private CellDataBase FindCellDataItem(int rowIndex, int fieldID)
    {
        if (_tableMediator.CurDrawData != null)
        {
            var lstTmpItem = ListCurrentDisplayHeaderItems.Select((IDDtos item, int index) => new { Item = item, Index = index }).Where(entry => entry.Item.RealID == fieldID);
            try
            {
                if (lstTmpItem.Count() == 1)
                {
                    int index = lstTmpItem.First().Index;
                    return _tableMediator.CurDrawData[index].ListCellDataBase[rowIndex];
                }
            }
            catch (Exception)
            {
            }
        }

        return null;
    }
    /// <summary>
    /// Written on the UI thread by hover handling and replaced on the timer thread, so every access
    /// goes through _lockObject.
    /// </summary>
    private List<KeyValuePair<uint, CellDataBase>> _listPopupCell = new();
    private readonly object _lockObject = new();
    /// <summary>
    /// The mouse position is read on the UI thread. Full-code cells whose popup flag is now false
    /// get their column redrawn and are dropped, while the rest are kept. Entries added while this
    /// ran are carried over by skipping the snapshot's length, which works because entries are only
    /// ever appended. The timer restarts while entries remain; otherwise the tip is hidden.
    /// </summary>
    private void TimerPopup_Elapsed(object sender, ElapsedEventArgs e)
    {
        Point mousePoint = new Point();
        _timerPopup.Stop();
        Dispatcher.Invoke(() =>
        {
            mousePoint = Mouse.GetPosition(this);
        });
        List<KeyValuePair<uint, CellDataBase>> newListPopupCell = new List<KeyValuePair<uint, CellDataBase>>();
        List<KeyValuePair<uint, CellDataBase>> snapshot;
        lock (_lockObject)
        {
            snapshot = _listPopupCell.ToList();
        }
        foreach (var entry in snapshot)
        {
            if (entry.Value is FullCodeCellData fullCodeItem)
            {
                bool popupFlag = false;
                fullCodeItem.HitTest(mousePoint, ref popupFlag);
                if (!popupFlag)
                {
                    var fieldId = entry.Key;
                    Dispatcher.Invoke(() => DrawTableColumnData(fieldId, true));
                }
                else
                {
                    newListPopupCell.Add(entry);
                }
            }
        }

        int remaining;
        lock (_lockObject)
        {
            // Example: a snapshot of 2 with one cell still popped, plus 1 entry added meanwhile,
            // leaves 2 entries.
            newListPopupCell.AddRange(_listPopupCell.Skip(snapshot.Count));
            _listPopupCell = newListPopupCell;
            remaining = _listPopupCell.Count;
        }

        if (remaining > 0)
        {
            _timerPopup.Start();
        }
        else
        {
            TipService.HideTip(this);
        }
        // The chart tip and the bubble each stay open, with the timer restarted, while the mouse
        // is inside their rectangles. Otherwise they are closed and their rectangles reset to
        // empty.
        Dispatcher.Invoke(() =>
        {
            if (TipService.ChartTipPopup.IsOpen)
            {
                var curRect = TipService.MouseRect;
                if (curRect.Contains(mousePoint))
                {
                    _timerPopup.Start();
                }
                else
                {
                    TipService.ChartTipPopup.IsOpen = false;
                    curRect = new Rect();
                    TipService.MouseRect = curRect;
                }
            }

            if (TipService.IsBubbleShow)
            {
                var curRect = TipService.BubbleRect;
                if (curRect.Contains(mousePoint))
                {
                    _timerPopup.Start();
                    return;
                }
                TipService.HideBubble();
                curRect = new Rect();
                TipService.BubbleRect = curRect;
            }
        });
    }


    #endregion

    #region 鼠标索引
    /// <summary>
    /// Last resolved row and its Y span, so repeated moves inside one row skip the search.
    /// </summary>
    private int _lastMouseYIndex = -1;
    private double _lastRowUp = -1;
    private double _lastRowDown = -1;

    /// <summary>
    /// Estimates the row from the nominal 25 px height, then CheckRowIndex walks to the row whose
    /// real span holds Y, because DrawGridLine gives some rows an extra pixel. Example: y = 80
    /// gives (80 - 23) / 25 = 2, which is then checked against row 2's span.
    /// </summary>
    private int CalCurMouseIndex(double pointY)
    {
        if (pointY <= 0)
            return (int)RowIndex.Nothing;

        if (pointY < _rowHeaderHeight)
            return (int)RowIndex.Header;

        if (_lastMouseYIndex >= 0 && _lastRowUp >= 0 && _lastRowDown >= 0 && pointY >= _lastRowUp && pointY <= _lastRowDown)
            return _lastMouseYIndex;

        int curSelectIndex = (int)((pointY - _rowHeaderHeight) / _rowHeight);

        curSelectIndex = CheckRowIndex(pointY, curSelectIndex);
        if (curSelectIndex < 0)
            return (int)RowIndex.Other;
        _lastMouseYIndex = curSelectIndex;
        var rowInfo = _listRowInfo[curSelectIndex];
        _lastRowUp = rowInfo.RowY;
        _lastRowDown = rowInfo.RowY + rowInfo.RowHeight;

        return curSelectIndex;
    }


    /// <summary>
    /// Steps up or down one row until the row's span contains Y. A Y exactly on a shared edge
    /// belongs to the upper row, because only values greater than the end move down. Leaving the
    /// list gives Other.
    /// </summary>
    private int CheckRowIndex(double pointY, int index)
    {
        if (index < 0 || index >= _listRowInfo.Count)
            return (int)RowIndex.Other;
        var rowInfo = _listRowInfo[index];
        if (pointY < rowInfo.RowY)
        {
            index--;
            return CheckRowIndex(pointY, index);
        }
        if (pointY > rowInfo.RowY + rowInfo.RowHeight)
        {
            index++;
            return CheckRowIndex(pointY, index);
        }
        return index;
    }
    #endregion 

    #region 绘图
    /// <summary>
    /// A positive diff appends ColumnVisuals numbered from the current count, then moves the drag
    /// visual to the end so it still paints on top. A negative diff removes from the end. Example:
    /// 5 visuals and diff -2 remove visuals 4 and 3. Exceptions are reported to the APM centre and
    /// not rethrown.
    /// </summary>
    private void ResetVisuals(int diff, int curColumnVisualCount)
    {
        lock (_objLock)
        {
            try
            {

                if (diff > 0)
                {
                    for (int i = 0; i < diff; i++)
                    {
                        ColumnVisual visual = new ColumnVisual(curColumnVisualCount + i);
                        _listColumnVisuals.Add(visual);
                        Visuals.Add(visual);
                    }
                    Visuals.Remove(_dragVisual);
                    Visuals.Add(_dragVisual);
                }
                else if (diff < 0)
                {
                    for (int i = curColumnVisualCount - 1; i >= curColumnVisualCount + diff && i >= 0; i--)
                    {
                        ColumnVisual visual = _listColumnVisuals[i];
                        Visuals.Remove(visual);
                        _listColumnVisuals.Remove(visual);
                    }
                }
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(WeldalioTableView), Business = nameof(ResetVisuals) }, e);
            }
        }
    }

    /// <summary>
    /// 绘行绘列
    /// </summary>
    private void CalRowHeight()
    {
        // Example: ActualHeight 300 gives (300 - 25) / 25 = 11 rows; the result is at least 1.
        if (ActualHeight <= 0)
            return;
        RowCount = Math.Max(1, (int)((ActualHeight - _rowHeight) / _rowHeight));
    }

    /// <summary>
    /// Picks a whole-pixel row height starting from 26, lowers it until RowCount rows fit into the
    /// height below the header minus 2, and gives the first offset rows one extra pixel to fill the
    /// rest. Example: a height of 310 with 11 rows leaves 285. 26 * 11 = 286 is too tall, so the
    /// height becomes 25, and 285 - 275 = 10 rows get 26 px. The list holds RowCount + 1 entries
    /// starting at the header's bottom edge.
    /// </summary>
    public void DrawGridLine()
    {
        if (ActualHeight <= 0 || ActualWidth <= 0)
            return;

        double rowHeight = 26;//double
        int offset = CalcRowOffset(ref rowHeight, ActualHeight - _rowHeaderHeight - 2, RowCount);
        _listRowInfo.Clear();
        int rowY = _rowHeaderHeight;
        _listRowInfo.Add(new RowInfo { RowHeight = (int)rowHeight + 1, RowY = rowY });
        for (int i = 0; i < RowCount; i++)
        {
            int height = (int)rowHeight;
            if (i < offset)
            {
                height++;
            }
            rowY += height;
            _listRowInfo.Add(new RowInfo { RowHeight = height, RowY = rowY });
        }

        _gridLineVisual.DoPlot(_rowHeaderHeight, ActualWidth, ActualHeight, _curScreenColumnInfo, _listRowInfo);
    }

    /// <summary>
    /// Returns how many rows must be one pixel taller, with rowHeight already adjusted to the base
    /// height.
    /// </summary>
    public static int CalcRowOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
    {
        ResetRowHeight(ref rowHeight, rowActiveHeight, dataGridContentLines);
        int offset = CalcOffset(ref rowHeight, rowActiveHeight, dataGridContentLines);
        return offset;
    }

    /// <summary>
    /// The divisor is 1 for whole-number heights. If more rows would need an extra pixel than there
    /// are rows, the base height is raised and the count recomputed. Example: 300 px and 10 rows
    /// starting at 26 give 40; this repeats up to 29, where the count is 10 and 10 rows of 30 fill
    /// 300.
    /// </summary>
    private static int CalcOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
    {
        int offset = (int)((double)(rowActiveHeight - Math.Round(rowHeight) * dataGridContentLines) / (Math.Round(rowHeight + 1) - Math.Round(rowHeight)));
        if (offset > dataGridContentLines)
        {
            rowHeight += 1;
            offset = CalcOffset(ref rowHeight, rowActiveHeight, dataGridContentLines);
        }

        return offset;
    }

    /// <summary>
    /// Lowers the height by 1 until all rows fit, and never returns less than 0.
    /// </summary>
    private static void ResetRowHeight(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
    {
        double sub = rowActiveHeight - Math.Round(rowHeight) * dataGridContentLines;
        while (sub < 0)
        {
            rowHeight -= 1;
            sub = rowActiveHeight - Math.Round(rowHeight) * dataGridContentLines;
        }
        if (rowHeight < 0)
            rowHeight = 0;
    }

    /// <summary>
    /// 数据指定列数据
    /// </summary>
    public void DrawTableColumnData(int columnIndex, DisplayColumnData data, IDDtos iddtos, bool cleanEmptyColumn = false)
    {
        ExecuteOnUiThread(() =>
        {
            DrawTableColumnDataInUiThread(columnIndex, data, iddtos, cleanEmptyColumn);
        });
    }

    ///推送下来的数据，需要处理行号
    public void DrawTableColumnData(uint fieldID, bool isInUiThread, bool cleanEmptyColumn = false)
    {
        if (_tableMediator.CurDrawData == null) return;
        var indexHeader = FindFieldInListHead(fieldID);

        if (indexHeader.Key >= 0 && indexHeader.Key < _tableMediator.CurDrawData.Count && indexHeader.Value != null)
        {
            if (isInUiThread)
            {
                DrawTableColumnDataInUiThread(indexHeader.Key, _tableMediator.CurDrawData[indexHeader.Key], indexHeader.Value, cleanEmptyColumn);
            }
            else
            {
                DrawTableColumnData(indexHeader.Key, _tableMediator.CurDrawData[indexHeader.Key], indexHeader.Value, cleanEmptyColumn);
            }
        }
    }

    ///推送下来的数据，需要处理行号
    public void DrawTableColumnData(int index, uint fieldID, bool isInUiThread, bool cleanEmptyColumn = false)
    {
        if (_tableMediator.CurDrawData == null) return;
        var indexHeader = FindFieldInListHead(fieldID);
        if (indexHeader.Key >= 0 && indexHeader.Value != null)
        {
            if (isInUiThread)
            {
                DrawTableColumnDataInUiThread(index, _tableMediator.CurDrawData[index], indexHeader.Value, cleanEmptyColumn);
            }
            else
            {
                DrawTableColumnData(index, _tableMediator.CurDrawData[index], indexHeader.Value, cleanEmptyColumn);
            }
        }
        else
        {
            if (index < _listColumnVisuals.Count)
            {
                _listColumnVisuals[index].PlotEmpty();
            }
        }
    }

    /// <summary>
    /// A header item matches on its RealID or, when it carries a related Iwencai or Telsatix field,
    /// on that field's FieldID. The first match wins, and no match gives (-1, null). The loop runs
    /// over a copy of the header list.
    /// </summary>
    private KeyValuePair<int, IDDtos> FindFieldInListHead(uint fieldID)
    {
        var headerList = ListCurrentDisplayHeaderItems.ToList(); 
        int index = 0;
        foreach (IDDtos item in headerList)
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
                else if (item.RelatedObj is TelsatixField telsatixField && telsatixField.FieldID == fieldID)
                {
                    return new KeyValuePair<int, IDDtos>(index, item);
                }
            }
            index++;
        }
        return new KeyValuePair<int, IDDtos>(-1, null);
    }

    /// <summary>
    /// 绘制表格基础信息.
    /// </summary>
    public void DrawTableLayout(TableBaseArgs baseArgs, bool isDrawGridLine, bool isDrawHeader)
    {
        ExecuteOnUiThread(() =>
        {
            DrawTableLayoutInUiThread(baseArgs, isDrawGridLine, isDrawHeader);
        });
    }

    /// <summary>
    /// RowBeginIndex is stored on the calling thread before the drawing is handed to the UI thread.
    /// </summary>
    public void DrawAllTableData(List<DisplayColumnData> listDatas, int rowBeginIndex, bool cleanEmptyColumn, bool drawFrozenColumns, bool drawWencaiData)
    {
        RowBeginIndex = rowBeginIndex;
        ExecuteOnUiThread(() =>
        {
            DrawAllTableDataInUiThread(listDatas, cleanEmptyColumn, drawFrozenColumns, drawWencaiData);
        });
    }

    private delegate void UiAction();
    /// <summary>
    /// Runs the action at once on the application dispatcher's thread; from any other thread,
    /// Invoke blocks until the action has finished.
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

    private void DrawTableColumnDataInUiThread(int columnIndex, DisplayColumnData data, IDDtos iddtos, bool cleanEmptyColumn)
    {
        // A column with no visual yet, because ColumnCount has not grown, is skipped.
        if (columnIndex >= _listColumnVisuals.Count)
        {
            return;
        }

        if (data.ListCellDataBase.Count == 0)
        {
            if (cleanEmptyColumn && data.FieldIdData.FieldID != 0)///始值结构为空时，fieldID为0
            {
                _listColumnVisuals[columnIndex].PlotEmpty();
            }
        }
        else
        {
            _listColumnVisuals[columnIndex].DoPlot(data, columnIndex, ActualWidth, ActualHeight, _curScreenColumnInfo, _listRowInfo, iddtos);
        }
    }
     
    /// <summary>
    /// baseArgs.tableColumnInfo is used for the header when present; otherwise the last computed
    /// layout is used.
    /// </summary>
    private void DrawTableLayoutInUiThread(TableBaseArgs baseArgs, bool isDrawGridLine, bool isDrawHeader)
    {
        if (isDrawGridLine)
        {
            DrawGridLine();
        }
        if (isDrawHeader)
        {
            DrawHeader(baseArgs.SortOrder, baseArgs.SortField, baseArgs.tableColumnInfo==null ? _curScreenColumnInfo: baseArgs.tableColumnInfo);
        }
    }

    private void DrawHeader(SortOrder sortOrder, Field sortField, TableColumnInfo tableColumnInfo)
    {
        if (ActualHeight <= 0 || ActualWidth <= 0)
            return;
        string sortText = "";
        if (sortOrder == SortOrder.Desc)
            sortText = "↓";
        else if (sortOrder == SortOrder.Asc)
            sortText = "↑";

        // The header visual returns the sort indicator's x, and the order panel is placed 16 px to
        // its left and 2 px from the top.
        double orderX = _headerVisual.DoPlot(ActualWidth, tableColumnInfo, _rowHeaderHeight, sortField, sortText);

        if (_orderPanel != null)
        {
            _orderPanel.SetValue(Canvas.LeftProperty, orderX - 16);
            _orderPanel.SetValue(Canvas.TopProperty, 2.0);
        }
    }

    private void DrawAllTableDataInUiThread(List<DisplayColumnData> listDatas, bool cleanEmptyColumn, bool drawFrozenColumn, bool drawWencaiData)
    {
        if (ActualHeight <= 0 || ActualWidth <= 0)
            return;
        // CurDrawData is replaced before drawing, so FindCellDataItem and the field-based
        // overloads read the new data.
        _tableMediator.CurDrawData = listDatas;

        int beginIndex = 0;
        // Skipping frozen columns reads _curScreenColumnInfo, so a layout must exist first.
        if (!drawFrozenColumn)
        {
            beginIndex = _curScreenColumnInfo.ForzenColumnCount;
        }

        if (listDatas == null || listDatas.Count == 0)
        {
            foreach (var item in _listColumnVisuals)
            {
                item.PlotEmpty();
            }
        }
        else
        {
            for (int i = beginIndex; i < listDatas.Count; i++)
            {
                var data = listDatas[i];
                // Unless drawWencaiData is set, Iwencai and Telsatix columns are left out and keep
                // what they already show.
                if (drawWencaiData || !(data.FieldIdData.Field is IwencaiField) && !(data.FieldIdData.Field is Weldalio.Table.BaseModel.TelsatixField) && !(data.FieldIdData.Field.IsBelongsToTelsaTix()))
                {
                    // Passes the position i so the data at i is drawn into visual i, or blanks
                    // visual i when its field is not displayed.
                    DrawTableColumnData(i, data.FieldIdData.FieldID, true, cleanEmptyColumn);
                }
            }
        }
        
    }

    public void DrawPushColumnDataByField()
    {
        // Returns without switching threads when nothing has been pushed.
        if (_tableMediator.ConcurrentPushDic.IsEmpty)
        {
            return;
        }
        Dispatcher.Invoke(() => 
        {
            // While hidden, the pushed keys stay in the dictionary and are drawn by a later call
            // made while visible.
            if (!IsVisible)
            {
                return;
            }
            // The pushed keys are copied, then only those keys are removed. Fields pushed after
            // this copy wait for the next call.
            var fieldList = _tableMediator.ConcurrentPushDic.Keys.ToList();
            foreach (var key in fieldList)
            {
                _tableMediator.ConcurrentPushDic.TryRemove(key, out _);
            }
            if (fieldList.Count == 0)
            {
                return;
            }
            foreach(var field in fieldList)
            {
                // Each field is redrawn at its displayed position, found by FindFieldInListHead.
                DrawTableColumnData(field.FieldID, true);
            } 
        });
    }

    public void DrawWarnColumnDataByField()
    {
        Dispatcher.Invoke(() =>
        {
            if (!IsVisible)
            {
                return;
            }
            // Redraws only the security-name column, through the same field lookup used for pushed
            // fields.
            DrawTableColumnData(QuoteFields.security_name.FieldID, true);
        });
    }
    #endregion

    /// <summary>
    /// 计算表格的行列信息
    /// </summary>
    public TableColumnInfo CalTableRowAndColumnInfo(int frozenColumnCount)
    {
        // Widths are clamped and written back: frozen columns to at most 200 and others to at
        // least 20. Non-frozen columns are skipped while their running width stays below
        // ColumnBeginWidth. OffsetColumn becomes the hidden part of the first partly shown column.
        // Example: one frozen column, widths 80 and three of 100, an offset of 150 and ActualWidth
        // 250. The result shows columns 0, 2 and 3 at StartX 0, 30 and 130, with OffsetColumn 50.
        CalRowHeight();

        TableColumnInfo tableColumnInfo = new TableColumnInfo();
        tableColumnInfo.ForzenColumnCount = frozenColumnCount;
        tableColumnInfo.ListColumnWidthInfo = new List<ColumnInfo>(); 
        ListCurrentDisplayHeaderItems.Clear();
        var listWidths = ListAllHeaderItems.Select(col => col.WeldalioWidth).ToList(); 
        double tmpX = 0; //当前列的宽度
        double visibleWidth = 0;//列的和  
        int index = 0; 
        bool isOnLeft = true;//是确认隐藏之前的列还是之后的列
        index = 0;
        foreach (var prop in ListAllHeaderItems)
        {
            double nextWith = prop.WeldalioWidth;
            if (index < frozenColumnCount && nextWith > 200)
            {
                nextWith = 200;
                prop.WeldalioWidth = nextWith;
            }
            else if(nextWith<=_minWidth)
            {
                nextWith = _minWidth;
                prop.WeldalioWidth = nextWith; 
            }

            tableColumnInfo.TotalColumnWidth += nextWith;
            if (isOnLeft)
            {
                // Once the right side is reached, the remaining columns only count towards
                // TotalColumnWidth.
                if (tmpX - ActualWidth - ColumnBeginWidth > 0)
                    continue;
            }
            else if (tmpX - ActualWidth > _minWidth)
            {
                continue;
            }
            if (index >= frozenColumnCount & isOnLeft)
            {// 上移部分，
                if (visibleWidth + nextWith < ColumnBeginWidth)
                {
                    index++;
                    visibleWidth += nextWith;
                    continue;
                }
                tableColumnInfo.OffsetColumn = ColumnBeginWidth - visibleWidth;
                isOnLeft = false;
            }
            tableColumnInfo.ListColumnWidthInfo.Add(new ColumnInfo()
            {
                StartX = tmpX - tableColumnInfo.OffsetColumn,
                Width = nextWith
            });
            // Display items are copies, so state set on them does not reach ListAllHeaderItems,
            // while LastColumn keeps the original.
            ListCurrentDisplayHeaderItems.Add(ListAllHeaderItems[index].Copy());
            tmpX +=  nextWith;
            if (tmpX - tableColumnInfo.OffsetColumn < ActualWidth)
            {
                LastColumn = ListAllHeaderItems[index]; 
            } 
            index++;
        }
        tableColumnInfo.VisbleColumnWidth = tmpX;
        if (tableColumnInfo.VisbleColumnWidth > ActualWidth)
        {
            tableColumnInfo.VisbleColumnWidth = ActualWidth;
        }
        tableColumnInfo.ListCurrentDisplayHeaderItems = this.ListCurrentDisplayHeaderItems;

        // Setting ColumnCount makes the number of ColumnVisuals match the new display list.
        ColumnCount = ListCurrentDisplayHeaderItems.Count;
        _curScreenColumnInfo = tableColumnInfo;
        return tableColumnInfo;
    }
    /// <summary>
    /// 设置列头数据
    /// </summary>
    /// <param name="listHeadItems"></param>
    public void SetColumnsInfo(List<IDDtos> listHeadItems)
    {
        // Stores the caller's list itself, so width changes made while resizing or during layout
        // are visible to the caller.
        ListAllHeaderItems = listHeadItems;
    }
    
    public List<IDDtos> ListAllHeaderItems { get; set; } = new List<IDDtos>();
    
    /// <summary>
    /// Cleared and refilled in place by CalTableRowAndColumnInfo; the same instance is handed out
    /// through TableColumnInfo.
    /// </summary>
    public List<IDDtos> ListCurrentDisplayHeaderItems { get; set; } = new List<IDDtos>();

    public void SetEventHandler(Action<WeldalioTableEventArgs> eventChanged)
    {
        // Replaces any earlier handler rather than adding to it.
        WeldalioTableEventChanged = eventChanged;
    } 
    public Action<WeldalioTableEventArgs> WeldalioTableEventChanged;

    public void ResetTableState()
    {
        HighLightSelectRow(_multiSelectRowIndexs, -1);
    }

    private StackPanel _orderPanel = null;//排序样式
    /// <summary>
    /// Only the first panel is kept; DrawingCanvas must already be set, since the panel is added to
    /// its children.
    /// </summary>
    public void SetOrderPanel(StackPanel panel)
    {
        if (_orderPanel != null)
        {
            return;
        }

        _orderPanel = panel;
        DrawingCanvas.Children.Add(_orderPanel);
    }

    /// <summary>
    /// 当表格显示样式变化时，刷新页面。
    /// </summary>
    public void HandleThemeColorChanged()
    {
        // Re-creates the drag pen and the tooltip with its default text, then redraws the
        // highlights, presumably to pick up new theme resources.
        _dragVisual.InitPen();
        _toolTip = new ToolTip();
        UiTextExtension.set_ui_text(_toolTip, "WeldalioTable.HeaderTip");
        HighLightSelectRow(_multiSelectRowIndexs, -1); 
    }
    
    /// <summary>
    /// Stops the popup timer and drops the reference; nothing is unsubscribed.
    /// </summary>
    public void Dispose()
    {
        _timerPopup.Stop();
        _timerPopup = null;
    }
}
