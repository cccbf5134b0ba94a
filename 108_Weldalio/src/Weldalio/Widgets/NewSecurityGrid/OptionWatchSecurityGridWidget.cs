/*
 * Shows a grid of unusual option activity in which each row is a timestamped watch event rather
 * than a security, so one contract can fill several rows. The timestamps in AllDateTimeList give
 * the row order. AllSecurityCacheDic and AllWatchDataCacheDic map each timestamp to its contract
 * and to its event data, and UnusualAllDisplayedData holds the painted cell models for each
 * timestamp. Setting DisplayedSecurities slices out the visible window of timestamps and requests
 * realtime quotes, merges each reply with the event's static fields, and then requests implied
 * volatility through a separate option service. A one-shot timer repeats the volatility request
 * after each subscribe, and filtering and scrolling ask the host for more events through
 * RequestForwardHandler.
 */
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Weldalio.Widgets.NewSecurityGrid
{
    /// <summary>
    /// A grid widget whose rows are keyed by event timestamp (long) instead of by security; the
    /// visible window runs from _dataProvider.OrderBegin for RowCount timestamps.
    /// </summary>
    public class OptionWatchSecurityGridWidget : SecurityPaintGridBaseWidget, IOptionWatchGridInterface
    {
        /// <summary>
        /// Assigned to DisplayName in the constructor.
        /// </summary>
        private readonly string GridName = "期权异动";
        /// <summary>
        /// Upper bound on how many filter-and-fetch rounds OnFilterDataAsync runs before it gives
        /// up.
        /// </summary>
        private readonly int MaxRequestCount = 100;
        /// <summary>
        /// While false, replacing AllSecurityCacheDic leaves the current sort as it is; it is set
        /// false when the grid is scrolled away from the first row.
        /// </summary>
        private bool _isCanUpdate = true;
        private OptionUnusualDataProvider _optionUnusualDataProvider = new OptionUnusualDataProvider();
        private double _rowHeight;
        /// <summary>
        /// OrderBegin recorded at the end of the last DisplayedSecurities set; -1 means it has not
        /// been set yet, so the first comparison against _selectedIndex never matches.
        /// </summary>
        private int _previousOrderBegin = -1;
        /// <summary>
        /// Runs one-shot: the Elapsed handler stops it, and DoSubscribe starts it again.
        /// </summary>
        private Timer _requestOptionArgTimer;
        /// <summary>
        /// Cell models for each event timestamp, keyed by field ID; the data panel paints from
        /// this.
        /// </summary>
        public ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>> UnusualAllDisplayedData => _optionUnusualDataProvider.UnusualAllDisplayedData;
        /// <summary>
        /// Rebuilt from scratch on every OnFilterDataAsync round with the events that pass
        /// IsFeedFilterFunc.
        /// </summary>
        public ConcurrentDictionary<long, CompositeControl.WatchAssist.OptionWatchAssistItemModel> FilterWatchDataCacheDic { get; set; } = new();
        /// <summary>
        /// Fields served by the option-argument service rather than by realtime push; GetPushFields
        /// strips them, and RequestOptionArgs fetches them.
        /// </summary>
        private List<QuoteField> _optionArgFields = new List<QuoteField>()
        {
            QuoteFields.implied_volatility
        };
        /// <summary>
        /// Values taken from the watch event model, not from quotes. They are removed from realtime
        /// requests and registered as local sort fields, including the locally built Int64 field
        /// with ID 900001.
        /// </summary>
        private List<Field> _watchStaticFields = new List<Field>()
        {
            QuoteFields.TimeStamp,
            QuoteFields.open_vol,
            QuoteFields.rise_percentage,
            QuoteFields.unusual_type,
            QuoteFields.option_expire_day,
            new QuoteField(900001,"到期剩余天数", FieldDataType.Int64)
        };
        private List<Field> _canSortFields = new List<Field>()
        {
            QuoteFields.security_name,
            QuoteFields.TimeStamp,
            QuoteFields.open_vol,
            QuoteFields.rise_percentage,
            QuoteFields.unusual_type

        };
        /// <summary>
        /// Quote fields always added to realtime requests; UpdateGridCellData only refreshes these
        /// and the option-argument fields.
        /// </summary>
        private List<Field> _realFields = new List<Field>()
        {
            QuoteFields.latest,
            QuoteFields.bid_price_1,
            QuoteFields.ask_price_1,
            QuoteFields.position

        };
        public List<long> AllDateTimeList
        {
            get => _optionUnusualDataProvider.AllDateTimeList;
            set
            {
                // Stops pushes and the volatility timer before the row set changes.
                PushStop();
                _optionUnusualDataProvider.AllDateTimeList = value;
                ClearSelection();
                EmptyGridData();
                // The scrollbar range is the number of timestamps, so 250 events give 250
                // scrollable rows.
                SetScrollbarMaxValue(value?.Count ?? 0, false);
                // An empty or null list goes through the DisplayedSecurities setter, which replots
                // an empty grid.
                if (value == null || value.Count == 0)
                {
                    DisplayedSecurities = new List<Security>();
                    return;
                }

                // Forces the background and grid lines to be repainted for the new row set.
                _isNeedReDrawBackground = true;
                _isNeedReDrawGridLine = true;
                GetSecurities();
            }
        }

        private List<Security> _displayedSecurities = new List<Security>();
        public override List<Security> DisplayedSecurities
        {
            get => _displayedSecurities;
            set
            {
                // Stops pushes and the timer so nothing updates rows that are about to be
                // replaced.
                PushStop();

                _displayedSecurities = value;
                // The selection is tied to the old rows and is cleared before the new window is
                // built.
                _dataProvider.SelectedSecurities.Clear();
                if (value == null || value.Count == 0)
                {
                    ReplotDataGrid(true);
                    _dataProvider.DisplayedDataOrder = new List<Security>();
                    return;
                }

                // A cancelled request leaves the display order empty and sends no data request.
                if (_requestCancellationToken.IsCancellationRequested)
                {
                    _dataProvider.DisplayedDataOrder = new List<Security>();
                    return;
                }
                // Turning IsCanUpdate off here keeps a later AllSecurityCacheDic replacement from
                // resetting the sort while the user is scrolled down.
                if (_dataProvider.OrderBegin != 0)
                {
                    IsCanUpdate = false;
                }
                int begin = _dataProvider.OrderBegin;
                // The window is clipped to the list; for example, OrderBegin 40, RowCount 20 and
                // 50 timestamps give rows 40 to 49.
                int end = Math.Min(_dataProvider.RowCount + begin, AllDateTimeList.Count);
                List<Security> displayedDataList = new List<Security>();
                for (int i = begin; i < end; i++)
                {
                    // Timestamps with no cached security are skipped, so the display order can be
                    // shorter than the window.
                    if (AllSecurityCacheDic.ContainsKey(AllDateTimeList[i]))
                    {
                        displayedDataList.Add(AllSecurityCacheDic[AllDateTimeList[i]]);
                    }
                }

                _dataProvider.DisplayedDataOrder = displayedDataList;
                // Fire-and-forget. It requests data for the incoming list value, not for the
                // window slice built above.
                _ = RequestDisplayedDataAsync(value, RequestFields, true);
                // Reselects the row at _selectedIndex only when it is inside the new list and
                // differs from the previous OrderBegin.
                if (_selectedIndex >= 0 && _selectedIndex < _displayedSecurities.Count
                    && _previousOrderBegin != _selectedIndex)
                {
                    SetSelectedSecurity(_displayedSecurities[_selectedIndex], _selectedIndex);
                }
                _previousOrderBegin = _dataProvider.OrderBegin;
            }
        }
        private ConcurrentDictionary<long, Security> _allSecurityCacheDic = new ConcurrentDictionary<long, Security>();
        public ConcurrentDictionary<long, Security> AllSecurityCacheDic
        {
            get => _allSecurityCacheDic;
            set
            {
                _allSecurityCacheDic = value;
                // A non-empty cache that arrives while updates are allowed resets the grid to the
                // newest events first (TimeStamp descending).
                if (value.Any() && IsCanUpdate)
                {
                    ClearSelection();
                    _dataProvider.SortOrderType = SortOrder.Descending;
                    _dataProvider.SortField = QuoteFields.TimeStamp;
                }
            }
        }
        public ConcurrentDictionary<long, CompositeControl.WatchAssist.OptionWatchAssistItemModel> AllWatchDataCacheDic { get => _optionUnusualDataProvider.AllWatchDataCacheDic; set => _optionUnusualDataProvider.AllWatchDataCacheDic = value; }
        public OptionUnusualDataProvider OptionUnusualData => _optionUnusualDataProvider;
        public Func<Field, SortOrder, Task> ColumnFieldSortedHandler { get; set; }
        public Func<bool, Task> FilterDataHandler { get; set; }
        public bool IsCanUpdate
        {
            get => _isCanUpdate;
            set
            {
                // Acts only on a change. Re-enabling restores the TimeStamp-descending sort, so
                // returning to the top shows the newest events first.
                if (_isCanUpdate != value)
                {
                    _isCanUpdate = value;
                    if (_isCanUpdate)
                    {
                        _dataProvider.SortField = QuoteFields.TimeStamp;
                        _dataProvider.SortOrderType = SortOrder.Descending;
                    }
                }
            }
        }

        public int RowCount => _dataProvider.RowCount;

        public int GridDataOrderBegin => _dataProvider.OrderBegin;

        public double RowHeight
        {
            get => _rowHeight;
            set
            {
                _rowHeight = value;
                // Kept in sync with the data provider, which lays out the rows.
                _dataProvider.RowHeight = value;
            }
        }

        /// <summary>
        /// Asks the host for more events with a count and a flag. Its awaited result is stored as
        /// whether further requests are allowed.
        /// </summary>
        public Func<int, bool, Task<bool>> RequestForwardHandler { get; set; }
        /// <summary>
        /// Predicate that decides whether a watch event passes the current filter.
        /// </summary>
        public Func<CompositeControl.WatchAssist.OptionWatchAssistItemModel, bool> IsFeedFilterFunc { get; set; }
        public bool IsCanRequest { get; set; } = true;
        public int LeftCountNeedRequest { get; set; } = 5;
        /// <summary>
        /// Registers the static fields as locally sortable and lets the data panel read the
        /// per-timestamp cells. It also sets up the 2.5 s volatility timer and routes
        /// FilterDataHandler to OnFilterDataAsync.
        /// </summary>
        public OptionWatchSecurityGridWidget()
        {
            _dataProvider.LocalSortFields.AddRange(_watchStaticFields);
            _dataProvider.CanSortFileds = _canSortFields;
            _dataGridPanel.OptionUnusualDataProvider = _optionUnusualDataProvider;
            _requestOptionArgTimer = new Timer();
            _requestOptionArgTimer.Interval = 2500;
            _requestOptionArgTimer.Elapsed += RequestOptionArgTimer_Elapsed;
            DisplayName = GridName;
            FilterDataHandler += OnFilterDataAsync;
        }

        /// <summary>
        /// Formats volume and rise percentage as integers and the timestamp as a time; other fields
        /// and the background key are left unchanged.
        /// </summary>
        protected override void AdjustCellData(CellDataModel cellData, Field field, ref string backGroundColorKey)
        {
            if (field.Equals(QuoteFields.open_vol))
            {
                cellData.CellFormat = CellValueFormat.Int32Format;
            }
            else if (field.Equals(QuoteFields.rise_percentage))
            {
                cellData.CellFormat = CellValueFormat.Int32Format;
            }
            else if (field.Equals(QuoteFields.TimeStamp))
            {
                cellData.CellFormat = CellValueFormat.TimeFormat;
            }
        }

        protected override void DoSubscribe(IEnumerable<Security> securities = null)
        {
            // Starts the timer, so implied volatility is requested again 2.5 s after each
            // subscribe.
            base.DoSubscribe();
            _requestOptionArgTimer?.Start();
        }

        public override void PushStop()
        {
            _requestOptionArgTimer?.Stop();
            base.PushStop();
        }

        public override void Dispose()
        {
            // Unhooks the Elapsed handler after stopping, so a pending tick cannot call into the
            // disposed widget.
            base.Dispose();
            if (_requestOptionArgTimer != null)
            {
                _requestOptionArgTimer.Stop();
                _requestOptionArgTimer.Elapsed -= RequestOptionArgTimer_Elapsed;
            }
        }

        private void RequestOptionArgTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes each tick fire once; the request itself is not awaited.
            _requestOptionArgTimer.Stop();
            _ = RequestOptionArgs();
        }

        /// <summary>
        /// Refilters all watch events and, while too few pass, pulls more from the host, up to
        /// MaxRequestCount rounds. It then tells the host that the sort has changed so the filtered
        /// rows are redrawn.
        /// </summary>
        private async Task OnFilterDataAsync(bool isResetOrderBegin = true)
        {
            bool canRequestCache = IsCanRequest;
            // Turned off for the whole loop so scroll-driven GetSecurities does not request events
            // at the same time.
            IsCanRequest = false;
            for (int i = 0; i < MaxRequestCount; i++)
            {
                FilterWatchDataCacheDic.Clear();
                foreach (var item in AllWatchDataCacheDic)
                {
                    if (IsFeedFilterFunc(item.Value))
                    {
                        FilterWatchDataCacheDic.TryAdd(item.Key, item.Value);
                    }
                }
                // Fetches more only if requests were allowed, events exist and fewer than two
                // screens match. For example, with RowCount 20 and 30 matches it asks for 5000
                // more and filters again; with 40 or more matches the loop ends.
                if (canRequestCache && AllWatchDataCacheDic.Count > 0 && FilterWatchDataCacheDic.Count < _dataProvider.RowCount * 2)
                {
                    canRequestCache = await RequestForwardHandler?.Invoke(5000, false);
                }
                else
                {
                    break;
                }
            }
            // Restores the flag to the result of the last fetch, so a host that reports no more
            // data keeps scroll requests off.
            IsCanRequest = canRequestCache;
            // Keeps the current sort field and passes isResetOrderBegin so the host can decide
            // whether to return to the first row.
            ColumnSortArgs args = new ColumnSortArgs(_dataProvider.SortField, false, isResetOrderBegin);
            OnNotifyHostEvent(PaintGridEventType.SortFieldChanged, this, args);
        }

        protected override void UpdateLayoutRows()
        {
            // Skips layout while hidden, not yet loaded or smaller than 10 pixels in either
            // direction.
            if (!IsVisible || !IsLoaded || ActualHeight < 10 || ActualWidth < 10)
            {
                return;
            }

            base.UpdateLayoutRows();
            // Base layout can change the row count, so the scrollbar range is set again from the
            // timestamp count.
            SetScrollbarMaxValue(AllDateTimeList?.Count ?? 0, false);
        }

        protected override async Task RequestDisplayedDataAsync(List<Security> securitesForRequest, List<Field> reqFields, bool needRedrawFixedData = true)
        {
            // Static fields come from the event models, so they are dropped and the realtime
            // fields are added. For example, {security_name, TimeStamp, latest} becomes
            // {security_name, latest, bid_price_1, ask_price_1, position}. ToList also gives a
            // fresh list, so later removals leave RequestFields untouched.
            reqFields = reqFields.Except(_watchStaticFields).ToList();
            reqFields = reqFields.Union(_realFields).ToList();
            // Quotes first, then volatility, so the volatility update finds the cells the quote
            // pass created.
            await RequestUnusualDataAsync(securitesForRequest, reqFields, needRedrawFixedData);
            await RequestOptionArgs();
        }

        protected override List<QuoteField> GetPushFields()
        {
            // Returns null when there are no fields or rows or the grid is hidden, which leaves
            // nothing to push.
            List<Field> requestFields = _requestFields;
            if (requestFields.Count <= 0 || DisplayedSecurities.Count <= 0 || !IsVisible)
            {
                return null;
            }
            // Implied volatility is not pushed; it is refreshed by RequestOptionArgs.
            requestFields = requestFields.Where(x => !_optionArgFields.Contains(x)).ToList();
            List<QuoteField> quoteFieldList = new List<QuoteField>();
            foreach (Field field in requestFields)
            {
                if (field is QuoteField)
                {
                    quoteFieldList.Add(field as QuoteField);
                }
            }
            // pre_settlement is always pushed even when no column shows it.
            if (!quoteFieldList.Contains(QuoteFields.pre_settlement))
            {
                quoteFieldList.Add(QuoteFields.pre_settlement);
            }
            return quoteFieldList;
        }

        private async Task RequestOptionArgs()
        {
            try
            {
                // Does nothing while hidden, with no rows or with no columns.
                if (!IsVisible || DisplayedSecurities == null || !DisplayedSecurities.Any() || RequestFields.Count == 0)
                {
                    return;
                }
                var showFields = RequestFields;
                // Only option-argument fields that are currently shown as columns are requested;
                // none means no request.
                var requestFields = _optionArgFields.Where(item => showFields.Contains(item)).ToList();
                if (requestFields == null || !requestFields.Any())
                {
                    return;
                }
                var requestSecurity = new List<Security>();
                foreach (Security security in DisplayedSecurities)
                {
                    if (!Security.IsNullOrBad(security) && !security.isUnsurpport)
                        requestSecurity.Add(security);
                }
                if (!requestSecurity.Any())
                {
                    return;
                }
                // The reply is wrapped with the same contract and field lists so its data is keyed
                // by security.
                SensitiveParameterReplyData repliedData = new SensitiveParameterReplyData(await OptionCommon.RequestOptionArgFieldsAsync(requestSecurity, requestFields), requestSecurity, requestFields);

                bool bNeedUpdate = false;
                foreach (var i in repliedData.data)
                {
                    Security repliedSecurity = i.Key;
                    // The |= runs the update for every replied security and replots once if any
                    // cell changed.
                    bNeedUpdate |= UpdateGridCellData(repliedSecurity, i.Value);
                }
                if (bNeedUpdate)
                {
                    ReplotDataGrid(true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed timer tick does not end the
                // process.
                APMLogger.AddQuoteExceptionAndLocal(ex, "requestOptionArg.OptionPageSecurityGridWidget");
            }
        }

        private async Task RequestUnusualDataAsync(List<Security> securities, List<Field> reqFields, bool needRedrawFixedData = true)
        {
            try
            {
                // Errors from the whole request chain are logged here instead of reaching the
                // fire-and-forget caller.
                await StartRequestDsiplayDataAsync(securities, reqFields, needRedrawFixedData).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionWatchSecurityGridWidget.RequestUnusualDataAsync", "OptionWatchSecurityGridWidget.RequestUnusualDataAsync error:" + ex.ToString());
            }
        }

        private async Task StartRequestDsiplayDataAsync(List<Security> securities, List<Field> reqFields, bool needRedrawFixedData)
        {
            if (reqFields?.Count > 0)
            {
                if (securities?.Count > 0)
                {
                    List<Security> list = new List<Security>();
                    foreach (Security security in securities)
                    {
                        // Drops bad, unsupported and duplicate contracts; duplicates arise because
                        // several events can share one contract.
                        if (!Security.IsNullOrBad(security) && !security.isUnsurpport && !list.Contains(security))
                        {
                            list.Add(security);
                        }
                    }
                    // No usable contract: the grid is replotted as it stands and no request is
                    // sent.
                    if (list.Count == 0)
                    {
                        ReplotDataGrid(true);
                        return;
                    }
                    // industry, BIGBUY1, RiseLimitState and RiseLimitType are removed from the
                    // request list. That list is the copy built in RequestDisplayedDataAsync.
                    var item_industry = reqFields.Find(delegate (Field item)
                    {
                        return item.Equals(QuoteFields.industry);
                    });
                    if (item_industry != null)
                    {
                        reqFields.Remove(item_industry);
                    }
                    var item_big_buy = reqFields.Find(delegate (Field item)
                    {
                        return item.Equals(QuoteFields.BIGBUY1);
                    });
                    if (item_big_buy != null)
                    {
                        reqFields.Remove(item_big_buy);
                    }
                    var item_limit_state = reqFields.Find(delegate (Field item)
                    {
                        return item.Equals(QuoteFields.RiseLimitState);
                    });
                    if (item_limit_state != null)
                    {
                        reqFields.Remove(item_limit_state);
                    }
                    var item_limit_type = reqFields.Find(delegate (Field item)
                    {
                        return item.Equals(QuoteFields.RiseLimitType);
                    });
                    if (item_limit_type != null)
                    {
                        reqFields.Remove(item_limit_type);
                    }
                    // Keeps valid quote fields whose IDs are not in the unsupported list; nothing
                    // is requested if none remain.
                    List<QuoteField> parameters = reqFields.Where(item => item is QuoteField && !item.IsBad && list_head_scheme_manager.UnSurportIds.IndexOf(item.FieldID) < 0).Select(item => item as QuoteField).ToList();
                    if (parameters?.Count > 0)
                    {
                        await RequestQuoteRealtimeAsync(list, parameters, needRedrawFixedData).ConfigureAwait(false);
                    }
                }
            }
        }

        private async Task RequestQuoteRealtimeAsync(IEnumerable<Security> securities, List<QuoteField> quoteFields, bool needRedrawFixedData)
        {
            var replyData = await NewProtocol.DataCenter.RequestRealtimeV2(securities, quoteFields).ConfigureAwait(false);
            // On a timeout another request is scheduled, but the reply is still processed below.
            if (Weldalio.Core.DataResponseV2Extension.IsTimeOutResponse(replyData))
            {
                LogHelper.Quote.LogError("OptionWatchSecurityGridWidget RequestRealtimeV2 Delay Timeout Response!");
                DoRequestAgain();
            }
            RealtimeReplyData data = new RealtimeReplyData(replyData, securities, quoteFields);
            int begin = _dataProvider.OrderBegin;
            // Only the visible window is filled, using the same clipping as the
            // DisplayedSecurities setter.
            int end = Math.Min(begin + _dataProvider.RowCount, AllDateTimeList.Count);
            for (int i = begin; i < end; i++)
            {
                var timestamp = AllDateTimeList[i];
                if (AllWatchDataCacheDic.ContainsKey(timestamp))
                {
                    var watchItemModel = AllWatchDataCacheDic[timestamp];
                    var security = AllSecurityCacheDic[timestamp];
                    // Finds the reply for this row's contract by a linear scan; rows whose
                    // contract got no reply stay unfilled.
                    foreach (var item in data.data)
                    {
                        Security repliedSecurity = item.Key;
                        if (security == repliedSecurity)
                        {
                            // Merges the event's static values into the quote reply for this
                            // timestamp.
                            var curDataWithTimeStamp = RequestStaticFieldValue(item.Value, watchItemModel);
                            AddSingleTimestampData(timestamp, security, curDataWithTimeStamp);
                            break;
                        }
                    }
                }
            }

            ReplotDataGrid(needRedrawFixedData);
            // Resets the delay before subscribing to push for the shown contracts.
            DelayTimeSpan = 0;
            DoSubscribe();
        }

        /// <summary>
        /// Writes every static field from the event model into the reply dictionary in place, or
        /// null when the model is null. It returns a copy because the same reply dictionary is
        /// reused for each row of that contract, and without the copy rows would share values.
        /// </summary>
        private Dictionary<Field, object> RequestStaticFieldValue(Dictionary<Field, object> data, CompositeControl.WatchAssist.OptionWatchAssistItemModel dataModel)
        {
            foreach (var item in _watchStaticFields)
            {
                if (data.ContainsKey(item))
                {
                    data[item] = dataModel?.GetFieldValue(item);
                }
                else
                {
                    data.Add(item, dataModel?.GetFieldValue(item));
                }
            }
            return new Dictionary<Field, object>(data);
        }
        /// <summary>
        /// Creates or reuses the cell models for one timestamp. Only fields with a column
        /// definition are kept, and the event's brush colors selected cells.
        /// </summary>
        private void AddSingleTimestampData(long timestamp, Security repliedSecurity, Dictionary<Field, object> fieldsData)
        {
            if (!Security.IsNullOrBad(repliedSecurity) && !repliedSecurity.isUnsurpport)
            {
                // The row's colour comes from its event; an empty key means default cell colours.
                string watchItemBrushColor = AllWatchDataCacheDic[timestamp].BrushKey;
                if (!_optionUnusualDataProvider.UnusualAllDisplayedData.TryGetValue(timestamp, out var fieldValuePair))
                {
                    fieldValuePair = new ConcurrentDictionary<uint, IPaintGridCellModel>();
                    _optionUnusualDataProvider.UnusualAllDisplayedData[timestamp] = fieldValuePair;
                }
                foreach (KeyValuePair<Field, object> keyValuePair in fieldsData)
                {
                    if (_dataProvider.ColumnDefinitions.TryGetValue(keyValuePair.Key, out var relatedQuotationDefinition))
                    {
                        Field field = keyValuePair.Key;
                        // A cell model is created the first time a field appears for this
                        // timestamp and is updated in place afterwards.
                        if (!fieldValuePair.TryGetValue(field.FieldID, out var cellData))
                        {
                            cellData = new CellDataModel(field, repliedSecurity);
                            fieldValuePair[field.FieldID] = cellData;
                        }
                        // The name and unusual-type cells take the event colour whenever one is
                        // set.
                        if (field.FieldID == QuoteFields.security_name.FieldID ||
                            field.FieldID == QuoteFields.unusual_type.FieldID)
                        {
                            if (!string.IsNullOrEmpty(watchItemBrushColor))
                            {
                                UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, relatedQuotationDefinition, watchItemBrushColor);
                                continue;
                            }
                        }
                        // A rise percentage of 0 keeps the default colour; for example, "0" parses
                        // to 0 and is drawn plainly, while "12" takes the event colour. Text that
                        // does not parse also takes the event colour.
                        if (field.FieldID == QuoteFields.rise_percentage.FieldID && !string.IsNullOrEmpty(watchItemBrushColor))
                        {
                            if (double.TryParse(fieldsData[field].ToString(), out var rate) && rate == 0)
                            {
                                UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, relatedQuotationDefinition);
                            }
                            else
                            {
                                UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, relatedQuotationDefinition, watchItemBrushColor);
                            }
                        }
                        else
                        {
                            UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, relatedQuotationDefinition);
                        }

                    }
                }
            }
        }
        protected override void EmptyGridData()
        {
            base.EmptyGridData();
            // The per-timestamp cells are not covered by the base clear and are emptied here.
            _optionUnusualDataProvider.UnusualAllDisplayedData.Clear();
        }

        /// <summary>
        /// Updates only cells that already exist for visible timestamps whose event contract equals
        /// the given security, and only for realtime or option-argument fields. Returns true if any
        /// cell value changed.
        /// </summary>
        protected override bool UpdateGridCellData(Security security, Dictionary<Field, object> securityData)
        {
            bool ret = false;
            foreach (KeyValuePair<Field, object> srcItem in securityData)
            {
                if (_realFields.Contains(srcItem.Key) || _optionArgFields.Contains(srcItem.Key))
                {

                    IPaintGridCellModel fieldValue = null;
                    var begin = _dataProvider.OrderBegin;
                    var end = Math.Min(begin + _dataProvider.RowCount, AllDateTimeList.Count);
                    for (int i = begin; i < end; i++)
                    {
                        var timestamp = AllDateTimeList[i];
                        var unusualFieldCellData = AllWatchDataCacheDic[timestamp];
                        if (unusualFieldCellData.Security == security)
                        {
                            if (_optionUnusualDataProvider.UnusualAllDisplayedData.TryGetValue(timestamp, out var gridRowData) && gridRowData.TryGetValue(srcItem.Key.FieldID, out fieldValue) && _dataProvider.ColumnDefinitions.TryGetValue(srcItem.Key, out var colDef))
                            {
                                if (UpdateCellData(security, fieldValue as CellDataModel, srcItem.Key, securityData, colDef))
                                {
                                    ret = true;
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        protected override void GetSecurities(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
        {
            if (source == SecuritiesRequestSource.ScrollBarChanged
                  && IsCanRequest && AllDateTimeList.Any())
            {
                // Scrolling asks the host for three steps' worth of events without awaiting; it is
                // skipped while a filter fetch holds IsCanRequest off or no timestamps exist.
                RequestForwardHandler?.Invoke(_dataProvider.StepCount * 3, true);
            }
            base.GetSecurities();
        }

        /// <summary>
        /// Spreads the selected contract to other widgets: widgets in the same group get the
        /// contract, ungrouped widgets get its underlying, and grids in CastGroups get the
        /// contract.
        /// </summary>
        public async override void CheckCastSecurity(Security security)
        {
            // Does nothing for group-type casting, when this widget has no group or when no valid
            // security is selected.
            if (CastGroupType == WidgetGroupType.Group || CastGroup == WidgetGroups.NoGroup || Security.IsNullOrBad(_selectedFirstSecurity))
            {
                return;
            }

            //对群组广播品种进行跟随
            if (WidgetExtension.GetOwnerWindow(this) != null)
            {
                // Stores the selection for the owner window.
                Helpers.DicSecurity[WidgetExtension.GetOwnerWindow(this).ID] = _selectedFirstSecurity;
            }
            //对同一群组的widget也进行跟随
            var selectableWidgets = Helpers.FindLogicChildren<ISecuritySettable>(ParentModuleGroupObject);
            // Widgets that do not implement IGroupable are skipped.
            foreach (ISecuritySettable security_settable in selectableWidgets)
            {
                if (security_settable is IGroupable)
                {

                    IGroupable groupable = security_settable as IGroupable;
                    // Same-group widgets other than this one get the contract itself; a widget
                    // that already holds an equal security is left alone.
                    if (groupable.CastGroup == this.CastGroup && !object.ReferenceEquals(groupable, this))
                    {
                        if (security_settable.Security == null || !security_settable.Security.Equals(security))
                        {
                            security_settable.Security = security;
                        }
                    }

                    // Ungrouped widgets get the underlying of the option, not the contract.
                    if (groupable.CastGroup == WidgetGroups.NoGroup && !object.ReferenceEquals(groupable, this))
                    {
                        // Only option contracts are resolved; the underlying is awaited, and an
                        // invalid result changes nothing.
                        if (!Security.IsNullOrBad(security) && security.Market.IsOption())
                        {
                            Security targetSecurity = await OptionCommon.GetTargetSecurityAsync(security);
                            if (!Security.IsNullOrBad(targetSecurity))
                            {
                                if (security_settable.Security == null || !security_settable.Security.Equals(targetSecurity))
                                {
                                    security_settable.Security = targetSecurity;
                                }
                            }
                        }
                    }

                    // Widgets whose group is in this widget's CastGroups list are updated only
                    // when they are SecurityGridWidget instances.
                    if (this.CastGroups != null && this.CastGroups.IndexOf(groupable.CastGroup) >= 0)
                    {
                        if (security_settable is SecurityGridWidget)
                        {
                            if (security_settable.Security == null || !security_settable.Security.Equals(security))
                            {
                                security_settable.Security = security;
                            }
                        }
                    }
                }
            }
        }
    }
}
