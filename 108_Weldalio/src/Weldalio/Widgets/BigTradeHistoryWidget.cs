/*
 * Shows a security's trade-by-trade history across several side-by-side DataGrids, with an
 * optional volume-range filter and a title bar showing the latest price and rise percentage.
 * Loading the widget, setting Security or StartDataFeed calls security_request_data and then
 * request_code_name, which fetches a realtime snapshot for the title and pre_close and then starts
 * the history request and the latest-price subscription. History replies pass through
 * DoHistoryData and SaveaDataToDir into BigDataList, which is kept in time order, and pushed
 * trades are appended the same way. Setting FirstIndex or FilterFirstIndex moves a page-sized
 * window over BigDataList or FilterDataList, and ShowDataToView copies that window into the
 * DataTables bound to the grids. Both lists are shared under _sync. RowCount is zero until
 * OnSizeChanged has sized the grids, so nothing is requested or drawn before the first size pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Config;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Newtonsoft.Json.Linq;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using PushJobsExtension = Weldalio.Table.PushJobsExtension;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Implements ISecuritySettable through the Security property, and the context interfaces
    /// through ComponentId, ComponentName, IsCanVisble, GetDataToMcpServiceAsync and
    /// GetPluginContext.
    /// </summary>
    public class BigTradeHistoryWidget : Widget,ISecuritySettable, Weldalio.Context.Interface.MCP.IMcpGetDataInterface, IClawContext
    {
        /// <summary>
        /// Root layout. Row 0 is 30 px tall and holds dockpanel_title, row 1 holds main_grid, and
        /// the root's actual size is what OnSizeChanged measures.
        /// </summary>
        private Grid page_grid;
        /// <summary>
        /// Gets one Auto-width column per DataGrid, plus Tipborder overlaid on the last column.
        /// ResizeMainGrid rebuilds it on every size pass.
        /// </summary>
        private Grid main_grid;
        private TextBlock txt_last;
        private TextBlock txt_title;
        private DockPanel dockpanel_title;
        /// <summary>
        /// Made visible by ShowTipMessage when pushed trades arrive while the view is scrolled
        /// back. ShowDataToView hides it again once the window is back at the tail.
        /// </summary>
        private Border Tipborder;
        private TextBlock TipBlock;
        /// <summary>
        /// Column captions in the order time, price, count, bids count. InitListDataTable makes one
        /// DataTable column per entry, and the grids auto-generate columns from them, so the column
        /// indexes 0 to 3 used in ResizeCloumnWidth follow this order.
        /// </summary>
        private List<string> list_caption;
        /// <summary>
        /// Each caption constant serves as the DataTable column name, the DataRow key and the
        /// PropertyName matched in AutoGeneratingColumn, so renaming one changes all three uses at
        /// once.
        /// </summary>
        private const string DEAL_TIME = "时间";
        private const string PRICE = "成交";
        private const string COUNT = "现量";
        private const string BIDS_COUNT = "笔数";
        private string code_name;
        /// <summary>
        /// Reference price for the rise and fall colouring of the price cell in insert_to_dr.
        /// request_code_name sets it to the previous close, or to the previous settlement for
        /// futures and spot when that value is not NaN.
        /// </summary>
        private double pre_close;
        /// <summary>
        /// Running transaction_count of the last item stored in forward order. Each new item's bids
        /// count is the difference from this value. PreBidCountUp plays the same role for backward
        /// fetches triggered by the up keys.
        /// </summary>
        private int PreBidCount;
        private int PreBidCountUp;
        /// <summary>
        /// Divisor that turns the available grid height into grid_row_count in OnSizeChanged.
        /// </summary>
        private double row_height;
        private double main_grid_width;
        private double main_grid_height;
        /// <summary>
        /// Target width of one grid. The widget width divided by this value gives grid_count.
        /// </summary>
        private double grid_width;
        /// <summary>
        /// grid_row_count and grid_count stay zero until the first size pass, and RowCount is their
        /// product, so every method that pages or requests data does nothing until then.
        /// </summary>
        private int grid_row_count;
        private int grid_count;
        private CheckBox CheckBigBox;
        /// <summary>
        /// Parallel lists: grid i is bound to the DefaultView of table i, and both are rebuilt
        /// together on every resize.
        /// </summary>
        private List<DataGrid> list_grid;
        private List<DataTable> list_data_table;
        private string _price_format;
        private bool _is_show_bids_count;
        private bool _is_show_count;
        private Security _security;
        private List<QuoteField> _fields;
        private List<QuoteField> TradeFields;
        private List<QuoteField> TradeFieldsKCB;
        private WeldalioIcon QuitImage;
        private TextBox DownTexbox;
        private TextBox UpTexbox;
        /// <summary>
        /// Last non-negative selected index in CurrentDataGrid. GridSelectionChanged skips the -1
        /// produced by UnselectAll, so the value survives a move between grids.
        /// </summary>
        private int SelectIndex;
        /// <summary>
        /// Index into BigDataList of the trade shown in the first row of the first grid.
        /// _FilterFirstIndex does the same for FilterDataList.
        /// </summary>
        private int _FirstIndex;
        private int _FilterFirstIndex;
        private DataGrid CurrentDataGrid;
        private StackPanel second_panel;
        /// <summary>
        /// Every loaded trade keyed by its timestamp. DoHistoryData sorts it ascending after each
        /// load, and pushes append to it. FilterDataList holds the subset inside the volume bounds.
        /// </summary>
        private List<KeyValuePair<DateTime, BigTradeTransactionList>> BigDataList;
        private List<KeyValuePair<DateTime, BigTradeTransactionList>> FilterDataList;
        /// <summary>
        /// Common or Filter, set by the filter check box. IsAlreadyFilterMode records that the full
        /// history has been loaded once, so checking the box again only refilters the cache.
        /// </summary>
        private BigMode CurrentMode;
        private bool IsAlreadyFilterMode;
        /// <summary>
        /// Lower and upper volume bounds, in units of the market's ShareCountPerUnit as stored in
        /// item.Volume. Zero means that side has no bound.
        /// </summary>
        private int _DownVolumeCount;
        private int _UpVolumeCount;
        /// <summary>
        /// True while a backward fetch from DoKeyUp or DoPageUp is in flight. Up keys and up wheel
        /// steps are ignored until DoHistoryData or DoReplyDataUI clears it.
        /// </summary>
        private bool IsKeyOrPageUp;
        private double TimeFontSize;
        /// <summary>
        /// RowCount of the previous size pass. OnSizeChanged compares against it to fetch more
        /// history only when the page has grown.
        /// </summary>
        private int PreRowCount;
        /// <summary>
        /// Number of items asked for in the last history request. DoHistoryData compares the reply
        /// length with it to decide whether the extra boundary item arrived and can be dropped.
        /// </summary>
        private int RequestCount;
        /// <summary>
        /// Lock shared by every reader and writer of BigDataList and FilterDataList. The FirstIndex
        /// setters also take it while redrawing, which works because Monitor locks are re-entrant
        /// on the same thread.
        /// </summary>
        private object _sync;
        private Label LatestLabStr;
        private Label RisePercentageLabStr;
        private Label LatestLab;
        private Label RisePercentageLab;
        /// <summary>
        /// Active history subscription jobs. Each one is stopped and cleared before a new one is
        /// added, so at most one history job is kept at a time. LatestPushJobs does the same for
        /// the latest and rise-percentage subscription.
        /// </summary>
        private List<DataPushJob> HistoryPushJobs;
        private List<DataPushJob> LatestPushJobs;
        private bool _showExchangeTime;
        /// <summary>
        /// Items added by the current push batch. They are reset per batch and read by ShowPushData
        /// to tell whether the window was at the tail before the batch. FilterPushCount counts only
        /// the items that matched the filter.
        /// </summary>
        private int PushCount;
        private int FilterPushCount;
        /// <summary>
        /// Last QZXCCBHL value seen for items with volClass 16, 17 or 21, kept separately for
        /// backward (first_xsd) and forward (last_xsd) processing. RequestAllHistoryData resets
        /// both to zero.
        /// </summary>
        private int first_xsd;
        private int last_xsd;
        private string _componentId;

        /// <summary>
        /// Always reports true. Assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Counts under _sync so the value agrees with concurrent writes from SaveaDataToDir.
        /// </summary>
        private int GetBigDataListCount()
        {
            lock (_sync)
            {
                return BigDataList.Count;
            }
        }

        /// <summary>
        /// An out-of-range index returns a default DateTime (year 1) with an empty item. The
        /// backward fetches treat a year before 1970 as having nothing to anchor a request on.
        /// </summary>
        private KeyValuePair<DateTime, BigTradeTransactionList> GetCurIndexInfo(int index)
        {
            lock (_sync)
            {
                if (index >= 0 && index < BigDataList.Count)
                {
                    return BigDataList[index];
                }
                return new KeyValuePair<DateTime, BigTradeTransactionList>(default(DateTime), new BigTradeTransactionList(string.Empty, string.Empty, string.Empty, string.Empty));
            }
        }

        private int GetFilterDataListCount()
        {
            lock (_sync)
            {
                return FilterDataList.Count;
            }
        }

        private int RowCount
        {
            get
            {
                return grid_row_count * grid_count;
            }
        }

        /// <summary>
        /// The setter clamps to the range 0 to Count - RowCount, with Math.Max applied last, so a
        /// cache shorter than a page always starts at 0. For example, with 100 cached trades and 40
        /// rows, setting 75 gives 60. Every assignment redraws, even one that does not change the
        /// value.
        /// </summary>
        private int FirstIndex
        {
            get
            {
                return _FirstIndex;
            }
            set
            {
                lock (_sync)
                {
                    _FirstIndex = Math.Max(0, Math.Min(value, BigDataList.Count - RowCount));
                    ShowDataToView(_FirstIndex, BigDataList);
                }
            }
        }

        /// <summary>
        /// Same clamping and redraw as FirstIndex, applied to FilterDataList.
        /// </summary>
        private int FilterFirstIndex
        {
            get
            {
                return _FilterFirstIndex;
            }
            set
            {
                lock (_sync)
                {
                    _FilterFirstIndex = Math.Max(0, Math.Min(value, FilterDataList.Count - RowCount));
                    ShowDataToView(_FilterFirstIndex, FilterDataList);
                }
            }
        }

        /// <summary>
        /// Every assignment rebuilds the filter cache immediately through UpdateConditionCache,
        /// pairing the new value with the current upper bound.
        /// </summary>
        private int DownVolumeCount
        {
            get
            {
                return _DownVolumeCount;
            }
            set
            {
                _DownVolumeCount = value;
                UpdateConditionCache(UpVolumeCount, value);
            }
        }

        /// <summary>
        /// Mirror of DownVolumeCount, pairing the new upper bound with the current lower bound.
        /// </summary>
        private int UpVolumeCount
        {
            get
            {
                return _UpVolumeCount;
            }
            set
            {
                _UpVolumeCount = value;
                UpdateConditionCache(value, DownVolumeCount);
            }
        }

        /// <summary>
        /// The ListSettingEvent subscription is active only while the widget is visible.
        /// </summary>
        public override void SubscribeWhenVisible()
        {
            IEventAggregatorExtension.Subscribe<ListSettingEvent>(AggregatorInstance.EventAggregator, new Action<ListSettingEvent>(ListConfigChanged));
        }

        public override void UnSubscribeWhenDisvisible()
        {
            IEventAggregatorExtension.Unsubscribe<ListSettingEvent>(AggregatorInstance.EventAggregator, new Action<ListSettingEvent>(ListConfigChanged));
        }

        /// <summary>
        /// Re-derives the rise-percentage colour from the label's current text after trimming '%'.
        /// When the text does not parse, as with the "--" placeholder, the colour is left as it
        /// was.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            if (IsVisible)
            {
                double percentage = 0d;
                if (FieldValueExtension.TryValueAsDouble(RisePercentageLab.Content.ToString().TrimEnd('%'), out percentage))
                {
                    Dictionary<Field, object> values = new Dictionary<Field, object>() { { QuoteFields.rise_percentage, percentage } };
                    ContentControlExtension.SetForegroundKey(RisePercentageLab, FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, values, FieldValueColor.rise_fall_by_zero, FieldColorKeyCoverter.ConvertStatus.Normal));
                }
            }
        }

        /// <summary>
        /// Filtering takes effect only when the check box is on and at least one bound is non-zero.
        /// A checked box with empty inputs behaves like common mode.
        /// </summary>
        private bool IsFilterMode()
        {
            return CurrentMode != BigMode.Common && (UpVolumeCount != 0 || DownVolumeCount != 0);
        }

        /// <summary>
        /// Keyboard navigation across the grids. Left and Right are swallowed, and PageUp,
        /// PageDown, Up and Down move the selection or the data window through DoPageUp, DoKeyUp
        /// and DoKeyDown.
        /// </summary>
        private async void GridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
            // index stays 0 when CurrentDataGrid is not in list_grid, for example after a resize
            // has replaced the grids.
            int index = 0;
            for (int i = 0; i < list_grid.Count; i++)
            {
                if (CurrentDataGrid == list_grid[i])
                {
                    index = i;
                }
            }
            if (e.Key == Key.PageUp)
            {
                if (!IsKeyOrPageUp)
                {
                    await DoPageUp();
                }
                // The first row of the first grid is selected even when the page-up fetch was
                // skipped because one was already pending.
                if (list_grid.Count > 0)
                {
                    CurrentDataGrid.UnselectAll();
                    list_grid[0].Focus();
                    list_grid[0].SelectedIndex = 0;
                }
            }
            else if (e.Key == Key.PageDown)
            {
                // Moves the window forward by one full page. The setter clamps at the tail, and
                // the selection then goes to the last row of the last grid.
                if (IsFilterMode())
                {
                    FilterFirstIndex += RowCount;
                }
                else
                {
                    FirstIndex += RowCount;
                }
                if (list_grid.Count > 0 && list_data_table.Count > 0)
                {
                    CurrentDataGrid.UnselectAll();
                    list_grid[list_grid.Count - 1].Focus();
                    list_grid[list_grid.Count - 1].SelectedIndex = Math.Max(0, grid_row_count - 1);
                }
            }
            else if (e.Key == Key.Up)
            {
                if (!IsKeyOrPageUp)
                {
                    await DoKeyUp(1, index);
                }
            }
            else if (e.Key == Key.Down)
            {
                DoKeyDown(1, index);
            }
        }

        /// <summary>
        /// Handles three cases: moving within the current grid, moving into the tail of the
        /// previous grid, or, at the top of the first grid, scrolling the window back and fetching
        /// older trades when the cache start is reached. For example, with 30 rows per grid,
        /// SelectIndex 1 and count 3 in a later grid, the selection lands on row 28 of the previous
        /// grid.
        /// </summary>
        private async Task DoKeyUp(int count, int index)
        {
            if (SelectIndex >= count)
            {
                CurrentDataGrid.SelectedIndex = SelectIndex - count;
            }
            else if (CurrentDataGrid != list_grid[0])
            {
                CurrentDataGrid.UnselectAll();
                list_grid[index - 1].Focus();
                int selected = grid_row_count - count + SelectIndex;
                list_grid[index - 1].SelectedIndex = selected > 0 ? selected : 0;
            }
            else
            {
                // A fetch happens only at the very first row while the window is within count of
                // the cache start. Filter mode never fetches, because its data comes from the full
                // history.
                if (index == 0 && SelectIndex == 0 && FirstIndex <= count && !IsFilterMode())
                {
                    // Returns without fetching when the cache is empty or when the time cell of
                    // the last row of the last table converts to an empty string.
                    if (list_data_table[list_data_table.Count - 1].Rows[grid_row_count - 1][DEAL_TIME].ToString() == "" || GetBigDataListCount() <= 0)
                    {
                        return;
                    }
                    IsKeyOrPageUp = true;
                    // The request is anchored at the oldest cached time and asks for count + 3
                    // items. DoHistoryData uses the reply's first item as the PreBidCountUp
                    // baseline, drops it when the reply is full, and always drops the last item.
                    KeyValuePair<DateTime, BigTradeTransactionList> first = GetCurIndexInfo(0);
                    if (first.Key.Year < 1970)
                    {
                        return;
                    }
                    List<QuoteField> fields = TradeFields;
                    if (SecurityToBlock.instance.IsCYB_KCB(_security))
                    {
                        fields = TradeFieldsKCB;
                    }
                    DataResponseV2 rsp_v2 = await DataCenterExtension.RequestTradeHistoryV2(NewProtocol.DataCenter, _security, first.Key, count + 3, fields, (string)null, false, (string)null, "", default(DateTime?));
                    TradeHistoryReplyData reply = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));
                    // Assigned before DoHistoryData runs, which compares the reply length with it.
                    RequestCount = count + 3;
                    // Passing count makes DoHistoryData shift FirstIndex by (items added - count).
                    // For example, a full reply of 4 with count 1 adds 2 items, so FirstIndex
                    // grows by 1 and the view shows one row older than before.
                    DoHistoryData(reply, KeyAction.KeyUp, count);
                }
                else
                {
                    // Away from the fetch boundary, the selection stays on the top row and the
                    // window scrolls back by count. The setter stops it at 0.
                    CurrentDataGrid.SelectedIndex = 0;
                    if (IsFilterMode())
                    {
                        FilterFirstIndex -= count;
                    }
                    else
                    {
                        FirstIndex -= count;
                    }
                }
            }
        }

        /// <summary>
        /// Downward counterpart of DoKeyUp. It moves within the grid when the target row fits,
        /// otherwise it carries the overflow into the next grid or scrolls the window forward when
        /// already in the last grid. No fetch is needed because newer trades arrive by push.
        /// </summary>
        private void DoKeyDown(int count, int index)
        {
            if (SelectIndex + count < grid_row_count)
            {
                CurrentDataGrid.SelectedIndex = CurrentDataGrid.SelectedIndex + count;
                return;
            }
            // Already on the bottom row of the last grid, so only the window moves.
            if (index == list_grid.Count - 1 && SelectIndex == grid_row_count - 1)
            {
                if (IsFilterMode())
                {
                    FilterFirstIndex += count;
                    return;
                }
                FirstIndex += count;
                return;
            }
            if (CurrentDataGrid != list_grid[list_grid.Count - 1])
            {
                CurrentDataGrid.UnselectAll();
                list_grid[index + 1].Focus();
                // The overflow lands at the same offset in the next grid. For example, with 30
                // rows, SelectIndex 28 and count 3, the selection goes to row 1 of the next grid.
                list_grid[index + 1].SelectedIndex = Math.Max(-1, count - grid_row_count + SelectIndex);
                return;
            }
            // The target row is past the bottom of the last grid, so the selection is pinned to
            // the bottom row and the window scrolls forward by count.
            CurrentDataGrid.SelectedIndex = grid_row_count - 1;
            if (IsFilterMode())
            {
                FilterFirstIndex += count;
                return;
            }
            FirstIndex += count;
        }

        /// <summary>
        /// In filter mode this only scrolls FilterDataList back by a page. In common mode it
        /// scrolls back a page while FirstIndex is above 0, and fetches a page of older trades only
        /// once the window already starts at the cache's oldest item.
        /// </summary>
        private async Task DoPageUp()
        {
            if (IsFilterMode())
            {
                FilterFirstIndex -= RowCount;
            }
            else
            {
                if (FirstIndex > 0)
                {
                    FirstIndex -= RowCount;
                    return;
                }
                // Only FirstIndex 0 reaches this point, because positive values returned above and
                // the setter never goes below 0, so count is a full page.
                int count = 0;
                if (FirstIndex == 0)
                {
                    count = RowCount;
                }
                else
                {
                    count = RowCount - FirstIndex;
                }
                if (list_data_table[list_data_table.Count - 1].Rows[grid_row_count - 1][DEAL_TIME].ToString() == "" || GetBigDataListCount() <= 0)
                {
                    return;
                }
                IsKeyOrPageUp = true;
                KeyValuePair<DateTime, BigTradeTransactionList> first = GetCurIndexInfo(FirstIndex);
                if (first.Key.Year < 1970)
                {
                    return;
                }
                List<QuoteField> fields = TradeFields;
                if (SecurityToBlock.instance.IsCYB_KCB(_security))
                {
                    fields = TradeFieldsKCB;
                }
                // Two extra items are requested: the first seeds PreBidCountUp and is dropped when
                // the reply is full, and the last is always dropped in DoHistoryData.
                RequestCount = count + 2;
                DataResponseV2 rsp_v2 = await DataCenterExtension.RequestTradeHistoryV2(NewProtocol.DataCenter, _security, first.Key, count + 2, fields, (string)null, false, (string)null, "", default(DateTime?));
                TradeHistoryReplyData reply = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));
                // After the older items are prepended, index 0 is the newly fetched oldest trade.
                // The PageUp branch of GetFirstIndex subtracts a page, the setter clamps that to
                // 0, and the view redraws.
                DoHistoryData(reply, KeyAction.PageUp, 0);
            }
        }

        /// <summary>
        /// Recomputes the grid geometry and rebuilds grids and tables from scratch. For example, a
        /// 600 px page with a 30 px title gives a main height of 560, and with 20 px rows (560 -
        /// 30) / 20 gives 26 rows per grid. A non-positive row count falls back to 38, and a width
        /// narrower than one grid still gets 1 grid.
        /// </summary>
        private void OnSizeChanged()
        {
            if (page_grid.ActualHeight == 0d || page_grid.ActualWidth == 0d)
            {
                return;
            }
            main_grid_height = page_grid.ActualHeight - dockpanel_title.ActualHeight - 10d;
            main_grid_width = ActualWidth;
            grid_row_count = (int)((main_grid_height - 30d) / row_height) <= 0 ? 38 : (int)((main_grid_height - 30d) / row_height);
            grid_count = (int)(main_grid_width / grid_width) == 0 ? 1 : (int)(main_grid_width / grid_width);
            InitListGrid();
            InitListDataTable();
            ResizeMainGrid();
            ResizeCloumnWidth();
            // More history is fetched only when the page grew, the cache cannot fill the new page
            // and the full history has not yet been loaded for filtering. Otherwise the window
            // jumps to the tail of whichever list is active.
            if (PreRowCount > 0 && RowCount > PreRowCount && GetBigDataListCount() < RowCount && !IsAlreadyFilterMode)
            {
                request_transaction_history_data();
            }
            else if (IsFilterMode())
            {
                FilterFirstIndex = GetFilterDataListCount() - RowCount;
            }
            else
            {
                FirstIndex = GetBigDataListCount() - RowCount;
            }
            // The first pass leaves PreRowCount at 0, so it never fetches here. The first load
            // comes from Loaded, the Security setter or StartDataFeed.
            PreRowCount = RowCount;
        }

        /// <summary>
        /// The panel's constructor, in the older 058 widget's order (InitTitleBar sets the labels'
        /// resource keys here): size and load handlers, then the page grid and title bar, shown
        /// through the default layout.
        /// </summary>
        public BigTradeHistoryWidget(ViewableModule parent_module) : base(parent_module)
        {
            this.SizeChanged += (sender, e) => OnSizeChanged();
            // request_code_name returns at once while RowCount is 0, so this load does nothing
            // until a size pass has set the grid counts.
            this.Loaded += (sender, e) => security_request_data();
            InitPageGrid();
            InitTitleBar();
            base.Child = CreateDefaultLayout();
        }

        public UserControl CreateDefaultLayout()
        {
            UserControl layout = new UserControl();
            layout.Content = page_grid;
            WidgetExtension.SetDefaultFontConfig(layout);
            return layout;
        }

        /// <summary>
        /// Ignores a value equal to the current security. A new security hides the tip and
        /// recomputes the bids-count and count-only column flags, which the grid Loaded handlers
        /// read when they size columns. Data is requested only while visible.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                if (value == _security)
                {
                    return;
                }
                _security = value;
                Tipborder.Visibility = Visibility.Collapsed;
                // Markets in this list get the fourth, bids-count column.
                _is_show_bids_count = _security.Market.IsOneOf(new Market[] { Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD, Markets.ShanghaiCDR });
                // The foreign-exchange markets, and any market for which IsNeedReveal is true, use
                // the two-column layout that hides the count and bids-count columns.
                _is_show_count = _security.Market.IsOneOf(new Market[] { Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange }) || MarketTypeExtension.IsNeedReveal(_security.Market);
                if (!IsVisible)
                {
                    return;
                }
                security_request_data();
            }
        }

        /// <summary>
        /// Shows the volume filter controls only for Shanghai/Shenzhen A shares, B shares, CDRs,
        /// bonds and funds, then starts the snapshot request, which chains into the history
        /// request.
        /// </summary>
        private void security_request_data()
        {
            if (MarketTypeExtension.IsOneOfShanghaiShenzhenStockA(_security.Market) || MarketTypeExtension.IsOneOfStockB(_security.Market) || SecurityToBlock.instance.IsCdrSecurity(_security) || MarketTypeExtension.IsOneofBonds(_security.Market) || MarketTypeExtension.IsOneOfFund(_security.Market))
            {
                second_panel.Visibility = Visibility.Visible;
            }
            else
            {
                second_panel.Visibility = Visibility.Collapsed;
            }
            request_code_name();
        }

        /// <summary>
        /// Loads the newest RowCount + 1 trades for the initial page, then replaces the history
        /// push subscription. The caches are cleared only after the reply arrives, so the old rows
        /// stay on screen during the request.
        /// </summary>
        private async void request_transaction_history_data()
        {
            RequestCount = RowCount + 1;
            List<QuoteField> list_field = TradeFields;
            if (SecurityToBlock.instance.IsCYB_KCB(_security))
            {
                list_field = TradeFieldsKCB;
            }
            DataResponseV2 rsp_v2 = await DataCenterExtension.RequestTradeHistoryV2(NewProtocol.DataCenter, _security, 0, RowCount + 1, list_field, (string)null, false, (string)null, "", default(DateTime?));
            TradeHistoryReplyData reply = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));
            BigDataList.Clear();
            FilterDataList.Clear();
            // The bid baselines are reset so the first stored item starts from zero, unless
            // DoHistoryData seeds PreBidCount from the extra first item.
            PreBidCount = 0;
            PreBidCountUp = 0;
            DoHistoryData(reply, KeyAction.None, 0);
            if (HistoryPushJobs != null)
            {
                PushJobsExtension.Stop(HistoryPushJobs);
            }
            HistoryPushJobs?.Clear();
            // The subscription is skipped while hidden, leaving no history job running.
            if (IsVisible)
            {
                DataPushJob job = DataCenterExtension.SubscribeTradeHistoryV2(NewProtocol.DataCenter, Security, list_field);
                job.Pushed += HistoryPushJobr_Pushed;
                HistoryPushJobs.Add(job);
            }
        }

        /// <summary>
        /// Refreshes the title values only when the push changed latest or rise_percentage for the
        /// current security. _security is copied into a local first, so the check and the update
        /// use the same instance.
        /// </summary>
        private void LatestPushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            DataResponseV2 response = data_response as DataResponseV2;
            Dictionary<Security, List<QuoteField>> changed = response.AsPushChanged();
            Security security = _security;
            if (changed.ContainsKey(security))
            {
                List<QuoteField> fields = changed[security];
                if (fields.Contains(QuoteFields.latest) || fields.Contains(QuoteFields.rise_percentage))
                {
                    GenericSubscribePushData pushData = new GenericSubscribePushData(response, new QuoteField[] { QuoteFields.latest, QuoteFields.rise_percentage });
                    UpdateInfo(security, (Dictionary<Field, object>)pushData.find_data_by_security(security));
                }
            }
        }

        /// <summary>
        /// Each push is parsed and appended as a Subscribe batch, which also feeds FilterDataList
        /// and may show the tip.
        /// </summary>
        private void HistoryPushJobr_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            TradeHistoryReplyData reply = new TradeHistoryReplyData(data_response as DataResponseV2);
            done_subscribe_data(reply, KeyAction.Subscribe);
        }

        /// <summary>
        /// Fills one row from a cached item. The price colour compares against pre_close with a
        /// 1e-06 tolerance, so equal prices use the unchanged colour, higher prices rise and
        /// anything else falls. For example, with pre_close 10.00, a price of 10.05 is a rise. The
        /// arrow image compares against the previous row's price, which prePrice carries from row
        /// to row.
        /// </summary>
        private void insert_to_dr(BigTradeTransactionList item, DataRow dr, ref double prePrice)
        {
            dr[DEAL_TIME] = new BigTradeRowValue("", null, ThickNessHelper.zero, null, item.m_time, TimeFontSize);
            dr[BIDS_COUNT] = new BigTradeItemDataValue(item.m_bidscount, BrushKeys.DataFieldValue);
            string brushKey = BrushKeys.DataFall;
            double price = 0d;
            // An empty or unparsable price leaves price at 0.
            double.TryParse(item.m_price, out price);
            if (price - pre_close > -1e-06 && price - pre_close < 1e-06)
            {
                brushKey = BrushKeys.DataUnchanged;
            }
            else if (price > pre_close)
            {
                brushKey = BrushKeys.DataRise;
            }
            dr[PRICE] = new BigTradeRowValue(to_text_convert(item, "price"), TradeDetails.TradeDetailHelpers.GetPriceImage(price, prePrice, _security, false), ThickNessHelper.zero, brushKey, "", 2d);
            // The count colour comes from the bids field: "5" maps to rise, "1" to fall and any
            // other value to unchanged.
            brushKey = item.bids == "5" ? BrushKeys.DataRise : item.bids == "1" ? BrushKeys.DataFall : BrushKeys.DataUnchanged;
            dr[COUNT] = new BigTradeItemDataValue(to_text_convert(item, "count"), brushKey);
            prePrice = price;
        }

        /// <summary>
        /// Invoke is synchronous, so the pushing thread waits until the batch is stored and the
        /// view updated. Pushed items are appended without the sort that DoHistoryData runs.
        /// </summary>
        public void done_subscribe_data(TradeHistoryReplyData pushdata, KeyAction KeyAction)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                PushCount = 0;
                FilterPushCount = 0;
                foreach (TradeHistroyDataItem item in pushdata.data)
                {
                    SaveaDataToDir(item, KeyAction);
                    PushCount++;
                }
                ShowPushData();
            }));
        }

        /// <summary>
        /// Follows the tail when the window was at the tail before this batch, or when the cache is
        /// still about a page long. Otherwise it shows the tip. For example, with 100 cached
        /// trades, 40 rows and 3 pushed, lastIndex is 60: a window at 57 jumps to 60, while a
        /// window at 20 stays and the tip slides in.
        /// </summary>
        private void ShowPushData()
        {
            if (IsFilterMode())
            {
                int lastFilterIndex = GetFilterDataListCount() - RowCount;
                if (lastFilterIndex <= FilterPushCount || FilterFirstIndex == lastFilterIndex - FilterPushCount)
                {
                    FilterFirstIndex = GetFilterDataListCount() - RowCount;
                    return;
                }
                if (FilterFirstIndex < lastFilterIndex - FilterPushCount)
                {
                    ShowTipMessage();
                    return;
                }
            }
            else
            {
                int lastIndex = GetBigDataListCount() - RowCount;
                if (lastIndex <= PushCount || FirstIndex == lastIndex - PushCount)
                {
                    FirstIndex = GetBigDataListCount() - RowCount;
                    return;
                }
                if (FirstIndex < lastIndex - PushCount)
                {
                    ShowTipMessage();
                }
            }
        }

        /// <summary>
        /// Positions the window after a history reply. KeyUp and KeyDown move it by one, PageUp
        /// moves it back a page, Subscribe leaves it alone, and None or any other action jumps to
        /// the tail. Filter either rebuilds the filter cache, which positions the filter window, or
        /// jumps to the common tail.
        /// </summary>
        private void GetFirstIndex(KeyAction KeyAction)
        {
            // No grids exist before the first size pass, so there is nothing to position.
            if (RowCount <= 0)
            {
                return;
            }
            switch (KeyAction)
            {
                case KeyAction.KeyUp:
                    FirstIndex -= 1;
                    return;
                case KeyAction.KeyDown:
                    FirstIndex += 1;
                    return;
                case KeyAction.PageUp:
                    FirstIndex -= RowCount;
                    return;
                case KeyAction.Filter:
                    if (IsFilterMode())
                    {
                        UpdateConditionCache(UpVolumeCount, DownVolumeCount);
                        return;
                    }
                    FirstIndex = GetBigDataListCount() - RowCount;
                    return;
                case KeyAction.Subscribe:
                    break;
                default:
                    FirstIndex = GetBigDataListCount() - RowCount;
                    break;
            }
        }

        /// <summary>
        /// Copies RowCount items starting at CacheIndex into the tables. Flat row r goes to table r
        /// / rowsPerTable; for example, with 30 rows per table, row 45 fills row 15 of table 1 with
        /// item CacheIndex + 45. Rows beyond the data are blanked. The callers are the clamping
        /// setters, which keep row + CacheIndex inside DataList.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, BigTradeTransactionList>> DataList)
        {
            if (list_data_table.Count <= 0)
            {
                return;
            }
            int dataCount = DataList.Count;
            int rowsPerTable = list_data_table[0].Rows.Count;
            int tableCount = list_data_table.Count;
            double prePrice = 0d;
            // Seeds prePrice from the item just before the window, so the first visible row's
            // arrow compares with its real predecessor instead of 0.
            if (CacheIndex > 0)
            {
                double.TryParse(DataList[CacheIndex - 1].Value.m_price, out prePrice);
            }
            for (int table = 0; table < tableCount; table++)
            {
                for (int row = 0; row < RowCount; row++)
                {
                    if (row >= rowsPerTable * table && row < rowsPerTable * (table + 1))
                    {
                        int rowInTable = row - table * rowsPerTable;
                        DataRow dataRow = list_data_table[table].Rows[rowInTable];
                        if (row < dataCount)
                        {
                            insert_to_dr(DataList[row + CacheIndex].Value, dataRow, ref prePrice);
                        }
                        else
                        {
                            insert_to_dr(new BigTradeTransactionList("", "", "", ""), dataRow, ref prePrice);
                        }
                    }
                }
            }
            // Reaching the tail of the active list hides the new-data tip.
            if (IsFilterMode())
            {
                if (FilterFirstIndex == FilterDataList.Count - RowCount)
                {
                    Tipborder.Visibility = Visibility.Collapsed;
                    return;
                }
            }
            else if (FirstIndex == BigDataList.Count - RowCount)
            {
                Tipborder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Blanks every visible row without touching the caches. MarketChanged uses it so stale
        /// rows disappear before the feed restarts.
        /// </summary>
        private void ClearAllRowData()
        {
            if (list_data_table.Count <= 0)
            {
                return;
            }
            int rowsPerTable = list_data_table[0].Rows.Count;
            int tableCount = list_data_table.Count;
            double prePrice = 0d;
            for (int table = 0; table < tableCount; table++)
            {
                for (int row = 0; row < RowCount; row++)
                {
                    if (row >= rowsPerTable * table && row < rowsPerTable * (table + 1))
                    {
                        int rowInTable = row - table * rowsPerTable;
                        DataRow dataRow = list_data_table[table].Rows[rowInTable];
                        insert_to_dr(new BigTradeTransactionList("", "", "", ""), dataRow, ref prePrice);
                    }
                }
            }
        }

        /// <summary>
        /// Tipborder is added after the grids, so it is drawn above the last grid's column.
        /// </summary>
        private void ResizeMainGrid()
        {
            main_grid.Children.Clear();
            main_grid.ColumnDefinitions.Clear();
            for (int i = 0; i < grid_count; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                main_grid.ColumnDefinitions.Add(column);
                column.Width = GridLength.Auto;
            }
            foreach (DataGrid grid in list_grid)
            {
                main_grid.Children.Add(grid);
            }
            main_grid.Children.Add(Tipborder);
            Grid.SetColumn(Tipborder, Math.Max(0, grid_count - 1));
        }

        /// <summary>
        /// The time and price columns hold BigTradeRowValue, which carries text, image and font
        /// size, and the other columns hold BigTradeItemDataValue, which carries text and a brush
        /// key. Every row is created up front with empty values, so ShowDataToView only overwrites
        /// existing rows.
        /// </summary>
        private void InitListDataTable()
        {
            list_data_table.Clear();
            for (int i = 0; i < grid_count; i++)
            {
                DataTable table = new DataTable();
                list_data_table.Add(table);
                foreach (string caption in list_caption)
                {
                    DataColumn column = null;
                    if (caption.Equals(PRICE) || caption.Equals(DEAL_TIME))
                    {
                        column = new DataColumn(caption, typeof(BigTradeRowValue));
                        table.Columns.Add(column);
                    }
                    else
                    {
                        column = new DataColumn(caption, typeof(BigTradeItemDataValue));
                        table.Columns.Add(column);
                    }
                }
            }
            foreach (DataTable table in list_data_table)
            {
                for (int row = 0; row < grid_row_count; row++)
                {
                    table.Rows.Add();
                    DataRow dataRow = table.Rows[row];
                    dataRow[DEAL_TIME] = new BigTradeRowValue("", null, ThickNessHelper.zero, null, "", Weldalio.UI.Theme.Fonts.Smaller);
                    dataRow[PRICE] = new BigTradeRowValue("", null, ThickNessHelper.zero, null, "", Weldalio.UI.Theme.Fonts.Smaller);
                    dataRow[COUNT] = new BigTradeItemDataValue("", null);
                    dataRow[BIDS_COUNT] = new BigTradeItemDataValue("", null);
                }
            }
        }

        /// <summary>
        /// Creates fresh read-only grids with sorting, resizing, reordering and copying turned off.
        /// The row height shares the main height after 31 px are left for the header.
        /// AutoGeneratingColumn sends the price and time captions to their template columns and
        /// every other caption to BindTemplateColumn.
        /// </summary>
        private void InitListGrid()
        {
            list_grid.Clear();
            for (int i = 0; i < grid_count; i++)
            {
                DataGrid grid = new DataGrid();
                list_grid.Add(grid);
                grid.IsReadOnly = true;
                grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
                grid.CanUserResizeColumns = false;
                grid.CanUserReorderColumns = false;
                grid.CanUserSortColumns = false;
                grid.BorderThickness = new Thickness(0d, 1d, 1d, 0d);
                grid.RowHeight = (main_grid_height - 31d) / grid_row_count;
                Grid.SetColumn(grid, i);
                grid.AutoGeneratingColumn += (sender, e) =>
                {
                    if (e.PropertyName == PRICE)
                    {
                        BindTemplateColumnWithCount(e);
                        return;
                    }
                    if (e.PropertyName == DEAL_TIME)
                    {
                        BindTemplateColumnWithTime(e);
                        return;
                    }
                    BindTemplateColumn(sender, e);
                };
            }
        }

        /// <summary>
        /// Binding ItemsSource starts column auto-generation and wires the per-grid handlers.
        /// Because the grids are rebuilt on each resize, the handlers are attached to new instances
        /// each time.
        /// </summary>
        private void ResizeCloumnWidth()
        {
            for (int i = 0; i < list_grid.Count; i++)
            {
                list_grid[i].ItemsSource = list_data_table[i].DefaultView;
                list_grid[i].Name = "grid" + i.ToString();
                list_grid[i].SelectionMode = DataGridSelectionMode.Single;
                list_grid[i].VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                list_grid[i].HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                list_grid[i].PreviewKeyDown += GridKeyDown;
                list_grid[i].PreviewMouseWheel += (sender, e) =>
                {
                    OnMouseWheelAsync(sender, e);
                };
                list_grid[i].MouseDoubleClick += (sender, e) =>
                {
                    OnMouseDoubleClick(sender, e);
                };
                DataGrid _grid = list_grid[i];
                // Splits the per-grid width evenly. With bids count shown, each of 4 columns gets
                // a quarter and the last is 4 px narrower; for example, a 1200 px main grid with 3
                // grids gives 100, 100, 100 and 96. The count-only layout uses halves and the
                // default layout uses thirds.
                list_grid[i].Loaded += (sender, e) =>
                {
                    _grid.Columns[2].Visibility = Visibility.Visible;
                    if (_is_show_bids_count)
                    {
                        _grid.Columns[3].Visibility = Visibility.Visible;
                        for (int column = 0; column < 3; column++)
                        {
                            _grid.Columns[column].Width = main_grid.ActualWidth / grid_count / 4d;
                        }
                        _grid.Columns[3].Width = main_grid.ActualWidth / grid_count / 4d - 4d;
                    }
                    else if (_is_show_count)
                    {
                        _grid.Columns[2].Visibility = Visibility.Collapsed;
                        _grid.Columns[3].Visibility = Visibility.Collapsed;
                        for (int column = 0; column < 2; column++)
                        {
                            _grid.Columns[column].Width = main_grid.ActualWidth / grid_count / 2d;
                        }
                        _grid.Columns[1].Width = main_grid.ActualWidth / grid_count / 2d - 4d;
                    }
                    else
                    {
                        _grid.Columns[3].Visibility = Visibility.Collapsed;
                        for (int column = 0; column < 2; column++)
                        {
                            _grid.Columns[column].Width = main_grid.ActualWidth / grid_count / 3d;
                        }
                        _grid.Columns[2].Width = main_grid.ActualWidth / grid_count / 3d - 4d;
                    }
                    // Each grid's Loaded puts the selection and focus back on the first row of the
                    // first grid.
                    list_grid[0].SelectedIndex = 0;
                    list_grid[0].Focus();
                };
                list_grid[i].SelectionChanged += (sender, e) =>
                {
                    GridSelectionChanged(sender, e);
                };
                // Clears the selection in every other grid, so only one row across all grids is
                // selected.
                list_grid[i].PreviewMouseDown += (sender, e) =>
                {
                    DataGrid clicked = (DataGrid)sender;
                    foreach (DataGrid grid in list_grid)
                    {
                        if (grid != clicked)
                        {
                            grid.UnselectAll();
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Records the double-click in the op log, switches to the quotation page, then runs the
        /// keyboard_elf_result_cast command with the current security against the parent window.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs() { new_security = _security, from_type = (where_from_type)4 };
            BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.d_click);
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, (KeyboardElfResultCastArgs)null);
            ((RoutedCommand)((ConsoleCommand)ConsoleCommands.keyboard_elf_result_cast).command).Execute(args, (IInputElement)ParentWindow);
        }

        /// <summary>
        /// A wheel step moves by the system scroll length, capped at one row less than a grid's
        /// height so a single step never passes a whole grid. The sign of Delta picks the
        /// direction.
        /// </summary>
        private async void OnMouseWheelAsync(object sender, MouseWheelEventArgs e)
        {
            Key key = e.Delta < 0 ? Key.Down : Key.Up;
            int count = Helpers.system_scrollwheel_length;
            if (count >= grid_row_count)
            {
                count = grid_row_count - 1;
            }
            int index = 0;
            for (int i = 0; i < list_grid.Count; i++)
            {
                if (CurrentDataGrid == list_grid[i])
                {
                    index = i;
                }
            }
            // While an up-fetch is pending, an up-wheel is ignored.
            if (key == Key.Up)
            {
                if (!IsKeyOrPageUp)
                {
                    await DoKeyUp(count, index);
                }
            }
            else
            {
                DoKeyDown(count, index);
            }
        }

        /// <summary>
        /// Tracks which grid raised the last selection change. The -1 that UnselectAll produces is
        /// not stored, so SelectIndex keeps the last real row.
        /// </summary>
        private void GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            CurrentDataGrid = grid;
            if (CurrentDataGrid.SelectedIndex != -1)
            {
                SelectIndex = CurrentDataGrid.SelectedIndex;
            }
        }

        /// <summary>
        /// Returns early for a bad security or before the first size pass. The price format is "F"
        /// plus the code's decimal count, for example "F2" for two decimals. pre_settlement is
        /// added to _fields only for futures and spot and removed otherwise, before the snapshot
        /// request.
        /// </summary>
        private async void request_code_name()
        {
            if (Security.IsNullOrBad(Security) || RowCount <= 0)
            {
                return;
            }
            _price_format = "F" + collection_profile.GetCodeDecimal(_security).ToString();
            if (MarketTypeExtension.IsFutureOrSpot(Security.Market) && !_fields.Contains(QuoteFields.pre_settlement))
            {
                _fields.Add(QuoteFields.pre_settlement);
            }
            if (!MarketTypeExtension.IsFutureOrSpot(Security.Market) && _fields.Contains(QuoteFields.pre_settlement))
            {
                _fields.Remove(QuoteFields.pre_settlement);
            }
            RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(await DataCenterExtension.RequestRealTimeV2WithCache(NewProtocol.DataCenter, new List<Security>() { _security }, _fields, "", default(DateTime?)), _fields);
            // A reply without the current security stops the chain, so neither the history request
            // nor the subscriptions start.
            if (!reply.Data.ContainsKey(_security))
            {
                return;
            }
            code_name = FieldValueExtension.ValueAsString(reply.Data[_security][QuoteFields.security_name]);
            Dictionary<Field, object> values = reply.Data[Security];
            object value;
            if (values.TryGetValue(QuoteFields.prev_close, out value))
            {
                pre_close = FieldValueExtension.ValueAsDouble(values[QuoteFields.prev_close]);
                if (MarketTypeExtension.IsFutureOrSpot(Security.Market))
                {
                    double settlement = FieldValueExtension.ValueAsDouble(values[QuoteFields.pre_settlement]);
                    if (!double.IsNaN(settlement))
                    {
                        pre_close = settlement;
                    }
                }
            }
            // The history request and the latest subscription start only after the snapshot, so
            // pre_close is set before any rows are coloured.
            UpdateInfo(Security, values);
            request_transaction_history_data();
            DoSubScribe();
        }

        /// <summary>
        /// Replaces the latest and rise-percentage subscription. While hidden, the old job is
        /// stopped and none is started.
        /// </summary>
        private void DoSubScribe()
        {
            if (LatestPushJobs != null)
            {
                PushJobsExtension.Stop(LatestPushJobs);
            }
            LatestPushJobs?.Clear();
            if (IsVisible)
            {
                DataPushJob job = DataCenterExtension.SubscribeRealtimeV2(NewProtocol.DataCenter, Security, new List<QuoteField>() { QuoteFields.latest, QuoteFields.rise_percentage });
                job.Pushed += LatestPushJob_Pushed;
                LatestPushJobs.Add(job);
            }
        }

        /// <summary>
        /// Replies without a latest value are ignored. The text is formatted on the calling thread,
        /// and the UI update is skipped if the security changed in the meantime, so a late reply
        /// for a previous security cannot overwrite the title.
        /// </summary>
        private void UpdateInfo(Security sec, Dictionary<Field, object> dic)
        {
            if (!dic.ContainsKey(QuoteFields.latest))
            {
                return;
            }
            string latesttext = "--";
            string percentagetext = "--";
            latesttext = FieldTextConverter.Convert(Security, QuoteFields.latest, dic, FieldValueFormat.etfPrecise);
            percentagetext = FieldTextConverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueFormat.percentage);
            Dispatcher.Invoke(new Action(() =>
            {
                if (_security.Equals(sec))
                {
                    txt_title.Text = code_name + " " + _security.Code.ToString() + " 成交明细";
                    ContentControlExtension.SetForegroundKey(LatestLab, FieldColorKeyCoverter.Convert(Security, QuoteFields.latest, dic, FieldValueColor.rise_fall_by_preclose, FieldColorKeyCoverter.ConvertStatus.Normal));
                    ContentControlExtension.SetForegroundKey(RisePercentageLab, FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueColor.rise_fall_by_zero, FieldColorKeyCoverter.ConvertStatus.Normal));
                    LatestLab.Content = latesttext;
                    RisePercentageLab.Content = percentagetext;
                }
            }));
        }

        /// <summary>
        /// The "time" and "count" ids return the stored strings, and unknown ids return "". A
        /// non-empty price is re-parsed and formatted with _price_format, so "12.3" becomes "12.30"
        /// with "F2". Without a format it is right-aligned to 7 characters, as in "  12.30".
        /// </summary>
        public string to_text_convert(BigTradeTransactionList trade, string text_id)
        {
            switch (text_id)
            {
                case "time":
                    return trade.m_time;
                case "price":
                    break;
                case "count":
                    return trade.m_count;
                default:
                    return "";
            }
            if (trade.m_price == string.Empty || trade.m_price.Length == 0)
            {
                return trade.m_price;
            }
            double price = Convert.ToDouble(trade.m_price);
            if (!string.IsNullOrEmpty(_price_format))
            {
                return price.ToString(_price_format);
            }
            return string.Format("{0,7:f2}", price);
        }

        /// <summary>
        /// The captions are added in the order that later fixes the grid column order.
        /// </summary>
        private void InitPageGrid()
        {
            RowDefinition titleRow = new RowDefinition();
            page_grid.RowDefinitions.Add(titleRow);
            page_grid.RowDefinitions[0].Height = new GridLength(30d, GridUnitType.Pixel);
            RowDefinition contentRow = new RowDefinition();
            page_grid.RowDefinitions.Add(contentRow);
            Grid.SetRow(dockpanel_title, 0);
            page_grid.Children.Add(dockpanel_title);
            Grid.SetRow(main_grid, 1);
            page_grid.Children.Add(main_grid);
            list_caption.Add(DEAL_TIME);
            list_caption.Add(PRICE);
            list_caption.Add(COUNT);
            list_caption.Add(BIDS_COUNT);
        }

        /// <summary>
        /// Builds the title row, docked left, and the filter row (check box plus lower and upper
        /// bound text boxes), which fills the remaining space and is centered. txt_last is docked
        /// right.
        /// </summary>
        private void InitTitleBar()
        {
            dockpanel_title.LastChildFill = true;
            StackPanel titlePanel = new StackPanel() { Orientation = Orientation.Horizontal };
            Label quitLabel = new Label()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Content = QuitImage,
                BorderThickness = ThickNessHelper.zero,
                Margin = new Thickness(0d, 0d, 10d, 0d),
                ToolTip = "返回"
            };
            quitLabel.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // Clicking the quit label sends a synthesized key press through keybd_event.
                WinApi.keybd_event((byte)27, (byte)0, 0, 0);
            };
            titlePanel.Children.Add(quitLabel);
            titlePanel.Children.Add(txt_title);
            titlePanel.Children.Add(LatestLabStr);
            titlePanel.Children.Add(LatestLab);
            titlePanel.Children.Add(RisePercentageLabStr);
            titlePanel.Children.Add(RisePercentageLab);
            second_panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                Visibility = Visibility.Collapsed
            };
            CheckBigBox = new CheckBox()
            {
                Margin = new Thickness(5d, 0d, 5d, 0d),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsTabStop = false
            };
            ContentControlExtension.SetContentKey(CheckBigBox, "BigTradeHistory.Filter");
            TextBlock downText = new TextBlock() { Margin = new Thickness(10d, 0d, 5d, 0d) };
            downText.SetResourceReference(TextBlock.TextProperty, "BigTradeHistory.DDXX");
            DownTexbox = MakeTexBox();
            // Invalid or empty text counts as 0, and the caret is kept at the end. The bound is
            // set at Background priority, so rebuilding the filter cache runs after input handling
            // rather than inside TextChanged.
            DownTexbox.TextChanged += (sender, e) =>
            {
                Tipborder.Visibility = Visibility.Collapsed;
                int count = 0;
                int.TryParse(DownTexbox.Text, out count);
                DownTexbox.SelectionStart = DownTexbox.Text.Length;
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    DownVolumeCount = count;
                }));
            };
            TextBlock upText = new TextBlock() { Margin = new Thickness(10d, 0d, 5d, 0d) };
            upText.SetResourceReference(TextBlock.TextProperty, "BigTradeHistory.DDSX");
            UpTexbox = MakeTexBox();
            UpTexbox.TextChanged += (sender, e) =>
            {
                Tipborder.Visibility = Visibility.Collapsed;
                int count = 0;
                int.TryParse(UpTexbox.Text, out count);
                UpTexbox.SelectionStart = UpTexbox.Text.Length;
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    UpVolumeCount = count;
                }));
            };
            // Unchecking disables the inputs and returns to the common list's tail. The typed
            // bounds are kept for the next check.
            CheckBigBox.Unchecked += (sender, e) =>
            {
                DownTexbox.IsEnabled = false;
                UpTexbox.IsEnabled = false;
                CurrentMode = BigMode.Common;
                FirstIndex = GetBigDataListCount() - RowCount;
            };
            // The first check loads the full history for filtering, and later checks only refilter
            // the cache. IsAlreadyFilterMode is set before the asynchronous load completes, so a
            // quick second toggle does not start another load.
            CheckBigBox.Checked += (sender, e) =>
            {
                DownTexbox.IsEnabled = true;
                UpTexbox.IsEnabled = true;
                CurrentMode = BigMode.Filter;
                if (!IsAlreadyFilterMode)
                {
                    RequestAllHistoryData();
                }
                else
                {
                    UpdateConditionCache(UpVolumeCount, DownVolumeCount);
                }
                IsAlreadyFilterMode = true;
            };
            // A click anywhere outside the two text boxes returns focus to the current grid, so
            // the keys keep navigating.
            PreviewMouseDown += (sender, e) =>
            {
                Point position = Mouse.GetPosition(this);
                IInputElement downHit = DownTexbox.InputHitTest(position);
                IInputElement upHit = UpTexbox.InputHitTest(position);
                if (downHit == null && upHit == null)
                {
                    CurrentDataGrid.Focus();
                }
            };
            second_panel.Children.Add(CheckBigBox);
            second_panel.Children.Add(downText);
            second_panel.Children.Add(DownTexbox);
            second_panel.Children.Add(upText);
            second_panel.Children.Add(UpTexbox);
            DockPanel.SetDock(titlePanel, Dock.Left);
            DockPanel.SetDock(second_panel, Dock.Left);
            DockPanel.SetDock(txt_last, Dock.Right);
            dockpanel_title.Children.Add(titlePanel);
            dockpanel_title.Children.Add(txt_last);
            dockpanel_title.Children.Add(second_panel);
            txt_title.HorizontalAlignment = HorizontalAlignment.Center;
            txt_title.VerticalAlignment = VerticalAlignment.Center;
            txt_title.Text = "";
            TextBlockExtension.SetFontSizeKey(txt_title, FontKeys.Bigger);
            TextBlockExtension.SetFontSizeKey(txt_last, FontKeys.Smaller);
        }

        /// <summary>
        /// Builds a plain text column, right-aligned with an 8 px right margin, for captions that
        /// have no template. The foreground comes from color_convert with type_id 0 applied to the
        /// whole cell value, except in the time column.
        /// </summary>
        private void BindTemplateColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            Style cellStyle = Weldalio.UI.Theme.MakeCellStyleCopy();
            Style elementStyle = new Style(typeof(TextBlock));
            elementStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            Binding binding = new Binding(e.PropertyName);
            column.Binding = binding;
            DataGridColumnHeader header = new DataGridColumnHeader() { Content = e.PropertyName };
            if (e.PropertyName == PRICE)
            {
                header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            }
            else
            {
                header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
            }
            header.SetValue(Control.PaddingProperty, new Thickness(0d, 0d, 8d, 0d));
            elementStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0d, 0d, 8d, 0d)));
            column.Header = header;
            Binding foregroundBinding = new Binding(e.PropertyName);
            color_convert converter = new color_convert();
            foregroundBinding.Converter = converter;
            converter.type_id = 0;
            if (e.PropertyName != DEAL_TIME)
            {
                cellStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, foregroundBinding));
            }
            column.CellStyle = cellStyle;
            column.ElementStyle = elementStyle;
            e.Column = column;
        }

        /// <summary>
        /// Price cell: a text block followed by a fixed 8 by 12 image, centered in the cell. Three
        /// SpecialConvert instances with _id 1, 2 and 3 read the text, the image source and the
        /// foreground from the same cell value.
        /// </summary>
        private void BindTemplateColumnWithCount(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridColumnHeader header = new DataGridColumnHeader() { Content = e.PropertyName };
            header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            DataGridTemplateColumn column = new DataGridTemplateColumn() { Header = header };
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.SetValue(DockPanel.LastChildFillProperty, false);
            panel.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(DockPanel.DockProperty, Dock.Left);
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(DockPanel.DockProperty, Dock.Left);
            image.SetValue(Border.PaddingProperty, new Thickness(2d));
            SpecialConvert foregroundConverter = new SpecialConvert();
            Binding foregroundBinding = new Binding(e.PropertyName) { Converter = foregroundConverter };
            foregroundConverter._id = 3;
            text.SetValue(TextBlock.ForegroundProperty, foregroundBinding);
            SpecialConvert textConverter = new SpecialConvert();
            Binding textBinding = new Binding(e.PropertyName) { Converter = textConverter };
            textConverter._id = 1;
            text.SetValue(TextBlock.TextProperty, textBinding);
            SpecialConvert imageConverter = new SpecialConvert();
            Binding imageBinding = new Binding(e.PropertyName) { Converter = imageConverter };
            imageConverter._id = 2;
            image.SetValue(Image.SourceProperty, imageBinding);
            image.SetValue(Image.StretchProperty, Stretch.Fill);
            image.SetValue(FrameworkElement.HeightProperty, 12d);
            image.SetValue(FrameworkElement.WidthProperty, 8d);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(2d, 2d, 2d, 1d));
            image.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(text);
            panel.AppendChild(image);
            template.VisualTree = panel;
            column.CellTemplate = template;
            e.Column = column;
        }

        /// <summary>
        /// Time cell: a label whose content and font size both come from the cell value, through
        /// SpecialConvert _id 4 and _id 5. The font size is the TimeFontSize that insert_to_dr
        /// stores in each row.
        /// </summary>
        private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridColumnHeader header = new DataGridColumnHeader() { Content = e.PropertyName };
            header.SetValue(FrameworkElement.MarginProperty, new Thickness(8d, 0d, 0d, 0d));
            DataGridTemplateColumn column = new DataGridTemplateColumn() { Header = header };
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory label = new FrameworkElementFactory(typeof(Label));
            label.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            Binding contentBinding = new Binding(e.PropertyName);
            SpecialConvert contentConverter = new SpecialConvert();
            contentBinding.Converter = contentConverter;
            contentConverter._id = 4;
            label.SetValue(ContentControl.ContentProperty, contentBinding);
            label.SetValue(Border.PaddingProperty, ThickNessHelper.zero);
            label.SetValue(FrameworkElement.MarginProperty, new Thickness(8d, 0d, 0d, 0d));
            Binding fontSizeBinding = new Binding(e.PropertyName);
            SpecialConvert fontSizeConverter = new SpecialConvert();
            fontSizeBinding.Converter = fontSizeConverter;
            fontSizeConverter._id = 5;
            label.SetValue(Control.FontSizeProperty, fontSizeBinding);
            template.VisualTree = label;
            column.CellTemplate = template;
            e.Column = column;
        }

        /// <summary>
        /// Bound input box, disabled until the filter box is checked. It allows at most 7
        /// characters with the IME off, swallows Space, rejects non-numeric input and rejects a
        /// leading zero typed into an empty box.
        /// </summary>
        public TextBox MakeTexBox()
        {
            TextBox textBox = new TextBox() { Text = "" };
            textBox.MinWidth = 80d;
            textBox.IsTabStop = false;
            textBox.IsEnabled = false;
            textBox.MaxLength = 7;
            InputMethod.SetIsInputMethodEnabled(textBox, false);
            textBox.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    // Escape first moves focus back to the grid, then sends a synthesized key
                    // press through keybd_event.
                    CurrentDataGrid.Focus();
                    WinApi.keybd_event((byte)112, (byte)0, 0, 0);
                }
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };
            textBox.PreviewTextInput += (sender, e) =>
            {
                TextBox box = sender as TextBox;
                if (!Sdk.Misc.formulas.isNumberic(e.Text))
                {
                    e.Handled = true;
                }
                if (box.Text.Length == 0 && e.Text == "0")
                {
                    box.Text = "";
                    e.Handled = true;
                }
            };
            return textBox;
        }

        /// <summary>
        /// Requests history with offset and count both 0. The Filter branch of DoHistoryData then
        /// replaces BigDataList with the reply, and the history subscription is restarted so pushes
        /// keep extending the full list.
        /// </summary>
        private async void RequestAllHistoryData()
        {
            last_xsd = 0;
            first_xsd = 0;
            List<QuoteField> list_field = TradeFields;
            if (SecurityToBlock.instance.IsCYB_KCB(_security))
            {
                list_field = TradeFieldsKCB;
            }
            DataResponseV2 rsp_v2 = await DataCenterExtension.RequestTradeHistoryV2(NewProtocol.DataCenter, _security, 0, 0, list_field, (string)null, false, (string)null, "", default(DateTime?));
            TradeHistoryReplyData reply = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));
            DoHistoryData(reply, KeyAction.Filter, 0);
            if (HistoryPushJobs != null)
            {
                PushJobsExtension.Stop(HistoryPushJobs);
            }
            HistoryPushJobs?.Clear();
            if (IsVisible)
            {
                DataPushJob job = DataCenterExtension.SubscribeTradeHistoryV2(NewProtocol.DataCenter, Security, list_field);
                job.Pushed += HistoryPushJobr_Pushed;
                HistoryPushJobs.Add(job);
            }
        }

        /// <summary>
        /// Trims the reply's boundary items, stores the rest, re-sorts the cache and then positions
        /// the window on the UI thread. An empty reply still clears IsKeyOrPageUp and runs
        /// DoReplyDataUI, so the window is re-applied.
        /// </summary>
        public void DoHistoryData(TradeHistoryReplyData reply, KeyAction action, int keyUpOffset = 0)
        {
            int replyCount = reply.data.Count;
            if (replyCount == 0)
            {
                IsKeyOrPageUp = false;
                Dispatcher.Invoke(new Action(() =>
                {
                    DoReplyDataUI(action, 0);
                }));
                return;
            }
            TradeHistroyDataItem firstItem = reply.data[0];
            FieldValue countValue = FieldValue.bad_value;
            firstItem.values.TryGetValue(QuoteFields.transaction_count, out countValue);
            double bidCount = countValue.ValueAsDouble();
            if (!double.IsNaN(bidCount))
            {
                // A backward fetch takes its bid baseline from the reply's first item, so the next
                // stored item shows a delta rather than a running total.
                if (action == KeyAction.PageUp || action == KeyAction.KeyUp)
                {
                    PreBidCountUp = (int)bidCount;
                }
            }
            // The initial load asks for RowCount + 1 items. When the reply holds at least that,
            // the extra first item only seeds PreBidCount, so the first shown row gets a real bid
            // delta instead of the full running total, and then it is removed.
            if (action == KeyAction.None && replyCount >= RequestCount)
            {
                PreBidCount = (int)bidCount;
                reply.data.RemoveAt(0);
            }
            // On a backward fetch, the seed item is dropped only when the reply is full, and the
            // last item is always discarded. A one-item reply therefore adds nothing.
            if (action == KeyAction.KeyUp || action == KeyAction.PageUp)
            {
                if (replyCount >= RequestCount)
                {
                    reply.data.RemoveAt(0);
                }
                reply.data.RemoveAt(reply.data.Count - 1);
            }
            // A filter load replaces the whole cache with the full history.
            if (action == KeyAction.Filter)
            {
                lock (_sync)
                {
                    BigDataList.Clear();
                }
            }
            int oldCount = GetBigDataListCount();
            foreach (TradeHistroyDataItem item in reply.data)
            {
                SaveaDataToDir(item, action);
            }
            lock (_sync)
            {
                // Sorts ascending by timestamp. List.Sort is not stable, so trades that share a
                // timestamp may change their relative order.
                BigDataList.Sort((rep1, rep2) => rep1.Key > rep2.Key ? 1 : rep1.Key == rep2.Key ? 0 : -1);
            }
            // Becomes items actually added minus the requested step, which DoReplyDataUI adds to
            // FirstIndex for KeyUp.
            keyUpOffset = GetBigDataListCount() - oldCount - keyUpOffset;
            Dispatcher.Invoke(new Action(() =>
            {
                DoReplyDataUI(action, keyUpOffset);
            }));
        }

        /// <summary>
        /// KeyUp shifts the window by the computed offset, and every other action goes through
        /// GetFirstIndex. The pending-fetch flag is cleared last.
        /// </summary>
        private void DoReplyDataUI(KeyAction action, int keyUpOffset = 0)
        {
            if (action == KeyAction.KeyUp)
            {
                UpdateKeyUpFirstIndex(keyUpOffset);
            }
            else
            {
                GetFirstIndex(action);
            }
            IsKeyOrPageUp = false;
        }

        /// <summary>
        /// Turns one reply item into a row item and appends it to BigDataList under _sync. Items
        /// whose volume is double.MinValue are skipped.
        /// </summary>
        public void SaveaDataToDir(TradeHistroyDataItem i, KeyAction KeyAction)
        {
            lock (_sync)
            {
                DateTime time = i.date_time;
                BigTradeTransactionList item = new BigTradeTransactionList("", "", "", "");
                FieldValue latestValue = FieldValue.bad_value;
                FieldValue volumeValue = FieldValue.bad_value;
                FieldValue volClassValue = FieldValue.bad_value;
                FieldValue countValue = FieldValue.bad_value;
                i.values.TryGetValue(QuoteFields.latest, out latestValue);
                i.values.TryGetValue(QuoteFields.latest_transaction_volume, out volumeValue);
                i.values.TryGetValue(QuoteFields.volclass, out volClassValue);
                i.values.TryGetValue(QuoteFields.transaction_count, out countValue);
                double latest = latestValue.ValueAsDouble();
                double volume = volumeValue.ValueAsDouble();
                int volClass = volClassValue.ValueAsInt32();
                double transactionCount = countValue.ValueAsDouble();
                string price = string.Empty;
                string volumeText = string.Empty;
                if (volume == double.MinValue)
                {
                    return;
                }
                if (!double.IsNaN(latest))
                {
                    price = latest.ToString();
                }
                if (!double.IsNaN(volume))
                {
                    volumeText = volume.ToString();
                }
                item.m_bidscount = string.Empty;
                // A push value marked as not updated reuses PreBidCount, which makes that item's
                // delta 0.
                if (Weldalio.Core.Protocols.DoubleExtension.IsPushNoUpdate(transactionCount))
                {
                    transactionCount = PreBidCount;
                }
                if (!double.IsNaN(transactionCount))
                {
                    int totalCount = Convert.ToInt32(transactionCount);
                    // The bids count is the difference from the running total. For example, a
                    // baseline of 1200 and a count of 1203 show "3". For volClass 16, 17 and 21
                    // the difference of QZXCCBHL is used instead. Math.Abs keeps the shown value
                    // non-negative on either side of the baseline.
                    if (KeyAction == KeyAction.PageUp || KeyAction == KeyAction.KeyUp)
                    {
                        int bidsDelta = totalCount - PreBidCountUp;
                        PreBidCountUp = totalCount;
                        if (volClass == 16 || volClass == 17 || volClass == 21)
                        {
                            FieldValue xsdValue;
                            i.values.TryGetValue(QuoteFields.QZXCCBHL, out xsdValue);
                            int xsd = xsdValue.ValueAsInt32();
                            bidsDelta = xsd - first_xsd;
                            first_xsd = xsd;
                        }
                        item.m_bidscount = Math.Abs(bidsDelta).ToString();
                        item.BidCount = totalCount;
                    }
                    else
                    {
                        int bidsDelta = totalCount - PreBidCount;
                        PreBidCount = totalCount;
                        if (volClass == 16 || volClass == 17 || volClass == 21)
                        {
                            FieldValue xsdValue;
                            i.values.TryGetValue(QuoteFields.QZXCCBHL, out xsdValue);
                            int xsd = xsdValue.ValueAsInt32();
                            bidsDelta = xsd - last_xsd;
                            last_xsd = xsd;
                        }
                        item.m_bidscount = Math.Abs(bidsDelta).ToString();
                        item.BidCount = totalCount;
                    }
                }
                if (time.ToString().Length >= 0)
                {
                    ConvertTimeArg timeArg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
                    // Hour shift between the conversion zone and the security's zone, each
                    // counting one extra hour when its daylight flag is set. For example,
                    // TimeZoneConvert -28800 with no DST and TimeZone 18000 with DST give 8 - (-5
                    // + 1) = 12 hours.
                    int hours = -timeArg.TimeZoneConvert / 3600 + (timeArg.IsDayLightConvert ? 1 : 0) - (-timeArg.TimeZone / 3600 + (timeArg.IsDayLight ? 1 : 0));
                    string timeText = time.AddHours(hours).ToString("HH:mm:ss");
                    item.m_time = timeText;
                    // Timestamps from 1970 get an empty time cell.
                    if (time.Year == 1970)
                    {
                        item.m_time = "";
                    }
                }
                item.bids = volClass.ToString();
                int volumeCount = 0;
                if (volumeText != "")
                {
                    volumeCount = volume == double.MinValue ? 0 : (int)volume;
                }
                string countText = string.Empty;
                // For Hong Kong and US markets, volumes under 10000 are shown raw and larger ones
                // in whole thousands. For example, 25300 shows as "25K" through integer division.
                // Futures and spot are shown raw, and other markets use get_volume with the share
                // unit.
                if (_security.Market == Markets.HongkongStock || _security.Market == Markets.UsaNyse || _security.Market == Markets.UsaAmes || _security.Market == Markets.UsaNasdaqQ || _security.Market == Markets.UsaNasdaqS || _security.Market == Markets.HongkongStockG || _security.Market == Markets.USKM || _security.Market == Markets.USKG || _security.Market == Markets.UZKM || _security.Market == Markets.USKT || _security.Market == Markets.UZKT)
                {
                    countText = volumeCount < 10000 ? volumeCount.ToString() : (volumeCount / 1000).ToString() + "K";
                }
                else if (MarketTypeExtension.IsFutureOrSpot(_security.Market))
                {
                    countText = volumeCount.ToString();
                }
                else
                {
                    countText = FieldTextConverter.get_volume((double)volumeCount, Security.Market.Info.ShareCountPerUnit);
                }
                // The filter bounds are compared against this unit count. For example, 12300
                // shares with 100 per unit gives 123.
                item.Volume = volumeCount / (int)Security.Market.Info.ShareCountPerUnit;
                item.m_count = countText;
                // Without a price the count cell is left empty as well.
                if (price.Length == 0)
                {
                    item.m_count = string.Empty;
                }
                item.m_price = price;
                BigDataList.Add(new KeyValuePair<DateTime, BigTradeTransactionList>(time, item));
                // Pushed items join FilterDataList whenever bounds are set, even with the box
                // unchecked, so the filter list stays current without a rebuild. History loads
                // leave FilterDataList to UpdateConditionCache.
                if (KeyAction == KeyAction.Subscribe && IsFilterData(UpVolumeCount, DownVolumeCount, time, item))
                {
                    FilterDataList.Add(new KeyValuePair<DateTime, BigTradeTransactionList>(time, item));
                    FilterPushCount++;
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and a zero bound is open. For example, with down 100 and up
        /// 500, a volume of 300 matches and 600 does not. With both bounds zero nothing matches.
        /// </summary>
        private bool IsFilterData(int up, int down, DateTime time, BigTradeTransactionList item)
        {
            if (up == 0 && down == 0)
            {
                return false;
            }
            if (up > 0 & down > 0)
            {
                if (item.Volume >= down && item.Volume <= up)
                {
                    return true;
                }
            }
            else if (down > 0 && up == 0)
            {
                if (item.Volume >= down)
                {
                    return true;
                }
            }
            else if (down == 0 && up > 0 && item.Volume <= up)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With both bounds zero, the common list's tail is shown. Otherwise FilterDataList is
        /// rebuilt from BigDataList with the same inclusive rules as IsFilterData, and the filter
        /// window jumps to its tail only when filter mode is active.
        /// </summary>
        private void UpdateConditionCache(int up, int down)
        {
            lock (_sync)
            {
                if (up == 0 && down == 0)
                {
                    FirstIndex = BigDataList.Count - RowCount;
                    return;
                }
                FilterDataList.Clear();
                foreach (KeyValuePair<DateTime, BigTradeTransactionList> pair in BigDataList)
                {
                    if (up > 0 & down > 0)
                    {
                        if (pair.Value.Volume >= down && pair.Value.Volume <= up)
                        {
                            FilterDataList.Add(new KeyValuePair<DateTime, BigTradeTransactionList>(pair.Key, pair.Value));
                        }
                    }
                    else if (down > 0 && up == 0)
                    {
                        if (pair.Value.Volume >= down)
                        {
                            FilterDataList.Add(new KeyValuePair<DateTime, BigTradeTransactionList>(pair.Key, pair.Value));
                        }
                    }
                    else if (down == 0 && up > 0 && pair.Value.Volume <= up)
                    {
                        FilterDataList.Add(new KeyValuePair<DateTime, BigTradeTransactionList>(pair.Key, pair.Value));
                    }
                }
                if (IsFilterMode())
                {
                    int lastFilterIndex = FilterDataList.Count - RowCount;
                    FilterFirstIndex = lastFilterIndex;
                }
            }
        }

        /// <summary>
        /// Does nothing before the first size pass, because there would be no rows to request.
        /// </summary>
        public override void StartDataFeed()
        {
            if (grid_row_count == 0 || grid_count == 0)
            {
                return;
            }
            security_request_data();
        }

        /// <summary>
        /// Slides the tip up from its own height to 0. A tip that is already visible is left alone,
        /// so the animation does not restart on every push.
        /// </summary>
        private void ShowTipMessage()
        {
            if (Tipborder.Visibility == Visibility.Visible)
            {
                return;
            }
            Tipborder.Visibility = Visibility.Visible;
            TranslateTransform translate = new TranslateTransform();
            DoubleAnimation animation = AnimationCacheHelper.GetDoubleAnimation(Tipborder.ActualHeight, 0d, 1000d, true);
            Tipborder.RenderTransform = translate;
            translate.Y = Tipborder.ActualHeight;
            translate.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        /// <summary>
        /// Stops both subscriptions, empties the caches and resets the filter state and the bid
        /// counters. Unchecking the box also runs its Unchecked handler, which disables the inputs
        /// and redraws the now empty list.
        /// </summary>
        public override void StopDataFeed()
        {
            if (HistoryPushJobs != null)
            {
                PushJobsExtension.Stop(HistoryPushJobs);
            }
            HistoryPushJobs?.Clear();
            if (LatestPushJobs != null)
            {
                PushJobsExtension.Stop(LatestPushJobs);
            }
            LatestPushJobs?.Clear();
            lock (_sync)
            {
                BigDataList.Clear();
                FilterDataList.Clear();
            }
            Tipborder.Visibility = Visibility.Collapsed;
            CheckBigBox.IsChecked = false;
            CurrentMode = BigMode.Common;
            IsAlreadyFilterMode = false;
            RequestCount = 0;
            PreBidCount = 0;
        }

        /// <summary>
        /// Acts only on a two-character market string found at position 1 of the current market's
        /// string. It then blanks the rows and restarts the feed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                ClearAllRowData();
                base.RestartDataFeed();
            }
        }

        /// <summary>
        /// No grids means no window to move.
        /// </summary>
        private void UpdateKeyUpFirstIndex(int keyUpOffset)
        {
            if (RowCount > 0)
            {
                FirstIndex += keyUpOffset;
            }
        }

        public string ComponentName { get; set; }

        /// <summary>
        /// Created once per instance on first read and then kept.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        public bool IsCanVisble
        {
            get
            {
                return IsVisible;
            }
        }

        /// <summary>
        /// Runs synchronously. None of the parameters affect the result, which lists time, bids
        /// count and count for the rows of the common-mode window starting at _FirstIndex, without
        /// the price.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            JArray result = new JArray();
            if (list_data_table.Count <= 0)
            {
                return result;
            }
            int dataCount = BigDataList.Count;
            int rowsPerTable = list_data_table[0].Rows.Count;
            int tableCount = list_data_table.Count;
            for (int table = 0; table < tableCount; table++)
            {
                for (int row = 0; row < RowCount; row++)
                {
                    if (row >= rowsPerTable * table && row < rowsPerTable * (table + 1) && row < dataCount)
                    {
                        result.Add(new JObject()
                        {
                            ["DEAL_TIME"] = BigDataList[row + _FirstIndex].Value.m_time,
                            ["BIDS_COUNT"] = BigDataList[row + _FirstIndex].Value.m_bidscount,
                            ["COUNT"] = to_text_convert(BigDataList[row + _FirstIndex].Value, "count")
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reports this component's id, its display name and the current security, or "null" when
        /// there is no valid security.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            return new Dictionary<string, object>()
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "成交明细",
                ["Security"] = Security.IsNullOrBad(Security) ? "null" : Security.ToString()
            };
        }

        /// <summary>
        /// Forwards a page grid size change to OnSizeChanged.
        /// </summary>
        private void OnPageGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeChanged();
        }
        /// <summary>
        /// Clicking the tip jumps to the tail of the active list, and the redraw there also hides
        /// the tip.
        /// </summary>
        private void OnTipMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsFilterMode())
            {
                FilterFirstIndex = FilterDataList.Count - RowCount;
            }
            else
            {
                FirstIndex = BigDataList.Count - RowCount;
            }
        }

    }
    internal delegate void FRequestTransInfoCallback();
    /// <summary>
    /// Filter mode takes effect only when a volume bound is set, as IsFilterMode checks.
    /// </summary>
    public enum BigMode
    {
        Common = 0,     //普通状态
        Filter = 1,    //过滤状态
    }
}
