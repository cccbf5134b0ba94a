/*
 * Shows stocks grouped by the integer continue_num read from an HTTP response. A fixed left column
 * labels each group, and a DataGrid beside it lists the group's stock names, wrapping onto more
 * rows when a group outgrows the columns. On each update RefreshGrid has Request fill _data and
 * CalcRowCol derive the column count and rows per group. MainGridSplitRow and DataTableAdapt then
 * size the outer Grid and the DataTable, and InjectData fills the cells before ItemsSource is
 * rebound. Refreshes come from feed start, the global timer, a resize debounce, mark changes and
 * cookie renewal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.CompositeControl;
using Weldalio.Context;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.Common;
using PrefabComponent.Business;
using Weldalio.Sdk.StockWarn;
using System.Text.Json;
using System.Collections.Generic;
using System.Data;
using System.Collections.Concurrent;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The static members Limit, evenSecurityToName and evenSecurityList are shared by every
    /// instance, so a Request in one instance clears and refills the list that all instances
    /// navigate with. Layout, _data, the selection flags and the timers belong to each instance.
    /// </summary>
    class EvenPlateLadderGridWidget : DateAndMarketControlWidget, ICellShowProvider, ITimerCallBackSettable
    {
        #region 家当
        /// <summary>
        /// 表格行号
        /// </summary>
        public static int Limit = 50;
        /// <summary>
        /// Maps each security seen in a response to its name field. Request writes it; DrawTag,
        /// set_belongs_header and SetFavoriteStockBrush read it with the indexer, so a security
        /// must have been recorded by Request before its cell is drawn.
        /// </summary>
        public static ConcurrentDictionary<Security, string> evenSecurityToName = new ConcurrentDictionary<Security, string>();
        /// <summary>
        /// Holds every returned security flattened in descending continue_num order, e.g. groups
        /// {1:[A,B], 3:[C]} give [C, A, B]. It is the list handed to the quotation and multi-stock
        /// pages, and Request clears it when each HTTP reply arrives.
        /// </summary>
        static List<Security> evenSecurityList = new List<Security>();
        /// <summary>
        /// Read through the plugin context on every access rather than cached.
        /// </summary>
        private static ICookieManager _cookieManager => WidgetPluginService.WeldalioContext.CookieManager;
        private const string _requestPrefix = "https://quotes.example/telsatix/pc_weldalio_ztjj/focus_limit_up/v1/change-table?";
        /// <summary>
        /// Width of the label column and the minimum DataGrid column width; CalcRowCol divides the
        /// widget width by it to get the column count.
        /// </summary>
        readonly static double _cellWidth = 100;
        /// <summary>
        /// Height of one stock row; a group needing n wrapped rows gets an outer Grid row n times
        /// this tall.
        /// </summary>
        readonly static double _cellHeight = 26;
        readonly static double _headerHeight = 24;
        /// <summary>
        /// Outer vertical scroller; its bar stays hidden until MainGridSplitRow counts more than
        /// ten rows.
        /// </summary>
        ScrollViewer _scrollMain = new()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden
        };
        /// <summary>
        /// Kept in a field so that the same delegate instance registered on a 401 can be removed
        /// again in StopDataFeed.
        /// </summary>
        Action<bool> _afterUpdateCookieAction;
        Grid _gridMain = new Grid();

        DataGrid _evenDataGrid = new DataGrid();
        /// <summary>
        /// Backing table whose DefaultView is the grid's ItemsSource; every column is typed
        /// CellData and each row is one wrapped line of a group.
        /// </summary>
        private DataTable _evenDataTable = new DataTable();

        private CheckSettingControl _checkItem;
        /// <summary>
        /// Passed by ref to SecurityGridWidget.AddStockToFavourite, which may replace it.
        /// </summary>
        private MildTip Tip;
        /// <summary>
        /// Left-column borders added by the last DrawFirstColumField call, kept so the next call
        /// can take them out of _gridMain before it draws new ones.
        /// </summary>
        private List<Border> evenBoardHeightsList = new List<Border>();

        /// <summary>
        /// ICellShowProvider默认实现
        /// </summary>
        public ICellMouseOverShow MouseOverShowProvider { get; set; } = new DefaultMouseOverStyle { ShowCurrentTrend = false };

        /// <summary>
        /// When true, OnAutoGeneratedColumns re-assigns Security on finding it in the regenerated
        /// grid, which pushes it to linked widgets again. That path and SetDefaultSecurity set it
        /// false; StartDataFeed and the first-cell fallback set it true.
        /// </summary>
        public bool NeedReGangad; // 是否需要更改联动项
        private ModuleBlock _moduleContent;

        /// <summary>
        /// Copied from RefreshGrid's first argument on every refresh and cleared by
        /// SetDefaultSecurity once it has selected the first cell, so a default selection happens
        /// at most once per refresh that asks for one.
        /// </summary>
        public bool NeedSetDefaultSecurity { get; private set; }

        /// <summary>
        /// key-evenboard-连板高度 value-List security 股票列表
        /// </summary>
        private SortedDictionary<int, List<Security>> _data = new();
        /// <summary>
        /// Makes the first resize-driven relayout also request the default first-cell selection;
        /// _timer_Tick clears it after that pass.
        /// </summary>
        private bool IsFirstLoad = true;
        /// <summary>
        /// 组设置
        /// </summary>
        public WidgetGroup CastGroupType = WidgetGroups.InLayout;

        /// <summary>
        /// 联动设置（IStockSettable属性）
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Linked security. Setting it is ignored unless the widget is visible and the value is
        /// neither null nor bad, so assigning Security.BadSecurity leaves the previous value in
        /// place.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (IsVisible && !Security.IsNullOrBad(value))
                {
                    _security = value;
                    // Runs synchronously on the UI thread, walking the logical tree under the
                    // nearest IModuleGroup and handing the value to each ISecuritySettable found
                    // there.
                    Dispatcher.Invoke(() => {
                        foreach (var widgetContext in LogicTreeHelpers.FindLogicWigetChildren<Weldalio.Context.ISecuritySettable>(Helpers.get_nearest_parent_with_type<IModuleGroup>(this) as DependencyObject))
                    {
                        var groupContext = widgetContext as IGroupable;
                        // Instances of this widget and of SecurityGridWidget are skipped. Only
                        // IGroupable widgets whose CastGroup equals CastGroupType receive the
                        // value.
                        if (!(widgetContext is EvenPlateLadderGridWidget || widgetContext is SecurityGridWidget) && groupContext != null && CastGroupType == groupContext.CastGroup)
                        {
                            widgetContext.Security = value;
                        }
                    }
                    });
                    // Also stored in Helpers._Security after the linked widgets have been updated.
                    Helpers._Security = value;
                }
            }
        }

        /// <summary>
        /// Debounce timer for width changes: OnDataGridSizeChanged restarts it, and _timer_Tick
        /// lays the grid out again 500 ms after the last change.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();
        #endregion

        /// <summary>
        /// Builds the layout only; no data is fetched until StartDataFeed runs.
        /// </summary>
        public EvenPlateLadderGridWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Registered with the cookie manager when Request sees status 401. When it is passed
            // true it re-requests data, because needReRequest keeps its default, and it does not
            // force a default selection.
            _afterUpdateCookieAction = async (getCookieSuccess) =>
            {
                if (getCookieSuccess)
                {
                    await RefreshGrid(false);
                }
            };
            CreateDefaultLayout();
        }

        /// <summary>
        /// Market notifications are ignored here; the market is read from MarketSelection in
        /// StartDataFeed instead.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        #region 界面UI逻辑

        /// <summary>
        /// Nests _gridMain (labels plus DataGrid) in a top-bordered Border inside _scrollMain. That
        /// is wrapped in a titled ModuleBlock and a second top-bordered Border, which becomes the
        /// widget's child.
        /// </summary>
        private void CreateDefaultLayout()
        {
            // Must run before the nesting below, since it builds the _gridMain content that is
            // placed into the scroller.
            InitDrawGroundGrid();
            var _borderScrollView = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
            };

            _borderScrollView.SetBorderBrushKey(BrushKeys.L2);
            _borderScrollView.Child = _gridMain;
            _scrollMain.Content = _borderScrollView;
            // Ten stock rows plus the header: 10 × 26 + 24 = 284 px, the same ten-row count at
            // which MainGridSplitRow shows the scroll bar.
            _scrollMain.MaxHeight = 10 * _cellHeight + _headerHeight;
            _moduleContent = new ModuleBlock("", _scrollMain);
            // The title shown comes from this resource key, not from the empty string passed to
            // the constructor.
            _moduleContent.Set_Ui_Text("LimitUpAnalyse.EvenPlateLadder");

            var _border = new Border
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
            };

            _border.SetBorderBrushKey(BrushKeys.L2);
            _border.Child = _moduleContent;

            // Configures the DataGrid after InitDrawGroundGrid has already placed it in _gridMain.
            InitEvenDataGrid();

            Child = _border;
        }

        /// <summary>
        /// Sets the DataGrid's styles, size limits and event handlers, and prepares the resize
        /// debounce timer.
        /// </summary>
        private void InitEvenDataGrid()
        {
            _evenDataGrid.ContextMenu = CreateContextMenu();
            _evenDataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
            _evenDataGrid.RowHeight = _cellHeight;
            // Only row headers are shown; the outer Grid draws its own header row above the stock
            // names.
            _evenDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.Row;
            // The DataGrid never scrolls itself; _scrollMain scrolls the whole ladder, fed by
            // OnPreviewMouseWheel.
            _evenDataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            _evenDataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            _evenDataGrid.SetResourceReference(System.Windows.Controls.DataGrid.CellStyleProperty, "normalDataGridCell");

            _evenDataGrid.SetFontSizeKey(Weldalio.UI.FontKeys.Normal);

            _evenDataGrid.SetBackgroundKey(BrushKeys.F1);
            _evenDataGrid.SetResourceReference(System.Windows.Controls.DataGrid.RowStyleProperty, "EvenLadderRowStyle");

            // Sets a minimum of three 100 px columns and four 26 px rows (104 px);
            // MainGridSplitRow pads short data up to that minimum height.
            _evenDataGrid.MinWidth = _cellWidth * 3;
            _evenDataGrid.MinColumnWidth = _cellWidth;
            _evenDataGrid.MinHeight = _cellHeight * 4;
            _evenDataGrid.CanUserAddRows = false;

            // Width changes start the debounce, single clicks link a stock, double clicks open the
            // quotation page and the wheel is rerouted to the outer scroller.
            _evenDataGrid.SizeChanged += OnDataGridSizeChanged;
            _evenDataGrid.PreviewMouseLeftButtonDown += OnCellMouseDown;
            _evenDataGrid.AutoGeneratingColumn += OnAutoGeneratingColumn;
            _evenDataGrid.AutoGeneratedColumns += OnAutoGeneratedColumns;
            _evenDataGrid.MouseDoubleClick += OnCellMouseDoubleClick;
            _evenDataGrid.PreviewMouseWheel += OnPreviewMouseWheel;

            // OnDataGridPreviewKeyDown is not awaited. The branches that set e.Handled do so
            // before any await, so the flag still takes effect.
            _evenDataGrid.PreviewKeyDown += (sender, e) =>
            {
                OnDataGridPreviewKeyDown(e);
            };

            // A 500 ms quiet period after the last width change before the grid is laid out again.
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += _timer_Tick;
        }
        #endregion

        #region 市场、标记监听
        /// <summary>
        /// A mark change only redraws. The cached _data is laid out and injected again without a
        /// request, and the current NeedSetDefaultSecurity value is passed back in.
        /// </summary>
        void OnAllMarkChanged()
        {
            RefreshGrid(NeedSetDefaultSecurity, false);
        }
        void OnMarkChanged(IReadOnlyList<Security> securityies)
        {
            OnAllMarkChanged();
        }


        /// <summary>
        /// Always removes the three handlers first, so calling it twice with true still leaves one
        /// subscription of each; false only unsubscribes.
        /// </summary>
        void BingMarkEvent(bool value)
        {
            WidgetPluginService.MarkManager.MarkChanged -= OnMarkChanged;
            WidgetPluginService.MarkManager.AllMarkChanged -= OnAllMarkChanged;
            WidgetPluginService.StickyNoteManager.StickyNoteChanged -= OnMarkChanged;

            if (value)
            {
                WidgetPluginService.MarkManager.MarkChanged += OnMarkChanged;
                WidgetPluginService.MarkManager.AllMarkChanged += OnAllMarkChanged;
                WidgetPluginService.StickyNoteManager.StickyNoteChanged += OnMarkChanged;
            }
        }
        #endregion

        /// <summary>
        /// Registers with GlobalTimers, subscribes to mark and note changes and reads the date and
        /// market selections. It then fetches with a default first-cell selection; StopDataFeed
        /// undoes the registrations.
        /// </summary>
        public override void StartDataFeed()
        {
            GlobalTimers.Instance.Registry(this, 20);
            BingMarkEvent(true);
            NeedReGangad = true;
            SelectedDate = TradeDayCalendar.DatePickerSelectDate.Value;
            SelectedMarket = MarketSelection.GetLimtUpFocusStrMarket();
            RefreshGrid(true);
        }

        /// <summary>
        /// Polls only while requestDateIsToday is true, so a past date is fetched once and then
        /// left alone. Each poll re-requests without forcing a default selection.
        /// </summary>
        public async void TimerElapedCallBack()
        {
            if (requestDateIsToday)
            {
                await RefreshGrid(false);
            }
        }

        public override void StopDataFeed()
        {
            // 通知计时器取消trackerCallback回调订阅
            GlobalTimers.Instance.UnRegistry(this);

            BingMarkEvent(false);
            // Drops a pending cookie-renewal refresh so a stopped widget does not fetch again.
            _cookieManager.UnRegisterCookieUpdateExecution(_afterUpdateCookieAction);
        }

        /// <summary>
        /// Wheel up gives a positive Delta, e.g. 120, which lowers the offset by 120 px and scrolls
        /// up. Marking the event handled keeps the DataGrid from acting on the wheel.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            //避免事件传递到外面ScrollViewer  不然会出现竖向滚动条显示异常
            _scrollMain.ScrollToVerticalOffset(_scrollMain.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        /// <summary>
        /// Every generated column is replaced by the template column built from its property name,
        /// e.g. "Security0".
        /// </summary>
        private void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column = AddSecurityNameColumn(e.PropertyName);
        }

        /// <summary>
        /// Runs after the columns are regenerated for the rebound table. With a valid Security and
        /// no pending default, it scans every cell, then selects and focuses the first match,
        /// re-linking it when NeedReGangad is set. If nothing matches, nothing is selected.
        /// Otherwise it either applies the pending default selection or selects cell (0,0).
        /// </summary>
        private void OnAutoGeneratedColumns(object sender, EventArgs e)
        {
            if (!Security.IsNullOrBad(Security) && !NeedSetDefaultSecurity)
            {
                for (int i = 0; i < _evenDataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < _evenDataTable.Columns.Count; j++)
                    {
                        // GetCell may force layout and scroll a row or column into view to realise
                        // a virtualised cell; a null result means it could not be realised, and
                        // the cell is skipped.
                        DataGridCell cell = GetCell(_evenDataGrid, i, j);
                        if (cell != null)
                        {
                            CellData data = _evenDataTable.Rows[i][_evenDataTable.Columns[j]] as CellData;
                            if (data != null && data.security != null && !Security.IsNullOrBad(data.security))
                            {
                                Security security = data.security;
                                if (security == Security)
                                {
                                    _evenDataGrid.UnselectAllCells();
                                    _evenDataGrid.Focus();
                                    if (NeedReGangad)
                                    {
                                        Security = security;
                                        NeedReGangad = false;
                                    }
                                    cell.IsSelected = true;
                                    // Stops at the first match, so only one cell ends up selected.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (NeedSetDefaultSecurity)
                {
                    SetDefaultSecurity();
                }
                else
                {
                    if (Security.IsNullOrBad(Security) || !this.IsKeyboardFocusWithin)
                    {
                        NeedReGangad = true;
                        // The first cell is selected visually only; Security is not assigned, so
                        // NeedReGangad stays true for a later pass.
                        DataGridCell cell = GetCell(_evenDataGrid, 0, 0);
                        if (cell != null)
                        {
                            cell.IsSelected = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds a template column whose cells are WeldalioGridNameCell controls bound to the
        /// named table column through cell_textCellData_converter, sized to the grid's current
        /// ColumnWidth.
        /// </summary>
        protected DataGridTemplateColumn AddSecurityNameColumn(string securityName)
        {
            int index = 0;
            // The binding path is the DataTable column name, so each cell shows the CellData
            // stored under that name in its row.
            Binding bingName = new Binding(securityName)
            {
                Converter = new cell_textCellData_converter()
            };
            SetterBaseCollection gridStyleSetter = new Trigger()
            {
                Property = DataGridCell.IsSelectedProperty,
                Value = true
            }.Setters;
            gridStyleSetter.Add(new Setter()
            {
                Property = Control.BackgroundProperty,
                Value = Theme.Brushes[BrushKeys.T2]
            });

            var column = new DataGridTemplateColumn();
            // DataTableAdapt sets ColumnWidth before the columns are regenerated, so each new
            // column picks up the computed width.
            column.Width = _evenDataGrid.ColumnWidth;

            var header = AddHeader(securityName);
            column.Header = header;

            FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(WeldalioGridNameCell), string.Format("WeldalioGridNameCell{0}", index++));
            frameworkElementFactory.SetValue(WeldalioGridNameCell.CellNameDataTextProperty, bingName);
            frameworkElementFactory.SetValue(BaseGridCell.GridCellFontSizeKeyProperty, Weldalio.UI.FontKeys.Normal);

            //表格单元格
            DataTemplate dataTemplate = new DataTemplate
            {
                VisualTree = frameworkElementFactory
            };

            column.CellTemplate = dataTemplate;

            return column;
        }

        /// <summary>
        /// Builds a column header with an 8 px left margin and a Label showing the column name.
        /// </summary>
        private DataGridColumnHeader AddHeader(string security_name)
        {
            DataGridColumnHeader header = new DataGridColumnHeader
            {
                Margin = new Thickness(8, 0, 0, 0)
            };

            header.Content = new Label
            {
                Content = security_name
            };
            return header;
        }

        /// <summary>
        /// Only width changes start the debounce; height changes, which the row layout itself
        /// produces, are ignored.
        /// </summary>
        private void OnDataGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width != e.PreviousSize.Width)
            {
                _timer.Stop();
                _timer.Start();
            }
        }

        /// <summary>
        /// Waits out a drag: while the left button is held, the timer keeps ticking every 500 ms
        /// without acting. The relayout then reuses _data without a request, and the first such
        /// pass also asks for the default selection.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                RefreshGrid(IsFirstLoad, false);
                if (IsFirstLoad)
                {
                    IsFirstLoad = false;
                }
                _timer.Stop();
            }
        }

        /// <summary>
        /// Returns the column count from the widget width and, for each group in descending key
        /// order, the rows it needs. Example: width 650 gives (650 − 100) / 100 = 5.5, truncated to
        /// 5 columns. Counts {1:12, 2:4, 5:1} read backward then give [1, 1, 3], since ceil(12 / 5)
        /// = 3.
        /// </summary>
        static List<int> CalcRowCol(List<int> numberEachEvenPlate, double controlWidth, out int colNum)
        {
            List<int> rowRateList = new List<int>();
            // Subtracts the label column and never goes below three columns, e.g. width 300 gives
            // 2, raised to 3.
            colNum = Math.Max(3, (int)((controlWidth - _cellWidth) / _cellWidth));
            if (numberEachEvenPlate.Count <= 0)
            {
                return rowRateList;
            }
            // Reads the ascending-key counts from the end, so the rates line up with InjectData
            // and the labels, which both run from the highest key down.
            for (int i = numberEachEvenPlate.Count - 1; i >= 0; i--)
            {
                // Even a group with fewer stocks than columns takes one full row.
                int rowRateOfEvenPlate = Math.Max(1, (int)Math.Ceiling((double)numberEachEvenPlate[i] / colNum));
                rowRateList.Add(rowRateOfEvenPlate);
            }

            return rowRateList;
        }

        /// <summary>
        /// Resizes the DataTable to visibleRowNum empty rows and, in the usual case, visibleColNum
        /// CellData columns, then spreads the grid's width over those columns.
        /// </summary>
        private void DataTableAdapt(int visibleColNum, int visibleRowNum)
        {
            if (visibleColNum < 0)
            {
                return;
            }
            // Clear removes every row, so currentRowNum below is 0 and the loop adds visibleRowNum
            // fresh empty rows for InjectData to fill.
            _evenDataTable.Clear();
            var currentColNum = _evenDataTable.Columns.Count; //表的股票个数
            var currentRowNum = _evenDataTable.Rows.Count; //表的连板数
            if (visibleRowNum > currentRowNum)
            {
                for (int i = currentRowNum; i < visibleRowNum; i++)
                {
                    _evenDataTable.Rows.Add();
                }
            }
            else
            {
                for (int j = visibleRowNum; j < currentRowNum; j++)
                {
                    if (_evenDataTable.Columns.Count > 0)
                    {
                        _evenDataTable.Rows.RemoveAt(_evenDataTable.Rows.Count - 1);
                    }
                }
            }

            if (visibleColNum > currentColNum)
            {
                for (int k = currentColNum; k < visibleColNum; k++)
                {
                    // Names follow the current count, e.g. the fourth column becomes "Security3",
                    // the path AddSecurityNameColumn binds to.
                    _evenDataTable.Columns.Add(new DataColumn(string.Format("Security{0}", _evenDataTable.Columns.Count), typeof(CellData)));
                }
            }
            else
            {
                for (int m = visibleColNum; m < currentColNum; m++)
                {
                    // Columns are removed from the end but never below three.
                    if (_evenDataTable.Columns.Count > 3)
                    {
                        _evenDataTable.Columns.RemoveAt(_evenDataTable.Columns.Count - 1);
                    }
                }
            }

            // Spreads the grid's current width over the columns but keeps each at least 100 px,
            // e.g. 560 px over 5 columns gives 112 px, and 250 px over 3 gives 100 px.
            double columnWidth = Math.Max(_cellWidth, (_evenDataGrid.ActualWidth / _evenDataTable.Columns.Count));
            _evenDataGrid.ColumnWidth = new DataGridLength(columnWidth, DataGridLengthUnitType.Pixel);

        }

        /// <summary>
        /// Writes _data into the already-sized table, taking groups in descending key order. Each
        /// group is split into slices of the table's column count, one slice per consecutive row.
        /// Errors are logged and reported to APM instead of being thrown.
        /// </summary>
        private void InjectData(SortedDictionary<int, List<Security>> data)
        {
            try
            {
                int countSlot = data.Count;
                if (countSlot <= 0)
                {
                    return;
                }
                int columnNum = _evenDataTable.Columns.Count;

                if (columnNum <= 0)
                {
                    return;
                }

                // Descending order matches CalcRowCol and DrawFirstColumField, so each group's
                // cells sit beside its label.
                var orderedData = data.OrderByDescending(item => item.Key);

                int innerDataIndex = 0;
                foreach (var dataItem in orderedData)
                {
                    List<Security> securityList = dataItem.Value;
                    int sizeOfOneEmotionSlot = securityList.Count;
                    int idx = 0;
                    // Counts the rows this group needs, e.g. 12 stocks over 5 columns take
                    // ceil(2.4) = 3 rows holding 5, 5 and 2.
                    for (int i = 0; i < Math.Ceiling((double)sizeOfOneEmotionSlot / (double)columnNum); i++)
                    {
                        // innerDataIndex runs across groups, so the next group starts on the row
                        // after this group's last.
                        DataRow newRow = _evenDataTable.Rows[innerDataIndex++];
                        int populatedValueCount = Math.Min(sizeOfOneEmotionSlot - idx, columnNum);
                        // Takes the next slice; the last slice can be shorter and leaves its
                        // trailing cells empty.
                        List<Security> targetSecurityItems = securityList.GetRange(idx, populatedValueCount);
                        idx += populatedValueCount;
                        int columndIndex = 0;
                        newRow.BeginEdit();
                        foreach (var item in targetSecurityItems)
                        {
                            DrawTag(item, newRow, columndIndex);

                            columndIndex++;
                        }
                        newRow.EndEdit();

                        if (innerDataIndex > _evenDataTable.Rows.Count)
                        {
                            return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo
                    {
                        WidgetName = "EvenPlateLadderGridWidget",
                        Business = "InjectData",
                        Message = "连板天梯注入数据表格异常"
                    }, ex);
                Logger.Info($"LimitUpAnalyse-EvenPlateLadderGridWidget-{"InjectData"}-{ex}", true);
            }
        }

        /// <summary>
        /// 列表右键菜单设置
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateContextMenu()
        {
            // The menu opens at the mouse point. Its items act on GetSelectedSecurities or on
            // Security, which the opening handler below sets from the selection.
            ContextMenu contextMenu = new ContextMenu
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint
            };

            var addToFavoriteBlock = new MenuItem();
            var removeFromFavoriteBlock = new MenuItem();
            var addToSelfBlocks = new MenuItem();
            var writeNote = new MenuItem();
            var mark = new MenuItem();
            var belongsModelMenuItem = new MenuItem();
            var stockWarn = new MenuItem();
            var multiStock = new MenuItem();

            addToFavoriteBlock.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("SecurityGrid.AddToMyFavourite"));
            removeFromFavoriteBlock.SetResourceReference(HeaderedItemsControl.HeaderProperty, "SecurityGrid.RemoveFromMyFavourite");
            addToSelfBlocks.SetResourceReference(HeaderedItemsControl.HeaderProperty, "SecurityGrid.AddToMyBlocks");
            writeNote.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("Common.Module.MyNotes"));
            mark.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("SecurityGrid.Mark"));
            stockWarn.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("Charting.StockWarning"));
            multiStock.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("SecurityGrid.MultiStockPage"));

            belongsModelMenuItem.set_header_text("Charting.OwningBlock");


            mark.Items.Add(GetMarkSubMenu());
            addToFavoriteBlock.Click += OnAddToFavoriteBlockClick;
            removeFromFavoriteBlock.Click += OnDeleteMyFavouriteClick;
            // The my-blocks submenu is filled by TableStaticFunction, with GetSelectedSecurities
            // as its source of stocks.
            Weldalio.Table.TableStaticFunction.InitStockBlockItems(addToSelfBlocks, GetSelectedSecurities);
            writeNote.Click += OnShowStickyWindow;
            belongsModelMenuItem.Click += OnHandleBelongsClick;
            //股票预警
            stockWarn.Click += OpenStockWarnWindow;
            //多股同列
            multiStock.Click += (sender, e) =>
            {
                // Uses the same 2 × 2 layout as Ctrl+4.
                GotoMultiStockPage(2, 2);
            };

            contextMenu.Items.Add(addToFavoriteBlock);
            contextMenu.Items.Add(removeFromFavoriteBlock);
            contextMenu.Items.Add(addToSelfBlocks);
            contextMenu.Items.Add(writeNote);
            contextMenu.Items.Add(mark);
            contextMenu.Items.Add(belongsModelMenuItem);

            contextMenu.Items.Add(stockWarn);
            contextMenu.Items.Add(multiStock);

            // Hooked on the widget, where the DataGrid's ContextMenuOpening bubbles up. It sends
            // two tracking actions and links the first selected stock. Setting Handled cancels the
            // menu when no stock cell is selected.
            ContextMenuOpening += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(25296, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停聚焦", "连板天梯点击" });
                WeldalioBratenor.Current.SendActionNew(25298, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停聚焦", "连板天梯设置" });
                List<Security> list = GetSelectedSecurities();
                if (list != null && list.Count > 0)
                {
                    Security = list.First();
                }
                else
                {
                    e.Handled = true;
                }
                // Starts true and turns false at the first selected stock not in
                // NewProtocol.SelfStock. With an empty selection neither branch below runs, and
                // item visibility is left as it was.
                bool bIsSelfStock = true;
                foreach (var item in list)
                {
                    if (NewProtocol.SelfStock.Contains(item) == false)
                    {
                        bIsSelfStock = false;
                        break;
                    }
                }
                // If every selected stock is a favourite, only remove is offered; if any is not,
                // only add is offered.
                if (list.Count > 0 && bIsSelfStock)  // 选中股票全部是自选
                {
                    addToFavoriteBlock.Visibility = Visibility.Collapsed;
                    removeFromFavoriteBlock.Visibility = Visibility.Visible;
                }
                else if (list.Count > 0 && (!bIsSelfStock))  // 选中股票有非自选
                {
                    addToFavoriteBlock.Visibility = Visibility.Visible;
                    removeFromFavoriteBlock.Visibility = Visibility.Collapsed;
                }
            };

            return contextMenu;
        }

        /// <summary>
        /// 获取‘标记’二级菜单
        /// </summary>
        /// <returns></returns>
        public MenuItem GetMarkSubMenu()
        {
            MenuItem dropDownMenuItem = new MenuItem();
            dropDownMenuItem.BorderThickness = new Thickness(0);
            dropDownMenuItem.Padding = new Thickness(0);
            List<Border> borderArray = new();

            // Kept in _checkItem. Its GetSecuritiesHandler reads the grid selection when it is
            // invoked, not when the menu is built.
            _checkItem = new CheckSettingControl(CheckSettingFuncType.SecurityPage)
            {
                HorizontalAlignment = HorizontalAlignment.Right
            };
            _checkItem.GetSecuritiesHandler = GetSelectedSecurities;
            _checkItem.OnClickStickyNoteItem = WeldalioMarkHelper.HandleClickStickyNoteItem;

            dropDownMenuItem.SetValue(Weldalio.UI.Attach.WeldalioInfoElement.VisibilityProperty, Visibility.Collapsed);

            dropDownMenuItem.Header = _checkItem;
            //每次二级菜单显示时，会触发Loaded事件，为两个按钮添加指向PopWindow的监听器
            //这样，当用户点击Mark或StickyNote时，对应的PopWindow就能打开。
            dropDownMenuItem.Loaded += Weldalio.DataVisualization.Component.MarkMenuItem.Sub_item_Loaded;
            return dropDownMenuItem;
        }

        /// <summary>
        /// Builds the CellData for one security at column headIndex of row. The text comes from
        /// FieldTextConverter using the name Request recorded, the colour from
        /// security_color_converter. An extra CellData carries the numeric mark, and any sticky
        /// note is attached.
        /// </summary>
        public void DrawTag(Security security, DataRow row, int headIndex)
        {
            row.BeginEdit();
            // An empty colour key falls back to the favourite or ordinary name colour, depending
            // on NewProtocol.SelfStock.
            var securityNameColor = security_color_converter.GetSecurityColorKey(security);
            if (string.IsNullOrEmpty(securityNameColor))
            {
                securityNameColor = NewProtocol.SelfStock.Contains(security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
            }
            // Indexer lookup, so the security must already be in evenSecurityToName from Request.
            Dictionary<Field, object> extraData = new() { { Weldalio.Core.QuoteFields.security_name, evenSecurityToName[security] } };
            CellData data = new(
                FieldTextConverter.Convert(
                    security,
                    Weldalio.Core.QuoteFields.security_name,
                    extraData,
                    default(FieldValueFormat)),
                securityNameColor)
            { security = security, field = Weldalio.Core.QuoteFields.security_name };

            //获取此证券的Mark信息
            var markInfo = WidgetPluginService.MarkManager?.GetNumberMarkInfo(security);
            // The mark is shown as its Value plus one, e.g. 0 is shown as "1"; no mark gives an
            // empty string. Its colour comes from GetSecurityCheckColorKey.
            CellData extra = new(
                markInfo != null
                    ? (markInfo.Value + 1).ToString()
                    : string.Empty,
            security_color_converter.GetSecurityCheckColorKey(security))
            { security = security };
            data.extra = extra;

            //查找此证券的StickyNote信息，为了使在StickyNoteArea区域中可以显示StickyNote的快捷菜单
            var stickyNoteInfo = WidgetPluginService.StickyNoteManager?.GetStickyNote(security);
            if (stickyNoteInfo != null)
            {
                data.Lbl_StickyNote = stickyNoteInfo;
            }

            // Replaces whatever the cell held before.
            row[headIndex] = data;
            row.EndEdit();
        }

        /// <summary>
        /// 股票预警
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void OpenStockWarnWindow(object obj, RoutedEventArgs e)
        {
            var widget = (obj as FrameworkElement).GetNearestLogicalParentWithType<System.Windows.Controls.ContextMenu>();

            WeldalioBratenor.Current.SendActionInPage(24980, BratenorInputDevice.Mouse, BratenorUserInput.ClickClose, BratenorBurying.Total, new string[] { "股票预警", "右键" });
            var stockWarnWindow = new StockWarnWindow();
            // Opens on the first tab for the linked Security, which the menu's opening handler set
            // from the first selected cell.
            stockWarnWindow.Security = Security;
            stockWarnWindow.SelectedIndex = 0;
            WarnController.Instance.ChangeTab(0);
            stockWarnWindow.Show();
        }

        /// <summary>
        /// Shows the owning-block window and fills it at once in exposed mode for the last selected
        /// stock. Loaded is then re-hooked; removing before adding keeps a single handler however
        /// often the item is used.
        /// </summary>
        public async void OnHandleBelongsClick(object obj, EventArgs e)
        {
            ContextMenu widget = (obj as FrameworkElement).GetNearestLogicalParentWithType<System.Windows.Controls.ContextMenu>(); ;
            DependencyObject dependencyObject = widget.PlacementTarget;

            var window = BelongsWindow.Current.getWindow();
            window.Visibility = System.Windows.Visibility.Visible;
            await set_belongs_header(true);
            window.Loaded -= set_belongs_header;
            window.Loaded += set_belongs_header;
            WeldalioBratenor.Current.SendActionInPage(24986, BratenorInputDevice.Mouse, BratenorUserInput.ClickClose, BratenorBurying.Total, new string[] { "所属板块", "右键" });
        }

        /// <summary>
        /// 设置所属板块标题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void set_belongs_header(object sender, RoutedEventArgs e)
        {
            // Acts only with a selection. It uses the last selected stock and the name Request
            // recorded for it, and skips the update when that name is empty.
            if (_evenDataGrid.SelectedCells.Count >= 1)
            {
                var security = GetSelectedSecurities().LastOrDefault();
                if (security != null && !Security.IsNullOrBad(security))
                {
                    string securityName = evenSecurityToName[security];
                    if (!string.IsNullOrEmpty(securityName))
                    {
                        await BelongsWindow.Current.setContent(new BelongsConfiguare()
                        {
                            securityName = securityName,
                            security = security,
                        });
                    }
                }
            }
        }
        // 设置所属板块标题
        private async Task set_belongs_header(bool isexpose)
        {
            // Immediate-fill variant: sends an empty name, with IsExposed taken from the argument.
            if (_evenDataGrid.SelectedCells.Count >= 1)
            {
                var o = GetSelectedSecurities().LastOrDefault();
                if (o != null && !Security.IsNullOrBad(o))
                {
                    await BelongsWindow.Current.setContent(new BelongsConfiguare()
                    {
                        IsExposed = isexpose,
                        securityName = "",
                        security = o,
                    });
                }
            }
        }

        /// <summary>
        /// 键盘事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private async Task OnDataGridPreviewKeyDown(KeyEventArgs e)
        {
            // Ctrl+4, Ctrl+9 and Ctrl+6 (main row or numeric keypad) open the multi-stock page at
            // 2 × 2, 3 × 3 and 4 × 4, each with its own tracking action.
            if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.D4, ModifierKeys.Control) || Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad4, ModifierKeys.Control))
            {
                GotoMultiStockPage(2, 2);
                WeldalioBratenor.Current.SendActionInPage(24975, BratenorInputDevice.Keyboard, BratenorUserInput.KeyDown, BratenorBurying.Total, new string[] { "4图", "多股同列" });
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.D9, ModifierKeys.Control) || Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad9, ModifierKeys.Control))
            {
                GotoMultiStockPage(3, 3);
                WeldalioBratenor.Current.SendActionInPage(24958, BratenorInputDevice.Keyboard, BratenorUserInput.KeyDown, BratenorBurying.Total, new string[] { "9图", "多股同列" });
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.D6, ModifierKeys.Control) || Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad6, ModifierKeys.Control))
            {
                GotoMultiStockPage(4, 4);
                WeldalioBratenor.Current.SendActionInPage(24877, BratenorInputDevice.Keyboard, BratenorUserInput.KeyDown, BratenorBurying.Total, new string[] { "16图", "多股同列" });
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.R, ModifierKeys.Control))
            {
                // Ctrl+R shows the owning-block window and, when a cell is selected and Security
                // is valid, fills it for the linked Security; this key is not marked handled.
                BelongsWindow.Current.getWindow().Visibility = Visibility.Visible;
                if (_evenDataGrid.SelectedCells.Count > 0 && Security != null && !Security.IsNullOrBad(Security))
                {
                    await BelongsWindow.Current.setContent(new BelongsConfiguare()
                    {
                        IsExposed = true,
                        securityName = "",
                        security = Security,
                    });
                }
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.Q, ModifierKeys.Alt))
            {
                // Alt+Q opens the note window for the linked Security.
                OnShowStickyWindow();
            }
            else if (Weldalio.Sdk.KeyExtension.IsOneOf(e.Key, Key.Enter, Key.F5))
            {
                var selectedList = GetSelectedSecurities();
                // An empty selection gives null, which IsNullOrBad rejects, so Enter or F5 with
                // no stock cell selected does nothing.
                var security = selectedList?.FirstOrDefault();
                if (!Security.IsNullOrBad(security))
                {
                    // The quotation page opens on Security, not on the first selected stock
                    // checked above.
                    GoToQuotationPage();
                }
                e.Handled = true;
            }
            else if (e.SystemKey == Key.F10)
            {
                // F10 is a system key, so it arrives in SystemKey rather than Key. It is marked
                // handled before the jump to the stock information page.
                e.Handled = true;
                Dispatcher.Invoke(() =>
                {
                    GoToStockInformationPage();
                });
            }

            else if (Weldalio.Sdk.KeyExtension.IsOneOf(e.Key, Key.Insert, Key.Delete))//Add Security to favourite stock
            {
                // Insert and Delete toggle favourites for the selection through
                // SecurityGridWidget, then recolour the selected names. SetDefaultSecurity acts
                // only if a default selection is still pending.
                SecurityGridWidget.InsetOrDeleteKeyDown(Blocks.even_plate_ladder, GetSelectedSecurities(), e);
                SetFavoriteStockBrush();
                SetDefaultSecurity();
            }
        }

        /// <summary>
        /// Needs at least one stock in the ladder. It opens the quotation page for Security, then
        /// sends the stock-information command to the main window.
        /// </summary>
        private void GoToStockInformationPage()
        {
            if (evenSecurityList.Count <= 0)
            {
                return;
            }
            GoToQuotationPage();

            ConsoleCommands.keyboard_elf_result_cast.command.Execute(new Sdk.KeyboardElfResultCastArgs
            {
                from_type = where_from_type.where_from_type_stock_information
            }, Application.Current.MainWindow);
        }

        /// <summary>
        /// 多股同列
        /// </summary>
        /// <param name="rowNum"></param>
        /// <param name="colNum"></param>
        private void GotoMultiStockPage(int rowNum, int colNum)
        {
            // Navigates to the multi-stock page unless a compare widget named "window" already
            // exists, then sends it the stock list and the grid size.
            if (CompareManager.Instance.CurStockCompareWidget == null)
            {
                ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
            }
            if (CompareManager.Instance.CurStockCompareWidget.Name != "window")
            {
                ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
            }

            WeldalioWindow window = WeldalioWindow.GetParentWindow(this);

            // With more than one stock selected, only the selection is sent; with one or none, the
            // whole ladder list goes. E.g. 3 selected cells send those 3, while 1 sends all of
            // evenSecurityList.
            List<Security> current = GetSelectedSecurities();
            if (window != null)
            {
                window.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.LastSecurities, new LastSecuritiesArgs
                {
                    block_id = Blocks.even_plate_ladder,
                    lastSecurities = current.Count > 1 ? current : evenSecurityList,
                    CurrentSecurity = Security
                });

                window.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.CountChange, new MutiStockCountChangeArgs
                {
                    col = colNum,
                    row = rowNum
                });
            }
        }


        private void OnShowStickyWindow(object sender, RoutedEventArgs e)
        {
            OnShowStickyWindow();
        }

        /// <summary>
        /// Uses the linked Security rather than the current selection.
        /// </summary>
        private void OnShowStickyWindow()
        {
            WeldalioMarkHelper.ShowStickyWindow(Security, "Common.Module.MyNotes", Application.Current.MainWindow);
        }

        /// <summary>
        /// 删出自选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeleteMyFavouriteClick(object sender, RoutedEventArgs e)
        {
            // Removes every selected stock from NewProtocol.SelfStock and recolours them; an empty
            // selection does nothing.
            List<Security> selectedSecurities = GetSelectedSecurities();
            if (selectedSecurities.Count > 0)
            {
                NewProtocol.SelfStock.RemoveRange(selectedSecurities);
                SetFavoriteStockBrush();
            }
        }

        /// <summary>
        /// 加自选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddToFavoriteBlockClick(object sender, RoutedEventArgs e)
        {
            // Adds the selection through SecurityGridWidget, which may set Tip, then recolours it.
            SecurityGridWidget.AddStockToFavourite(this, GetSelectedSecurities(), ref Tip);
            SetFavoriteStockBrush();
        }

        /// <summary>
        /// 设置自选
        /// </summary>
        private void SetFavoriteStockBrush()
        {
            // Only selected cells are recoloured; the others keep their old colour until the next
            // InjectData.
            var selectedSecList = GetSelectedSecurities();
            foreach (DataRow drow in _evenDataTable.Rows)
            {
                if (drow is DataRow row)
                {
                    row.BeginEdit();
                    foreach (DataColumn dcol in _evenDataTable.Columns)
                    {
                        if (dcol is DataColumn col)
                        {
                            if (row[col] is CellData data)
                            {
                                if (data.security != null && !Security.IsNullOrBad(data.security))
                                {
                                    Security security = data.security;
                                    if (selectedSecList.Contains(security))
                                    {
                                        Dictionary<Field, object> extraData = new() { { Weldalio.Core.QuoteFields.security_name, data.value } };
                                        // Rebuilds the cell rather than editing it, with text and
                                        // colour converted again by FieldTextConverter and
                                        // FieldColorKeyCoverter. Field, mark extra and sticky note
                                        // are carried over.
                                        row[col] = new CellData(FieldTextConverter.Convert(security,
                                                                                           Weldalio.Core.QuoteFields.security_name,
                                                                                           evenSecurityToName[security],
                                                                                           default(FieldValueFormat),
                                                                                           extraData),
                                                                FieldColorKeyCoverter.Convert(security,
                                                                                              Weldalio.Core.QuoteFields.security_name,
                                                                                              extraData,
                                                                                              FieldValueColor.Value,
                                                                                              FieldColorKeyCoverter.ConvertStatus.Font))
                                        { security = security, field = data.field, extra = data.extra, Lbl_StickyNote = data.Lbl_StickyNote };
                                    }
                                }
                            }
                        }
                    }
                    row.EndEdit();
                }
            }
        }

        /// <summary>
        /// Returns the stocks under the selected cells in SelectedCells order, skipping empty cells
        /// and bad securities; an empty selection gives an empty list, not null.
        /// </summary>
        private List<Security> GetSelectedSecurities()
        {
            List<Security> listItems = new();
            foreach (DataGridCellInfo item in _evenDataGrid.SelectedCells)
            {
                if (item.Item is System.Data.DataRowView rowview)
                {
                    // Indexes the row view by the column's DisplayIndex, treating the on-screen
                    // position as the table column index.
                    if (rowview[item.Column.DisplayIndex] is CellData data)
                    {
                        if (data.security != null && !Security.IsNullOrBad(data.security))
                        {
                            listItems.Add(data.security);
                        }
                    }
                }
            }
            return listItems;
        }
        /// <summary>
        /// The first click already set Security through OnCellMouseDown, so the quotation page
        /// opens on the clicked stock. The event is handled only when a stock cell is selected.
        /// </summary>
        private void OnCellMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25297, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停聚焦", "连板天梯跳转" });
            var items = GetSelectedSecurities();
            if (items != null && items.Count > 0)
            {
                var security = items.First();
                if (!(Security.IsNullOrBad(security)))
                {
                    GoToQuotationPage();
                }
                e.Handled = true;
            }
        }

        private void GoToQuotationPage()
        {
            // Passes the whole ladder list with Security's position in it; IndexOf gives -1 when
            // Security is not in the list.
            var args = new KeyboardElfResultCastArgs
            {
                block = Blocks.even_plate_ladder,
                securities = evenSecurityList,
                link_security = Security,
                new_security = Security,
                from_type = where_from_type.where_from_type_even_plate_ladder_grid,
                total_count = evenSecurityList.Count,
                index = evenSecurityList.IndexOf(Security),
                source = this,
                sort_id = QuoteFields.zero
            };
            //转跳到详情页并且更新详情页的数据
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);

            // Runs after navigating to the quotation page, targeting ParentWindow.
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, ParentWindow);
        }

        private void OnCellMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the first click of a sequence links a stock; the second click of a double click
            // is left to OnCellMouseDoubleClick.
            if (e.ClickCount == 1)
            {
                WeldalioBratenor.Current.SendActionNew(25296, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停聚焦", "连板天梯点击" });
                Point position = e.GetPosition(_evenDataGrid);
                SetDataGridSecurityByPoint(position);
            }
        }


        /// <summary>
        /// Hit-tests the point, walks up to the enclosing DataGridCell and links the security in
        /// that cell's CellData.
        /// </summary>
        private void SetDataGridSecurityByPoint(Point point)
        {
            var hitTest = _evenDataGrid.InputHitTest(point);
            if (hitTest != null)
            {
                var cell = (hitTest as DependencyObject).get_nearest_parent_with_type<DataGridCell>();

                if (cell != null)
                {
                    if ((cell).DataContext is System.Data.DataRowView rowview)
                    {
                        double mouseX = point.X;
                        var column = cell.Column;
                        if (column != null)
                        {
                            if (rowview[column.DisplayIndex] is CellData data)
                            {
                                // An empty cell yields BadSecurity, which the setter ignores, so
                                // clicking blank space keeps the previous link.
                                Security = data.security != null && !Security.IsNullOrBad(data.security) ? data.security : Security.BadSecurity;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        /// <returns></returns>
        private async Task<SortedDictionary<int, List<Security>>> Request()
        {
            // An empty result is returned when no market is selected, the date is out of range,
            // the reply is empty, the status is not 0, or parsing fails.
            var output = new SortedDictionary<int, List<Security>>();
            string requestUrl = string.Empty;
            if (!string.IsNullOrEmpty(SelectedMarket))
            {
                // Only dates within the last two years of server time and not in the future are
                // requested; outside that range, evenSecurityList is left untouched.
                if (this.SelectedDate > DataCenter.Current.ServerTimeV2.AddYears(-2) && this.SelectedDate <= DataCenter.Current.ServerTimeV2)
                {
                    // Builds the query for the chosen market and the date formatted as yyyyMMdd,
                    // ordered by continue_num.
                    requestUrl = _requestPrefix + "strategy=connect_limit_pool&filter=" + SelectedMarket
                        + "&date=" + this.SelectedDate.ToString("yyyyMMdd") + "&field=continue_num,199121&orderField=continue_num&orderType=1";

                    // Sent with the official-site cookies and a fixed Referer header.
                    var reqSerialString = await Weldalio.Sdk.WeldalioContextHelper.DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(requestUrl, _cookieManager.OfficialSiteCookies, new Dictionary<string, string>
                {
                    { "Referer", "PC_Weldalio_FocusLimitUp_EvenPlateLadderGridWidget" }
                });

                    // Cleared as soon as the reply arrives and before it is checked, so an empty
                    // or failed reply leaves no stocks for navigation.
                    evenSecurityList.Clear();
                    if (string.IsNullOrEmpty(reqSerialString))
                    {
                        return output;
                    }
                    try
                    {
                        using var backRes = JsonDocument.Parse(reqSerialString);
                        if (backRes.RootElement.TryGetProperty("status_code", out var status_code))
                        {
                            // status_code is compared as text, so a JSON number 0 and a string "0"
                            // both match. Any other status except 401 is dropped silently.
                            if (status_code.ToString() == "0")
                            {
                                if (backRes.RootElement.TryGetProperty("data", out var root))
                                {
                                    // A page total above Limit raises the static Limit; it is
                                    // never lowered here.
                                    if (root.TryGetProperty("page", out var page) &&
                                        page.TryGetProperty("total", out var total) &&
                                        int.TryParse(total.ToString(), out var total1) && total1 > Limit)
                                    {
                                        Limit = total1;
                                    }

                                    // Re-serialises the inner data array and reads it back as a
                                    // list of JsonElement; a missing property throws and is caught
                                    // below.
                                    List<JsonElement> retRes = JsonSerializer.Deserialize<List<JsonElement>>(root.GetProperty("data").ToString());
                                    lock (evenSecurityList)//对evenSecurityList 局部加锁
                                    {
                                        foreach (var row in retRes)
                                        {
                                            // A row counts only if continue_num is present and not
                                            // null, market_id is a number, and code and name are
                                            // strings; any other row is skipped.
                                            if (row.TryGetProperty("continue_num", out var streak_value) && streak_value.ValueKind != JsonValueKind.Null)
                                            {
                                                string MarketID = string.Empty;
                                                string Stockp = string.Empty;
                                                string Realistic_name;
                                                if (row.TryGetProperty("market_id", out var Mid) && Mid.ValueKind == JsonValueKind.Number)
                                                {
                                                    MarketID = Core.Market.Parse(Mid.ToString()).ToString();
                                                    if (row.TryGetProperty("code", out var Stocki) && Stocki.ValueKind == JsonValueKind.String)
                                                    {
                                                        Stockp = Stocki.ToString();
                                                        if (row.TryGetProperty("name", out var name) && name.ValueKind == JsonValueKind.String)
                                                        {
                                                            Realistic_name = name.ToString();
                                                            Security security = new Security(MarketID, Stockp);
                                                            // The continue_num text must be an integer and
                                                            // becomes the group key, e.g. a row with 3 goes into
                                                            // output[3].
                                                            int continue_num = int.Parse(streak_value.ToString());
                                                            if (!output.ContainsKey(continue_num))
                                                            {
                                                                output[continue_num] = new List<Security>();
                                                            }
                                                            output[continue_num].Add(security);
                                                            // A later row overwrites an earlier name for an
                                                            // equal security.
                                                            evenSecurityToName[security] = Realistic_name;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Flattens the groups highest key first, matching the
                                        // grid's row order.
                                        foreach (var keyValue in output.OrderByDescending(item => item.Key))
                                        {
                                            evenSecurityList.AddRange(keyValue.Value);
                                        }
                                        // Returning here releases the lock and hands back the
                                        // filled groups.
                                        return output;
                                    }
                                }
                            }
                            else if (status_code.ToString() == 401.ToString())
                            {
                                // On 401, _afterUpdateCookieAction is queued with the cookie
                                // manager so the grid refreshes once cookies are renewed; this
                                // call still returns an empty result.
                                _cookieManager.RegisterCookieUpdateExecution(_afterUpdateCookieAction);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo
                        {
                            WidgetName = "EvenPlateLadderGridWidget",
                            Business = "Request",
                            Message = "连板天梯请求异常"
                        }, ex);
                        Logger.Info($"LimitUpAnalyse-EvenPlateLadderGridWidget-{"Request"}-{ex}", true);
                    }

                }
            }


            return output;
        }

        /// <summary>
        /// 刷新表格
        /// </summary>
        /// <returns></returns>
        public override async Task RefreshGrid(bool needSetDefaultSelectItem, bool needReRequest = true)
        {
            // Fetches if asked, then derives the layout from _data and the widget width. On the UI
            // thread it either only resets the column width or rebuilds rows and table, then fills
            // the cells and rebinds. Exceptions are logged and reported.
            try
            {
                // Read later by OnAutoGeneratedColumns and SetDefaultSecurity.
                NeedSetDefaultSecurity = needSetDefaultSelectItem;

                int dataColNum = 0; //列数
                int dataRowNum = 0; //行数
                if (needReRequest)
                {
                    // Replaces the cached groups; layout-only refreshes reuse _data as last
                    // fetched.
                    this._data = await Request();
                }

                // Takes the counts per group in ascending key order, the order SortedDictionary
                // enumerates them.
                var rowRecords = this._data.Select(item => item.Value.Count).ToList();
                var firstColRate = CalcRowCol(rowRecords, ActualWidth, out dataColNum); // totalWidths 表格控件宽度

                Dispatcher.Invoke(() =>
                {
                    // A layout-only refresh whose column count is unchanged only resets the column
                    // width; the row layout and table shape are kept.
                    if (!needReRequest && dataColNum == this._evenDataGrid.Columns.Count)
                    {
                        double columnWidth = Math.Max(_cellWidth, this._evenDataGrid.ActualWidth / this._evenDataTable.Columns.Count);
                        this._evenDataGrid.ColumnWidth = new DataGridLength(columnWidth, DataGridLengthUnitType.Pixel);
                    }
                    else //重新刷新表格布局，连板个数，列数
                    {
                        // MainGridSplitRow must run first, since it yields dataRowNum, the padded
                        // row count DataTableAdapt needs.
                        this.MainGridSplitRow(firstColRate, this._data, out dataRowNum);
                        this.DataTableAdapt(dataColNum, dataRowNum);
                    }
                    //更新Datagrid数据，这个数据也包含每个格子的布局
                    this.InjectData(this._data);

                    //表格刷新之前会触发表格动画，原生的跟手刷实现方法会闪一下，采用将ItemsSource设置为空再挂载的方式刷新
                    this._evenDataGrid.ItemsSource = null;
                    this._evenDataGrid.ItemsSource = this._evenDataTable.DefaultView;
                });
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo
                    {
                        WidgetName = "EvenPlateLadderGridWidget",
                        Business = "RefreshGrid",
                        Message = "连板天梯表格刷新异常"
                    }, ex);
                Logger.Info($"LimitUpAnalyse-EvenPlateLadderGridWidget-{"RefreshGrid"}-{ex}", true);
            }
        }

        /// <summary>
        /// Sets up the outer Grid: column 0 is the 100 px label column and column 1 takes the rest.
        /// Row 0 is the header, and the star row is replaced by MainGridSplitRow on every layout.
        /// The header cells and the DataGrid are placed with AddChild.
        /// </summary>
        private void InitDrawGroundGrid()
        {
            //表格列
            _gridMain.AddColumns(new GridLength(_cellWidth, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Star));

            //表格行，行高随数据动态修改
            _gridMain.AddRows(new GridLength(_cellHeight, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Star));


            //表格表头
            TextBlock headEvenBoardHeightbox = new TextBlock()
            {
                Height = _headerHeight,
                VerticalAlignment = VerticalAlignment.Center,
            };
            headEvenBoardHeightbox.SetForegroundKey(BrushKeys.C2);
            headEvenBoardHeightbox.SetFontSizeKey(Weldalio.UI.FontKeys.Smaller);

            TextBlock headIndividualStockNamebox = new()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Height = _headerHeight,
            };
            headIndividualStockNamebox.SetForegroundKey(BrushKeys.C2);
            headIndividualStockNamebox.SetFontSizeKey(Weldalio.UI.FontKeys.Smaller);

            //表头显示文字
            headEvenBoardHeightbox.SetTextKey("LimitUpAnalyse.EvenBoardHeight");
            headIndividualStockNamebox.SetTextKey("LimitUpAnalyse.IndividualStockName");

            // Both header cells use background F2; the label header also draws a right border,
            // continuing the label column's divider.
            var titleIndividualStockNamebox = CreateTextField(BrushKeys.F2, headIndividualStockNamebox, new Thickness(0, 0, 0, 1), new Thickness(0, 5, 0, 0));

            var titleEvenBoardHeightbox = CreateTextField(BrushKeys.F2, headEvenBoardHeightbox, new Thickness(0, 0, 1, 1), new Thickness(8, 5, 0, 0));

            _gridMain.AddChild(titleEvenBoardHeightbox, 0, 0);
            _gridMain.AddChild(titleIndividualStockNamebox, 1, 0);
            _gridMain.AddChild(_evenDataGrid, 1, 1);
        }

        /// <summary>
        /// 拆分主表格第一行的控件
        /// </summary>
        /// <param name="firstColRate"></param>
        /// <param name="evenSecurites"></param>
        /// <returns></returns>
        private void MainGridSplitRow(List<int> firstColRate, SortedDictionary<int, List<Security>> evenSecurites, out int dataRowNum)
        {
            List<GridLength> gridLengths = new List<GridLength>();
            int splitRowSpan = 0; // 新增的行数
            dataRowNum = 0;
            double totalHeights = 0;


            for (int i = 0; i < firstColRate.Count; i++)
            {
                // Gives each group one outer row as tall as its wrapped rows, e.g. rate 3 gives 78
                // px, so the label spans the group's DataGrid rows.
                GridLength singleTextHeight = new GridLength(firstColRate[i] * _cellHeight, GridUnitType.Pixel);
                totalHeights += firstColRate[i] * _cellHeight;
                dataRowNum = dataRowNum + firstColRate[i];
                gridLengths.Add(singleTextHeight);
            }

            //数据<4至少能展示4行数据
            if (totalHeights < _evenDataGrid.MinHeight)
            {
                // Pads with 26 px rows up to the 104 px minimum. E.g. a single one-row group (26
                // px) gets three padding rows, giving dataRowNum 4.
                for (double currentMaxHeigh = totalHeights; currentMaxHeigh < _evenDataGrid.MinHeight; currentMaxHeigh += _cellHeight)
                {
                    GridLength singleTextHeight = new GridLength(_cellHeight, GridUnitType.Pixel);
                    dataRowNum = dataRowNum + 1;
                    gridLengths.Add(singleTextHeight);
                }
            }

            // More than ten rows exceed the ten-row MaxHeight of _scrollMain, so the scroll bar is
            // shown.
            this._scrollMain.VerticalScrollBarVisibility = dataRowNum > 10 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;

            splitRowSpan = gridLengths.Count;

            //移除前面操作动态添加的行  第一行固定高度
            if (_gridMain.RowDefinitions.Count > 1)
            {
                // Keeps row 0, the header, and drops the rows of the previous layout.
                _gridMain.RowDefinitions.RemoveRange(1, _gridMain.RowDefinitions.Count - 1);
            }
            _gridMain.AddRows(gridLengths.ToArray());

            // Keys come out in ascending order; DrawFirstColumField reads them from the end.
            var evenBoardHeights = evenSecurites.Select(item => item.Key).ToList();

            //要展示的数据总行数
            Grid.SetRowSpan(_evenDataGrid, splitRowSpan);

            // Called last, once the new row definitions exist for the labels to occupy.
            this.DrawFirstColumField(evenBoardHeights);
        }

        /// <summary>
        /// 画表格的第一列
        /// </summary>
        private void DrawFirstColumField(List<int> evenBoardHeights)
        {
            // Removes the previous labels first so repeated layouts do not stack them.
            foreach (var border in evenBoardHeightsList)
            {
                this._gridMain.Children.Remove(border);
            }
            evenBoardHeightsList.Clear();
            for (int i = 0; i < evenBoardHeights.Count; i++)
            {
                TextBlock tb = new TextBlock();
                // i counts from the top, so row 1 gets the highest key. The formatted key text
                // goes through the current language lookup.
                tb.Text = Theme.Languages.GetCurrentLanguageText(string.Format("{0}连板", evenBoardHeights[evenBoardHeights.Count - 1 - i]), false, false);
                tb.SetFontSizeKey(Weldalio.UI.FontKeys.Normal);

                var borderHeador = CreateTextField(BrushKeys.F1, tb, new Thickness(0, 0, 1, 1), new Thickness(8, 0, 0, 0));
                evenBoardHeightsList.Add(borderHeador);
                Grid.SetColumn(borderHeador, 0);
                // Uses row i + 1 because row 0 is the header.
                Grid.SetRow(borderHeador, i + 1);
                _gridMain.Children.Add(borderHeador);
            }

            // Adds plain bordered cells after the labelled rows, so padding rows keep the column's
            // border lines.
            for (int s = evenBoardHeights.Count; s < _gridMain.RowDefinitions.Count; s++)
            {
                var emptyBorderHeador = new Border()
                {
                    BorderThickness = new Thickness(0, 0, 1, 1)
                };
                emptyBorderHeador.SetBorderBrushKey(BrushKeys.L1);
                evenBoardHeightsList.Add(emptyBorderHeador);
                Grid.SetColumn(emptyBorderHeador, 0);
                Grid.SetRow(emptyBorderHeador, s + 1);
                _gridMain.Children.Add(emptyBorderHeador);
            }
        }
        /// <summary>
        /// Returns a Border with the given background and thickness and an L1 border colour. It
        /// holds the text block vertically centred, with C2 text and the given margin.
        /// </summary>
        private Border CreateTextField(string backgroudBrushKey, TextBlock textBlock, Thickness thickness, Thickness textBlockThickness)
        {
            Border border = new Border
            {
                BorderThickness = thickness,
            };

            border.SetBackgroundKey(backgroudBrushKey);

            textBlock.SetForegroundKey(BrushKeys.C2);
            textBlock.Margin = textBlockThickness;
            textBlock.VerticalAlignment = VerticalAlignment.Center;

            border.SetBorderBrushKey(BrushKeys.L1);
            border.Child = textBlock;
            return border;
        }

        /// <summary>
        /// 用于关联后的默认选中
        /// </summary>
        public override void SetDefaultSecurity()
        {
            // Needs generated columns, items, table rows and a pending request. Clearing the flag
            // first turns later calls into no-ops until a refresh asks again.
            if (_evenDataGrid.Columns.Count > 0 && _evenDataGrid.Items.Count > 0 && _evenDataTable.Columns.Count > 0 && _evenDataTable.Rows.Count > 0 && NeedSetDefaultSecurity)
            {
                NeedSetDefaultSecurity = false;
                // Cell (0,0) holds the first stock of the highest group, because InjectData fills
                // from the highest key down.
                CellData data = _evenDataTable.Rows[0][0] as CellData;
                _evenDataGrid.UnselectAllCells();
                var cell = GetCell(_evenDataGrid, 0, 0);
                if (cell != null)
                {
                    cell.IsSelected = true;
                    cell.Focus();
                    // Moves keyboard focus into the grid so its PreviewKeyDown handler receives
                    // the next keys.
                    Keyboard.Focus(cell);
                }
                if (data != null && data.security != null && !Security.IsNullOrBad(data.security))
                {
                    Security = data.security;
                    NeedReGangad = false;
                }
            }
        }

        /// <summary>
        /// Returns the row container. When virtualisation has not created it, layout is forced and
        /// the row scrolled into view before a retry, and the result may still be null.
        /// </summary>
        static DataGridRow GetRow(DataGrid dataGrid, int rowIndex)
        {
            var rowContainer = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (rowContainer == null)
            {
                // may be virtualized, bring into view and try again
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                rowContainer = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return rowContainer;
        }

        /// <summary>
        /// Finds the row, then the DataGridCellsPresenter inside it, then the cell container. A
        /// missing cell gets one ScrollIntoView and a retry; null is returned if the row or
        /// presenter is missing.
        /// </summary>
        static System.Windows.Controls.DataGridCell GetCell(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            var row = GetRow(dataGrid, rowIndex);
            if (row != null)
            {
                var presenter = GetVisualChild<DataGridCellsPresenter>(row);
                if (presenter == null) return null;
                var cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                if (cell == null)
                {
                    dataGrid.ScrollIntoView(row, dataGrid.Columns[columnIndex]);
                    cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type T in child order, or null
        /// when there is none.
        /// </summary>
        static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
    }
}
