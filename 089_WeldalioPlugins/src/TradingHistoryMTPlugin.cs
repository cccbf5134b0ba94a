/*
 * Shows a scrolling table of trade-by-trade history for one security and keeps it current from
 * server pushes. RequestAllStart fetches the previous close and session info in parallel, then
 * request_transaction_history_data loads the newest trades. DoHistoryData parses the trades into
 * the time-sorted list behind BigDataList, and assigning FirstIndex copies a window of RowCount
 * trades from that list into the reused rows of _data_table. Pushed trades arrive through
 * done_subscribe_data: the view follows them when it is at the bottom, and otherwise a tip button
 * offers a jump there. When IsDataFromSuperTradeCache is set, the CurTime setter loads one day
 * from TrendDetailsDataCache instead, and selection changes are passed to sibling ITradeInterface
 * plugins. The list and the pending UI operation are guarded by _sync, and MCP actions read and
 * drive the same state as JSON.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor;
using Weldalio.LayoutManager.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.Widgets.TradeDetails;
using Newtonsoft.Json.Linq;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using Weldalio.Core.Extension;
using Weldalio.Table;
using Weldalio.Widgets.TradeHistory;
using SuperTransBuilder = Weldalio.Common.SuperTransBuilder;
using AdRequester = Weldalio.Context.Misc.AdRequester;
using AppAccessType = Weldalio.Common.AppAccessType;
using UserAppAccess = Weldalio.Common.UserAppAccess;
using OperationExtension = Weldalio.Common.OperationExtension;
using OperationAccessWindowContent = Weldalio.Common.OperationAccessWindowContent;
using Functions = Weldalio.Sdk.Functions;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using ExplorerHelper = Weldalio.Sdk.ExplorerHelper;
using TradeHistoryReplyData = Weldalio.Context.Misc.TradeHistoryReplyData;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;
using bid_count_show_type = Weldalio.Sdk.bid_count_show_type;

namespace Weldalio.Plugins;

public partial class TradingHistoryMTPlugin : MTPluginBase<TradingHistoryMTOptions, TradingHistoryMTGeneralSettings,
                                          TradingHistoryMTSecureSettings>, ISecuritySettable, ITradeInterface,
                                      ISetHeaderVisibility, ITradeHistoryInterface, IBidCountShowTypeSettable,
                                      IShieldFunctionSettable, IDisposable, IMcpComponentInstance, IMcpGetDataInterface,
                                      IPluginBusinessTypeSettable, IClawContext, IMcpCapabilityProvider
{
    private WeldalioLinkButton _tipOperationButton;
    /// <summary>
    /// Cached copy of the exchange-time setting; on_applied compares against it so SecurityChanged
    /// reruns only when the setting flips.
    /// </summary>
    private bool _showExchangeTime; //是否显示交易所时间

    /// <summary>
    /// Push subscriptions from SubscribeTradeHistoryV2, kept so they can be stopped and cleared
    /// before a new subscription is made or when the feed stops.
    /// </summary>
    private readonly List<DataPushJob> HistoryPushJobs = new();
    /// <summary>
    /// The grid is bound to _data_table, which holds one row per visible line rather than one per
    /// trade; the cell objects are rewritten on every scroll.
    /// </summary>
    private readonly TradeDataGrid _data_grid;
    private readonly DataTable _data_table;
    /// <summary>
    /// Reference price for the rise/fall colour of each price cell; set by RequestPreClose, or by
    /// the CurTime setter from the cache's extra data.
    /// </summary>
    private double pre_close;
    /// <summary>
    /// Numeric format string built as "F" plus the security's decimal count, e.g. "F3" when
    /// GetCodeDecimal returns 3; when empty, to_text_convert falls back to two decimals.
    /// </summary>
    private string _price_format;
    /// <summary>
    /// The caption constants double as DataTable column names, so cells are addressed by these
    /// strings in InitDataTable and insert_to_dr.
    /// </summary>
    private const string DEAL_TIME = "时间";
    private const string PRICE = "成交";
    private const string COUNT = "现量";
    private const string BIDS_COUNT = "笔数";
    private const string COUNT2 = "现量2";
    private double row_height;
    /// <summary>
    /// Dispatcher callback queued after a data reply; it is aborted before a newer request so that
    /// a stale reply cannot move the view.
    /// </summary>
    private DispatcherOperation _ReplyUIOperation;
    /// <summary>
    /// The order of this list fixes the order of the DataTable columns created in InitDataGrid.
    /// </summary>
    private readonly List<string> list_caption = new() { DEAL_TIME, PRICE, COUNT, BIDS_COUNT, COUNT2 };
    private readonly List<QuoteField> TradeFields = new() { QuoteFields.date_time, QuoteFields.volclass, QuoteFields.latest_transaction_volume, QuoteFields.latest, QuoteFields.transaction_count };
    /// <summary>
    /// Same fields plus QZXCCBHL, used when IsCYB_KCB is true; DoHistoryData reads QZXCCBHL into
    /// first_xsd.
    /// </summary>
    private readonly List<QuoteField> TradeFieldsKCB = new() { QuoteFields.date_time, QuoteFields.volclass, QuoteFields.latest_transaction_volume, QuoteFields.latest, QuoteFields.transaction_count, QuoteFields.QZXCCBHL };
    /// <summary>
    /// Row count from the previous RefreshLayout, compared with RowCount to decide whether a taller
    /// view needs more data.
    /// </summary>
    private int PreRowCount;
    /// <summary>
    /// Number of rows that fit the grid, computed in ResizeRowHeight; zero blocks requests,
    /// scrolling and push display.
    /// </summary>
    private int RowCount;
    /// <summary>
    /// Index in BigDataList of the trade shown in the top grid row; always set through the clamping
    /// FirstIndex setter.
    /// </summary>
    private int _FirstIndex;
    private bool _is_show_bids_count;
    private bool _is_show_count;
    private Security _security;
    /// <summary>
    /// Floating tip shown when pushes arrive while the user is scrolled away from the newest
    /// trades.
    /// </summary>
    private MildTip _newMessageAlert;
    /// <summary>
    /// Size of the last history request; DoHistoryData compares the reply count against it to
    /// decide which edge items to drop.
    /// </summary>
    private int RequestCount;
    /// <summary>
    /// When set, overrides ShowMoney for the count columns and the title; only the money value
    /// turns money mode on.
    /// </summary>
    private bid_count_show_type? _fixedShowType;
    /// <summary>
    /// Previous grid selection, used by OnDataGridSelectionChanged to tell upward from downward
    /// moves.
    /// </summary>
    private int OldSelectIndex;
    /// <summary>
    /// Guards only Helpers.IsDown; the trade list and the pending UI operation use _sync instead.
    /// </summary>
    private object _lock = new();
    private bool _EnableBindVisibleChangedHandle;
    private DispatcherOperation resizeOperation;
    private string NullString;
    private SuperTransBuilder superTrans;
    private List<QuoteField> _fields;
    /// <summary>
    /// transaction_count of a first reply item that DoHistoryData dropped on a Start or
    /// invalid-date reply.
    /// </summary>
    private int PreBidCount;
    /// <summary>
    /// transaction_count of the first item of an Up or PageUp reply.
    /// </summary>
    private int PreBidCountUp;
    /// <summary>
    /// True while an older page is being fetched; up-keys and wheel-up are ignored until
    /// DoHistoryData, DoReplyDataUI or DoUpdateUI clears it.
    /// </summary>
    private bool IsKeyOrPageUp;
    /// <summary>
    /// QZXCCBHL of a full reply's first item when its volclass is 16, 17 or 21, else 0; reset to 0
    /// in RequestAllStart.
    /// </summary>
    private int first_xsd;
    private int last_xsd;
    private bool _disposed;
    private readonly object _sync = new();
    /// <summary>
    /// Handle of the TrendDetailsDataCache subscription, needed by DoCancelSubDetails.
    /// </summary>
    private Guid SubScribeId;
    /// <summary>
    /// Set while this plugin moves its own selection in response to CurTime, so UpdateSelectChanged
    /// does not send the time back to siblings.
    /// </summary>
    private bool UnNotifyCurTime;
    /// <summary>
    /// Time shown in cache mode; the default year-1 value means unset, which the code tests as year
    /// &lt;= 1970.
    /// </summary>
    private DateTime _CurTime;
    private Visibility _headerVisibility;

    public TradingHistoryMTPlugin(IPluginDirectorCommon director) : base(director)
    {
        _newMessageAlert = null;
        // The field starts false, so this assignment goes through the setter's change branch and
        // attaches on_applied to SettingsApplied.
        EnableBindVisibleChangedHandle = true;

        InitializeComponent();

        // Grid and table are created before CreateDefaultLayout adds the grid to the content and
        // before InitDataGrid adds the columns.
        _data_grid = new TradeDataGrid();
        _data_grid.SelectionChanged += OnDataGridSelectionChanged;
        _data_table = new DataTable();

        _tipOperationButton = new WeldalioLinkButton();
        _tipOperationButton.Click += OnTipOperationButtonClick;

        // 这里真正去创建这个 Plugin 提供的 UI
        CreateDefaultLayout();
        InitDataGrid();
        // Row count, table size and column widths are computed only once the control is
        // initialized, because they depend on its actual size.
        Initialized += (sender, e) =>
        {
            // 在变化前先暂时隐藏主体内容，以防在更新布局时出现顺序变化
            Visibility vis = MTPluginContent.Visibility;
            MTPluginContent.Visibility = Visibility.Hidden;
            RefreshLayout();

            MTPluginContent.Visibility = vis;
        };
        Loaded += (x, y) => { IDockingWidgetExtension.DefaultGetNameAsync(this); };
        IsVisibleChanged += (sender, e) =>
        {
            // On showing, the security is rebuilt from TempSecurity by writing the field directly,
            // which skips the Security setter and its SecurityChanged call.
            if (base.IsVisible)
            {
                if (!Security.IsNullOrBad(TempSecurity))
                {
                    _security = new Security(TempSecurity.Market, TempSecurity.Code);
                }
                ResizeColumnWidth();
                StartDataFeed();
            }
            else
            {
                // Hiding stops pushes and clears the cached trades, so every reshow reloads from
                // the server.
                StopDataFeed();
            }
        };

        // After a server reconnect, a visible plugin reloads everything.
        NewProtocol.RelativeServers_connected += (sender, e) =>
        {
            if (base.IsVisible)
            {
                RequestAllStart();
            }
        };

        Signals.PortStatus += async (x, y) =>
        {
            // Only the previous close is refreshed on a port status change, and only when the
            // telecom port command is available and the plugin is visible.
            if (NewProtocol.instance.HasTelecomPortCmd)
            {
                if (IsVisible)
                {
                    await RequestPreClose();
                }
            }
        };

        ModuleHost.CommandRegisteredResult += command =>
        {
            // Rebuilds superTrans when a command is registered for this grid while the plugin is
            // active.
            if (isActived && command.Equals(_data_grid))
            {
                superTrans.Build();
            }
        };
    }

    /// <summary>
    /// Every loaded trade keyed by its time, kept sorted by DoBigListSort.
    /// </summary>
    private List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> AllBigDataList { get; } = new();
    /// <summary>
    /// Filtered copy of AllBigDataList holding trades up to CurTime, used when IsShowLastTrade is
    /// set.
    /// </summary>
    private List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> TempBigDataList { get; } = new();

    /// <summary>
    /// Returns the full list unless IsShowLastTrade is set. In that case it returns the trades at
    /// or before CurTime, rebuilding the copy only when its last key differs from CurTime. For
    /// example, with trades at 09:30, 09:31 and 09:32 and CurTime 09:31, the copy becomes [09:30,
    /// 09:31], and later calls reuse it. The getter can modify TempBigDataList, so callers read it
    /// under _sync.
    /// </summary>
    private List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> BigDataList
    {
        get
        {
            if (!IsShowLastTrade)
            {
                return AllBigDataList;
            }

            if (DateTime.Compare(TempBigDataList.LastOrDefault().Key, CurTime) == 0)
            {
                return TempBigDataList;
            }

            var tempList = from it in AllBigDataList where DateTime.Compare(it.Key, CurTime) <= 0 select it;
            TempBigDataList.Clear();
            TempBigDataList.AddRange(tempList);

            return TempBigDataList;
        }
    }

    public Security Security
    {
        get => _security;
        set
        {
            // Setting the same security again does nothing, so no reload takes place.
            if (value == _security)
            {
                return;
            }

            // superTrans and _security are updated before SecurityChanged, which reads _security.
            // The name and title refresh is queued at Background priority.
            superTrans.security = value;
            _security = value;
            SecurityChanged();
            Dispatcher.BeginInvoke(() =>
            {
                IDockingWidgetExtension.DefaultGetNameAsync(this);
                SetModuleText();
            }, DispatcherPriority.Background);
        }
    }

    /// <summary>
    /// Clamps to [0, Count - RowCount] and redraws on every assignment, which is why FirstIndex =
    /// _FirstIndex is used as a plain refresh. With 120 trades and 30 rows, 100 becomes 90 and -5
    /// becomes 0. With fewer trades than rows, the upper bound is negative and Max yields 0.
    /// </summary>
    private int FirstIndex
    {
        get => _FirstIndex;
        set
        {
            lock (_sync)
            {
                _FirstIndex = Math.Max(0, Math.Min(value, BigDataList.Count - RowCount));
                ShowDataToView(_FirstIndex, BigDataList);
            }
        }
    }

    public bool ShowMoney
    {
        // Persisted display mode: money when true, otherwise lots; SaveSettings writes it on every
        // set.
        get => MTOptions.GeneralSettings.ShowMoney;
        set
        {
            MTOptions.GeneralSettings.ShowMoney = value;
            SaveSettings();
        }
    }

    public IEnumerable<ShieldFunctionType> ShieldFunctions { get; set; }
    public PluginBussinessType BusinessType { get; set; }

    public bid_count_show_type? FixedShowType
    {
        get => _fixedShowType;
        // A visible plugin redraws at the current position so the count columns switch to the new
        // mode at once.
        set
        {
            _fixedShowType = value;
            if (base.IsVisible)
            {
                FirstIndex = _FirstIndex;
            }
        }
    }

    public override bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
    {
        // Reports the language change as handled without doing anything.
        return true;
    }

    private void SetIsDown(bool flag)
    {
        lock (_lock)
        {
            Helpers.IsDown = flag;
        }
    }

    /// <summary>
    /// An out-of-range index yields a default key (year 1), which callers reject with their Year
    /// &lt; 1970 checks; the read happens under _sync.
    /// </summary>
    private KeyValuePair<DateTime, NewTradeHistoryTransactionList> GetCurIndexInfo(int index)
    {
        lock (_sync)
        {
            if (index < 0 || index >= BigDataList.Count)
            {
                return new KeyValuePair<DateTime, NewTradeHistoryTransactionList>(default, new NewTradeHistoryTransactionList());
            }

            return BigDataList[index];
        }
    }

    public bool EnableBindVisibleChangedHandle
    {
        get => _EnableBindVisibleChangedHandle;
        // Attaches or detaches on_applied only on an actual change, so the handler is never
        // subscribed twice by this property.
        set
        {
            if (_EnableBindVisibleChangedHandle != value)
            {
                _EnableBindVisibleChangedHandle = value;
                if (_EnableBindVisibleChangedHandle)
                {
                    ModuleHost.SettingsApplied += on_applied;
                }
                else
                {
                    ModuleHost.SettingsApplied -= on_applied;
                }
            }
        }
    }

    private void on_applied()
    {
        // The setting counts as on only when its stored text is exactly "true".
        bool isShowExchangeTime = personal_center.instance.GetValue("function_set/other_settle/exchange_local_time") == "true";
        if (isShowExchangeTime == _showExchangeTime)
        {
            return;
        }

        _showExchangeTime = isShowExchangeTime;
        SecurityChanged();
    }

    /// <summary>
    /// Resets cache-mode state, works out which columns the market needs, closes any tip, and
    /// reloads only when the plugin is visible.
    /// </summary>
    private void SecurityChanged()
    {
        if (IsDataFromSuperTradeCache)
        {
            _CurTime = new DateTime();
            ClearBigList();
            FirstIndex = 0;
        }

        _data_grid.UnselectAll();

        if (NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS())
        {
            // A Level-2 passport widens the markets that show the trade-count column; CDR
            // securities qualify through SecurityToBlock.
            _is_show_bids_count = (_security.Market.IsOneOfShanghaiShenzhenStockA() ||
                                   _security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund) ||
                                   _security.Market.IsOneOfStockB() ||
                                   _security.Market.IsOneofBonds() ||
                                   SecurityToBlock.instance.IsCdrSecurity(_security));
        }
        else
        {
            _is_show_bids_count = _security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiFund,
                                      Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond,
                                      Markets.USTD, Markets.ShanghaiStockB, Markets.ShenzhenStockB,
                                      Markets.ShanghaiCDR);
        }

        // Forex markets and those with IsNeedReveal show only time and price; ResizeColumnWidth
        // collapses the other columns for them.
        _is_show_count = _security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.RegularForeignExChange,
            Markets.ReverseForeignExchange,
            Markets.CrossForeignExchange) || _security.Market.IsNeedReveal();

        _newMessageAlert?.CloseTip();

        if (!base.IsVisible)
        {
            return;
        }

        ResizeColumnWidth();
        RequestAllStart();
    }

    /// <summary>
    /// Converts the selected grid row into a list index and broadcasts that trade to detail
    /// plugins; in cache mode it also pushes the trade's time to sibling trade views.
    /// </summary>
    private void UpdateSelectChanged()
    {
        int selIdx = _data_grid.SelectedIndex;
        if (selIdx < 0)
        {
            return;
        }

        // The grid row is relative to the window, e.g. row 3 with FirstIndex 90 is list item 93.
        int index = selIdx + FirstIndex;
        KeyValuePair<DateTime, NewTradeHistoryTransactionList> curInfo = GetCurIndexInfo(index);
        if (curInfo.Key.Year < 1970)
        {
            return;
        }

        DateTime time = curInfo.Key;
        // The detail message carries the time as an integer timestamp; unparsable price or count
        // text leaves 0.
        int timestamp = (int)time.to_timestamp();
        double doubleValue = 0;
        double.TryParse(curInfo.Value.m_price, out doubleValue);
        int timenums = 0;
        int.TryParse(curInfo.Value.m_bidscount, out timenums);
        PluginTradingDetailArgs eventArgs =
            new PluginTradingDetailArgs(this, PluginTradingDetailArgs.ConditionCallBack) //发送成交明细时间作消息到“成交明细时间插件”
            {
                Time = timestamp,
                Price = doubleValue,
                Volume = curInfo.Value.Count,
                Times = timenums,
                Security = Security,
                BusinessType = BusinessType
            };
        CastMessage(eventArgs);
        // Siblings are updated only in cache mode, when the change came from the user, when a time
        // is set and when the time actually changed.
        if (!IsDataFromSuperTradeCache || UnNotifyCurTime || _CurTime.Year <= 1970 ||
            _CurTime.Equals(time))
        {
            return;
        }

        {
            // Assigning CurTime on each sibling runs that sibling's CurTime setter, which reloads
            // or reselects there; this plugin is skipped.
            var parent = this.get_nearest_parent_with_type<ITradeCollection>();
            if (parent == null)
            {
                return;
            }

            foreach (ITradeInterface child in parent.TradeInterfaces)
            {
                if (child != this)
                {
                    child.CurTime = time;
                }
            }
        }
    }

    private int GetBigDataListCount()
    {
        lock (_sync)
        {
            return BigDataList.Count;
        }
    }

    /// <summary>
    /// Depth-first search of the visual tree for the first ScrollBar with the given name; returns
    /// null if there is none.
    /// </summary>
    private ScrollBar GetScrollbar(DependencyObject dep, string name)
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(dep, i);
            if (child != null && child is ScrollBar scrollBar && scrollBar.Name == name)
            {
                return child as ScrollBar;
            }

            ScrollBar childItem = GetScrollbar(child, name);
            if (childItem != null)
            {
                return childItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Wires grid input and builds one table column per caption. PRICE uses TradeHistoryRowValue,
    /// which also carries an image and a margin; the other columns use TradeHistoryItemDataValue.
    /// </summary>
    public void InitDataGrid()
    {
        _data_grid.MouseDown += (sender, e) =>
        {
            // Double-click opens the trade detail page for the current security unless that
            // function is shielded.
            if (this.IsShiledFunction(ShieldFunctionType.ShowDetailDialog))
            {
                return;
            }

            if (e.ClickCount == 2)
            {
                Helpers._Security = Security;
                ModuleHost.Product.MainWidget.GotoPage(PageNames.TradeDetailPage);
            }
        };
        // Losing focus clears the selection, so the next wheel or key starts from row 0.
        _data_grid.LostFocus += (sender, e) => { _data_grid.UnselectAll(); };
        _data_grid.PreviewKeyDown += GridKeyDown;
        _data_grid.PreviewMouseWheel += OnMouseWheel;
        foreach (string caption in list_caption)
        {
            DataColumn dc = null;
            if (caption.Equals(PRICE))
            {
                dc = new DataColumn(caption, typeof(TradeHistoryRowValue));
                _data_table.Columns.Add(dc);
            }
            else
            {
                dc = new DataColumn(caption, typeof(TradeHistoryItemDataValue));
                _data_table.Columns.Add(dc);
            }
        }

        _data_grid.ItemsSource = _data_table;
    }

    /// <summary>
    /// Keyboard paging is handled here instead of by the grid. Left/Right are swallowed,
    /// PageUp/PageDown move by the table's row count and Up/Down by one. Upward moves are skipped
    /// while an older page is loading.
    /// </summary>
    private async void GridKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Left || e.Key == Key.Right)
        {
            e.Handled = true;
        }

        if (e.Key == Key.PageUp)
        {
            if (!IsKeyOrPageUp)
            {
                await DoKeyUp(_data_table.Rows.Count);
            }

            e.Handled = true;
        }
        else if (e.Key == Key.PageDown)
        {
            DoKeyDown(_data_table.Rows.Count);
            e.Handled = true;
        }
        else if (e.Key == Key.Up)
        {
            e.Handled = true;
            if (!IsKeyOrPageUp)
            {
                await DoKeyUp(1);
            }
        }
        else if (e.Key == Key.Down)
        {
            e.Handled = true;
            DoKeyDown(1);
        }
    }

    /// <summary>
    /// Every wheel notch moves one row whatever its Delta. If nothing is selected, row 0 is
    /// selected and focused first.
    /// </summary>
    private void OnMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (RowCount == 0)
        {
            return;
        }

        Key key = e.Delta < 0 ? Key.Down : Key.Up;
        int time = 1;
        if (_data_grid.SelectedIndex < 0)
        {
            _data_grid.SelectedIndex = 0;
            _data_grid.Focus();
        }

        // With a single visible row the step is clamped to 0, so the wheel moves nothing.
        if (time >= RowCount)
        {
            time = RowCount - 1;
        }

        if (key == Key.Up)
        {
            if (!IsKeyOrPageUp)
            {
                // Not awaited: the handler returns while an older page may still be loading.
                DoKeyUp(time);
            }
        }
        else
        {
            DoKeyDown(time);
        }

        e.Handled = true;
    }


    /// <summary>
    /// Upward move in three cases. If the selection has room, only the selection moves. If it is at
    /// row 0 and the window is within count of the top, older trades are fetched, or in cache mode
    /// the view snaps to the top. Otherwise the window scrolls up by count with row 0 selected.
    /// </summary>
    private async Task DoKeyUp(int count)
    {
        if (_data_grid.SelectedIndex >= count)
        {
            _data_grid.SelectedIndex -= count;
        }
        else if (_data_grid.SelectedIndex == 0 && FirstIndex <= count)
        {
            if (IsDataFromSuperTradeCache)
            {
                FirstIndex = 0;
                return;
            }

            // A blank time in the bottom row stops the request.
            if (_data_table.Rows[RowCount - 1][DEAL_TIME].ToString() == "")
            {
                return;
            }

            if (GetBigDataListCount() <= 0)
            {
                return;
            }

            IsKeyOrPageUp = true;

            KeyValuePair<DateTime, NewTradeHistoryTransactionList> curInfo = GetCurIndexInfo(0);
            if (curInfo.Key.Year < 1970)
            {
                return;
            }

            // Requests count + 2 trades older than the first cached time. For an Up action
            // DoHistoryData drops the last item and, when the reply reaches RequestCount, also the
            // first, so e.g. 32 requested yields 30 new rows.
            RequestCount = count + 2;

            CancelReplyUIOperation();
            List<QuoteField> _fields = TradeFields;
            if (SecurityToBlock.instance.IsCYB_KCB(_security))
            {
                _fields = TradeFieldsKCB;
            }

            // The security is captured so a reply that arrives after a switch is discarded and
            // paging is unblocked.
            Security requestSecurity = _security;
            DataResponseV2 rsp_v2 = await NewProtocol.DataCenter.RequestTradeHistoryV2(_security, curInfo.Key, count + 2,
                _fields);
            // Parsing the reply runs on the thread pool, off the UI thread.
            TradeHistoryReplyData reply = await Task.Run(() => TrendDetailsDataCache.FromDataResponseV2(rsp_v2));
            if (!requestSecurity.Equals(_security))
            {
                IsKeyOrPageUp = false;
                return;
            }
            // 加载数据过程中通过服务器推送返回了数据
            int oldBigCount = GetBigDataListCount();
            DoHistoryData(reply, KeyAction.Up);
            // updateCount is how much the list grew. DoUpdateUI sets FirstIndex to FirstIndex +
            // updateCount - count, e.g. 0 + 30 - 30 = 0, which shows the newly loaded older trades
            // at the top.
            int updateCount = GetBigDataListCount() - oldBigCount;
            lock (_sync)
            {
                _ReplyUIOperation = Dispatcher.BeginInvoke(new Action(() => { DoUpdateUI(updateCount, count); }));
            }
        }
        else
        {
            _data_grid.SelectedIndex = 0;
            FirstIndex -= count;
            SetIsDown(false);
            UpdateSelectChanged();
        }
    }

    /// <summary>
    /// Moves the selection down if it stays inside the page; otherwise it scrolls the window, and
    /// the FirstIndex clamp stops it at the newest trades. With 30 rows and row 29 selected, Down
    /// scrolls by one.
    /// </summary>
    private void DoKeyDown(int count)
    {
        if (_data_grid.SelectedIndex + count < RowCount)
        {
            _data_grid.SelectedIndex += count;
        }
        else
        {
            FirstIndex += count;
            SetIsDown(true);
            UpdateSelectChanged();
        }
    }

    /// <summary>
    /// Grows or shrinks the table to exactly RowCount rows; new rows get blank typed cell values so
    /// insert_to_dr and the grid always find objects of the expected type.
    /// </summary>
    private void InitDataTable()
    {
        while (_data_table.Rows.Count < RowCount)
        {
            _data_table.Rows.Add();
            DataRow dr = _data_table.Rows[_data_table.Rows.Count - 1];
            dr[DEAL_TIME] = new TradeHistoryItemDataValue("", null);
            dr[PRICE] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero, null);
            dr[COUNT] = new TradeHistoryItemDataValue("", null);
            dr[BIDS_COUNT] = new TradeHistoryItemDataValue("", null);
            dr[COUNT2] = new TradeHistoryItemDataValue("", null);
        }

        while (_data_table.Rows.Count > RowCount)
        {
            _data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
        }
    }

    /// <summary>
    /// Splits ActualWidth between the columns by market. With trade counts at width 400 the columns
    /// get 70/80/90/70/90. At 350 or less, column 4 is dropped and 31sts are used. Without counts,
    /// column 3 is hidden and 32nds or 23rds are used, e.g. 640 gives 120/160/180/180.
    /// </summary>
    private void ResizeColumnWidth()
    {
        if (_data_grid.Columns.Count == 0)
        {
            return;
        }

        double totalWidth = ActualWidth;
        const double price = 50;
        // Visibility is reset first so each branch only has to collapse what it hides.
        _data_grid.Columns[2].Visibility = Visibility.Visible;
        _data_grid.Columns[3].Visibility = Visibility.Visible;
        _data_grid.Columns[4].Visibility = Visibility.Visible;
        if (_is_show_bids_count)
        {
            if (ActualWidth > 350)
            {
                _data_grid.Columns[0].Width = totalWidth * 7 / 40;
                _data_grid.Columns[1].Width = totalWidth * 8 / 40;
                _data_grid.Columns[2].Width = totalWidth * 9 / 40;
                _data_grid.Columns[3].Width = totalWidth * 7 / 40;
                _data_grid.Columns[4].Width = totalWidth * 9 / 40;
            }
            else
            {
                _data_grid.Columns[0].Width = totalWidth * 7 / 31;
                _data_grid.Columns[1].Width = totalWidth * 8 / 31;
                _data_grid.Columns[2].Width = totalWidth * 9 / 31;
                _data_grid.Columns[3].Width = totalWidth * 7 / 31;
                _data_grid.Columns[4].Visibility = Visibility.Collapsed;
            }
        }
        else
        {
            if (_is_show_count)
            {
                // For count-less markets column 0 gets a fixed 50 and column 1 the rest minus 5,
                // e.g. 300 gives 50 and 245.
                double width = totalWidth - price;
                _data_grid.Columns[0].Width = price;
                _data_grid.Columns[1].Width = width - 5;
                _data_grid.Columns[2].Visibility = Visibility.Collapsed;
                _data_grid.Columns[3].Visibility = Visibility.Collapsed;
                _data_grid.Columns[4].Visibility = Visibility.Collapsed;
            }
            else
            {
                if (ActualWidth > 350)
                {
                    _data_grid.Columns[0].Width = totalWidth * 6 / 32;
                    _data_grid.Columns[1].Width = totalWidth * 8 / 32;
                    _data_grid.Columns[2].Width = totalWidth * 9 / 32;
                    _data_grid.Columns[4].Width = totalWidth * 9 / 32;
                    _data_grid.Columns[3].Visibility = Visibility.Collapsed;
                }
                else
                {
                    _data_grid.Columns[0].Width = totalWidth * 6 / 23;
                    _data_grid.Columns[1].Width = totalWidth * 8 / 23;
                    _data_grid.Columns[2].Width = totalWidth * 9 / 23;
                    _data_grid.Columns[3].Visibility = Visibility.Collapsed;
                    _data_grid.Columns[4].Visibility = Visibility.Collapsed;
                }
            }
        }
    }

    /// <summary>
    /// Writes one trade into a row. The price colour compares with pre_close using a 1e-6
    /// tolerance: equal is unchanged, above is rise, otherwise fall. The arrow image compares with
    /// prePrice, the row above, and prePrice is then advanced for the next row.
    /// </summary>
    private void insert_to_dr(NewTradeHistoryTransactionList item, DataRow dr, ref double prePrice)
    {
        dr[DEAL_TIME] = new TradeHistoryItemDataValue(item.m_time, BrushKeys.C2);
        dr[BIDS_COUNT] = new TradeHistoryItemDataValue(item.m_bidscount, BrushKeys.DataFieldValue);
        string brush = BrushKeys.DataFall;

        double doubleValue;
        if (!double.TryParse(item.m_price, out doubleValue))
        {
            doubleValue = 0;
        }

        if (doubleValue - pre_close > -0.000001 && doubleValue - pre_close < 0.000001)
        {
            brush = BrushKeys.DataUnchanged;
        }
        else if (doubleValue > pre_close)
        {
            brush = BrushKeys.DataRise;
        }

        string PriceImage = TradeDetailHelpers.GetPriceImage(doubleValue, prePrice, _security, false);
        dr[PRICE] = new TradeHistoryRowValue(to_text_convert(item, "price"), "", PriceImage, ThickNessHelper.zero,
            brush);

        // The count colour depends only on the bids code: 5, 16 or 21 use the rise brush, 1 or 17
        // the fall brush, and anything else the unchanged brush.
        if (item.bids == "5" || item.bids == "16" || item.bids == "21")
        {
            brush = BrushKeys.DataRise;
        }

        else if (item.bids == "1" || item.bids == "17")
        {
            brush = BrushKeys.DataFall;
        }

        else
        {
            brush = BrushKeys.DataUnchanged;
        }

        bool showmode = ShowMoney;
        bid_count_show_type? bids;
        if (FixedShowType.HasValue)
        {
            bids = FixedShowType;
            bid_count_show_type value = bid_count_show_type.money;
            // Non-short-circuit & with HasValue; the result is true only when FixedShowType is
            // money.
            showmode = (bids.GetValueOrDefault() == value & bids.HasValue);
        }

        // Money mode swaps the two count texts: COUNT shows count2 and COUNT2 shows count.
        dr[COUNT] = new TradeHistoryItemDataValue(to_text_convert(item, showmode ? "count2" : "count"), brush);
        dr[COUNT2] = new TradeHistoryItemDataValue(to_text_convert(item, showmode ? "count" : "count2"),
            BrushKeys.C2); //成交量2
        prePrice = doubleValue;
    }

    /// <summary>
    /// RowCount is the number of whole rows of row_height that fit, and the row height is then
    /// stretched to fill the grid. A height of 400 with row_height 22 gives 18 rows of about 22.2.
    /// </summary>
    public void ResizeRowHeight()
    {
        //当全屏时数量会只会一帧，导致  _data_grid计算全屏显示数据，所以要保存
        double gridHeight = _data_grid.ActualHeight;
        // Spot markets size from the control height minus 27 instead of the grid's measured
        // height.
        if (Security.Market.IsSpot())
        {
            gridHeight = ActualHeight - 27;
        }

        RowCount = (int)(gridHeight / row_height);
        if (RowCount > 0)
        {
            _data_grid.RowHeight = gridHeight / RowCount;
        }
    }

    /// <summary>
    /// Returns a trade field as display text for the given id; an unknown id gives an empty string.
    /// </summary>
    public string to_text_convert(NewTradeHistoryTransactionList trade, string text_id)
    {
        switch (text_id)
        {
            case ("time"):
            {
                return trade.m_time;
            }
            case ("price"):
            {
                // A blank price stays blank, an unparsable one prints as 0, and without
                // _price_format 9.5 prints as "   9.50", padded to 7 characters.
                if (string.IsNullOrWhiteSpace(trade.m_price))
                {
                    return string.Empty;
                }

                double doubleValue;
                if (!double.TryParse(trade.m_price, out doubleValue))
                {
                    doubleValue = 0;
                }

                if (!string.IsNullOrEmpty(_price_format))
                {
                    return doubleValue.ToString(_price_format);
                }

                return string.Format("{0,7:f2}", doubleValue);
            }
            case ("count") :
            {
                return trade.m_count;
            }
            case ("count2") :
            {
                // count2 text is shown for trades with a volume and for blank rows; a trade with
                // zero volume gets NullString.
                return trade.Count > 0 || string.IsNullOrEmpty(trade.m_time) ? trade.m_count2 : NullString;
            }
        }

        return "";
    }

    /// <summary>
    /// Builds the title bar content and makes the grid the only child of the plugin body. The link
    /// text is created only for non-Level-2 users with the suggest config enabled, and it starts
    /// collapsed.
    /// </summary>
    public void CreateDefaultLayout()
    {
        Label textBlock = new Label();
        textBlock.Margin = new Thickness(0, 1, 4, 0);
        if (!NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS() &&
            Helpers.GetSpecialConfig(Functions.TradeHistorySuggestB))
        {
            TextBlock adTv = new TextBlock { TextDecorations = TextDecorations.Underline, Tag = "use" };
            adTv.PreviewMouseDown += (sender, e) =>
            {
                TextBlock btn_click = sender as TextBlock;
                // Guest users get a message box instead of the action when the guest limit config
                // is on.
                if (Helpers.GetSpecialConfig(Functions.GuestUserLimitedFunction) &&
                    NewProtocol.CurrentToken.IsGuest)
                {
                    Helpers.ShowGuestUserMessageBox(518, 516);
                    return;
                }

                if (btn_click.Tag.Equals("use"))
                {
                    // Sets the link caption from the user's access state for the app; no record
                    // shows the open caption.
                    Action<UserAppAccess> feedback = (app) =>
                    {
                        switch (app)
                        {
                            case null:
                            {
                                btn_click.set_ui_text("Trading.Open");
                            }
                            break;
                            case { AppAccessType: AppAccessType.Free }:
                            {
                                btn_click.set_ui_text("Trading.Free");
                            }
                            break;
                            case { AppAccessType: (AppAccessType.AndApplied or AppAccessType.Apply
                                or AppAccessType.Applying or AppAccessType.NoApply) }:
                            {
                                btn_click.set_ui_text("Trading.Open");
                            }
                            break;
                        }
                    };
                    OperationExtension.CreateAppAccessWindow(
                            new OperationAccessWindowContent(superTrans, "supertrans", feedback),
                            Helpers.GetSpecialResourceKey("Common.SuperTrans"))
                        ?.Show();
                    superTrans.Build();
                    WeldalioBratenor.Current.SendActionInPage(24838, default, default, default, new[] { "超级资金运营" });
                    return;
                }

                // Tag "l2" opens the advertiser's Level-2 page and sends a page action instead.
                if (btn_click.Tag.Equals("l2"))
                {
                    ExplorerHelper.OpenHttp(Singleton<AdRequester>.GetInstance().l2_url);
                    WeldalioBratenor.Current.SendActionInPage(24868, default, default, default,
                        new[] { "level2介绍", "超级资金运营" });
                }
            };
            adTv.set_ui_text("Trading.Free");
            adTv.SetForegroundKey(BrushKeys.SecurityName);
            adTv.VerticalAlignment = VerticalAlignment.Center;
            adTv.Margin = Thicknesses.Zero;
            adTv.Visibility = Visibility.Collapsed;
            textBlock.Content = adTv;
        }

        SetModuleText();

        Grid mainContent = new Grid();
        // The title bar takes the stored header visibility, since HeaderVisibility may be set
        // before the bar exists.
        MTPluginTitleBar.Visibility = HeaderVisibility;
        mainContent.Children.Add(_data_grid);
        MTPluginContent = mainContent;
    }

    /// <summary>
    /// Picks the title from the effective display mode: money mode, then the bond markets and USTD,
    /// then lots.
    /// </summary>
    private void SetModuleText()
    {
        bool showmode = ShowMoney;
        bid_count_show_type? bids;
        if (FixedShowType.HasValue)
        {
            bids = FixedShowType;
            bid_count_show_type value = bid_count_show_type.money;
            showmode = (bids.GetValueOrDefault() == value & bids.HasValue);
        }

        if (showmode)
        {
            MTPluginTitleBar.TitleLabel.SetContentKey("Trading.Money");
        }
        else if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
        {
            MTPluginTitleBar.TitleLabel.SetContentKey("Trading.Denomination");
        }
        else
        {
            MTPluginTitleBar.TitleLabel.SetContentKey("Trading.Hand");
        }
    }

    /// <summary>
    /// Restarts loading from scratch: stops pushes and clears the lists, returns on a bad security
    /// or zero rows, then fetches the previous close and time info in parallel before the history.
    /// It is async void, so callers do not wait for it.
    /// </summary>
    private async void RequestAllStart()
    {
        StopDataFeed();
        if (Security.IsNullOrBad(Security) || RowCount <= 0)
        {
            return;
        }

        last_xsd = 0;
        first_xsd = 0;
        await Task.WhenAll(new List<Task> { Task.Run(() => RequestPreClose()), Task.Run(() => RequestTimeInfo()) });
        request_transaction_history_data();
    }

    /// <summary>
    /// Sets the price format first, so rows drawn before the session data arrives already format
    /// correctly; session info is fetched only when none is cached.
    /// </summary>
    private async Task RequestTimeInfo()
    {
        _price_format = "F" + collection_profile.GetCodeDecimal(Security);
        Security sesstion_security = Security;
        if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sesstion_security)))
        {
            string data = (await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstion_security, "")).AsString();
            time_zone_market_info_service.instance.SaveData(sesstion_security, data);
        }
    }

    /// <summary>
    /// Skipped in cache mode, where the CurTime setter provides pre_close. Adds or removes
    /// pre_settlement from _fields by market type, then drops the reply if the security changed
    /// while it was awaited.
    /// </summary>
    private async Task RequestPreClose()
    {
        if (IsDataFromSuperTradeCache)
        {
            return;
        }

        if (Security.Market.IsFutureOrSpot() && !_fields.Contains(QuoteFields.pre_settlement))
        {
            _fields.Add(QuoteFields.pre_settlement);
        }

        if (!Security.Market.IsFutureOrSpot() && _fields.Contains(QuoteFields.pre_settlement))
        {
            _fields.Remove(QuoteFields.pre_settlement);
        }

        Security curSecurity = Security;
        IEnumerable<DataResponseV2> data = await NewProtocol.DataCenter.RequestRealtimeV2(Security, _fields);
        RealtimeReplyData result = new RealtimeReplyData(data);
        data.Reset();
        if (!curSecurity.Equals(Security) || !result.data.TryGetValue(_security, out Dictionary<Field, object> value))
        {
            return;
        }

        // With no prev_close in the reply, the old pre_close stays in place.
        if (!value.TryGetValue(QuoteFields.prev_close, out _))
        {
            return;
        }

        pre_close = value[QuoteFields.prev_close].ValueAsDouble();
        //如果是价格类的产品，前收盘价使用结算价
        if (Security.Market.IsFutureOrSpot())
        {
            double settlement_price = value[QuoteFields.pre_settlement].ValueAsDouble();
            if (!double.IsNaN(settlement_price))
            {
                pre_close = settlement_price;
            }
        }
    }

    /// <summary>
    /// In cache mode it reapplies the current day through the CurTime setter. Otherwise it loads
    /// the newest trades, schedules the view to jump to the bottom, and resubscribes to pushes if
    /// the plugin is still visible.
    /// </summary>
    private async void request_transaction_history_data()
    {
        if (IsDataFromSuperTradeCache)
        {
            if (CurTime.Year > 1970)
            {
                CurTime = _CurTime;
            }

            return;
        }

        // With no rows yet, 100 trades are requested.
        RequestCount = RowCount;
        if (RowCount == 0)
        {
            RequestCount = 100;
        }

        CancelReplyUIOperation();
        List<QuoteField> list_field = TradeFields;
        if (SecurityToBlock.instance.IsCYB_KCB(_security))
        {
            list_field = TradeFieldsKCB;
        }

        await Task.Run(async () =>
        {
            TradeHistoryReplyData reply =
                TrendDetailsDataCache.FromDataResponseV2(await NewProtocol.DataCenter.RequestTradeHistoryV2(_security, 0, RequestCount + 10, list_field));
            PreBidCount = 0;
            PreBidCountUp = 0;
            ClearBigList();

            DoHistoryData(reply, KeyAction.Start);
        });
        // The UI jump is queued at Background priority and stored so a newer request can abort it.
        lock (_sync)
        {
            _ReplyUIOperation = Dispatcher.BeginInvoke(new Action(() =>
                {
                    DoReplyDataUI(KeyAction.Start);
                    CompleteReplyUIOperation();
                }),
                DispatcherPriority.Background);
        }

        // clear HistoryPushJob
        HistoryPushJobs?.Stop();
        HistoryPushJobs?.Clear(); //清空

        if (!IsVisible)
        {
            return;
        }

        DataPushJob job = NewProtocol.DataCenter.SubscribeTradeHistoryV2(Security, list_field);
        job.Pushed += HistoryPushJobr_Pushed;
        // 保存推送消息，便于外部cancel
        HistoryPushJobs.Add(job);
    }

    /// <summary>
    /// Runs on the push thread; done_subscribe_data marshals the work onto the UI thread.
    /// </summary>
    private void HistoryPushJobr_Pushed(DataPushJob pushjob, DataResponse data_response)
    {
        // 如果是市场推送
        TradeHistoryReplyData reply = TrendDetailsDataCache.FromDataResponseV2(data_response as DataResponseV2);
        done_subscribe_data(reply, KeyAction.PushBack);
    }

    /// <summary>
    /// Sorts ascending by time under _sync. List.Sort is not stable, so trades with equal times may
    /// change order.
    /// </summary>
    private void DoBigListSort()
    {
        lock (_sync)
        {
            BigDataList.Sort((rep1, rep2) => { return rep1.Key > rep2.Key ? 1 : rep1.Key == rep2.Key ? 0 : -1; });
        }
    }

    /// <summary>
    /// Parses a reply into the trade list for the given action, then sorts. Any exception is
    /// reported to APM and swallowed, so callers continue with whatever was stored.
    /// </summary>
    public void DoHistoryData(TradeHistoryReplyData reply, KeyAction action)
    {
        try
        {
            int bid_count = reply.data.Count;
            // An empty reply unblocks paging at once, since no UI follow-up runs to clear the
            // flag.
            if (bid_count == 0)
            {
                IsKeyOrPageUp = false;
                return;
            }

            // The first item is captured before any removal, so the volclass and QZXCCBHL reads
            // below use it even after it has been dropped.
            TradeHistroyDataItem first_item = reply.data[0];
            FieldValue field_value = FieldValue.bad_value;
            first_item.values.TryGetValue(QuoteFields.transaction_count, out field_value);
            double count = field_value.ValueAsDouble();
            if (!double.IsNaN(count))
            {
                if (action.Equals(KeyAction.PageUp) ||
                    action.Equals(KeyAction.Up))
                {
                    PreBidCountUp = (int)count;
                }
            }

            // 防止请求期间有新的推送主动更新表格
            if ((action.Equals(KeyAction.Start) && bid_count > RequestCount) ||
                first_item.date_time.Year <= 1970)
            {
                PreBidCount = (int)count;
                reply.data.RemoveAt(0);
            }

            FieldValue volclass_value = FieldValue.bad_value;
            first_item.values.TryGetValue(QuoteFields.volclass, out volclass_value);
            int _volclass = volclass_value.ValueAsInt32();
            if (bid_count >= RequestCount)
            {
                // 撤单的情况下也需要显示非0的QZXCCBHL信息
                if (_volclass == 16 || _volclass == 17 || _volclass == 21)
                {
                    FieldValue QZXCCBHL_Value = FieldValue.bad_value;
                    first_item.values.TryGetValue(QuoteFields.QZXCCBHL, out QZXCCBHL_Value);
                    int cxlsd = QZXCCBHL_Value.ValueAsInt32();
                    first_xsd = cxlsd;
                }
                else
                {
                    first_xsd = 0;
                }
            }

            // An Up or PageUp reply always loses its last item, and also its first when full; see
            // the count + 2 in DoKeyUp.
            if (action == KeyAction.Up || action == KeyAction.PageUp)
            {
                if (bid_count >= RequestCount)
                {
                    reply.data.RemoveAt(0);
                }

                reply.data.RemoveAt(reply.data.Count - 1);
            }
            else if (_volclass == 16 || _volclass == 17 || _volclass == 21)
            {
                last_xsd = first_xsd;
            }

            // Items are stored with the action, then the whole list is re-sorted once.
            foreach (TradeHistroyDataItem item in reply.data)
            {
                SaveaDataToDir(item, action);
            }

            DoBigListSort();
        }
        catch (Exception ex)
        {
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
            {
                WidgetName = nameof(TradingHistoryMTPlugin), Business = "DoHistoryData"
            }, ex);
        }
    }

    /// <summary>
    /// Positions the window for the action, unblocks paging and broadcasts the selected trade.
    /// </summary>
    private void DoReplyDataUI(KeyAction action)
    {
        GetFirstIndex(action);
        IsKeyOrPageUp = false;
        UpdateSelectChanged();
    }

    /// <summary>
    /// Up, Down and PageUp shift the window; PushBack leaves it where it is; Start, DragBar and any
    /// other action jump to the newest page, e.g. 100 trades and 30 rows give 70.
    /// </summary>
    private void GetFirstIndex(KeyAction action)
    {
        if (RowCount <= 0)
        {
            return;
        }

        switch (action)
        {
            case (KeyAction.Up):
            {
                FirstIndex -= 1;
            }
            break;
            case (KeyAction.Down):
            {
                FirstIndex += 1;
            }
            break;
            case (KeyAction.PageUp):
            {
                FirstIndex -= RowCount;
            }
            break;
            case (KeyAction.PushBack):
                break;
            default:
            {
                FirstIndex = GetBigDataListCount() - RowCount;
            }
            break;
        }
    }

    /// <summary>
    /// Blocks the push thread until the UI thread has stored the items. Pushes for another security
    /// are ignored. isNewData is taken before storing: with 100 trades, 30 rows and FirstIndex 70
    /// the view follows to 72 after two pushes, while at FirstIndex 50 a tip is shown instead.
    /// </summary>
    public void done_subscribe_data(TradeHistoryReplyData pushdata, KeyAction action)
    {
        Dispatcher.Invoke(new Action(() =>
        {
            if (Security.IsNullOrBad(pushdata.Code) || pushdata.Code != _security)
            {
                return;
            }

            int oldBigCount = GetBigDataListCount();
            bool isNewData = (FirstIndex == (oldBigCount - RowCount));
            foreach (TradeHistroyDataItem item in pushdata.data)
            {
                SaveaDataToDir(item, action);
            }

            if (RowCount == 0)
            {
                return;
            }

            if (isNewData || FirstIndex == 0 && oldBigCount <= RowCount)
            {
                ShowPushData();
                return;
            }

            ShowTipMessage();
        }));
    }

    /// <summary>
    /// Moves the window to the newest trades and rebroadcasts the selected row.
    /// </summary>
    private void ShowPushData()
    {
        FirstIndex = GetBigDataListCount() - RowCount;
        UpdateSelectChanged();
    }

    /// <summary>
    /// Shows at most one tip at a time; clicking its button runs OnTipOperationButtonClick.
    /// </summary>
    private void ShowTipMessage()
    {
        if (_newMessageAlert != null && _newMessageAlert.IsVisible)
        {
            return;
        }

        Window FloatTipParentWindow = this.GetFloatLayoutParentWindow();
        _newMessageAlert =
            this.ShowOnlyButtonTipUseOneWindow(DirectionType.DownRight, FloatTipParentWindow, _tipOperationButton,
                BubbleCloseType.CloseTipOn);
    }

    /// <summary>
    /// Draws RowCount rows starting at CacheIndex, filling rows past the data with blank trades.
    /// The FirstIndex clamp keeps i + CacheIndex in range: with enough trades CacheIndex is at most
    /// Count - RowCount, and with fewer it is 0.
    /// </summary>
    private void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> DataList)
    {
        if (_data_table.Rows.Count <= 0)
        {
            return;
        }

        int itemCount = DataList.Count;
        double prePriceValue = 0;
        // prePrice is seeded from the trade just above the window, so the top row's arrow compares
        // with the real previous trade.
        if (CacheIndex > 0)
        {
            double.TryParse(DataList[CacheIndex - 1].Value.m_price, out prePriceValue);
        }

        for (int i = 0; i < RowCount; ++i)
        {
            DataRow dr = _data_table.Rows[i];
            if (dr == null)
            {
                return;
            }

            if (i < itemCount)
            {
                insert_to_dr(DataList[i + CacheIndex].Value, dr, ref prePriceValue);
            }
            else
            {
                insert_to_dr(new NewTradeHistoryTransactionList(), dr, ref prePriceValue);
            }
        }

        // Being at the newest page closes any pending new-data tip.
        if (FirstIndex == (GetBigDataListCount() - RowCount))
        {
            _newMessageAlert?.CloseTip();
        }

        _data_grid.Plot();
    }

    /// <summary>
    /// In cache mode a CurTime stored while hidden is applied now and then forgotten, before the
    /// normal reload.
    /// </summary>
    public override void StartDataFeed()
    {
        if (IsDataFromSuperTradeCache)
        {
            ClearBigList();
            CurTime = TempTime;
            TempTime = default;
        }

        if (RowCount == 0)
        {
            return;
        }

        RequestAllStart();
    }

    /// <summary>
    /// Cancels the cache subscription and push jobs, clears all trades and the tip, and resets the
    /// request size and selection memory.
    /// </summary>
    public override void StopDataFeed()
    {
        DoCancelSubDetails();
        ClearAllBigList();

        // 取消之前的推送
        HistoryPushJobs?.Stop();
        HistoryPushJobs?.Clear(); //清空

        _newMessageAlert?.CloseTip();

        // 清空上一次请求下标偏移
        RequestCount = 0;
        OldSelectIndex = 0;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the DataTable is released; the _disposed flag makes repeated calls no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _data_table?.Dispose();
            }

            _disposed = true;
        }
    }

    /// <summary>
    /// Blanks every row; passing 0 as prePrice affects only the arrow image.
    /// </summary>
    private void ClearAllRowData()
    {
        double preValue = 0;
        foreach (DataRow row in _data_table.Rows)
        {
            insert_to_dr(new NewTradeHistoryTransactionList(), row, ref preValue);
        }
    }

    public override void MarketChanged(string market)
    {
        // Reacts only to two-character market strings that occur first at position 1 of the
        // security's market text; then it blanks the rows and reloads.
        if (market.Length != 2 || Security.IsNullOrBad(_security) ||
            _security.Market.ToString().IndexOf(market) != 1)
        {
            return;
        }

        ClearAllRowData();
        RequestAllStart();
    }

    /// <summary>
    /// Switches between server history and cache-driven mode, which changes SecurityChanged,
    /// paging, RequestPreClose, loading, StartDataFeed and sibling sync.
    /// </summary>
    public bool IsDataFromSuperTradeCache { get; set; }

    /// <summary>
    /// Linear search for _CurTime; when the time is absent the result equals the list count.
    /// </summary>
    private int GetBigDataListCurIndex()
    {
        lock (_sync)
        {
            int curindex = 0;
            foreach (KeyValuePair<DateTime, NewTradeHistoryTransactionList> item in BigDataList)
            {
                if (item.Key == _CurTime)
                {
                    break;
                }

                curindex++;
            }

            return curindex;
        }
    }

    /// <summary>
    /// If the target is inside the window only the selection moves. Otherwise the window is moved
    /// so the target is at the top, and the clamp may push it lower, e.g. index 85 with 100 trades
    /// and 30 rows gives FirstIndex 70 and row 15.
    /// </summary>
    private void SelectedCurTime()
    {
        if (IsShowLastTrade)
        {
            SelectedLastCurTime();
            return;
        }

        int index = GetBigDataListCurIndex();
        if (index >= FirstIndex && index < FirstIndex + _data_table.Rows.Count)
        {
            _data_grid.SelectedIndex = index - FirstIndex;
        }
        else
        {
            FirstIndex = index;
            _data_grid.SelectedIndex = (index - FirstIndex >= 0) ? (index - FirstIndex) : 0;
        }

        UpdateSelectChanged();
    }

    /// <summary>
    /// Keeps the target at the bottom row once it passes the first page: index 40 with 30 rows
    /// gives FirstIndex 11 and row 29.
    /// </summary>
    private void SelectedLastCurTime()
    {
        int index = GetBigDataListCurIndex();
        if (index < _data_table.Rows.Count)
        {
            FirstIndex = 0;
            _data_grid.SelectedIndex = index;
        }
        else
        {
            FirstIndex = index - _data_table.Rows.Count + 1;
            _data_grid.SelectedIndex = _data_table.Rows.Count - 1;
        }

        UpdateSelectChanged();
    }

    /// <summary>
    /// Clears whichever list BigDataList returns at that moment, which is the filtered copy when
    /// IsShowLastTrade is set.
    /// </summary>
    private void ClearBigList()
    {
        lock (_sync)
        {
            BigDataList.Clear();
        }
    }

    /// <summary>
    /// Clears the full trade list directly, bypassing the IsShowLastTrade filter.
    /// </summary>
    private void ClearAllBigList()
    {
        lock (_sync)
        {
            AllBigDataList.Clear();
        }
    }

    public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
    {
    }

    /// <summary>
    /// CurTime requested while hidden; StartDataFeed applies it when the plugin is shown.
    /// </summary>
    private DateTime TempTime { get; set; }

    /// <summary>
    /// While hidden, the time is only stored. A new calendar day, or an empty list, reloads that
    /// day from TrendDetailsDataCache. Within the same day, e.g. 09:31 to 14:00, only the selection
    /// moves.
    /// </summary>
    public DateTime CurTime
    {
        get => _CurTime;
        set
        {
            if (!base.IsVisible)
            {
                TempTime = value;
                return;
            }

            if (value.ToString("yyyyMMdd") != CurTime.ToString("yyyyMMdd") || GetBigDataListCount() <= 0)
            {
                // Unset times are ignored, so the default DateTime never triggers a reload.
                if (value.Year < 1970)
                {
                    return;
                }

                // 时间不同时，清掉changetrans，从远程连接取
                ClearAllBigList();
                FirstIndex = 0;
                // 修改之前推送
                DoCancelSubDetails();
                _CurTime = value;
                // 刷新列表内容
                double dValue = TrendDetailsDataCache.instance.GetExtraDataAsDouble(_security, value,
                    QuoteFields.prev_close);
                // The cached previous close replaces pre_close only when present.
                if (!double.IsNaN(dValue))
                {
                    pre_close = dValue;
                }

                CancelReplyUIOperation();

                // 有屏蔽功能，不走订阅，走请求数据
                if (!this.IsShiledFunction(ShieldFunctionType.DetailTradesSubScribe))
                {
                    DoDetailTradeSubScribe();
                }

                TradeHistoryReplyData myo = TrendDetailsDataCache.instance.GetData(Security, _CurTime);
                ClearAllBigList();
                PreBidCount = 0;
                PreBidCountUp = 0;
                DoHistoryData(myo, KeyAction.DragBar);
                // On the UI thread the view jumps to the end and then selects the requested time,
                // with UnNotifyCurTime set so siblings are not re-notified.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UnNotifyCurTime = true;
                    DoReplyDataUI(KeyAction.Start);
                    SelectedCurTime();
                    UnNotifyCurTime = false;
                    CompleteReplyUIOperation();
                }));
            }
            else
            {
                // Outside last-trade mode an empty list makes a same-day change a no-op, and
                // _CurTime stays unchanged.
                if (!IsShowLastTrade && GetBigDataListCount() <= 0)
                {
                    return;
                }

                _CurTime = value;
                UnNotifyCurTime = true;
                SelectedCurTime();
                UnNotifyCurTime = false;
            }
        }
    }

    private void DoDetailTradeSubScribe()
    {
        SubScribeId = TrendDetailsDataCache.instance.SubData(_security, CurTime, OnPushedDataHandler);
    }

    private void DoCancelSubDetails()
    {
        TrendDetailsDataCache.instance.CancelSubData(SubScribeId);
    }

    /// <summary>
    /// Stores cache pushes only for the current security and only when the first item is on the
    /// same day as CurTime.
    /// </summary>
    private void OnPushedDataHandler(Security code, TradeHistoryReplyData reply)
    {
        if (code.Equals(Security) && reply.data.Count > 0)
        {
            if (reply.data[0].date_time.ToString("yyyyMMdd") == CurTime.ToString("yyyyMMdd"))
            {
                UnNotifyCurTime = true;
                foreach (TradeHistroyDataItem item in reply.data)
                {
                    SaveaDataToDir(item, KeyAction.PushBack);
                }

                UnNotifyCurTime = false;
            }
        }
    }

    public override bool isLogicSealMember { get; set; }

    public Visibility HeaderVisibility
    {
        get => _headerVisibility;
        set
        {
            _headerVisibility = value;
            // The title bar may not exist yet; CreateDefaultLayout applies the stored value later.
            if (MTPluginTitleBar != null)
            {
                MTPluginTitleBar.Visibility = _headerVisibility;
            }
        }
    }

    /// <summary>
    /// When set, BigDataList exposes only trades up to CurTime and selection uses
    /// SelectedLastCurTime.
    /// </summary>
    public bool IsShowLastTrade { get; set; }
    private static readonly string TestStr = "国国国国";

    private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection reports -1 and is ignored.
        if (_data_grid.SelectedIndex == -1)
        {
            return;
        }

        // An equal index counts as moving up.
        if (OldSelectIndex >= _data_grid.SelectedIndex)
        {
            SetIsDown(false);
        }
        else
        {
            SetIsDown(true);
        }

        OldSelectIndex = _data_grid.SelectedIndex;

        UpdateSelectChanged();
    }

    private void OnTipOperationButtonClick(object sender, RoutedEventArgs e)
    {
        _newMessageAlert?.CloseTip();
        // Jumps to the newest page; the setter takes _sync again, which is allowed because the
        // lock is re-entrant.
        lock (_sync)
        {
            FirstIndex = BigDataList.Count - RowCount;
        }
    }

    /// <summary>
    /// Recomputes rows, resizes the table to match, then sets widths. A taller view without enough
    /// trades reloads; otherwise the window moves to the newest page.
    /// </summary>
    private void RefreshLayout()
    {
        ResizeRowHeight();
        InitDataTable();
        ResizeColumnWidth();
        if (RowCount > PreRowCount && GetBigDataListCount() < RowCount)
        {
            RequestAllStart();
        }
        else
        {
            FirstIndex = GetBigDataListCount() - RowCount;
        }

        PreRowCount = RowCount;
    }

    public override void CastMessage(PluginMessageArgs args)
    {
        // Only trade detail messages are forwarded, and only to "TradingDetailsMT" businesses.
        if (args is PluginTradingDetailArgs)
        {
            PluginsManagerCenter.CastToSameTypeBusinesses("TradingDetailsMT", args);
        }
    }

    public override void ReceviceMessage(PluginMessageArgs args)
    {
        // Security messages go through the Security setter, so an unchanged security does not
        // reload.
        if (args is PluginSecurityArgs securityArgs)
        {
            Security = securityArgs.CastSecurity;
        }
    }

    public override void InitMTPluginContextMenu(ContextMenu contextMenu)
    {
        var showMoneyId = new MenuItem
        {
            IsChecked = ShowMoney,
            Header = Director.Environment["TradingDetailsMoney"]
        };
        // Toggles money mode, persists it through ShowMoney, redraws a visible plugin in place and
        // updates the title.
        showMoneyId.Click += (sender, e) =>
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                mi.IsChecked = !mi.IsChecked;
                ShowMoney = mi.IsChecked;
                if (base.IsVisible)
                {
                    FirstIndex = _FirstIndex;
                }

                SetModuleText();
            }
        };
        this.MTPluginContextMenu.Items.Add(showMoneyId);
    }

    /// <summary>
    /// Applies the window shift after an older page loads, unblocks paging and clears the
    /// pending-operation handle.
    /// </summary>
    private void DoUpdateUI(int updateCount, int scrollCount)
    {
        if (RowCount > 0)
        {
            FirstIndex = FirstIndex + updateCount - scrollCount;
        }

        IsKeyOrPageUp = false;

        UpdateSelectChanged();

        CompleteReplyUIOperation();
    }

    /// <summary>
    /// Aborts the queued UI update if it has not run yet, so a later request starts from a clean
    /// state.
    /// </summary>
    private void CancelReplyUIOperation()
    {
        lock (_sync)
        {
            _ReplyUIOperation?.Abort();
            _ReplyUIOperation = null;
        }
    }

    /// <summary>
    /// Called from the queued callback itself, so only the reference is dropped.
    /// </summary>
    private void CompleteReplyUIOperation()
    {
        lock (_sync)
        {
            _ReplyUIOperation = null;
        }
    }

    /// <summary>
    /// Copies the newest 30 trades under _sync and builds the JSON outside the lock. Trades without
    /// time or price are skipped. Amount is price times volume, e.g. 10.5 × 200 = 2100. The
    /// direction uses the same bids codes as the count colour.
    /// </summary>
    public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
    {
        JArray dataArray = new JArray();

        List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> recentItems;
        lock (_sync)
        {
            int recentCount = Math.Min(BigDataList.Count, 30);
            int startIndex = BigDataList.Count - recentCount;
            recentItems = BigDataList.Skip(startIndex).Take(recentCount).ToList();
        }
        
        // 按时间顺序处理
        foreach (KeyValuePair<DateTime, NewTradeHistoryTransactionList> kvp in recentItems)
        {
            NewTradeHistoryTransactionList item = kvp.Value;
            
            if (!string.IsNullOrEmpty(item.m_time) && !string.IsNullOrEmpty(item.m_price))
            {
                // 解析价格
                double price = 0;
                if (!double.TryParse(item.m_price, out price))
                {
                    price = 0;
                }
                
                // 解析成交量
                int volume = item.Count;
                
                // 计算成交金额
                double amount = price * volume;
                
                // 解析笔数
                int transactionCount = 0;
                if (!string.IsNullOrEmpty(item.m_bidscount))
                {
                    int.TryParse(item.m_bidscount, out transactionCount);
                }
                
                // 解析买卖方向
                string direction = "unknown";
                if (item.bids == "5" || item.bids == "16" || item.bids == "21")
                {
                    direction = "buy";
                }
                else if (item.bids == "1" || item.bids == "17")
                {
                    direction = "sell";
                }
                
                JObject dataItem = new JObject
                {
                    ["time"] = item.m_time,
                    ["price"] = price,
                    ["volume"] = volume,
                    ["amount"] = amount,
                    ["tradeCount"] = transactionCount,
                    ["direction"] = direction
                };
                
                dataArray.Add(dataItem);
            }
        }
        
        return dataArray;
    }

    private string _componentId;
    public string ComponentName { get; set; }
    /// <summary>
    /// Created lazily on first read and then stable for the instance's lifetime.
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
    public bool IsCanVisble => IsVisible;


    public string[] GetMcpTools()
    {
        return new[] { "tableAction", "getComponentData" };
    }

    public List<string> GetSupportedActions()
    {
        return new List<string> { "getComponentData", "getStatus", "setDisplayMode", "scrollPage" };
    }

    /// <summary>
    /// Describes the parameters of each supported action; an unknown action gets null.
    /// </summary>
    public ActionSchema GetActionSchema(string action)
    {
        return action switch
        {
            "getComponentData" => new ActionSchema
            {
                Action = "getComponentData",
                Description = "获取成交明细组件的实时数据列表。返回最近30条成交记录，每条包含时间、价格、成交量、成交金额、笔数和买卖方向。",
                Parameters = new Dictionary<string, ParameterSchema>(),
                Required = new List<string>()
            },
            "getStatus" => new ActionSchema
            {
                Action = "getStatus",
                Description = "获取成交明细组件的当前状态。返回显示模式（money/hand）、当前绑定的股票、组件可见性等运行时状态。",
                Parameters = new Dictionary<string, ParameterSchema>(),
                Required = new List<string>()
            },
            "setDisplayMode" => new ActionSchema
            {
                Action = "setDisplayMode",
                Description = "切换成交明细的显示模式，在金额/手数之间切换。此操作会持久化到用户设置。",
                Parameters = new Dictionary<string, ParameterSchema>
                {
                    ["mode"] = new ParameterSchema
                    {
                        Type = "string",
                        Description = "money（金额）/ hand（手数）",
                        Enum = new List<string> { "money", "hand" },
                        Default = "hand"
                    }
                },
                Required = new List<string> { "mode" }
            },
            "scrollPage" => new ActionSchema
            {
                Action = "scrollPage",
                Description = "向上或向下翻页查看历史成交记录。当前视图位于最底部时有新推送时会自动显示。",
                Parameters = new Dictionary<string, ParameterSchema>
                {
                    ["direction"] = new ParameterSchema
                    {
                        Type = "string",
                        Description = "up（上一页）/ down（下一页）",
                        Enum = new List<string> { "up", "down" }
                    }
                },
                Required = new List<string> { "direction" }
            },
            _ => null
        };
    }

    /// <summary>
    /// Dispatches to the action handlers; an unknown action returns success false with the action
    /// name.
    /// </summary>
    public JObject ExecuteMcpAction(string action, JObject parameters)
    {
        return action switch
        {
            "getComponentData" => GetComponentData(),
            "getStatus" => GetStatus(),
            "setDisplayMode" => SetDisplayMode(parameters),
            "scrollPage" => ScrollPage(parameters),
            _ => new JObject
            {
                ["success"] = false,
                ["error"] = $"未知操作: {action}"
            }
        };
    }

    /// <summary>
    /// Blocks the calling thread until the data task completes; any failure comes back as success
    /// false with the message.
    /// </summary>
    private JObject GetComponentData()
    {
        try
        {
            var result = Task.Run(async () =>
            {
                return await GetDataToMcpServiceAsync("kline");
            }).GetAwaiter().GetResult();

            return new JObject
            {
                ["success"] = true,
                ["data"] = result
            };
        }
        catch (Exception ex)
        {
            return new JObject
            {
                ["success"] = false,
                ["error"] = ex.Message
            };
        }
    }

    /// <summary>
    /// FixedShowType, when set, takes precedence over ShowMoney in the reported mode, matching
    /// insert_to_dr.
    /// </summary>
    private JObject GetStatus()
    {
        try
        {
            var currentDisplayMode = ShowMoney;
            if (FixedShowType.HasValue)
            {
                currentDisplayMode = FixedShowType == bid_count_show_type.money;
            }

            return new JObject
            {
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["displayMode"] = currentDisplayMode ? "money" : "hand",
                    ["security"] = Security.IsNullOrBad(Security) ? null : Security.ToString(),
                    ["isVisible"] = IsVisible,
                    ["hasNewMessage"] = _newMessageAlert != null && _newMessageAlert.IsVisible
                }
            };
        }
        catch (Exception ex)
        {
            return new JObject
            {
                ["success"] = false,
                ["error"] = ex.Message
            };
        }
    }

    private JObject SetDisplayMode(JObject parameters)
    {
        try
        {
            var mode = parameters["mode"]?.ToString();
            
            if (string.IsNullOrEmpty(mode))
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "缺少必填参数: mode"
                };
            }
            
            if (mode != "money" && mode != "hand")
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "无效的mode值，仅支持: money, hand"
                };
            }

            // Sets both the persisted ShowMoney and FixedShowType, so the requested mode wins even
            // when a fixed type was set earlier.
            ShowMoney = (mode == "money");
            FixedShowType = mode == "money" ? bid_count_show_type.money : bid_count_show_type.hand;
            
            if (base.IsVisible)
            {
                FirstIndex = _FirstIndex;
            }
            
            SetModuleText();

            return new JObject
            {
                ["success"] = true
            };
        }
        catch (Exception ex)
        {
            return new JObject
            {
                ["success"] = false,
                ["error"] = ex.Message
            };
        }
    }

    /// <summary>
    /// Builds a synthetic PageUp or PageDown event and runs the same path as the keyboard.
    /// GridKeyDown is async void, so success is returned before any older-page fetch finishes.
    /// </summary>
    private JObject ScrollPage(JObject parameters)
    {
        try
        {
            var direction = parameters["direction"]?.ToString();
            
            if (string.IsNullOrEmpty(direction))
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "缺少必填参数: direction"
                };
            }
            
            if (direction != "up" && direction != "down")
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "无效的direction值，仅支持: up, down"
                };
            }

            if (direction == "up")
            {
                var keyEventArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_data_grid), 0, Key.PageUp)
                {
                    RoutedEvent = Keyboard.PreviewKeyDownEvent
                };
                GridKeyDown(_data_grid, keyEventArgs);
            }
            else
            {
                var keyEventArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_data_grid), 0, Key.PageDown)
                {
                    RoutedEvent = Keyboard.PreviewKeyDownEvent
                };
                GridKeyDown(_data_grid, keyEventArgs);
            }

            return new JObject
            {
                ["success"] = true
            };
        }
        catch (Exception ex)
        {
            return new JObject
            {
                ["success"] = false,
                ["error"] = ex.Message
            };
        }
    }

    /// <summary>
    /// Reports the component id, a fixed display name and the security text, or "null" when the
    /// security is bad.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPluginContext()
    {
        return new Dictionary<string, object>
        {
            ["ComponentId"] = ComponentId,
            ["ComponentName"] = "成交明细",
            ["Security"] = Security.IsNullOrBad(Security) ? "null" : Security.ToString()
        };
    }
}
