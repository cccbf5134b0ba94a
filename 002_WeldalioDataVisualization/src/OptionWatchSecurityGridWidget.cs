/*
 * Displays option unusual-activity records in a paint grid whose rows are keyed by record
 * timestamp rather than by security, so one security can fill several rows. AllDateTimeList fixes
 * the row order, AllSecurityCacheDic and AllWatchDataCacheDic map each timestamp to its security
 * and watch record, and the OptionUnusualDataProvider keeps the cell models for each timestamp.
 * Assigning the timestamp list or the displayed securities stops pushes and rebuilds the visible
 * window. It then requests realtime quotes, merges each record's static fields into the reply,
 * writes the cells and subscribes. Pushes then refresh only the live price fields of visible rows.
 */
using Weldalio.Core;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.CompositeControl.WatchAssist.Interface;
using Weldalio.Interface;
using Weldalio.Sdk;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System;
using System.Windows;
using Weldalio.Sdk.ModuleModel;
using DataCenterWrap = Jalsavan.Sdk.DataCenterWrap;
using Weldalio.Util;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization
{
    public class OptionWatchSecurityGridWidget : SecurityPaintGridBaseWidget, IOptionWatchGridInterface
    {
        private readonly string GridName = "期权异动";

        /// <summary>
        /// Caps OnFilterDataAsync at 100 passes, which bounds how many times it asks the host for
        /// more records in one filter run.
        /// </summary>
        private readonly int MaxRequestCount = 100;

        /// <summary>
        /// These values come from the watch record, not from quote replies: the constructor adds
        /// them to the local sort fields, RequestDisplayedDataAsync strips them from the realtime
        /// request, and GetStaticFieldValue writes them into every reply.
        /// </summary>
        private static readonly List<QuoteField> _watchStaticFields = new List<QuoteField>()
        {
            QuoteFields.TimeStamp,
            QuoteFields.open_vol,
            QuoteFields.rise_percentage,
            QuoteFields.unusual_type,
            QuoteFields.option_expire_day,
            new QuoteField(900001, "到期剩余天数", FieldDataType.Int32, 1),
        };

        /// <summary>
        /// Header sorting is disabled for these columns once the constructor assigns them to
        /// ForbidSortFields.
        /// </summary>
        private static readonly HashSet<Field> _forbidSortFields = new HashSet<Field>()
        {
            QuoteFields.latest,
            QuoteFields.bid_price_1,
            QuoteFields.ask_price_1,
            QuoteFields.position,
            QuoteFields.implied_volatility,
            QuoteFields.option_expire_day,
            QuoteFields.option_left_day,
        };

        /// <summary>
        /// While true, assigning a non-empty AllSecurityCacheDic resets the sort to TimeStamp
        /// descending; the DisplayedSecurities setter clears it whenever OrderBegin is not zero.
        /// </summary>
        private bool _isCanUpdate = true;
        private OptionUnusualDataProvider _optionUnusualDataProvider = new OptionUnusualDataProvider();
        /// <summary>
        /// Maps timestamp to field id to cell model; RequestQuoteRealtimeAsync hands the owning
        /// provider to the grid panel, so both read the same cells.
        /// </summary>
        public ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>> UnusualAllDisplayedData
        {
            get
            {
                return _optionUnusualDataProvider.UnusualAllDisplayedData;
            }
        }
        public List<long> AllDateTimeList
        {
            get
            {
                return _optionUnusualDataProvider.AllDateTimeList;
            }
            // PushStop runs first so that pushes cannot write into cells that EmptyGridData is
            // about to clear.
            set
            {
                PushStop();
                _optionUnusualDataProvider.AllDateTimeList = value;
                ClearSelection();
                EmptyGridData();
                // 滚动条刷新
                SetScrollbarMaxValue(value?.Count ?? 0);
                // A null or empty list goes through the DisplayedSecurities setter with an empty
                // list, which recycles all visuals; otherwise securities are requested again for
                // the new rows.
                if (value is null || value.Count == 0)
                {
                    DisplayedSecurities = new List<Security>();
                    return;
                }
                RaiseComponentRequestSecurities();
            }
        }
        /// <summary>
        /// Holds OrderBegin as it was after the last DisplayedSecurities assignment, and is
        /// compared with _selectedIndex before reselecting.
        /// </summary>
        private int _previousOrderBegin = -1;
        /// <summary>
        /// Live quote fields that are always requested; together with implied_volatility they are
        /// the only fields UpdateSecurityFieldValue applies from pushes.
        /// </summary>
        private static readonly List<QuoteField> _realFields = new List<QuoteField>()
        {
            QuoteFields.latest,
            QuoteFields.bid_price_1,
            QuoteFields.ask_price_1,
            QuoteFields.position
        };

        /// <summary>
        /// Rebuilt from empty on every pass of OnFilterDataAsync with the records that
        /// IsFeedFilterFunc accepts.
        /// </summary>
        public ConcurrentDictionary<long, OptionWatchAssistItemModel> FilterWatchDataCacheDic { get; set; } = new ConcurrentDictionary<long, OptionWatchAssistItemModel>();

        private List<Security> _displayedSecurities = new List<Security>();
        public override List<Security> DisplayedSecurities
        {
            get { return _displayedSecurities; }
            set
            {
                PushStop();

                _displayedSecurities = value;
                _dataProvider.SelectedSecurities.Clear();

                if (value == null || value.Count == 0)
                {
                    EmptyGridData();
                    RecycleAllVisuals();
                    return;
                }

                // After cancellation the visible order is emptied and no data is requested.
                if (_requestCancellationToken.IsCancellationRequested)
                {
                    _dataProvider.DisplayedDataOrder = new List<Security>();
                    return;
                }
                if (_dataProvider.OrderBegin != 0)
                {
                    // 把订阅前和订阅后的画面上下移动的时候，避免排序导致屏幕不动
                    IsCanUpdate = false;
                }

                // The window runs from OrderBegin for RowCount rows, clipped to the record count;
                // with OrderBegin 40, RowCount 20 and 50 records, end is min(60, 50) = 50, so rows
                // 40 to 49.
                int start = _dataProvider.OrderBegin;
                int end = Math.Min(_dataProvider.RowCount + start, AllDateTimeList.Count);
                List<Security> orderedList = new List<Security>();

                // Timestamps with no cached security are skipped, so the order can be shorter than
                // the window.
                for (int i = start; i < end; i++)
                {
                    if (AllSecurityCacheDic.ContainsKey(AllDateTimeList[i]))
                    {
                        orderedList.Add(AllSecurityCacheDic[AllDateTimeList[i]]);
                    }
                }
                _dataProvider.DisplayedDataOrder = orderedList;
                // Not awaited: the setter returns before the quote data arrives and the grid is
                // replotted.
                RequestDisplayedDataAsync(value, RequestFields);

                if (_selectedIndex >= 0 && _selectedIndex < _displayedSecurities.Count && _previousOrderBegin != _selectedIndex)
                {
                    SetSelectedSecurity(_displayedSecurities[_selectedIndex], _selectedIndex);
                }
                _previousOrderBegin = _dataProvider.OrderBegin;
            }
        }

        private ConcurrentDictionary<long, Security> _allSecurityCacheDic = new ConcurrentDictionary<long, Security>();
        public ConcurrentDictionary<long, Security> AllSecurityCacheDic
        {
            get
            {
                return _allSecurityCacheDic;
            }
            set
            {
                _allSecurityCacheDic = value;
                // The sort resets only when the new dictionary is non-empty and updates are
                // allowed; otherwise the current sort stays.
                if (value.Any() && _isCanUpdate)
                {
                    // 按推送时间倒序排序
                    ClearSelection();
                    _dataProvider.SortOrderType = SortOrder.DESC;
                    _dataProvider.SortField = QuoteFields.TimeStamp;
                }
            }
        }

        public ConcurrentDictionary<long, OptionWatchAssistItemModel> AllWatchDataCacheDic
        {
            get
            {
                return _optionUnusualDataProvider.AllWatchDataCacheDic;
            }
            set
            {
                _optionUnusualDataProvider.AllWatchDataCacheDic = value;
            }
        }

        public Func<Field, SortOrder, Task> ColumnFieldSortedHandler { get; set; }

        public Func<bool, Task> FilterDataHandler { get; set; }

        public bool IsCanUpdate
        {
            get
            {
                return _isCanUpdate;
            }
            set
            {
                // Only a real change acts; switching back on restores TimeStamp descending, while
                // switching off leaves the sort as it is.
                if (_isCanUpdate != value)
                {
                    _isCanUpdate = value;
                    if (_isCanUpdate)
                    {
                        _dataProvider.SortField = QuoteFields.TimeStamp;
                        _dataProvider.SortOrderType = SortOrder.DESC;
                    }
                }
            }
        }

        /// <summary>
        /// Gates requests for more records; OnFilterDataAsync clears it during its loop and
        /// afterwards stores the last result of RequestForwardHandler in it.
        /// </summary>
        public bool IsCanRequest { get; set; } = true;

        public int GridDataOrderBegin
        {
            get
            {
                return _dataProvider.OrderBegin;
            }
        }

        /// <summary>
        /// Called with a record count and a flag; in OnFilterDataAsync its result decides whether
        /// further requests are allowed.
        /// </summary>
        public Func<int, bool, Task<bool>> RequestForwardHandler { get; set; }

        public Func<OptionWatchAssistItemModel, bool> IsFeedFilterFunc { get; set; }

        public OptionWatchSecurityGridWidget()
        {
            _dataProvider.LocalSortFields.AddRange(_watchStaticFields);
            ForbidSortFields = _forbidSortFields;
            DisplayName = GridName;
            // Invoking FilterDataHandler therefore runs the filter pass below.
            FilterDataHandler += OnFilterDataAsync;
        }

        /// <summary>
        /// Only open_vol and rise_percentage (plus/minus) and TimeStamp (time) get a special
        /// format; other fields and the background key are left as they are.
        /// </summary>
        protected override void AdjustCellData(CellDataModel cellData, Field field, ref string backGroundColorKey)
        {
            if (field.Equals(QuoteFields.open_vol))
            {
                cellData.CellFormat = CellValueFormat.PlusMinus;
            }
            else if (field.Equals(QuoteFields.rise_percentage))
            {
                cellData.CellFormat = CellValueFormat.PlusMinus;
            }
            else if (field.Equals(QuoteFields.TimeStamp))
            {
                cellData.CellFormat = CellValueFormat.Time;
            }
        }


        /// <summary>
        /// Each pass rebuilds the filtered set and, while requests are allowed, the cache is
        /// non-empty and fewer than twice RowCount records pass, asks for 5000 more records and
        /// loops; with RowCount 20 it stops once 40 records pass. It then raises ColumnSorted with
        /// the current sort field so that the host redisplays.
        /// </summary>
        private async Task OnFilterDataAsync(bool isResetOrderBegin = true)
        {
            var isCanRequest = IsCanRequest;
            // Clearing the flag during the loop stops RaiseComponentRequestSecurities from asking
            // for records on scroll at the same time.
            IsCanRequest = false;
            for (int i = 0; i < MaxRequestCount; i++)
            {
                FilterWatchDataCacheDic.Clear();
                foreach (var pair in AllWatchDataCacheDic)
                {
                    if (IsFeedFilterFunc.Invoke(pair.Value))
                    {
                        FilterWatchDataCacheDic.TryAdd(pair.Key, pair.Value);
                    }
                }
                if (isCanRequest && AllWatchDataCacheDic.Count > 0 && FilterWatchDataCacheDic.Count < _dataProvider.RowCount * 2)
                {
                    isCanRequest = await RequestForwardHandler?.Invoke(5000, false);
                }
                else
                    break;
            }
            IsCanRequest = isCanRequest;
            var columnSortArgs = new ColumnSortArgs(_dataProvider.SortField, false, isResetOrderBegin);
            OnNotifyHostEvent(PaintGridEventType.ColumnSorted, this, columnSortArgs);
        }

        protected override void UpdateLayoutRows()
        {
            base.UpdateLayoutRows();
            // 滚动条刷新
            SetScrollbarMaxValue(AllDateTimeList?.Count ?? 0);
        }

        protected override async Task RequestDisplayedDataAsync(List<Security> securitesForRequest, List<Field> reqFields)
        {
            // Live fields are always added and static fields removed; e.g. {latest, TimeStamp,
            // security_name} becomes {latest, bid_price_1, ask_price_1, position, security_name}.
            var reqQuoteFields = _realFields.Union<Field>(reqFields.Except(_watchStaticFields)).ToList();
            // Both requests run in parallel, and the grid is replotted once, after both finish.
            await Task.WhenAll(RequestDisplayDataAsync(securitesForRequest, reqQuoteFields), RequestOptionSenseDataAsync(this.DisplayedSecurities));
            ReplotDataGrid();
        }

        /// <summary>
        /// Drops null, bad, unsupported and duplicate securities and empties the grid if none
        /// remain. It strips a few field types, then keeps only valid QuoteFields whose ids are not
        /// in the unsupported list. Exceptions are logged and not rethrown.
        /// </summary>
        private async Task RequestDisplayDataAsync(List<Security> securities, List<Field> reqFields)
        {
            try
            {
                if (reqFields is not null && reqFields.Count > 0)
                {
                    if (securities is not null && securities.Count > 0)
                    {
                        List<Security> securitiesForRequest = new List<Security>();
                        foreach (Security security in securities)
                        {
                            if (!Security.IsNullOrBad(security) && !security.isUnsurpport && !securitiesForRequest.Contains(security))
                            {
                                securitiesForRequest.Add(security);
                            }
                        }
                        if (securitiesForRequest.Count == 0)
                        {
                            EmptyGridData();
                        }
                        else
                        {
                            var industryField = reqFields.Find(item => item.Equals(QuoteFields.industry));
                            if (industryField is not null)
                            {
                                // The removals change the list passed in, which
                                // RequestDisplayedDataAsync builds fresh for each call.
                                reqFields.Remove(industryField);
                            }
                            var buyField = reqFields.Find(item => item.Equals(QuoteFields.BIGBUY1));
                            if (buyField is not null)
                            {
                                reqFields.Remove(buyField);
                            }
                            var riseLimitStateField = reqFields.Find(item => item.Equals(QuoteFields.RiseLimitState));
                            if (riseLimitStateField is not null)
                            {
                                reqFields.Remove(riseLimitStateField);
                            }
                            var riseLimitTypeField = reqFields.Find(item => item.Equals(QuoteFields.RiseLimitType));
                            if (riseLimitTypeField is not null)
                            {
                                reqFields.Remove(riseLimitTypeField);
                            }
                            var quoteFields = reqFields.Where(item => item is QuoteField && !item.IsBad && !GridHeaderSchemeManager.GetUnSupportIds().Contains(item.FieldID)).Select(item => item as QuoteField).ToList();
                            if (quoteFields?.Count > 0)
                            {
                                await RequestQuoteRealtimeAsync(securitiesForRequest, quoteFields).ConfigureAwait(false);
                            }
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                APMLogger.AddQuoteExceptionAndLocal(excp, nameof(OptionWatchSecurityGridWidget) + ".StartRequestDsiplayDataAsync", nameof(OptionWatchSecurityGridWidget) + ".StartRequestDsiplayDataAsync error:" + excp.ToString());
            }
        }

        private async Task RequestQuoteRealtimeAsync(IEnumerable<Security> securities, List<QuoteField> quoteFields)
        {
            IEnumerable<DataResponseV2> responses = await DataCenterWrap.RequestRealtimeV2(securities, quoteFields).ConfigureAwait(false);
            // On a timeout the request is repeated, but the current responses are still processed
            // below.
            if (responses.IsTimeOutResponse())
            {
                LogHelper.Quote.LogError($"{nameof(OptionWatchSecurityGridWidget)} RequestRealtimeV2 Delay Timeout Response!");
                DoRequestAgain();
            }
            RealtimeReplyData data = new RealtimeReplyData(responses, securities, quoteFields);
            int start = _dataProvider.OrderBegin;
            int end = Math.Min(start + _dataProvider.RowCount, AllDateTimeList.Count);
            // Several visible timestamps can share one security, so each row looks up its own
            // record and gets its own copy of the reply with that record's static values.
            for (int i = start; i < end; i++)
            {
                long timestamp = AllDateTimeList[i];
                if (AllWatchDataCacheDic.ContainsKey(timestamp))
                {
                    OptionWatchAssistItemModel vanillaItem = AllWatchDataCacheDic[timestamp];
                    Security sec = AllSecurityCacheDic[timestamp];
                    foreach (var (repliedSecurity, fieldsData) in data.data)
                    {
                        if (sec == repliedSecurity)
                        {
                            var resultData = GetStaticFieldValue(fieldsData, vanillaItem);
                            // 添加静态数据
                            AddSingleTimestampData(timestamp, sec, resultData);
                            break;
                        }
                    }
                }
            }

            // Cells are populated before the provider is handed to the panel and the subscription
            // starts with no delay.
            _dataGridPanel.OptionUnusualDataProvider = _optionUnusualDataProvider;
            DelayTimeSpan = 0;
            DoSubscribe(null);
        }

        /// <summary>
        /// Writes the static values into the passed reply dictionary in place, then returns a copy,
        /// so later rows cannot overwrite this row's values; a null record yields null values.
        /// </summary>
        private Dictionary<Field, object> GetStaticFieldValue(Dictionary<Field, object> data, OptionWatchAssistItemModel dataModel)
        {
            foreach (QuoteField watchField in _watchStaticFields)
            {
                if (data.ContainsKey(watchField))
                {
                    data[watchField] = dataModel?.GetFieldValue(watchField);
                }
                else
                {
                    data.Add(watchField, dataModel?.GetFieldValue(watchField));
                }
            }
            return new Dictionary<Field, object>(data);
        }

        /// <summary>
        /// Cells are made only for fields with a column definition and reused by field id across
        /// calls. security_name and unusual_type take the record's brush when it is non-empty;
        /// rise_percentage takes it unless its value parses as exactly 0, so "0" gets no background
        /// and "1.5" does.
        /// </summary>
        private void AddSingleTimestampData(long timestamp, Security repliedSecurity, Dictionary<Field, object> fieldsData)
        {
            if (!Security.IsNullOrBad(repliedSecurity) && !repliedSecurity.isUnsurpport)
            {
                string backgroundBrushKey = AllWatchDataCacheDic[timestamp].BrushKey;

                if (!_optionUnusualDataProvider.UnusualAllDisplayedData.TryGetValue(timestamp, out ConcurrentDictionary<uint, IPaintGridCellModel> quoteData))
                {
                    quoteData = new ConcurrentDictionary<uint, IPaintGridCellModel>();
                    _optionUnusualDataProvider.UnusualAllDisplayedData[timestamp] = quoteData;
                }
                foreach (KeyValuePair<Field, object> pair in fieldsData)
                {
                    if (_dataProvider.ColumnDefinitions.TryGetValue(pair.Key, out RelatedQuotationDefinition itemColumn))
                    {
                        var field = pair.Key;
                        if (!quoteData.TryGetValue(field.FieldID, out var cellData))
                        {
                            cellData = new CellDataModel(field, repliedSecurity);
                            quoteData[field.FieldID] = cellData;
                        }
                        if (field.FieldID == QuoteFields.security_name.FieldID || field.FieldID == QuoteFields.unusual_type.FieldID)
                        {
                            if (!string.IsNullOrEmpty(backgroundBrushKey))
                            {
                                UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, itemColumn, backgroundBrushKey);
                            }
                            else
                            {
                                UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, itemColumn, null);
                            }
                        }
                        else if (field.FieldID == QuoteFields.rise_percentage.FieldID && !string.IsNullOrEmpty(backgroundBrushKey))
                        {
                            if (double.TryParse(fieldsData[field].ToString(), out double value) && value == 0)
                            {
                                UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, itemColumn, null);
                            }
                            else
                            {
                                UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, itemColumn, backgroundBrushKey);
                            }
                        }
                        else
                        {
                            UpdateCellData(repliedSecurity, cellData as CellDataModel, field, fieldsData, itemColumn, null);
                        }
                    }
                }
            }
        }

        protected override void EmptyGridData()
        {
            // The timestamp cells live outside the base data, so they are cleared here before the
            // base clears its own.
            _optionUnusualDataProvider.UnusualAllDisplayedData.Clear();
            base.EmptyGridData();
        }

        /// <summary>
        /// Push path: for each live field or implied_volatility it scans the visible window and
        /// updates existing cells of every row whose record holds the pushed security. No cells are
        /// created here, and it returns true if any cell changed.
        /// </summary>
        protected override bool UpdateSecurityFieldValue(Security security, Dictionary<Field, object> fieldDataDic, bool isPush)
        {
            var isRepaint = false;
            foreach (var (field, value) in fieldDataDic)
            {
                if (_realFields.Contains(field) || field.Equals(QuoteFields.implied_volatility))
                {
                    var start = _dataProvider.OrderBegin;
                    var end = Math.Min(start + _dataProvider.RowCount, AllDateTimeList.Count);
                    for (int i = start; i < end; i++)
                    {
                        var timestamp = AllDateTimeList[i];
                        if (AllWatchDataCacheDic[timestamp].Security == security)
                        {
                            if (_optionUnusualDataProvider.UnusualAllDisplayedData.TryGetValue(timestamp, out var quoteData))
                            {
                                if (quoteData.TryGetValue(field.FieldID, out var cellData))
                                {
                                    if (_dataProvider.ColumnDefinitions.TryGetValue(field, out var itemColumn))
                                    {
                                        // UpdateCellData is called before the OR, so every
                                        // matching cell is updated even after a repaint is already
                                        // due.
                                        isRepaint = UpdateCellData(security, cellData as CellDataModel, field, fieldDataDic, itemColumn) || isRepaint;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return isRepaint;
        }

        protected override void RaiseComponentRequestSecurities(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
        {
            if (source == SecuritiesRequestSource.ScrollBarChanged && IsCanRequest && AllDateTimeList.Any())
            {
                // 前后3页，一直请求
                RequestForwardHandler?.Invoke(_dataProvider.StepCount * 3, true);
            }
            base.RaiseComponentRequestSecurities(SecuritiesRequestSource.NotSpecified);
        }

        /// <summary>
        /// Returns early for group casting, no cast group, or no valid first selection. The
        /// selection is then stored for the owner window and passed to the other groupable
        /// children. Each assignment is made only when the child's security differs, and because
        /// the method is async void, callers cannot await the option lookup.
        /// </summary>
        public async override void CheckCastSecurity(Security security)
        {
            if (CastGroupType == WidgetGroupType.Group || this.CastGroup == WidgetGroups.NoGroup || Security.IsNullOrBad(_selectedFirstSecurity))
            {
                return;
            }

            var ownerWindow = this.GetOwnerWindow();
            if (ownerWindow is not null)
            {
                Helpers.DicSecurity[ownerWindow.ID] = _selectedFirstSecurity;
            }
            var logicChildren = Helpers.FindLogicChildren<ISecuritySettable>(ParentModuleGroupObject);

            foreach (var ctrl in logicChildren)
            {
                if (ctrl is IGroupable)
                {
                    IGroupable groupableCtrl = ctrl as IGroupable;

                    if (groupableCtrl.CastGroup == this.CastGroup && !(groupableCtrl == (IGroupable)this))
                    {
                        if (ctrl.security == null || !ctrl.security.Equals(security))
                        {
                            ctrl.security = security;
                        }
                    }
                    // Children with no group receive the security from
                    // OptionCommon.GetTargetSecurityAsync, but only for a valid option security.
                    if (groupableCtrl.CastGroup == WidgetGroups.NoGroup && !(groupableCtrl == (IGroupable)this) && !Security.IsNullOrBad(security) && security.Market.IsOption())
                    {
                        Security sec = await OptionCommon.GetTargetSecurityAsync(security);
                        if (!Security.IsNullOrBad(sec) && (ctrl.security == null || !ctrl.security.Equals(sec)))
                        {
                            ctrl.security = sec;
                        }
                    }
                    // Children whose group is in CastGroups also receive the security, but only
                    // when they are security grids.
                    if (CastGroups != null && CastGroups.IndexOf(groupableCtrl.CastGroup) >= 0 && ctrl is ISecurityGrid ctrl1)
                    {
                        if (ctrl.security == null || !ctrl.security.Equals(security))
                        {
                            ctrl.security = security;
                        }
                    }
                }
            }
        }
    }
}
