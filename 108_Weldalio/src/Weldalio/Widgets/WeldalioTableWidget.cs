/*
 * Hosts a quote table that draws only the rows in view: TableView draws, TableData fetches and
 * pools row data, and the business object in Bussiness supplies the block, sort, header columns
 * and context menus. Keys, the mouse wheel and both scroll bars move RowBeginIndex or the column
 * offset and then call StartRequestAsync. StartRequestAsync returns early while the widget is
 * hidden or has no size; otherwise it takes a request id, recomputes the layout, and then either
 * requests data on a worker task or redraws from the pool. Redraws go through PlotTableData, which
 * drops results for stale request ids, and OnDataReturn, which restores selection and focus and
 * restarts the push and warn timers. While a key or scroll-bar button is held, blank rows are
 * drawn and the real request waits for the release. The widget also finds a searched security in
 * its block and pages to it, and casts the selected security to widgets in the same cast group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Timers;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Core;
using Weldalio.Sdk.Plugin;
using Weldalio.DataModel.Business;
using Weldalio.Core.DataModel;
using Weldalio.Table.BaseModel;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Newtonsoft.Json;
using ICustomBusinessCast = Weldalio.Sdk.Plugin.ICustomBusinessCast;

using WeldalioLayout;
using Weldalio.Sdk.Controls;
using System.Linq.Expressions;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.ApmReport;
using System.Threading.Tasks;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Besides the table itself, the class implements the host interfaces for block, board type,
    /// frozen columns, security casting, special-stock filtering and location, so other modules can
    /// drive it through them.
    /// </summary>
    public class WeldalioTableWidget : Widget, IWeldalioTableInjection, ITableInterface, INewThemeColorChangedInterface, IBlockSettable, IBoardReloadedTypeSettable, IMenuFunctionHandler, ITableFunctionInterface, IFrozenColumnCountSettable, IWeekEventLanguage, ISecuritySettable, IDisposable, IFilterSpecialStocks, IBelongsLocation, ICustomBusinessCast
    {
        /// <summary>
        /// Raised by InvokeSecuritiesChanged with the page's securities and the total row count.
        /// </summary>
        public event SecuritiesChangedDelegate SecuritiesChanged;
        /// <summary>
        /// Raised in place of casting to grouped widgets when IsCustomBusiness is true; the Loaded
        /// handler also raises it with the first selected security.
        /// </summary>
        public event Action<object, Security> CustomBusinessSecurityChanged;
        public WeldalioTableView TableView { get; set; }
        /// <summary>
        /// Chooses whether CastSecurityChange raises CustomBusinessSecurityChanged or casts to the
        /// ISecuritySettable widgets of the parent module group.
        /// </summary>
        public bool IsCustomBusiness { get; set; }

        public WeldalioTableData TableData { get; set; }

        /// <summary>
        /// Holds the security list and total row count; the location code reads its list and
        /// DoRedirectGetSecuritiesByDetails writes it.
        /// </summary>
        public TableMediator TableMediator { get; set; }
        /// <summary>
        /// 当前板块
        /// </summary>
        public Block Block
        {
            get => Bussiness.Block;
            // For any block other than my_favourite, the optional price, profit and time fields
            // are added to the business object's list of headers that cannot be clicked. The table
            // then goes back to the top and marks the selection for reset on the next data return.
            // A request is made only while the widget is visible.
            set
            {
                Bussiness.Block = value;
                if (value != Blocks.my_favourite)
                {
                    Bussiness.ListUnSupportClickHeaderFieldID.Add(QuoteFields.OptionalPrice);
                    Bussiness.ListUnSupportClickHeaderFieldID.Add(QuoteFields.OptionalProfit);
                    Bussiness.ListUnSupportClickHeaderFieldID.Add(QuoteFields.OptionalTime);
                }
                ResetTable();
                if (IsVisible)
                {
                    StartRequestAsync();
                }
            }
        }
        /// <summary>
        /// 当前业务类
        /// </summary>
        public TableBusinessBase Bussiness { get; set; }

        public HeadSchemeManager HeadSchemeManager { get; set; }

        /// <summary>
        /// Comes straight from the view, so the widget holds no selection state of its own.
        /// </summary>
        public IReadOnlySet<Security> SelectedSecurities => TableView.SelectedSecurities;

        public void SetDefaultSelectedItem()
        {
            TableView.SetDefaultSelectedItem();
        }

        /// <summary>
        /// SelectRowIndex counts rows on screen, not rows in the data. With RowBeginIndex 40, index
        /// 0 is data row 40. The follow code is reset so that it tracks the new row.
        /// </summary>
        public void SetSelectIndex(int selectIndex)
        {
            TableView.SelectRowIndex = selectIndex;
            TableView.ResetFollowCode();
        }

        public bool HeaderSupportsSetting
        {
            get => Bussiness.HeaderSupportsSetting;
            // The setter writes the same value to the view's header-edit flag and to the business
            // object, so the two stay in step.
            set =>
                TableView.EnableHeaderEdit = Bussiness.HeaderSupportsSetting = value;
        }

        /// <summary>
        /// 滚动条滚动，当前显示的第一行数据的索引
        /// </summary>
        public int RowBeginIndex { get; set; }

        /// <summary>
        /// 表格可显示的行数，正是滚动条的显示长度
        /// 设表格可显示行数为X
        /// </summary>
        private int TotalRowCount => TableView.RowCount;

        /// <summary>
        /// Counts every row in the data set, while TotalRowCount counts only the rows that fit on
        /// screen. With 500 securities and 20 screen rows, RowBeginIndex can range from 0 to 480.
        /// </summary>
        private int TotalDataRowCount => TableData.TotalDataRowCount;
        /// <summary>
        /// Set by the first RefreshTable. Until then, OnSizeChangedAsync skips the row clamp and
        /// the column-offset recalculation.
        /// </summary>
        public bool IsInitComplete = false;

        /// <summary>
        /// 表格冻结列的数量，0表示不冻结
        /// </summary>
        public int FrozenColumnCount = 0;


        //用来在列头上右键弹出菜单
        private ContextMenu _gridNormalMenu = null;

        private bool _isShowPerformancePanel = false;
        /// <summary>
        /// Both scroll bars must be assigned before CreateDeaultLayout and BindingEvent run,
        /// because those methods add them to the layout and attach handlers to them.
        /// </summary>
        public ScrollBar HScrollBar;
        public ScrollBar VScrollBar;
        /// <summary>
        /// BindingEvent routes both the view's and the data object's events to
        /// OnWeldalioTableEventChanged.
        /// </summary>
        public Action<WeldalioTableEventArgs> TableViewEventChanged;
        public Action<WeldalioTableEventArgs> TableDataEventChanged;

        public Dictionary<Field, IDDtos> DictionaryFieldToIddtos;
        /// <summary>
        /// One-shot flag read in OnDataReturn: when set, the table scrolls to the top, clears the
        /// selection and selects the first screen row, then clears the flag.
        /// </summary>
        public bool IsResetSelectOnDataReturn;
        /// <summary>
        /// One-shot flag: the next OnDataReturn moves keyboard focus to the view and clears it.
        /// </summary>
        public bool IsNeedSetFocus;
        private StackPanel PerformancePanel;
        /// <summary>
        /// Makes sure the load-timing record is created only once, on the first StartRequestAsync
        /// that passes the visibility check.
        /// </summary>
        private bool _isFirstCollection = true;

        public Security Security { get; set; }

        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        private void InitContextMenu()
        {
            // The menu is rebuilt each time it opens rather than once. The business object gets
            // the event and the current RowBeginIndex and builds a menu for the selected rows.
            this.ContextMenu = _gridNormalMenu;
            this.ContextMenuOpening += (sender, e) =>
            {
                // With no selected row, the menu is removed so that nothing appears.
                if (SelectedSecurities.Count == 0)
                {
                    _gridNormalMenu = null;
                    this.ContextMenu = null;
                    return;
                }

                var menu = Bussiness.GerContextMenu(sender, e, RowBeginIndex);
                if (menu == null)
                {
                    // A null menu from the business object cancels this opening and leaves the
                    // current ContextMenu as it is.
                    e.Handled = true;
                }
                else
                {
                    _gridNormalMenu = menu;
                    this.ContextMenu = _gridNormalMenu;
                }
            };
        }

        private void CreateDeaultLayout()
        {
            // LastChildFill makes the last child added, the grid, take the space left after the
            // scroll bars are docked right and bottom.
            DockPanel dockPanel = new DockPanel
            {
                LastChildFill = true
            };

            dockPanel.Children.Add(VScrollBar);
            dockPanel.Children.Add(HScrollBar);

            Grid grid = new Grid();

            // The canvas lies over the table (ZIndex 999) and is handed to the view as its drawing
            // surface.
            Canvas drawingCanvas = new Canvas();
            grid.Children.Add(TableView);
            grid.Children.Add(drawingCanvas);
            Canvas.SetZIndex(drawingCanvas, 999);
            TableView.DrawingCanvas = drawingCanvas;

            dockPanel.Children.Add(grid);


            DockPanel.SetDock(HScrollBar, Dock.Bottom);
            DockPanel.SetDock(VScrollBar, Dock.Right);

            // The scroll bars sit above the table so that the view never covers them.
            Panel.SetZIndex(HScrollBar, 99);
            Panel.SetZIndex(VScrollBar, 99);
            Panel.SetZIndex(TableView, 1);

            this.Child = dockPanel;

        }


        /// <summary>
        /// Ends the press-and-hold mode of the vertical bar. If placeholder rows were drawn while
        /// it was held, the real data request is sent now.
        /// </summary>
        private void VScrollBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            IsRepeatClickVScrollBar = false;
            if (IsNeedRequestAfterScroll)
            {
                IsNeedRequestAfterScroll = false;
                StartRequestAsync();
            }
        }

        /// <summary>
        /// Must run after TableView, TableData and both scroll bars exist. Of these subscriptions,
        /// only ModuleHost.SettingsApplied is removed in Dispose.
        /// </summary>
        private void BindingEvent()
        {
            base.SizeChanged += OnSizeChanged;
            this.IsVisibleChanged += OnIsVisibleChanged;
            TableViewEventChanged += OnWeldalioTableEventChanged;
            TableDataEventChanged += OnWeldalioTableEventChanged;
            TableView.SetEventHandler(TableViewEventChanged);
            TableData.SetEventHandler(TableDataEventChanged);

            HScrollBar.ValueChanged += HScrollBar_ValueChanged;
            HScrollBar.PreviewMouseRightButtonUp += HScrollBar_PreviewMouseRightButtonUp;

            VScrollBar.ValueChanged += VScrollBar_ValueChanged;
            VScrollBar.PreviewMouseUp += VScrollBar_PreviewMouseUp;
            VScrollBar.PreviewMouseRightButtonUp += VScrollBar_PreviewMouseRightButtonUp;
            this.PreviewKeyDown += OnPreviewKeyDown;
            this.PreviewKeyUp += OnPreviewKeyUp;
            this.Loaded += WeldalioTableWidget_Loaded;

            InitMouseEvent();

            ModuleHost.SettingsApplied += OnApplied;
        }

        /// <summary>
        /// Replays the current selection to the custom-business listener once the widget is loaded,
        /// visible and has a selection.
        /// </summary>
        private void WeldalioTableWidget_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible && IsLoaded && IsCustomBusiness  && SelectedSecurities.Count > 0)
            {
                CustomBusinessSecurityChanged?.Invoke(this, SelectedSecurities.First());
            }
        }

        private void InitMouseEvent()
        {
            this.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        /// <summary>
        /// Each visibility change marks focus to be taken on the next data return, and ties the
        /// self-stock subscription to visibility.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsNeedSetFocus = true;
            EnableBindSelfStockChangedHandle = (bool)e.NewValue;
        }

        /// <summary>
        /// All timers here are System.Timers timers, so their Elapsed handlers run on thread-pool
        /// threads, not the UI thread. The push and warn timers start only through
        /// SetAllTimers(true). The scheduled timer is only stopped in this file.
        /// </summary>
        private void InitTimer()
        {
            _delayRequestTimer.Elapsed += HandleDelayRequestTimerElapsed;

            // Refresh timer with an 8000 ms interval; each elapse either skips the refresh or
            // stops the timer and refreshes.
            ScheduledTimer = new Timer(8000);
            ScheduledTimer.Stop();
            ScheduledTimer.Elapsed += ScheduledTimerElapsed;

            // Push columns are redrawn every 200 ms while running.
            _timerPush.Interval = 200;
            _timerPush.Elapsed += PushTimerElapsed;
            _timerPush.Stop();

            // The warn bell column is checked every 800 ms while running.
            _timerWarn.Interval = 800;
            _timerWarn.Elapsed += WarnTimerElapsed;
            _timerWarn.Stop();
        }

        /// <summary>
        /// Debounce timer: each horizontal scroll change stops and restarts it, so the data request
        /// is sent 200 ms after the last change. The elapsed handler stops it, so it fires once per
        /// burst.
        /// </summary>
        private Timer _delayRequestTimer { get; } = new Timer(200);
        private Timer _timerPush = new Timer();
        private Timer _timerWarn = new Timer();

        /// <summary>
        /// 定时向服务器请求数据
        /// </summary>
        public Timer ScheduledTimer;

        private KeyBoardManager KeysFactory;
        /// <summary>
        /// Set when blank placeholder rows were drawn during a held key or a held scroll-bar press.
        /// Key-up or mouse-up then sends the real request.
        /// </summary>
        private bool IsNeedRequestAfterScroll;
        /// <summary>
        /// Set while code changes the scroll bars itself, so the ValueChanged handlers do not start
        /// a second request. The vertical handler ignores it while a resize is in progress.
        /// </summary>
        private bool IsMouseWheeling;
        /// <summary>
        /// Set during OnSizeChangedAsync so that vertical scroll-bar changes still take effect
        /// during a resize.
        /// </summary>
        private bool IsSizeChanging;
        /// <summary>
        /// After the first value change of a vertical-bar press, later changes made while the
        /// button is held draw placeholders instead of requesting.
        /// </summary>
        private bool IsRepeatClickVScrollBar;
        /// <summary>
        /// Keeps HScrollBar_ValueChanged from overwriting the exact offset ScrollTable already set
        /// with the bar's value cut to an int.
        /// </summary>
        private bool IsSettingColumnBeginWidth;

        /// <summary>
        /// Scroll step for the mouse wheel: 3 rows by default, or a screen of rows otherwise;
        /// OnApplied updates it from the settings.
        /// </summary>
        private ListScrollType _listScrollType = ListScrollType.Lines3;
        /// <summary>
        /// Maps each event message type to the strategy that handles it in
        /// OnWeldalioTableEventChanged.
        /// </summary>
        private IReadOnlyDictionary<WeldalioTableEventMessageType, IWeldalioTableEventStrategy> _dictionaryStrategies;


        private void ScheduledTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // When sorting by code, the zero field or name, the refresh is skipped unless the
            // board is the every-stock deal-detail board. The timer keeps running, so the check
            // repeats every 8 s.
            var sortField = Bussiness.SortField;
            if (sortField.Equals(QuoteFields.full_code) || sortField.Equals(QuoteFields.zero) || sortField.Equals(QuoteFields.security_name))
            {
                if (Bussiness.GridIdentity.BoardType != GridBoardTypes.AllStockPageEveryStockDealDetailBoardType)
                {
                    return;
                }
            }

            // Stops the timer, then requests securities and data without clearing the data pool.
            ScheduledTimer.Stop();
            StartRequestAsync(true, true, false);
        }

        private void PushTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Called on a timer thread; only the view's push-column drawing runs here.
            TableView.DrawPushColumnDataByField();
        }


        private void WarnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The flag is cleared before drawing, so a bell change that arrives during the draw is
            // caught on a later tick.
            if (TableData.NeedUpdateBell)
            {
                TableData.NeedUpdateBell = false;
                TableView.DrawWarnColumnDataByField();
            }
        }

        /// <summary>
        /// 定时器处理
        /// </summary>
        public void HandleDelayRequestTimerElapsed(object sender, EventArgs e)
        {
            _delayRequestTimer.Stop();
            Dispatcher.Invoke(() => StartRequestAsync(requestSecurities: false, clearDataPool: false, reLayout: true, drawFrozenColumn: false));
        }


        /// <summary>
        /// Starting affects only the push and warn timers. Stopping also stops the scheduled timer;
        /// the delay timer is left alone.
        /// </summary>
        private void SetAllTimers(bool isStart)
        {
            if (isStart)
            {
                _timerPush.Start();
                _timerWarn.Start();
            }
            else
            {
                ScheduledTimer.Stop();
                _timerPush.Stop();
                _timerWarn.Stop();
            }
        }

        /// <summary>
        /// After a held key is released, the selection is cleared and the deferred request is sent.
        /// </summary>
        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (IsNeedRequestAfterScroll)
            {
                IsNeedRequestAfterScroll = false;
                TableView.SelectedSecurities.Clear();
                StartRequestAsync();
            }
        }

        /// <summary>
        /// 处理键盘上下按键时
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public async void OnPreviewKeyDown(object obj, KeyEventArgs e)
        {
            IsMouseWheeling = true;
            // The screen row count is read from the vertical bar's viewport and cut to a short.
            short visibleRowCount = (short)VScrollBar.ViewportSize;
            int totalCount = TotalDataRowCount;

            // 点击Page Up键，向上翻页
            if (e.Key == Key.PageUp)
            {
                // At the top, the loop-page setting wraps to the end. For 100 rows and 20 on
                // screen, passing 99 is clamped by SetVScrollbarValue to 80.
                if (RowBeginIndex <= 0)
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage && totalCount > visibleRowCount)
                    {
                        SetVScrollbarValue(totalCount - 1);
                    }
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }
                }
                else
                {
                    // Clears the row selection while paging. From RowBeginIndex 15 with 20 rows on
                    // screen, the page starts at Max(0, -5) = 0.
                    TableView.SelectRowIndex = -1;
                    SetVScrollbarValue(Math.Max(0, RowBeginIndex - visibleRowCount));
                    e.Handled = true;
                }

                e.Handled = true;

                // For an auto-repeated key, placeholders are drawn and the request waits for
                // key-up, unless the page is already at the top.
                if (e.IsRepeat && RowBeginIndex > 0) //对长按重复键进行额外处理
                    HandleRepeatScroll();
                else
                    StartRequestAsync();
            }
            // 点击Page Down键，向下翻页
            else if (e.Key == Key.PageDown)
            {
                // 如果已经到最底部则不再滚动

                if (RowBeginIndex + visibleRowCount > totalCount - 1)
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage && totalCount > visibleRowCount)
                    {
                        // Wraps to the top when the last row is already on screen. With 100 rows
                        // and 20 on screen, RowBeginIndex 80 gives 100 > 99, so the table is at
                        // the end.
                        SetVScrollbarValue(0);
                    }
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }

                }
                else
                {
                    TableView.SelectRowIndex = -1;
                    // With 100 rows and 20 on screen, RowBeginIndex 70 moves to 90, which is
                    // clamped to 80.
                    SetVScrollbarValue(RowBeginIndex + visibleRowCount);
                    e.Handled = true;
                }

                //处理长按
                if (e.IsRepeat) //对长按重复键进行额外处理
                    HandleRepeatScroll();
                else
                    StartRequestAsync();
            }
            // 按上键
            else if (e.Key == Key.Up)
            {
                // The whole list fits on screen and the first row is selected: with loop page on,
                // the selection wraps to the last data row; otherwise nothing moves.
                if (totalCount <= visibleRowCount && TableView.SelectRowIndex == 0)
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage)
                    {
                        SetVScrollbarValue(0);
                        TableView.SelectRowIndex = totalCount - 1;
                    }
                    e.Handled = true;
                    IsMouseWheeling = false;
                    return;
                }
                //当选中第第一个且滚动到最下边的上一屏 
                if (TableView.SelectRowIndex == 0 && RowBeginIndex == 0)
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage)
                    {
                        // The first row of a longer list is selected at the top. The table jumps
                        // to the last page and waits for its data, then selects the bottom screen
                        // row.
                        SetVScrollbarValue(totalCount - 1);

                        await StartRequestAsync();
                        TableView.SelectRowIndex = visibleRowCount - 1;
                    }
                }
                else
                {
                    if (TableView.SelectRowIndex > 0)
                    {
                        // Moving within the page only changes the selection; no request is made.
                        TableView.SelectRowIndex--;
                        e.Handled = true;
                        IsMouseWheeling = false;

                        return;
                    }
                    else
                    {
                        // The top screen row is selected with rows above it: the table scrolls up
                        // one row and the selection stays on screen row 0.
                        var newValue = RowBeginIndex - 1;
                        SetVScrollbarValue(Math.Max(0, newValue));
                    }
                }
                // The follow code is refreshed after any scroll so it matches the new rows.
                TableView.ResetFollowCode();
                e.Handled = true;
                if (e.IsRepeat && RowBeginIndex > 0) //对长按重复键进行额外处理
                    HandleRepeatScroll();
                else
                    StartRequestAsync();
            }
            // 按下键
            else if (e.Key == Key.Down)
            {
                // The whole list fits on screen and the last row is selected: with loop page on,
                // the selection wraps to the first row; otherwise nothing moves.
                if (totalCount <= visibleRowCount && TableView.SelectRowIndex == (totalCount - 1))
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage)
                    {
                        SetVScrollbarValue(0);
                        TableView.SelectRowIndex = 0;
                    }
                    e.Handled = true;
                    IsMouseWheeling = false;
                    return;
                }

                //当选中最后一个且在滚动到了最下边 
                if (TableView.SelectRowIndex == visibleRowCount - 1
                    && RowBeginIndex + visibleRowCount > totalCount - 1)
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage)
                    {
                        // The bottom screen row is selected and the end of the data is on screen.
                        // With loop page on, the table goes back to the top, waits for data, then
                        // selects row 0.
                        SetVScrollbarValue(0);
                        await StartRequestAsync();
                        TableView.SelectRowIndex = 0;
                    }
                }
                else
                {
                    if (TableView.SelectRowIndex < visibleRowCount - 1)
                    {
                        // Moving within the page only changes the selection; no request is made.
                        TableView.SelectRowIndex++;
                        e.Handled = true;
                        IsMouseWheeling = false;

                        return;
                    }
                    else
                    {
                        // The bottom screen row is selected with no more data below, so nothing
                        // scrolls; otherwise the table scrolls down one row.
                        if (RowBeginIndex + visibleRowCount > totalCount - 1)
                        {
                            e.Handled = true;
                            IsMouseWheeling = false;
                            return;
                        }
                        else
                            SetVScrollbarValue(RowBeginIndex + 1);
                    }
                }
                TableView.ResetFollowCode();

                e.Handled = true;

                // Unlike Up, a held Down always defers to key-up, even at the top.
                if (e.IsRepeat) //对长按重复键进行额外处理
                    HandleRepeatScroll();
                else
                    StartRequestAsync();
            }
            //自选股添加/删除
            else if (e.Key.IsOneOf(Key.Insert, Key.Delete))
            {
                var selectedSecurities = TableView.SelectedSecurities;
                if (selectedSecurities.Count > 0)
                {
                    // A copy of the selection is passed. Afterwards the default item is reselected
                    // and the list refreshed.
                    InsetOrDeleteKeyDown(Block, selectedSecurities.ToList(), e);

                    SetDefaultSelectedItem();
                    StartRequestAsync();
                }
            }
            //按左右键  横向滚动
            else if (e.Key == Key.Left)
            {
                // Left and Right scroll by whole columns through ScrollTable. IsMouseWheeling is
                // cleared first so that the horizontal bar handler reacts to the change.
                IsMouseWheeling = false;
                ScrollTable(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                IsMouseWheeling = false;
                ScrollTable(false);
                e.Handled = true;
            }
            //全选
            else if (e.Key == Key.A && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                TableView.SelectAll();
            }
            else //执行快捷菜单功能
            {
                // Other keys act as shortcuts only when something is selected. The key and a
                // snapshot of the table state go to KeyBoardManager, with this widget as menu
                // handler.
                if (SelectedSecurities.Count == 0)
                {
                    IsMouseWheeling = false;
                    return;
                }

                TableFunctionParameter param = new TableFunctionParameter
                {
                    SelectedSecurities = SelectedSecurities,
                    Block = Block,
                    SortField = Bussiness.SortField,
                    SortOrder = Bussiness.SortOrder,
                    RowBeginIndex = RowBeginIndex,
                    VisibleRowCount = visibleRowCount,
                    GetSecuritiesHandler = Bussiness.GetSecurities,
                    MenuFunctionHandler = this,
                    ViewPanel = TableView
                };

                KeysFactory.HandleKeyDown(e, param);
            }
            IsMouseWheeling = false;
        }

        /// <summary>
        /// Acts only when no modifier key is held. Insert adds the selection to the self-stock
        /// list. Delete removes it from the current self or strategy block, from the local
        /// strategy's current block, or otherwise from the self-stock list.
        /// </summary>
        public static void InsetOrDeleteKeyDown(Block block, List<Security> selected_securities, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            {
                return;
            }

            if (e.Key == Key.Insert)
            {
                SelfStockExtention.SelfStockHelper.AddSecurity(selected_securities);
            }
            else
            {
                if (block.IsSelfBlockOrStrategyBlock())
                {
                    BlockStockManager.current.DelSecurityToBlock(block.id, selected_securities);
                    // Subscribers to the block manager are told about the change after the
                    // removal.
                    BlockStockManager.current.NotifyUpdate();
                }
                else if (block == Blocks.LocalStrategy)
                {
                    LocalStrategyManager.Instanse.RemoveSecuritiesFromBlock(LocalStrategyManager.Instanse.CurrentBlockId, selected_securities);
                }
                else
                {
                    NewProtocol.SelfStock.RemoveRange(selected_securities);
                }
            }
        }

        /// <summary>
        /// Used while a key or scroll press repeats: pushes and timers stop, and blank rows are
        /// drawn for the current request id. The request waits until release.
        /// </summary>
        private void HandleRepeatScroll()
        {
            IsNeedRequestAfterScroll = true;

            StopPush();
            SetAllTimers(false);

            PlotTableData(true, TableData.GetCurrentRequestID());
        }

        /// <summary>
        /// 横向滚动的时候
        /// </summary>
        /// <param name="IsLeft"></param>
        private void ScrollTable(bool IsLeft)
        {
            double offWidth = TableView.ColumnBeginWidth;
            TableColumnInfo tableColumnInfo = TableView.CalTableRowAndColumnInfo(FrozenColumnCount);

            if (IsLeft)
            {
                if (offWidth <= 0)
                {
                    return;
                }
            }
            else
            {
                // Right does nothing when the offset is past the bar's maximum or when every
                // column already fits.
                if (offWidth > HScrollBar.Maximum || tableColumnInfo.VisbleColumnWidth >= tableColumnInfo.TotalColumnWidth)
                {
                    return;
                }
            }

            IDDtos last = TableView.LastColumn;
            double total_width = 0;
            bool isFind = false;

            foreach (IDDtos item in Bussiness.ListAllHeaderItems)
            {
                total_width += item.WeldalioWidth;

                if (isFind)
                {
                    isFind = false;
                    if (!IsLeft)
                    {
                        break;
                    }
                    else
                    {
                        total_width -= item.WeldalioWidth + last.WeldalioWidth;
                        break;
                    }
                }

                if (item.RealID == last.RealID)
                {
                    isFind = true;
                }
            }

            // If the last visible column is the final header item, the loop ends with isFind still
            // set, so for Left its width is taken off here.
            if (isFind && IsLeft)
            {
                total_width -= last.WeldalioWidth;
            }

            offWidth = total_width + 10 - tableColumnInfo.VisbleColumnWidth;
            if (IsLeft)
            {
                // A Left result that is negative or equal to the current bar value snaps to the
                // first column.
                if (offWidth < 0 || HScrollBar.Value == offWidth)
                {
                    offWidth = 0;
                }
            }
            else
            {
                if (offWidth > HScrollBar.Maximum)
                {
                    offWidth = HScrollBar.Maximum;
                }
            }
            TableView.ColumnBeginWidth = offWidth;
            // The bar is moved only for Left or when the new offset is further right. The flag
            // keeps the handler from overwriting ColumnBeginWidth while the bar's change handler
            // still sends the debounced request.
            if (IsLeft || HScrollBar.Value < offWidth)
            {
                IsSettingColumnBeginWidth = true;
                HScrollBar.Value = offWidth;
                IsSettingColumnBeginWidth = false;
            }
        }

        private void InitKeyBoardManager()
        {
            KeysFactory = new KeyBoardManager();
        }

        /// <summary>
        /// Only stores the count; it is used the next time CalTableRowAndColumnInfo runs, and
        /// nothing is redrawn here.
        /// </summary>
        public void SetFrozenColumnCount(int count)
        {
            FrozenColumnCount = count;
        }

        //--- 以下是滚动及其它代码

        /*--- 鼠标滚动事件 ---*/

        public void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            IsMouseWheeling = true;
            Key key = (e.Delta < 0) ? Key.Down : Key.Up;
            short visibleRowCount = (short)VScrollBar.ViewportSize;
            int totalCount = TotalDataRowCount;
            if (key == Key.Up)
            {
                if (RowBeginIndex <= 0)
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage && totalCount > visibleRowCount)
                    {
                        SetVScrollbarValue(totalCount - 1);
                    }
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }
                }
                else
                {
                    int value = _listScrollType == ListScrollType.Lines3 ? 3 : TotalRowCount;
                    SetVScrollbarValue(Math.Max(0, RowBeginIndex - value));
                }
            }
            else if (key == Key.Down)
            {
                // 如果已经到最底部则不再滚动
                if (RowBeginIndex + visibleRowCount > totalCount - 1)
                {
                    //处理循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage && totalCount > visibleRowCount)
                    {
                        SetVScrollbarValue(0);
                    }
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }
                }
                else
                {
                    int value = _listScrollType == ListScrollType.Lines3 ? 3 : TotalRowCount;
                    SetVScrollbarValue(RowBeginIndex + value);
                }
            }
            e.Handled = true;
            // The flag is cleared before the request, so the request itself is not suppressed.
            IsMouseWheeling = false;
            StartRequestAsync();

        }

        /// <summary>
        /// Runs on the UI thread. When there is data, the value is clamped to 0 through
        /// TotalDataRowCount - visible rows. Example: 100 rows and 20 on screen turns 95 into 80;
        /// 10 rows and 20 on screen gives 0. With no data, the value is kept.
        /// </summary>
        public void SetVScrollbarValue(int value)
        {
            Dispatcher.Invoke(() =>
            {
                short visibleRowCount = (short)VScrollBar.ViewportSize;
                if (TotalDataRowCount > 0)
                {
                    value = Math.Clamp(value, 0, TotalDataRowCount - visibleRowCount < 0 ? 0 : TotalDataRowCount - visibleRowCount);
                }
                // RowBeginIndex is set before the bar, so a handler that does run sees the same
                // start row.
                RowBeginIndex = value;
                VScrollBar.Value = value;
            });
        }

        /// <summary>
        /// The bounds are widened to include the current Value rather than moving it.
        /// IsMouseWheeling is set meanwhile so that the change handlers stay idle.
        /// </summary>
        public void SetScrollbarMaxMin(ScrollBar scrollBar, double maxNum, double minNum, double viewportSize)
        {
            IsMouseWheeling = true;
            scrollBar.Maximum = maxNum;
            if (scrollBar.Value > maxNum)
            {
                scrollBar.Maximum = scrollBar.Value;
            }
            scrollBar.Minimum = minNum;
            if (scrollBar.Value < minNum)
            {
                scrollBar.Minimum = scrollBar.Value;
            }
            scrollBar.ViewportSize = viewportSize;
            IsMouseWheeling = false;
        }

        /// <summary>
        /// 垂直滚动条滚动的时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsMouseWheeling && !IsSizeChanging)
            {
                return;
            }

            RowBeginIndex = (int)e.NewValue;

            if (IsRepeatClickVScrollBar && IsMouseCaptureWithin && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                IsNeedRequestAfterScroll = true;
                PlotTableData(true, TableData.GetCurrentRequestID());
            }
            else
            {
                if (!IsRepeatClickVScrollBar)
                {
                    IsRepeatClickVScrollBar = true;
                }

                StartRequestAsync();
            }
        }

        /// <summary>
        /// 水平滚动条滚动时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsMouseWheeling) return;
            if (!IsSettingColumnBeginWidth)
            {
                TableView.ColumnBeginWidth = (int)e.NewValue;
            }

            _delayRequestTimer.Stop();
            _delayRequestTimer.Start();

            SetAllTimers(false);
            // The arguments are positional: requestSecurities, requestData and clearDataPool are
            // false, reLayout is true and drawFrozenColumn is false.
            StartRequestAsync(false, false, false, true, false);
        }

        private void HScrollBar_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right-button releases on the horizontal bar are marked handled and go no further.
            e.Handled = true;
        }

        private void VScrollBar_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right-button releases on the vertical bar are marked handled and go no further.
            e.Handled = true;
        }

        /// <summary>
        /// Picks up the wheel step setting whenever module settings are applied.
        /// </summary>
        private void OnApplied()
        {
            _listScrollType = SystemConfig.Instance.BaseSet.ListScrollType;
        }

        /// <summary>
        /// 控件大小改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Zero-size changes, as while collapsed, are ignored; the async resize work is not
            // awaited.
            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
            {
                OnSizeChangedAsync();
            }
        }

        /// <summary>
        /// After the first refresh, RowBeginIndex is clamped so that the screen does not run past
        /// the data. Example: 100 rows, 30 screen rows and RowBeginIndex 85 give 70. The horizontal
        /// offset is kept through RecalculateBeginWidth. IsSizeChanging stays set until the refresh
        /// finishes.
        /// </summary>
        private async Task OnSizeChangedAsync()
        {
            IsSizeChanging = true;
            if (IsInitComplete)
            {
                double leftOffWidth = TableView.ColumnBeginWidth;
                TableView.CalTableRowAndColumnInfo(FrozenColumnCount);
                if (RowBeginIndex + TotalRowCount > TotalDataRowCount)
                {
                    RowBeginIndex = Math.Max(0, TotalDataRowCount - TotalRowCount);
                }

                RecalculateBeginWidth(leftOffWidth);
            }

            await StartRequestAsync();
            TableView.ResetTableState();
            IsSizeChanging = false;
        }

        public void HandleThemeColorChanged()
        {
            TableView.HandleThemeColorChanged();
            // Theme colours need a redraw with fresh data, but the securities are not requested
            // again.
            StartRequestAsync(false);
        }

        /// <summary>
        /// Null arguments or an unknown message type do nothing. A strategy that returns true has
        /// handled the event; otherwise the table is fully refreshed.
        /// </summary>
        private void OnWeldalioTableEventChanged(WeldalioTableEventArgs args)
        {
            if (args != null && _dictionaryStrategies.TryGetValue(args.MessageType, out IWeldalioTableEventStrategy strategy))
            {
                if (strategy.HandleEvent(args, this))
                {
                    return;
                }
            }
            else
            {
                return;
            }
            StartRequestAsync(); //刷新
        }

        /// <summary>
        /// 开始下载数据
        /// </summary>
        public async Task StartRequestAsync(bool requestSecurities = true, bool requestData = true, bool clearDataPool = true, bool reLayout = true, bool drawFrozenColumn = true)
        {
            if (!IsVisible || this.ActualWidth == 0 || this.ActualHeight == 0 )
            {
                SetAllTimers(false);
                return;
            }
            // Timers stop before a data request, and OnDataReturn starts them again.
            if (requestData)
            {
                SetAllTimers(false);
            }

            if (_isFirstCollection)
            {
                _isFirstCollection = false;
                // Times the first load; OnDataReturn ends and drops the record.
                _timeRecord = new TimeRecord()
                {
                    ModuleName = "WeldalioTableTimeCost",
                    PageName = BratenorData.GetCurPath(0),
                    SubPageName = BratenorData.GetCurPath(1)
                };
            }

            int requestId = -1;
            if (requestSecurities && requestData)
            {
                requestId = TableData.GetNextRequestID();
            }

            await RefreshTable(requestId, requestSecurities, requestData, reLayout, drawFrozenColumn, clearDataPool);
        }

        /// <summary>
        /// Pushes stop first. Sort and RowBeginIndex are captured into baseArgs before a pending
        /// redirect changes RowBeginIndex. A pending redirect forces requestSecurities to false
        /// because the mediator already holds the list. Exceptions are reported to APM and not
        /// rethrown.
        /// </summary>
        private async Task RefreshTable(int requestId, bool requestSecurities, bool requestData, bool reLayout = true, bool drawFrozenColumn = true, bool clearDataPool = true)
        {
            try
            {
                StopPush();
                TableBaseArgs baseArgs = new TableBaseArgs
                {
                    SortOrder = Bussiness.SortOrder,
                    SortField = Bussiness.SortField,
                    RowBeginIndex = RowBeginIndex
                };

                if (reLayout)
                {
                    RecalculateLayout(baseArgs);
                }
                if (!IsInitComplete)
                {
                    IsInitComplete = true;
                }

                if (_pendingRedirectDetails != null)
                {
                    var beginIndex = _pendingRedirectDetails.RowBeginIndex;
                    DoRedirectGetSecuritiesByDetails(_pendingRedirectDetails.ListSecurities, _pendingRedirectDetails.FindIndex, beginIndex);
                    requestSecurities = false;
                }

                if (requestData)
                {
                    // The data request runs on a worker task so that the UI thread stays free
                    // while it waits.
                    await Task.Run(async () =>
                    {
                        await TableData.StartRequestAsync(TableView.ListCurrentDisplayHeaderItems, baseArgs, Bussiness, requestSecurities, requestData, requestId, clearDataPool);
                    });
                }
                else
                {
                    // Without a data request, the table is redrawn straight from the pool with id
                    // -1 and empty columns cleaned.
                    OnDataReturn(requestId, true, drawFrozenColumn, true);
                }
            }
            catch (Exception ex)
            {
                var apmInfo = new WidgetStatisticInfo()
                {
                    WidgetName = "WeldalioTableWidget",
                    Business = "RefreshTable",
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(apmInfo, ex);
            }
        }

        /// <summary>
        /// 不需要请求数据，直接重算表格
        /// </summary>
        public void RecalculateLayout(TableBaseArgs baseArgs)
        {
            Dispatcher.Invoke(() =>
            {
                TableColumnInfo tableColumnInfo = new TableColumnInfo();

                // 计算表格行列及分页信息
                tableColumnInfo = TableView.CalTableRowAndColumnInfo(FrozenColumnCount);

                baseArgs.ScreenRowCount = TotalRowCount;
                baseArgs.tableColumnInfo = tableColumnInfo;
                // 绘制表格
                TableView.DrawTableLayout(baseArgs, true, true);

                // 列过多时显示水平滚动条
                SetScrollbarMaxMin(HScrollBar, tableColumnInfo.TotalColumnWidth - tableColumnInfo.VisbleColumnWidth, 0, tableColumnInfo.VisbleColumnWidth);
            });
        }

        /// <summary>
        /// Steps run in order: draw, reset the selection if flagged, end the timing record, set the
        /// follow code, focus once if flagged, restart push and warn timers, then drop any pending
        /// redirect.
        /// </summary>
        public void OnDataReturn(int requestId, bool cleanEmptyColumn, bool drawFrozenColumn, bool drawWencaiData)
        {
            PlotTableData(false, requestId, cleanEmptyColumn, drawFrozenColumn, drawWencaiData);
            if (IsResetSelectOnDataReturn)
            {
                IsNeedSetFocus = true;
                IsResetSelectOnDataReturn = false;

                SetVScrollbarValue(0);
                TableView.SelectedSecurities.Clear();
                SetSelectIndex(0);
            }
            if (_timeRecord != null)
            {
                _timeRecord?.End(true);
                _timeRecord = null;
            }
            TableView.SetFollowCode();

            if (IsNeedSetFocus)
            {
                Dispatcher.Invoke(() =>
                {
                    TableView.Focus();
                });
                IsNeedSetFocus = false;
            }
            SetAllTimers(true);

            //clear pending DetailRedirect
            if (_pendingRedirectDetails != null)
                _pendingRedirectDetails = null;
        }

        /// <summary>
        /// Runs on the UI thread. A result with id 0 or more that is not the current id is dropped.
        /// EmptyData draws blank placeholders for the screen window and forces empty columns to be
        /// cleaned; otherwise the window is read from the pool. Exceptions are reported to APM.
        /// </summary>
        public void PlotTableData(bool EmptyData, int requestId, bool cleanEmptyColumn = false, bool drawFrozenColumn = true, bool drawWencaiData = true)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (requestId >= 0 && requestId != TableData.GetCurrentRequestID())
                    {
                        return;
                    }

                    if (EmptyData)
                    {
                        TableData.EmptyData(RowBeginIndex, TotalRowCount, TableView.ListCurrentDisplayHeaderItems);
                        cleanEmptyColumn = true;
                    }
                    else
                    {
                        TableData.GetDataFromDataPoolAsync(TotalRowCount, RowBeginIndex, TableView.ListCurrentDisplayHeaderItems, false);
                    }
                    TableView.DrawAllTableData(TableData.CurrentPageDataColumns, RowBeginIndex, cleanEmptyColumn, drawFrozenColumn, drawWencaiData);
                }
                catch (Exception ex)
                {
                    var apmInfo = new WidgetStatisticInfo()
                    {
                        WidgetName = "WeldalioTableWidget",
                        Business = "PlotTableData",
                    };
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(apmInfo, ex);
                }
            });
        }

        /// <summary>
        /// 重置表格：把表格的位置回到最开始
        /// </summary>
        private void ResetTable()
        {
            TableView.ResetTableState();
            RowBeginIndex = 0;
            IsResetSelectOnDataReturn = true;
        }

        private void StopPush()
        {
            TableData.UnSubSubscribe();
        }

        /// <summary>
        /// Must run before anything reads Bussiness. HeadSchemeManager must already be set, because
        /// it is given the same header items as the view.
        /// </summary>
        public void SetBussiness(TableBusinessBase bussiness)
        {
            Bussiness = bussiness;
            TableView.SetColumnsInfo(bussiness.ListAllHeaderItems);
            if (bussiness.OrderPanel != null)
            {
                TableView.SetOrderPanel(bussiness.OrderPanel);
            }
            HeadSchemeManager.InitDicitionary(bussiness.ListAllHeaderItems);
        }

        /// <summary>
        /// 改变板块显示类型
        /// </summary>
        /// <param name="boardTypes"></param>
        /// <param name="id"></param>
        public void SetBussinessGridIdentit(GridBoardTypes boardTypes, string id)
        {
            // Only updates the business object; nothing is redrawn here.
            Bussiness.SetGridIdentity(boardTypes, id);
        }

        //表格控件无逻辑封存
        public override bool isLogicSealMember
        {
            // Always false, and the setter ignores assigned values.
            get
            {
                return false;
            }
            set
            {

            }
        }


        public override void StartDataFeed()
        {
            // Mark events are bound before the first request.
            BindMarkEvent(true);

            StartRequestAsync();
        }

        public override void StopDataFeed()
        {
            BindMarkEvent(false);

            // Timers and pushes stop; the mark events are unbound first.
            SetAllTimers(false);

            StopPush();
        }

        public override void MarketChanged(string market)
        {
            // Acts when some listed security's market string contains the market text starting at
            // index 1. The cache it clears is static on TableBusinessBase and so shared by every
            // table.
            var codes = TableMediator.GetListSecurities();
            if (codes != null && codes.Any(code => code.Market.ToString().IndexOf(market) == 1))
            {
                //表格需要更新的时候就是 服务器构建文件的时候  这时候需要情况缓存
                TableBusinessBase.DicBlockIdToCacheSecurities.Clear();

                RestartDataFeed();
            }
        }

        private void BindMarkEvent(bool value)
        {
            // Handlers are removed before being added again, so repeated calls with true subscribe
            // only once. Sticky-note changes use the mark handler.
            WeldalioContextHelper.MarkManager.AllMarkChanged -= AllMarkChanged;
            WeldalioContextHelper.MarkManager.MarkChanged -= MarkChanged;
            WeldalioContextHelper.StickyNoteManager.StickyNoteChanged -= MarkChanged;

            if (value)
            {
                WeldalioContextHelper.MarkManager.AllMarkChanged += AllMarkChanged;
                WeldalioContextHelper.MarkManager.MarkChanged += MarkChanged;
                WeldalioContextHelper.StickyNoteManager.StickyNoteChanged += MarkChanged;
            }
        }

        /// <summary>
        /// Builds an OnDataReturn message with Args1 -1 and routes it through the strategy table,
        /// as if data had returned.
        /// </summary>
        private void MarkChanged(IReadOnlyList<Security> codes)
        {
            //关注改变，只是为了  刷新  不刷新部分板块的关注不显示；

            var weldalioTableEventArgs = new WeldalioTableEventArgs
            {
                Args1 = -1,
                Args2 = null,
                Args3 = null,
                MessageType = WeldalioTableEventMessageType.OnDataReturn
            };

            OnWeldalioTableEventChanged(weldalioTableEventArgs);
        }

        /// <summary>
        /// Sends the same OnDataReturn message as MarkChanged, for a change to all marks.
        /// </summary>
        private void AllMarkChanged()
        {
            var weldalioTableEventArgs = new WeldalioTableEventArgs
            {
                Args1 = -1,
                Args2 = null,
                Args3 = null,
                MessageType = WeldalioTableEventMessageType.OnDataReturn
            };

            OnWeldalioTableEventChanged(weldalioTableEventArgs);
        }


        /// <summary>
        /// 触发表格证券改变事件接口
        /// </summary>
        /// <param name="listSecurities"></param> 
        public void InvokeSecuritiesChanged(List<Security> listSecurities, int totalCount)
        {
            SecuritiesChanged?.Invoke(listSecurities, totalCount);
        }

        /// <summary>
        /// 立刻自定义表格头（bind后还能再立刻自定义一次）
        /// </summary>
        /// <param name="type"></param> 
        /// <param name="column_array">要显示的列头</param>
        public void ReloadedType(GridIdentity type, IDDtos[] column_array, string action)
        {
            if (type == Bussiness.GridIdentity && action == "reset")
            {
                double old_width_offset = TableView.ColumnBeginWidth;
                List<uint> unsupportedIds = list_head_scheme_manager.UnSurportIds;
                Bussiness.ListAllHeaderItems = column_array.Where(item => !string.IsNullOrEmpty(item.FieldName) && !unsupportedIds.Contains((uint)item.ID)).ToList();
                HeadSchemeManager.InitDicitionary(Bussiness.ListAllHeaderItems);
                TableView.SetColumnsInfo(Bussiness.ListAllHeaderItems);
                RecalculateBeginWidth(old_width_offset);
                TableView.ResetTableState();
                StartRequestAsync();
            }
        }

        /// <summary>
        /// 将当前表格的列表头设置为系统默认风格
        /// </summary>
        /// <param name="type"></param>
        public void ReloadedType(GridBoardTypes type)
        {
            // Restores the default header for the board type with an empty id and scrolls back to
            // the first column.
            Bussiness.SetGridIdentity(type, string.Empty);
            HeadSchemeManager.InitDicitionary(Bussiness.ListAllHeaderItems);
            TableView.SetColumnsInfo(Bussiness.ListAllHeaderItems);
            TableView.ColumnBeginWidth = 0;
            HScrollBar.Value = 0;
            TableView.ResetTableState();
            StartRequestAsync();
        }

        /// <summary>
        /// Keeps the offset inside the new total width. Example: total 1000, ActualWidth 600, old
        /// offset 500: 500 + 600 + 25 &gt; 1000, so 1000 - 600 + 25 = 425. A widget wider than
        /// every column, or a negative result, gives 0.
        /// </summary>
        private void RecalculateBeginWidth(double oldBeginWidth)
        {
            double newValue = Bussiness.ListAllHeaderItems.Sum(item => item.WeldalioWidth);
            int extraWidth = 25; //用户开始滚动时尚未到最右边，加上这个值后就行

            if (oldBeginWidth + this.ActualWidth + extraWidth > newValue)
            {
                oldBeginWidth = newValue - this.ActualWidth + extraWidth;
            }
            if (this.ActualWidth > newValue)
            {
                oldBeginWidth = 0;
            }
            if (oldBeginWidth < 0)
            {
                oldBeginWidth = 0;
            }
            TableView.ColumnBeginWidth = oldBeginWidth;
            HScrollBar.Value = oldBeginWidth;
        }

        public GridIdentity GetBordType()
        {
            // Returns null until a business object is set.
            if (Bussiness == null)
            {
                return null;
            }

            return Bussiness.GridIdentity;
        }

        /// <summary>
        /// PerformancePanel must exist before this is called.
        /// </summary>
        private void AddTextToPerformancePanel(string text)
        {
            var textblock = new TextBlock() { Text = text };
            PerformancePanel.Children.Add(textblock);
        }

        private void SelfStockChangeds(object sender, SelfStockChangedEventArgs args)
        {
            // Self-stock changes refresh the table while it is visible, or whenever it shows the
            // favourites block.
            if (IsVisible || Block.Equals(Blocks.my_favourite))
            {
                StartRequestAsync();
            }
        }

        private bool _EnableBindSelfStockChangedHandle;
        /// <summary>
        /// Subscribes or unsubscribes only when the value changes, so setting the same value twice
        /// never doubles the handler.
        /// </summary>
        public bool EnableBindSelfStockChangedHandle
        {
            get => _EnableBindSelfStockChangedHandle;
            set
            {
                if (_EnableBindSelfStockChangedHandle != value)
                {
                    _EnableBindSelfStockChangedHandle = value;
                    if (_EnableBindSelfStockChangedHandle)
                    {
                        NewProtocol.SelfStock.SelfStockChanged += SelfStockChangeds;
                    }
                    else
                    {
                        NewProtocol.SelfStock.SelfStockChanged -= SelfStockChangeds;
                    }
                }
            }
        }

        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Does no work and always reports true.
            return true;
        }

        public override void SubscribeWhenVisible()
        {
            // List-setting events are received only while the widget is visible.
            Weldalio.Sdk.AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
        }

        public override void UnSubscribeWhenDisvisible()
        {
            // Undoes the subscription made in SubscribeWhenVisible.
            Weldalio.Sdk.AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
        }

        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            // A list setting change reselects the default item and redraws with data but without
            // new securities.
            if (IsVisible)
            {
                SetDefaultSelectedItem();
                StartRequestAsync(false);
            }
        }

        public void AddDataToDataPool(RealtimeReplyData replyData)
        {
            TableData.AddDataToDataPool(replyData);
        }

        public bool is_sort_default_header
        {
            get;
            set;
        }

        public void CastSecurityChange(Security security)
        {
            // Nothing happens for a null security or a switched-off cast group. The lambda is
            // async, so Invoke returns at its first await and the header update may finish later.
            if (security != null && CastGroupType != WidgetGroupType.SwitchOff)
                this.Dispatcher.Invoke(async () =>
                {
                    Helpers._Security = security;

                    if (IsCustomBusiness)
                    {
                        CustomBusinessSecurityChanged?.Invoke(this, security);
                    }
                    else
                    {
                        // Finds the ISecuritySettable widgets of the parent module group and casts
                        // to them, then updates the warn controller.
                        var securitySettables = LogicTreeHelpers.FindLogicWigetChildren<ISecuritySettable>(this.ParentModuleGroupObject);
                        CastSercurityInternal(securitySettables, security);
                        WarnController.Instance.Security = security;
                    }

                    if (BelongsWindow.Current.CanEidt())
                        await SetBelongsHeader();
                });
        }

        private async Task SetBelongsHeader(bool isExpose = false)
        {
            // Uses the last selected security and skips a null or bad one.
            if (SelectedSecurities.Count >= 1)
            {
                var last = SelectedSecurities.LastOrDefault();
                if ((last != null) && !Security.IsNullOrBad(last))
                {
                    await BelongsWindow.Current.setContent(new BelongsConfiguare() { IsExposed = isExpose, securityName = "", security = last });
                }
            }
        }

        /// <summary>
        /// Nothing is cast in NoGroup. Only groupable items of the same cast group are set, never
        /// this widget or a widget of SecondCast type. The business object handles the security
        /// first, and only when it returns false is the item's security set.
        /// </summary>
        public void CastSercurityInternal(IEnumerable<ISecuritySettable> securitySettables, Security security)
        {
            if (this.CastGroup == WidgetGroups.NoGroup)
            {
                return;
            }
            foreach (ISecuritySettable item in securitySettables)
            {
                if (item is IGroupable)
                {
                    if (item is Widget && (item as Widget).CastGroupType == WidgetGroupType.SecondCast)
                    {
                        continue;
                    }

                    IGroupable childItem = item as IGroupable;
                    if (childItem.CastGroup == this.CastGroup && childItem != this)
                    {
                        if (!Bussiness.CastHotPageText(item, security, SecondCastGroup))
                        {
                            item.Security = security;
                            Helpers._Security = security;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used by GetBlockMarket to find which market's security list to request when locating in
        /// a futures block.
        /// </summary>
        private static Dictionary<Block, Market> DicionaryBlockToMarket = new Dictionary<Block, Market>()
        {
            {Blocks.shang_futures, Markets.ShangHaiFutures },
            {Blocks.da_shang_futures, Markets.DaLianFutures },
            {Blocks.zheng_shang_futures, Markets.ZhengZhouFutures },
            {Blocks.ShanghaiEngery, Markets.ShangHaiFutures },
            {Blocks.HongKongFutures, Markets.HongKongFutures },
            {Blocks.HongKongFuturesIndex, Markets.HongKongFuturesIndex },
            {Blocks.HongKongFuturesInterestRate, Markets.HongKongFuturesInterestRate },
            {Blocks.HongKongFuturesStock, Markets.HongKongFuturesStock },
            {Blocks.HongKongFuturesOtherMarket, Markets.HongKongFuturesOtherMarket },
            {Blocks.GuangZhouFutures, Markets.GuangZhouFutures},
        };

        protected Weldalio.Sdk.ModuleModel.WidgetGroup _SecondCastGroup;
        /// <summary>
        /// Passed to the business object when casting, next to the widget's own cast group.
        /// </summary>
        public Weldalio.Sdk.ModuleModel.WidgetGroup SecondCastGroup
        {
            get => _SecondCastGroup;
            set => _SecondCastGroup = value;
        }

        /// <summary>
        /// OpenFin数据服务请求器
        /// </summary>
        public IRequestService RequestService
        {
            // Write-only; the service reaches the data object only if TableData is already set.
            set
            {
                if (TableData != null)
                {
                    TableData.RequestService = value;
                }
            }
        }

        //专供配套那边，调用表格双击事件
        public void HandleDoubleClick()
        {
            // Does nothing without a selection. Unlike the key path, the row count comes from the
            // business object and no menu handler or view is passed.
            if (SelectedSecurities.Count == 0)
            {
                return;
            }

            TableFunctionParameter param = new TableFunctionParameter
            {
                SelectedSecurities = SelectedSecurities,
                Block = Block,
                SortField = Bussiness.SortField,
                SortOrder = Bussiness.SortOrder,
                RowBeginIndex = RowBeginIndex,
                VisibleRowCount = Bussiness.VisibleRowCount,
                GetSecuritiesHandler = Bussiness.GetSecurities
            };
            TableBussinessFunction bussinessFunction = new TableBussinessFunction();
            bussinessFunction.GoToQuotationPage(param);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Timers are stopped before disposal. ScheduledTimer is null-checked because only
        /// InitTimer creates it. The push and warn timers are set to null afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ModuleHost.SettingsApplied -= OnApplied;
                _delayRequestTimer.Stop();
                _delayRequestTimer.Dispose();
                ScheduledTimer?.Stop();
                ScheduledTimer?.Dispose();

                _timerPush.Stop();
                _timerPush.Dispose();
                _timerPush = null;

                _timerWarn.Stop();
                _timerWarn.Dispose();
                _timerWarn = null;
            }
        }


        /// <summary>
        /// 带参数的筛选特性化股票,区分问财的到单独的表格插件里去了
        /// </summary>
        /// <param name="excludeOption"></param>
        /// <param name="excludeCodes"></param>
        /// <param name="excludeBlockIds"></param>
        public void FilterSpecialStocks(ExcludeOption excludeOption, IEnumerable<Security> excludeCodes, ExcludeBlockIds excludeBlockIds)
        {
            // Applies the exclusion filter, goes back to the top and requests again.
            Bussiness.SetSortFilter(excludeOption, excludeCodes, excludeBlockIds);

            ResetTable();
            StartRequestAsync();
        }

        /// <summary>
        /// Checked before asking for the unusual_type field for the Shanghai energy block.
        /// </summary>
        public List<Field> NotSupportSortFields { get; set; } = new List<Field>();
        public void DealLocation(KeyboardElfResultCastArgs args)
        {
            // Starts the location and does not wait for it.
            DealLocationAsync(args);
        }
        /// <summary>
        /// Stops the feed, sets the block directly on the business object so that no reset or
        /// request happens, then builds the list to search. Special sorted blocks use a server
        /// sort. Market blocks use the market list, and an unmapped market stops here. Self blocks
        /// use the block list or a sorted copy. Other blocks come from InitTransXml. Favourites use
        /// the favourite list or a sorted copy.
        /// </summary>
        public async Task DealLocationAsync(KeyboardElfResultCastArgs keyboardElfArgs)
        {
            if (keyboardElfArgs == null || Security.IsNullOrBad(keyboardElfArgs.new_security))
            {
                return;
            }

            StopDataFeed();
            Bussiness.Block = keyboardElfArgs.block;
            TableView.FollowCode = keyboardElfArgs.new_security;

            if (IsSpecialBlock(keyboardElfArgs))
            {
                var sortResult = await SortHelper.BlockSortedAsync(keyboardElfArgs.block.id, new SortArgs(0, 0, Bussiness.SortOrder, Bussiness.SortField), BlockSortType.current);
                await HandleDealLocation(keyboardElfArgs, sortResult);
            }
            else if (keyboardElfArgs.block != Blocks.my_favourite)
            {
                if (keyboardElfArgs.block.isMarketBlock())
                {
                    Market market = GetBlockMarket(keyboardElfArgs.block);
                    if (market == null)
                    {
                        return;
                    }
                    MarketListReplyData marketListReplyData =
                        new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(market,
                            sortField: Bussiness.SortField, sortOrder: Bussiness.SortOrder));
                    //上海能源 他的市场在 红黑榜里面是需要额外返回字段unusual_type的
                    if (keyboardElfArgs.block == Blocks.ShanghaiEngery && !NotSupportSortFields.Contains(QuoteFields.unusual_type))
                    {
                        // For Shanghai energy, the realtime unusual_type field is requested for
                        // the market list and the list is rebuilt from that reply, from index 0
                        // with a limit of 1024.
                        var unusual_type_dataResponse = (await NewProtocol.DataCenter.RequestRealtimeV2(marketListReplyData.securities, new List<QuoteField>() { QuoteFields.unusual_type })).FirstOrDefault();

                        marketListReplyData = new MarketListReplyData(unusual_type_dataResponse, keyboardElfArgs.block.GetExchangeIdByBlock(), beginIdx: 0, limit: 1024);

                    }

                    await LocateBySercurities(marketListReplyData.securities, keyboardElfArgs);
                }
                else
                {
                    var list = BlockStockManager.current.GetBlockList();

                    foreach (var item in list)
                    {
                        if (item.id == Bussiness.Block.id)
                        {
                            var listSecurities = BlockStockManager.current.GetBlockSecurities(Bussiness.Block.id);
                            // With the zero sort field, the block's own order is used as is;
                            // otherwise the mediator's list is sorted by the current field and
                            // order.
                            if (Bussiness.SortField.FieldID == QuoteFields.zero.FieldID)
                            {
                                await LocateBySercurities(listSecurities, keyboardElfArgs); //stock->app跳转时，直接定位，无需等待setSecurities请求返回

                                return;
                            }
                            else
                            {
                                var sortResult = await SortHelper.SecuriteisSortedAsync(TableMediator.ListSecurities, new SortArgs(0, 0, Bussiness.SortOrder, Bussiness.SortField), false);

                                await HandleDealLocation(keyboardElfArgs, sortResult);

                                return;
                            }
                        }
                    }
                    var securities = await InitTransXml.GetSecurity(Blocks.bad, keyboardElfArgs.block.id.ToString());

                    await LocateBySercurities(securities.ToList(), keyboardElfArgs);
                }

            }
            else
            {
                var favsecurities = await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
                if (Bussiness.SortField.FieldID == QuoteFields.zero.FieldID)
                {
                    await LocateBySercurities(favsecurities, keyboardElfArgs, true); //stock->app跳转时，直接定位，无需等待setSecurities请求返回
                }
                else
                {
                    var list = (await SortHelper.SecuriteisSortedAsync(TableMediator.ListSecurities, new SortArgs(0, 0, Bussiness.SortOrder, Bussiness.SortField), false)).Securities as List<Security>;
                    if (list != null)
                    {
                        await LocateBySercurities(list, keyboardElfArgs, true);
                    }
                }
            }
        }

        private bool IsSpecialBlock(KeyboardElfResultCastArgs args)
        {
            // True only for five index or sector blocks when the search came from a block sort or
            // the sector-index source.
            return (args.block == Blocks.jalsavan_hs_bk || args.block == Blocks.hy_index_bk
                  || args.block == Blocks.dp_fx_bk || args.block == Blocks.gn_index_bk
                  || args.block == Blocks.dy_index_bk) && (args.from_type == where_from_type.dp_block_sort || args.from_type == where_from_type.hybk_index);
        }

        private Market GetBlockMarket(Block block)
        {
            // Returns null for any block missing from the map.
            if (DicionaryBlockToMarket.TryGetValue(block, out var market))
            {
                return market;
            }

            return null;
        }

        public async Task HandleDealLocation(KeyboardElfResultCastArgs args, SortedResult data)
        {
            StopDataFeed();
            // Only a result whose Securities is a List<Security> is used; anything else is
            // ignored.
            var list = data.Securities as List<Security>;
            if (list != null)
            {
                await LocateBySercurities(list, args);
            }
        }

        private async Task LocateBySercurities(List<Security> listSecurities, KeyboardElfResultCastArgs args, bool isfavorite = false)
        {
            // An empty list does nothing. Past this check, the searched security is cast even if
            // it is not found later.
            if (listSecurities == null || listSecurities.Count == 0)
            {
                return;
            }

            //设置关注代码
            CastSecurityChange(args.new_security);

            // A CustomBlock extra parameter is treated like favourites, so the list order is kept.
            if (args.extra_params != null && args.extra_params.ContainsKey("CustomBlock"))
            {
                isfavorite = true;
            }

            bool switchToCodeSort = !isfavorite
                && args.block != Blocks.jalsavan_hs_bk
                && !args.block.Equals(Blocks.gn_index_bk)
                && !Block.Equals(Blocks.dp_fx_bk)
                && !Block.Equals(Blocks.hy_index_bk)
                && !Block.Equals(Blocks.dy_index_bk);

            // When the sort is switched to code, the list is ordered by code before the search, so
            // the target's index refers to this code order. Otherwise the given order is kept.
            if (switchToCodeSort)
            {
                // Sorted by code text, so the index found below refers to code order.
                listSecurities = listSecurities.OrderBy(i => i.Code.ToString()).ToList();
            }

            //找到目标代码
            int findIndex = listSecurities.FindIndex(it => it.Code.Equals(args.new_security.Code));
            if (findIndex < 0)
            {
                return;
            }

            if (switchToCodeSort)
            {
                // The business sort is set to full code, descending, only after the target has
                // been found.
                Bussiness.SortOrder = SortOrder.desc;
                Bussiness.SortField = QuoteFields.full_code;
            }
            TableView.FollowCode = args.new_security;

            int visibleBegin = RowBeginIndex;

            // While visible, the list window is applied and refreshed at once with a new request
            // id and no securities request. While hidden, it is stored and the next RefreshTable
            // applies it.
            if (IsVisible) //这个接口的使用场景有问题，要求切页时即使不能显示内容也要批量代码，改善有些接口使用不当造成的开销。
            {
                int requestId = TableData.GetNextRequestID();

                DoRedirectGetSecuritiesByDetails(listSecurities, findIndex, visibleBegin);

                await RefreshTable(requestId, false, true);
            }
            else
                _pendingRedirectDetails = new PendingRedirectDetails() { RowBeginIndex = visibleBegin, ListSecurities = listSecurities, FindIndex = findIndex };
        }

        /// <summary>
        /// Picks the screen window that shows the target. Examples with 20 screen rows: 15
        /// securities start at 0 and show all 15. For 100 securities and index 90, 100 - 90 &lt;
        /// 20, so the window starts at 80. For index 30 it starts at 30. TotalCount is always the
        /// full list size.
        /// </summary>
        private ListSecuritiesAndTotalCount GetLocalListSecurities(List<Security> listSecurities, int index, ref int visibleBegin)
        {
            ListSecuritiesAndTotalCount item = new ListSecuritiesAndTotalCount();
            if (listSecurities.Count <= TotalRowCount)
            {
                visibleBegin = 0;
                item.ListSecurities = listSecurities.GetRange(0, Math.Max(0, Math.Min(listSecurities.Count - visibleBegin, TotalRowCount)));
            }
            else
            {
                if (listSecurities.Count - index < TotalRowCount)
                {
                    visibleBegin = listSecurities.Count - TotalRowCount;
                    item.ListSecurities = listSecurities.GetRange(visibleBegin, TotalRowCount);
                }
                else
                {
                    visibleBegin = index;
                    item.ListSecurities = listSecurities.GetRange(visibleBegin, Math.Min(listSecurities.Count - visibleBegin, TotalRowCount));
                }
            }
            item.TotalCount = listSecurities.Count;
            return item;
        }

        //占位数据跳转请求详情页面控制
        private class PendingRedirectDetails
        {
            /// <summary>
            /// Saves a location made while hidden: the start row, the target index and the list it
            /// refers to.
            /// </summary>
            public int RowBeginIndex;
            public int FindIndex;
            public List<Security> ListSecurities;
        }

        /// <summary>
        /// Applied by RefreshTable and cleared by OnDataReturn.
        /// </summary>
        PendingRedirectDetails _pendingRedirectDetails { get; set; }
        private TimeRecord _timeRecord = null;

        /// <summary>
        /// The mediator gets only the screen window, while its TotalDataRowCount keeps the full
        /// count, so the scroll range covers the whole list. The flag is cleared so that the data
        /// return does not jump back to the top.
        /// </summary>
        private void DoRedirectGetSecuritiesByDetails(List<Security> listSecurities, int index, int visibleBegin)
        {
            var securities = GetLocalListSecurities(listSecurities, index, ref visibleBegin);
            RowBeginIndex = visibleBegin;
            this.TableMediator.SetListSecurities(securities.ListSecurities);
            this.TableMediator.TotalDataRowCount = securities.TotalCount;
            this.IsResetSelectOnDataReturn = false;
        }
    }
}
