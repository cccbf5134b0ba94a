/*
 * Lays out content controls in a grid whose row and column counts can change at run time, with
 * splitters for resizing, a focus border, and a hover border carrying a full-screen icon.
 * SetGridLayout builds or reuses row and column definitions and sizes them from the stored star
 * weights in RowHeights and ColumnWidths. AddContentCtl registers controls so that clicks, arrow
 * keys and the hover icon can move focus through SetContentCtlFocus. Full screen in Expand mode
 * zeroes every row and column except the focused control's and saves their pixel sizes, so that
 * CancelFullScreenState can rebuild the layout in the same proportions. Splitter drags also save
 * pixel sizes, after layout has run.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl.Contorls;

/// <summary>
/// Hosts the cell controls, takes global hotkey arrow navigation through KeyDownAction, and reports
/// focus and full-screen changes through two events.
/// </summary>
public class MultiRowColGrid : Grid, IHotKeyboardGlobal, IDisposable
{
    public static readonly DependencyProperty IsFullScreenEnableProperty = DependencyProperty.Register(
        "IsFullScreenEnable", typeof(bool), typeof(MultiRowColGrid), new PropertyMetadata(false));
    public static readonly DependencyProperty IsFocusChangeLoopEnableProperty = DependencyProperty.Register(
        "IsFocusChangeLoopEnable", typeof(bool), typeof(MultiRowColGrid), new PropertyMetadata(false));
    public static readonly DependencyProperty RowsCountProperty = DependencyProperty.Register(
        "RowsCount", typeof(int), typeof(MultiRowColGrid), new PropertyMetadata(0));
    public static readonly DependencyProperty ColumnsCountProperty = DependencyProperty.Register(
        "ColumnsCount", typeof(int), typeof(MultiRowColGrid), new PropertyMetadata(0));
    public static readonly DependencyProperty RowMinHeightProperty = DependencyProperty.Register(
        "RowMinHeight", typeof(double), typeof(MultiRowColGrid), new PropertyMetadata(0.0));
    public static readonly DependencyProperty ColumnMinWidthProperty = DependencyProperty.Register(
        "ColumnMinWidth", typeof(double), typeof(MultiRowColGrid), new PropertyMetadata(0.0));
    public static readonly DependencyProperty FullScreenModeProperty = DependencyProperty.Register(
        "FullScreenMode", typeof(MultiRowColFullScreenMode), typeof(MultiRowColGrid), new PropertyMetadata(MultiRowColFullScreenMode.Expand));
    
    /// <summary>
    /// Upper limits for RowsCount and ColumnsCount once the grid is loaded; also used as the span
    /// of each splitter so it reaches cells added later.
    /// </summary>
    readonly int MaxRowsCount = 2;
    readonly int MaxColumnsCount = 2;
    /// <summary>
    /// Cell last found under the pointer by the mouse-move handler; the full-screen icon click acts
    /// on this cell.
    /// </summary>
    private int _mouseRowIndex = 0;
    private int _mouseColumnIndex = 0;
    private bool _isFullScreen;
    private List<UIElement> _contentControls;
    /// <summary>
    /// Row and column weights, used as star values by SetGridLayout; after a drag or full screen
    /// they hold pixel sizes, which keep the same proportions as star values.
    /// </summary>
    private List<double> _heights;
    private List<double> _widths;
    private LayoutWindow _ownerWindow;
    private UIElement _focusControl;
    /// <summary>
    /// Control chosen by hover, icon or double-click; the expand itself always acts on
    /// _focusControl.
    /// </summary>
    private UIElement _fullScreenControl;
    private Border _focusBorder;
    private Border _hoverBorder;
    private WeldalioIcon _iconFullScreen;

    /// <summary>
    /// Builds the reusable focus border and the hover border with its hidden full-screen icon. The
    /// maximum counts are the larger of the current count properties and the requested limits.
    /// </summary>
    public MultiRowColGrid(LayoutWindow ownerWindow, int maxRowCounts, int maxColCounts)
    {
        _contentControls = new List<UIElement>();
        _heights = new List<double>();
        _widths = new List<double>();
        // The braces only group the border setup; the margin keeps the focus outline just inside
        // the cell.
        var focusBorder = new Border() { BorderThickness = new Thickness(1) };
        {
            focusBorder.Margin = new Thickness(2);
            focusBorder.CornerRadius = new CornerRadius(2);
            focusBorder.HorizontalAlignment = HorizontalAlignment.Stretch;
            focusBorder.VerticalAlignment = VerticalAlignment.Stretch;
        }
        _focusBorder = focusBorder;
        var hoverBorder = new Border();
        {
            hoverBorder.HorizontalAlignment = HorizontalAlignment.Stretch;
            hoverBorder.VerticalAlignment = VerticalAlignment.Stretch;
            hoverBorder.BorderThickness = new Thickness(0);
        }
        _hoverBorder = hoverBorder;
        _iconFullScreen = new WeldalioIcon("GeometryGroup.FullScreenOpen")
        {
            ToolTip = "进入详情 Ctrl+W",
            SizePattern = IconSizePattern.Big,
            Margin = new Thickness(0, 5, 5, 0),
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Visibility = Visibility.Collapsed
        };
        // The icon sits inside the hover border, so it moves to whichever cell the hover border is
        // placed in.
        _hoverBorder.Child = _iconFullScreen;

        _ownerWindow = ownerWindow;
        MaxRowsCount = Math.Max(RowsCount, maxRowCounts);
        MaxColumnsCount = Math.Max(ColumnsCount, maxColCounts);

        UpdateTooltip();

        KeyDownAction += KeyDownHandler;
        _iconFullScreen.MouseLeftButtonUp += IconFullScreen_MouseLeftButtonUp;
        PreviewMouseMove += MultiRowColGrid_PreviewMouseMove;

        // Keeps the tooltip's key text in step when the hotkey is remapped; Dispose removes this
        // handler so the event source no longer holds this grid.
        Jalsavan.Sdk.AppService.ConsoleEvent.ChangeHotKeyExplain += ConsoleEvents_ChangeHotKeyExplain;
    }

    private void ConsoleEvents_ChangeHotKeyExplain(HotkeyEnum hotkeyEnum)
    {
        if (hotkeyEnum == HotkeyEnum.OpenFullScreen)
        {
            UpdateTooltip();
        }
    }

    /// <summary>
    /// Finds the cell under the pointer by dividing the actual size evenly, e.g. ActualHeight 600
    /// with RowsCount 2 gives rowHeight 300, so Y 450 is row 1. A row or column count of zero
    /// returns early to avoid dividing by zero.
    /// </summary>
    private void MultiRowColGrid_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (RowsCount == 0 || ColumnsCount == 0)
        {
            return;
        }
        var gridPoint = e.GetPosition(this);
        var rowHeight = ActualHeight / RowsCount;
        var columnWidth = ActualWidth / ColumnsCount;
        var rowIndex = (int)(gridPoint.Y / rowHeight);
        var colIndex = (int)(gridPoint.X / columnWidth);

        // Nothing is repositioned while the pointer stays in the same cell.
        if (colIndex == _mouseColumnIndex && rowIndex == _mouseRowIndex)
        {
            return;
        }

        // The hover border is added to Children once and then only moved; Z index 100 keeps it
        // above the cell content.
        if (!Children.Contains(_hoverBorder))
        {
            Children.Add(_hoverBorder);
            SetZIndex(_hoverBorder, 100);
        }

        SetColumn(_hoverBorder, colIndex);
        SetRow(_hoverBorder, rowIndex);
        _mouseRowIndex = rowIndex;
        _mouseColumnIndex = colIndex;

        // The icon is hidden first and shown again only for a control that implements
        // ISecuritySettable and passes Security.IsGood.
        _iconFullScreen.Visibility = Visibility.Collapsed;
        var control = GetControlWithRowColIndex(rowIndex, colIndex);
        if (control!=null)
        {
            if (control is ISecuritySettable security&&Security.IsGood(security.Security))
            {
                _iconFullScreen.Visibility = Visibility.Visible;
                _fullScreenControl = control;
            }
        }
    }

    /// <summary>
    /// Double left-click toggles full screen for the focused control. PreviewMouseDown tunnels
    /// before MouseDown bubbles, so the clicked control is already focused here.
    /// </summary>
    private void ContentCtl_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
        {
            _fullScreenControl = _focusControl;
            SetMultiRowColFullScreenState(!_isFullScreen);
        }
    }

    /// <summary>
    /// When not in full screen, the hovered control is focused first, because SetFullScreenState
    /// expands _focusControl, not _fullScreenControl.
    /// </summary>
    private void IconFullScreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var control = GetControlWithRowColIndex(_mouseRowIndex, _mouseColumnIndex);
        if (control != null && !_isFullScreen)
        {
            SetContentCtlFocus(control);
        }
        _fullScreenControl = control;
        SetMultiRowColFullScreenState(!_isFullScreen);
    }

    private void ContentCtl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is UIElement uiElement)
        {
            SetContentCtlFocus(uiElement);
        }
    }

    public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
    private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
    /// <summary>
    /// Built on first read from a delegate that reads PreviewKeyDownAction when invoked, and can be
    /// replaced through the setter.
    /// </summary>
    public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
    public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

    /// <summary>
    /// Moves focus with the arrow keys, and only when something is focused and the grid is not in
    /// full screen. Up and Down walk column by column, top to bottom. Left and Right walk row by
    /// row, left to right. Wrapping past the first or last cell happens only when
    /// IsFocusChangeLoopEnable is set. For any other key the indices stay the same, and
    /// SetContentCtlFocus returns without doing anything because the control is already focused.
    /// </summary>
    public void KeyDownHandler(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
    {
        if (FocusControl == null || IsFullScreen)
        {
            return;
        }
        UIElement control = null;
        int rowIndex = GetRow(FocusControl);
        int colIndex = GetColumn(FocusControl);
        if (e.Key == Key.Up)
        {
            if (rowIndex == 0 && colIndex == 0)
            {
                colIndex = IsFocusChangeLoopEnable ? ColumnsCount - 1 : colIndex;
                rowIndex = IsFocusChangeLoopEnable ? RowsCount - 1 : rowIndex;
            }
            else
            {
                // Leaving the top row moves to the bottom of the previous column, e.g. in a 2x2
                // grid from row 0, column 1, Up goes to row 1, column 0.
                colIndex = rowIndex - 1 < 0 ? colIndex - 1 : colIndex;
                rowIndex = rowIndex - 1 < 0 ? RowsCount - 1 : rowIndex - 1;
            }
            e.Handled = true;
        }
        else if (e.Key == Key.Down)
        {
            if (rowIndex == RowsCount - 1 && colIndex == ColumnsCount - 1)
            {
                colIndex = IsFocusChangeLoopEnable ? 0 : colIndex;
                rowIndex = IsFocusChangeLoopEnable ? 0 : rowIndex;
            }
            else
            {
                // Leaving the bottom row moves to the top of the next column, e.g. from row 1,
                // column 0 in a 2x2 grid, Down goes to row 0, column 1.
                colIndex = (rowIndex + 1 > RowsCount - 1) ? colIndex + 1 : colIndex;
                rowIndex = (rowIndex + 1 > RowsCount - 1) ? 0 : rowIndex + 1;
            }
            e.Handled = true;
        }
        else if (e.Key == Key.Left)
        {
            if (rowIndex == 0 && colIndex == 0)
            {
                rowIndex = IsFocusChangeLoopEnable ? RowsCount - 1 : rowIndex;
                colIndex = IsFocusChangeLoopEnable ? ColumnsCount - 1 : colIndex;
            }
            else
            {
                // Leaving the first column moves to the end of the previous row, e.g. from row 1,
                // column 0, Left goes to row 0, column ColumnsCount - 1.
                rowIndex = colIndex - 1 < 0 ? rowIndex - 1 : rowIndex;
                colIndex = colIndex - 1 < 0 ? ColumnsCount - 1 : colIndex - 1;
            }
            e.Handled = true;
        }
        else if (e.Key == Key.Right)
        {
            if (rowIndex == RowsCount - 1 && colIndex == ColumnsCount - 1)
            {
                rowIndex = IsFocusChangeLoopEnable ? 0 : rowIndex;
                colIndex = IsFocusChangeLoopEnable ? 0 : colIndex;
            }
            else
            {
                // Leaving the last column moves to the start of the next row.
                rowIndex = (colIndex + 1 > ColumnsCount - 1) ? rowIndex + 1 : rowIndex;
                colIndex = (colIndex + 1 > ColumnsCount - 1) ? 0 : colIndex + 1;
            }
            e.Handled = true;
        }
        control = GetControlWithRowColIndex(rowIndex, colIndex);
        if (control != null)
        {
            SetContentCtlFocus(control);
        }
    }

    #region dp
    public bool IsFullScreenEnable
    {
        get
        {
            return (bool)GetValue(IsFullScreenEnableProperty);
        }
        set
        {
            SetValue(IsFullScreenEnableProperty, value);
        }
    }

    public bool IsFocusChangeLoopEnable
    {
        get { return (bool)GetValue(IsFocusChangeLoopEnableProperty); }
        set { SetValue(IsFocusChangeLoopEnableProperty, value); }
    }

    /// <summary>
    /// Ignored unless IsFullScreenEnable is set. In Expand mode a real change switches the layout
    /// and raises FullScreenStateChangedEvent. A focused control whose IsCanFullScreen is false
    /// cancels entry with no event. In GoToQuotation mode the state never changes and only the
    /// event is raised, leaving the response to subscribers.
    /// </summary>
    public bool IsFullScreen
    {
        get { return _isFullScreen; }
        set
        {
            if (IsFullScreenEnable)
            {
                if (FullScreenMode == MultiRowColFullScreenMode.Expand)
                {
                    if (_isFullScreen != value)
                    {
                        _isFullScreen = value;
                        if (_isFullScreen)
                        {
                            if (_focusControl is IMultiStockFullScreenSettable multiStockFullScreenSettable && !multiStockFullScreenSettable.IsCanFullScreen)
                            {
                                _isFullScreen = false;
                                return;
                            }
                            SetFullScreenState();
                        }
                        else
                        {
                            CancelFullScreenState();
                        }
                        this.FullScreenStateChangedEvent?.Invoke();
                    }
                    // Runs even when the value did not change, so the focused control's border
                    // flag always matches the current state.
                    if (_focusControl is IMultiStockFullScreenSettable fullScreenSwitchable)
                    {
                        fullScreenSwitchable.IsFullScreenBorder = _isFullScreen;
                    }
                }
                else if (FullScreenMode == MultiRowColFullScreenMode.GoToQuotation)
                {
                    FullScreenStateChangedEvent?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Values below 2, repeats and values above MaxRowsCount after load are dropped without notice.
    /// SetGridLayout calls SetValue directly and bypasses these checks.
    /// </summary>
    public int RowsCount
    {
        get { return (int)GetValue(RowsCountProperty); }
        set
        {
            if (value < 2 || RowsCount == value)
            {
                return;
            }
            if (IsLoaded && value > MaxRowsCount)
            {
                return;
            }
            SetValue(RowsCountProperty, value);
        }
    }

    public int ColumnsCount
    {
        get { return (int)GetValue(ColumnsCountProperty); }
        set
        {
            if (value < 2 || ColumnsCount == value)
            {
                return;
            }
            if (IsLoaded && value > MaxColumnsCount)
            {
                return;
            }
            SetValue(ColumnsCountProperty, value);
        }
    }

    public double RowMinHeight
    {
        get { return (double)GetValue(RowMinHeightProperty); }
        set { SetValue(RowMinHeightProperty, value); }
    }

    public double ColumnMinWidth
    {
        get { return (double)GetValue(ColumnMinWidthProperty); }
        set { SetValue(ColumnMinWidthProperty, value); }
    }

    /// <summary>
    /// Resets to equal weights of 1 whenever the stored count differs from RowsCount, e.g. two
    /// saved heights with RowsCount 3 give [1, 1, 1].
    /// </summary>
    public List<double> RowHeights
    {
        get
        {
            if (_heights == null || _heights.Count != RowsCount)
            {
                _heights = new List<double>();
                for (int i = 0; i < RowsCount; i++)
                {
                    _heights.Add(1);
                }
            }
            return _heights;
        }
        set
        {
            _heights = value;
        }
    }

    public List<double> ColumnWidths
    {
        get
        {
            if (_widths == null || _widths.Count != ColumnsCount)
            {
                _widths = new List<double>();
                for (int i = 0; i < ColumnsCount; i++)
                {
                    _widths.Add(1);
                }
            }
            return _widths;
        }
        set
        {
            _widths = value;
        }
    }

    public MultiRowColFullScreenMode FullScreenMode
    {
        get { return (MultiRowColFullScreenMode)GetValue(FullScreenModeProperty); }
        set { SetValue(FullScreenModeProperty, value); }
    }

    public List<UIElement> ContentControls
    {
        get { return _contentControls; }
    }

    public UIElement FocusControl => _focusControl;
    public UIElement FullScreenControl
    {
        get { return _fullScreenControl; }
        set { _fullScreenControl = value; }
    }
    #endregion

    /// <summary>
    /// Adds row and column definitions only beyond those that exist, and never removes any.
    /// Definitions past the current counts are collapsed to zero size instead. Sizes are reapplied
    /// from RowHeights and ColumnWidths, then cell visibility is refreshed.
    /// </summary>
    public void SetGridLayout(int rowsCounts, int columnsCount)
    {
        SetValue(RowsCountProperty, rowsCounts);
        SetValue(ColumnsCountProperty, columnsCount);

        // On the first layout, row i gets a splitter at its bottom edge when i + 1 < RowsCount, so
        // 2 rows give one splitter, on row 0. A later growth adds a splitter on row i - 1 for each
        // new row, e.g. growing from 2 to 3 rows puts one on row 1.
        bool isFirstLayout = RowDefinitions.Count == 0 && ColumnDefinitions.Count == 0;
        for (int i = RowDefinitions.Count; i < RowsCount; i++)
        {
            int index = isFirstLayout ? i + 1 : i;
            RowDefinition rowDefinition = new RowDefinition() { MinHeight = RowMinHeight };
            RowDefinitions.Add(rowDefinition);
            if (index < RowsCount)
            {
                // Splitters are created only when the application resources hold a Style under
                // this key; otherwise rows get no splitter.
                var splitterObject = Application.Current.Resources["WeldalioGridSplitterPreviewStyle"];
                if (splitterObject != null)
                {
                    if (splitterObject is Style style)
                    {
                        GridSplitter splitter = new GridSplitter()
                        {
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Bottom,
                            Height = 1,
                            Background = Brushes.Transparent,
                            ShowsPreview = true,
                        };
                        // Disables the splitter while its row's height value is 0, as for hidden
                        // rows and in full screen.
                        splitter.SetBinding(UIElement.IsEnabledProperty, new Binding()
                        {
                            Source = rowDefinition,
                            Path = new PropertyPath("Height.Value"),
                            Converter = new ZeroToFalseConverter()
                        });
                        splitter.PreviewStyle = style;
                        this.AddChild(splitter, 0, MaxColumnsCount, isFirstLayout ? i : i - 1, 1);
                        // Z index 200 keeps splitters above the hover and focus borders at 100.
                        SetZIndex(splitter, 200);
                        splitter.DragCompleted += HoriSplitter_DragCompleted;
                    }
                }
            }
        }
        // Same scheme as the rows, with splitters on the right edge of each column.
        for (int i = ColumnDefinitions.Count; i < ColumnsCount; i++)
        {
            int index = isFirstLayout ? i + 1 : i;
            ColumnDefinition columnDefinition = new ColumnDefinition() { MinWidth = ColumnMinWidth };
            ColumnDefinitions.Add(columnDefinition);
            if (index < ColumnsCount)
            {
                var splitterObject = Application.Current.Resources["WeldalioGridSplitterPreviewStyle"];
                if (splitterObject != null)
                {
                    if (splitterObject is Style style)
                    {
                        GridSplitter splitter = new GridSplitter()
                        {
                            HorizontalAlignment = HorizontalAlignment.Right,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            Width = 1,
                            Background = Brushes.Transparent,
                            ShowsPreview = true,
                        };
                        splitter.SetBinding(UIElement.IsEnabledProperty, new Binding()
                        {
                            Source = columnDefinition,
                            Path = new PropertyPath("Width.Value"),
                            Converter = new ZeroToFalseConverter()
                        });
                        splitter.PreviewStyle = style;
                        this.AddChild(splitter, isFirstLayout ? i : i - 1, 1, 0, MaxRowsCount);
                        SetZIndex(splitter, 200);
                        splitter.DragCompleted += VerSplitter_DragCompleted;
                    }
                }
            }
        }
        // Rows within RowsCount get star heights from their weights; extra rows get zero height
        // and no minimum, e.g. 3 definitions with RowsCount 2 hide row 2.
        for (int i = 0; i < RowDefinitions.Count; i++)
        {
            if (i < RowsCount)
            {
                RowDefinitions[i].Height = new GridLength(RowHeights[i], GridUnitType.Star);
                RowDefinitions[i].MinHeight = RowMinHeight;
            }
            else
            {
                RowDefinitions[i].Height = new GridLength(0);
                RowDefinitions[i].MinHeight = 0;
            }
        }
        for (int i = 0; i < ColumnDefinitions.Count; i++)
        {
            if (i < ColumnsCount)
            {
                ColumnDefinitions[i].Width = new GridLength(ColumnWidths[i], GridUnitType.Star);
                ColumnDefinitions[i].MinWidth = ColumnMinWidth;
            }
            else
            {
                ColumnDefinitions[i].Width = new GridLength(0);
                ColumnDefinitions[i].MinWidth = 0;
            }
        }
        UpdateControlsLayout();
    }

    /// <summary>
    /// Collapses every registered control placed outside the current counts and shows every other
    /// one, which also undoes the collapsing done by full screen.
    /// </summary>
    public void UpdateControlsLayout()
    {
        foreach (UIElement control in _contentControls)
        {
            int rowIndex = GetRow(control);
            int colIndex = GetColumn(control);
            if (rowIndex >= RowsCount || colIndex >= ColumnsCount)
            {
                control.Visibility = Visibility.Collapsed;
            }
            else
            {
                control.Visibility = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// A control already registered is skipped so its mouse handlers are not attached twice. The
    /// control is not added to Children, and SetContentCtlFocus ignores controls that are not
    /// children.
    /// </summary>
    public void AddContentCtl(UIElement contentCtl)
    {
        if (!_contentControls.Contains(contentCtl))
        {
            _contentControls.Add(contentCtl);
            contentCtl.MouseDown += ContentCtl_MouseDown;
            contentCtl.PreviewMouseDown += ContentCtl_PreviewMouseDown;
        }
    }

    /// <summary>
    /// Moves the single focus border onto the control's cell and reports the row-major cell index,
    /// e.g. row 1, column 2 in a 3-column grid gives 5. Refocusing the current control does
    /// nothing.
    /// </summary>
    public void SetContentCtlFocus(UIElement uIElement)
    {
        if (!Children.Contains(uIElement) || _focusControl == uIElement)
        {
            return;
        }
        var rowIndex = GetRow(uIElement);
        var colIndex = GetColumn(uIElement);
        _focusControl = uIElement;
        FocusControlChangedEvent?.Invoke(uIElement, rowIndex * ColumnsCount + colIndex);
        if (!Children.Contains(_focusBorder))
        {
            Children.Add(_focusBorder);
            // The border is added and styled only once and afterwards just moved between cells.
            _focusBorder.SetBorderBrushKey(BrushKeys.L3);
            SetZIndex(_focusBorder, 100);
        }
        SetColumn(_focusBorder, colIndex);
        SetRow(_focusBorder, rowIndex);
    }

    public void SetFullScreenIconVisibility(Visibility visibility)
    {
        _iconFullScreen.Visibility = visibility;
    }

    #region 私有
    /// <summary>
    /// Runs at Background priority so the layout after the drag has updated ActualWidth. The pixel
    /// widths are then stored as weights, and 300 and 500 pixels keep the same ratio as 300* and
    /// 500*.
    /// </summary>
    private void VerSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
        {
            _widths.Clear();
            for (int i = 0; i < ColumnsCount; i++)
            {
                if (i < ColumnDefinitions.Count)
                {
                    _widths.Add(ColumnDefinitions[i].ActualWidth);
                }
            }
        }));
    }

    private void HoriSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
        {
            _heights.Clear();
            for (int i = 0; i < RowsCount; i++)
            {
                if (i < RowDefinitions.Count)
                {
                    _heights.Add(RowDefinitions[i].ActualHeight);
                }
            }
        }));
    }

    private void UpdateTooltip()
    {
        // Shows the enabled global key bound to OpenFullScreen. If there is none, the tooltip
        // keeps only its prefix text.
        string hotKeyValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.OpenFullScreen)?.GlobalHotKeyValue;
        _iconFullScreen.ToolTip = "进入详情 " + hotKeyValue;
    }

    /// <summary>
    /// Expand mode sets the state that was asked for; the other mode always asks for true, so each
    /// request raises the state-change event.
    /// </summary>
    private void SetMultiRowColFullScreenState(bool isFullScreen)
    {
        if (IsFullScreenEnable)
        {
            if (FullScreenMode == MultiRowColFullScreenMode.Expand)
            {
                IsFullScreen = isFullScreen;
            }
            else
            {
                IsFullScreen = true;
            }
        }
    }

    /// <summary>
    /// 查找某行某列位置上的控件
    /// </summary>
    private UIElement GetControlWithRowColIndex(int rowIndex, int colIndex)
    {
        // Out-of-range indices are clamped into the grid, e.g. (5, -1) in a 2x2 grid is looked up
        // as (1, 0). The first registered control at that cell is returned, or null if there is
        // none.
        rowIndex = rowIndex > RowsCount - 1 ? RowsCount - 1 : rowIndex;
        rowIndex = rowIndex < 0 ? 0 : rowIndex;
        colIndex = colIndex > ColumnsCount - 1 ? ColumnsCount - 1 : colIndex;
        colIndex = colIndex < 0 ? 0 : colIndex;
        foreach (var control in ContentControls)
        {
            if (GetRow(control) == rowIndex && GetColumn(control) == colIndex)
            {
                return control;
            }
        }
        return null;
    }

    /// <summary>
    /// Saves the current sizes and then zeroes every row and column except the focused one. A row
    /// that already has zero height keeps its earlier saved size, so a repeated call keeps the
    /// sizes from before full screen. The loops stop when the saved lists are shorter than the
    /// counts.
    /// </summary>
    private void SetFullScreenState()
    {
        if (_focusControl == null)
        {
            _isFullScreen = false;
            return;
        }
        if (!_isFullScreen)
        {
            _isFullScreen = true;
        }
        // The copies keep the old values while _heights and _widths are refilled with pixel sizes
        // for CancelFullScreenState to restore.
        List<double> heights = new List<double>(_heights);
        List<double> widths = new List<double>(_widths);
        _heights.Clear();
        _widths.Clear();
        int rowIndex = GetRow(_focusControl);
        int colIndex = GetColumn(_focusControl);

        for (int i = 0; i < RowsCount; i++)
        {
            if (i >= RowDefinitions.Count || i >= heights.Count)
            {
                break;
            }
            if (RowDefinitions[i].ActualHeight == 0)
            {
                _heights.Add(heights[i]);
            }
            else
            {
                _heights.Add(RowDefinitions[i].ActualHeight);
            }
            if (i != rowIndex)
            {
                RowDefinitions[i].Height = new GridLength(0);
                RowDefinitions[i].MinHeight = 0;
            }
        }
        for (int i = 0; i < ColumnsCount; i++)
        {
            if (i >= ColumnDefinitions.Count || i >= widths.Count)
            {
                break;
            }
            if (ColumnDefinitions[i].ActualWidth == 0)
            {
                _widths.Add(widths[i]);
            }
            else
            {
                _widths.Add(ColumnDefinitions[i].ActualWidth);
            }
            if (i != colIndex)
            {
                ColumnDefinitions[i].Width = new GridLength(0);
                ColumnDefinitions[i].MinWidth = 0;
            }
        }
        // Other cells are collapsed as well as given zero size, and the focused control is told to
        // show its full-screen border.
        foreach (UIElement contentControl in ContentControls)
        {
            if (contentControl != _focusControl)
            {
                contentControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (contentControl is IMultiStockFullScreenSettable fullScreenSwitchable)
                {
                    fullScreenSwitchable.IsFullScreenBorder = true;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the layout from the sizes saved on entry; when their count no longer matches,
    /// RowHeights and ColumnWidths fall back to equal weights.
    /// </summary>
    private void CancelFullScreenState()
    {
        if (_isFullScreen)
        {
            _isFullScreen = false;
        }
        this.SetGridLayout(RowsCount, ColumnsCount);
        this.UpdateControlsLayout();
    }

    /// <summary>
    /// Raised with the newly focused control and its row-major cell index.
    /// </summary>
    public event Action<UIElement, int> FocusControlChangedEvent;
    public event Action FullScreenStateChangedEvent;

    #endregion

    public void Dispose()
    {
        Jalsavan.Sdk.AppService.ConsoleEvent.ChangeHotKeyExplain -= ConsoleEvents_ChangeHotKeyExplain;
    }
}


/// <summary>
/// Used on the splitters' IsEnabled bindings: a non-zero double gives true, and zero or any value
/// that is not a double gives false.
/// </summary>
public class ZeroToFalseConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is double heights)
        {
            return heights != 0;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return double.NaN;
    }
}
