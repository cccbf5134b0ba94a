/*
 * Caches formatted grid cells for a security list in a DataTable keyed by Security, fills them
 * from several quote back ends, and notifies the grid through events posted to the WPF dispatcher.
 * Setting fields rebuilds the table and maps each field to a column ordinal and a header
 * definition; RequestData then sorts the requested fields into special handlers, a realtime quote
 * batch, Telsatix fields and Iwencai fields. Each reply writes CellData into rows while holding
 * _asyn, and then raises an event on the UI thread. Iwencai fields that did not reply are polled
 * again by a two-second timer. Push updates go through update_single_security_push_data,
 * UpdateTableRow copies cached cells into a display row, and StopData cancels tracked posts and
 * resets the retry cadence.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
using Weldalio.Api.Quotes.Protocols.Telsatix;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using static Weldalio.Sdk.NewProtocol;
using GridState = Weldalio.Widgets.B2B.GridState;
using QuotationNotifyFieldsReplyEventHandler = Weldalio.Widgets.B2B.QuotationNotifyFieldsReplyEventHandler;
using QuotationReplyDelayEventHandler = Weldalio.Widgets.B2B.QuotationReplyDelayEventHandler;
using IwencaiHeaderEventHandler = Weldalio.Widgets.B2B.IwencaiHeaderEventHandler;
using TelsatixField = Weldalio.Sdk.Datas.Telsatix.TelsatixField;

using FieldValueColor = Weldalio.Table.BaseModel.FieldValueColor;
using FieldValueFormat = Weldalio.Table.BaseModel.FieldValueFormat;
using StockNameCache = Weldalio.Sdk.StockNameQuery.StockNameCache;
using Weldalio.Sdk.Datas.Telsatix;

namespace Weldalio.Widgets
{
    public partial class GridCache
    {
        /// <summary>
        /// Posted with BeginInvoke after a realtime quote reply; its args list the securities, the
        /// quote fields and every collected local field.
        /// </summary>
        public QuotationNotifyFieldsReplyEventHandler DataReplyed;
        /// <summary>
        /// Posted after Telsatix replies, Iwencai replies and timer retries; retry posts carry
        /// fields but no codes.
        /// </summary>
        public QuotationNotifyFieldsReplyEventHandler IwencaiDataReplyed;
        /// <summary>
        /// Posted by the special per-field handlers (industry and stats-calc) with just the one
        /// field they filled.
        /// </summary>
        public QuotationNotifyFieldsReplyEventHandler FieldsReplyed;
        /// <summary>
        /// Invoked synchronously on the UI thread when the realtime response reports a timeout; the
        /// reply is still processed afterwards.
        /// </summary>
        public QuotationReplyDelayEventHandler DataReplyDelayed;
        /// <summary>
        /// Receives Iwencai fields whose timestamp no longer matches the one embedded in their
        /// source field's display name.
        /// </summary>
        public IwencaiHeaderEventHandler IwencaiHeaderUpdated;
        /// <summary>
        /// Receives Telsatix or Iwencai fields whose value type changed in a reply.
        /// </summary>
        public DataTypeChangedEventHandler IwencaiTypeUpdated;
        public TelsatixHeaderEventHandler TelsatixHeaderUpdated;
        /// <summary>
        /// Monitor guarding the table, the column maps, the retry lists and the
        /// dispatcher-operation list; Monitor is re-entrant, so helpers that lock it can be called
        /// by methods already holding it.
        /// </summary>
        private readonly object _asyn = new object();
        /// <summary>
        /// Supplies CurrentHeadList, read by position when columns are built.
        /// </summary>
        private readonly ISecurityGridConfigurable GridReleatedWidget;
        private GridState _state;
        private GridType _type;
        /// <summary>
        /// Column 0 is the Security primary key named "code"; the other columns hold CellData and
        /// are named by their ordinal. It stays null until fields is first set.
        /// </summary>
        private DataTable table;

        /// <summary>
        /// Timer ticks counted since the last SetReTryFields or StopData; drives the retry cadence.
        /// </summary>
        private int retry_cout;

        /// <summary>
        /// Last DataReplyed post, kept so another post is skipped while it is still pending.
        /// </summary>
        private DispatcherOperation QuoteRealtimeDispatcherOperation;

        /// <summary>
        /// Bumped once per RequestData; async handlers capture it and drop their reply if a newer
        /// request started while they awaited.
        /// </summary>
        private int RequestId;

        private bool _IsHasCheckNameBlock;

        /// <summary>
        /// Created lazily; memoizes the IsXiaoGongMu lookup per bond security so it runs once per
        /// security.
        /// </summary>
        private Dictionary<Security, bool> DicCodeToXiaoGongmu;
        /// <summary>
        /// Delegate bound to IwencaiHeaderUpdated's invocation list at the first header update and
        /// reused afterwards.
        /// </summary>
        private Action<List<IwencaiField>> action;

        /// <summary>
        /// Upper and lower limit fields, requested first in RequestData for the same markets whose
        /// price cells read limits from DataPool.
        /// </summary>
        private List<QuoteField> ListFields = new List<QuoteField>()
            {QuoteFields.upperlim, QuoteFields.lowerlim};

        /// <summary>
        /// Metadata Status value marking a Telsatix field as having no cached data.
        /// </summary>
        private readonly string _telsatixInvalidFlag = "invalid";

        /// <summary>
        /// Telsatix fields whose metadata came back with the invalid status; the Contains check
        /// before Add keeps one entry per field.
        /// </summary>
        public ConcurrentBag<Field> TelsatixNocacheFields = new ConcurrentBag<Field>();

        /// <summary>
        /// Field to column ordinal; ordinals start at 1 because column 0 is the key.
        /// </summary>
        private Dictionary<Field, int> DataColumnIndexs = new Dictionary<Field, int>();

        /// <summary>
        /// Field to header definition, supplying the format, colour rule and display name used when
        /// cells are built.
        /// </summary>
        private Dictionary<Field, IDDtos> ColumnDefinitions = new Dictionary<Field, IDDtos>();

        /// <summary>
        /// Maps a field test to the async handler that fills that field; RequestData runs the first
        /// entry whose test accepts a field.
        /// </summary>
        private Dictionary<Predicate<Field>, Func<StructRequest, Task>> _dicSpecialFieldToRequestFunc =
            new Dictionary<Predicate<Field>, Func<StructRequest, Task>>();

        /// <summary>
        /// Iwencai and Telsatix fields from the last fields assignment, plus any swapped in by
        /// SetIwencaiField.
        /// </summary>
        private List<Field> IwencaiFields = new List<Field>();

        /// <summary>
        /// Optional time, price and profit fields; they get no request of their own and are added
        /// to each DataReplyed notification.
        /// </summary>
        private List<Field> LocalDealFields = new List<Field>();

        /// <summary>
        /// System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the UI thread.
        /// </summary>
        private Timer _timer = new Timer();

        /// <summary>
        /// Retry period in ticks: 1 polls every tick (2 s) with only the unreplied fields, 5 polls
        /// every fifth tick (10 s) with the full field list.
        /// </summary>
        private int time_try_count = 1;

        /// <summary>
        /// Iwencai fields missing from the last reply; used while time_try_count is 1.
        /// </summary>
        private List<IwencaiField> iwencai_retry_fields = new List<IwencaiField>();

        /// <summary>
        /// Every Iwencai field of the last request; used once time_try_count is above 1.
        /// </summary>
        private List<IwencaiField> iwencai_retry_full_fields = new List<IwencaiField>();

        /// <summary>
        /// Securities re-requested by the timer; set together with the retry field lists.
        /// </summary>
        private List<Security> request_securities = new List<Security>();

        private RequestPlatWebTableData _requestPlatWebTableData = new RequestPlatWebTableData();

        /// <summary>
        /// Dispatcher posts registered through add_dipacher_operation, so StopData can abort the
        /// ones still queued.
        /// </summary>
        private List<DispatcherOperation> _ui_dispather_operations = new List<DispatcherOperation>();

        /// <summary>
        /// Sets the retry timer to 2 s without starting it; RequestIwencaiRealtime starts it after
        /// the first Iwencai reply.
        /// </summary>
        public GridCache(ISecurityGridConfigurable releated)
        {
            GridReleatedWidget = releated;

            _timer.Interval = 2000;
            _timer.Elapsed += TimerIwencaiDoTryEventHandler;
            FieldRegistToFunc();
        }


        /// <summary>
        /// Builds a JSON snapshot with meta, pagination, table_info headers, sort_info and
        /// optionally one object per requested security; the work runs synchronously on the UI
        /// dispatcher under _asyn and the result comes back as an already completed task.
        /// </summary>
        public Task<JArray> GetDataToMcpServiceAsync(ICollection<Security> Securities,
            Field sortField,
            SortOrder order,
            string moduleName = "kline",
            bool includeDataConfig = false,
            bool includeCurrentData = false)
        {
            var resultArray = new JArray();

            // Dispatcher.Invoke blocks the calling thread until the UI thread has run the lambda;
            // on the UI thread itself it runs inline.
            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_asyn)
                {
                    var rootObject = new JObject();
                    // 基础信息
                    rootObject["meta"] = new JObject { ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                    // 获取总数: 分页
                    rootObject["pagination"] = new JObject { ["total_count"] = table?.Rows.Count ?? 0 };
                    // 表头
                    var dataObject = new JObject();
                    var fieldMetadata = new JObject();

                    var headers = new JArray();
                    // Headers follow column ordinal order; a definition without an ordinal sorts
                    // last through int.MaxValue.
                    foreach (var kvp in ColumnDefinitions
                                 .OrderBy(k => DataColumnIndexs.TryGetValue(k.Key, out var index) ? index : int.MaxValue))
                    {
                        var field = kvp.Key;
                        var column = kvp.Value;
                        // The header definition's name wins; the field's DisplayName is used only
                        // when the definition or its name is null.
                        var fieldValue = new JObject
                        {
                            ["fieldid"] = field.FieldID,
                            ["fieldname"] = column?.FieldName ?? field.DisplayName
                        };
                        headers.Add(fieldValue);
                    }

                    fieldMetadata["headers"] = headers;
                    dataObject["table_info"] = fieldMetadata;
                    // A sort field with an empty DisplayName falls back to its header definition's
                    // name, if it has one.
                    var sortFieldName = sortField.DisplayName;
                    if (string.IsNullOrEmpty(sortFieldName) && ColumnDefinitions.TryGetValue(sortField, out var def))
                    {
                        sortFieldName = def.FieldName;
                    }

                    var sortMetadata = new JObject
                    {
                        ["current_sort_fieldid"] = sortField.FieldID,
                        ["current_sort_fieldname"] = sortFieldName,
                        ["current_sort_order"] = order.ToString(),
                        ["sort_description"] = $"当前按【{sortFieldName}】{order}排列"
                    };
                    dataObject["sort_info"] = sortMetadata;
                    var securitiesArray = new JArray();
                    // Row data is emitted only on request; otherwise stocks is an empty array.
                    if (includeCurrentData && table != null)
                    {
                        var orderedColumns = ColumnDefinitions
                            .OrderBy(k => DataColumnIndexs.TryGetValue(k.Key, out var index)
                                ? index
                                : int.MaxValue)
                            .ToList();
                        // One object is added per requested security in argument order, even when
                        // no row exists, in which case the object is empty.
                        foreach (var security in Securities)
                        {
                            DataRow row = null;
                            // Scans rows by comparing column 0 instead of Rows.Find, so the cost
                            // grows with rows times requested securities.
                            foreach (DataRow r in table.Rows)
                            {
                                if (r[0] is Security s && s == security)
                                {
                                    row = r;
                                    break;
                                }
                            }

                            var securityObj = new JObject();
                            if (row != null)
                            {
                                foreach (var kvp in orderedColumns)
                                {
                                    var field = kvp.Key;
                                    string columnName = kvp.Value?.FieldName ?? field.DisplayName;
                                    // Fields without an ordinal, or whose ordinal is past the last
                                    // column, are left out of the object.
                                    if (DataColumnIndexs.TryGetValue(field, out var colIndex) &&
                                        colIndex < table.Columns.Count)
                                    {
                                        var value = row[colIndex];
                                        // Null or empty cells are skipped, so that column name is
                                        // absent from the security's object rather than present
                                        // with a null.
                                        if (value == null || value.IsNull())
                                        {
                                        }
                                        else
                                        {
                                            // A field with FieldID 0 has its value cast to
                                            // Security and written as a market/code pair instead
                                            // of text.
                                            if (field.FieldID == 0)
                                            {
                                                securityObj[columnName] = new JObject
                                                {
                                                    ["market"] = ((Security)value).Market.ToString(),
                                                    ["code"] = ((Security)value).Code.ToString()
                                                };
                                            }
                                            else
                                            {
                                                securityObj[columnName] = value?.ToString();
                                            }
                                        }
                                    }
                                }
                            }

                            securitiesArray.Add(securityObj);
                        }
                    }

                    dataObject["stocks"] = securitiesArray;
                    rootObject["data"] = dataObject;
                    resultArray.Add(rootObject);
                }
            });
            return Task.FromResult(resultArray);
        }

        /// <summary>
        /// Registers three special field tests: industry, the second industry field, and four
        /// limit-state and limit-time fields that share the stats-calc handler.
        /// </summary>
        private void FieldRegistToFunc()
        {
            _dicSpecialFieldToRequestFunc[fie => fie.FieldID == QuoteFields.industry.FieldID] =
                RequestIndustryQuoteRealtime;
            _dicSpecialFieldToRequestFunc[fie => fie.FieldID == QuoteFields.ZGIndustry.FieldID] =
                RequestSpecialIndustryQuoteRealtime;
            _dicSpecialFieldToRequestFunc[fie => (fie.FieldID == QuoteFields.RiseLimitState.FieldID ||
                                                  fie.FieldID == QuoteFields.RiseLimitType.FieldID ||
                                                  fie.FieldID == QuoteFields.SCZTTIME.FieldID ||
                                                  fie.FieldID == QuoteFields.ZZZTTIME.FieldID)] =
                RequestRealtimeStatsCalcV3;
        }

        /// <summary>
        /// Rebuilds the cache for a new column set: a fresh table with only the key column, cleared
        /// maps, then one CellData column per field. Example: fields A, B, A, C give A=1, B=2, an
        /// unmapped column "3", and C=4.
        /// </summary>
        public ICollection<Field> fields
        {
            set
            {
                lock (_asyn)
                {
                    // A new table drops all rows, so data has to be requested again after every
                    // assignment.
                    table = new DataTable();
                    int count = 1;
                    var pkc = new DataColumn("code", typeof(Security));
                    table.Columns.Add(pkc);
                    // The primary key lets Rows.Find locate a row by Security in every reader and
                    // writer.
                    table.PrimaryKey = new[] { pkc };
                    DataColumnIndexs?.Clear();
                    ColumnDefinitions?.Clear();
                    IwencaiFields.Clear();
                    
                    foreach (Field @field in value)
                    {
                        // Iwencai and Telsatix fields are listed here but still fall through to
                        // get a column like any other field.
                        if (@field is IwencaiField || @field is TelsatixField)
                            IwencaiFields.Add(@field);
                        else if ((QuoteField)@field == QuoteFields.OptionalTime ||
                                 (QuoteField)@field == QuoteFields.OptionalPrice ||
                                 (QuoteField)@field == QuoteFields.OptionalProfit)
                        {
                            // Local fields are gathered here and later reported with realtime
                            // replies.
                            LocalDealFields.Add(@field);
                        }
                        


                        // A repeated field gets an unused column under its number, so later
                        // fields keep their column number as ordinal.
                        if (DataColumnIndexs.ContainsKey(@field))
                        {
                            table.Columns.Add(new DataColumn(count.ToString(), typeof(CellData)));
                            count++;
                            continue;
                        }
                        // The header list is read by position count-1, so CurrentHeadList has to
                        // line up with value, repeated fields included.
                        DataColumnIndexs[@field] = count;
                        ColumnDefinitions[@field] = GridReleatedWidget.CurrentHeadList[count - 1];

                        // If adding the column fails, the failure is logged and count still
                        // advances, keeping later ordinals positional; writers check ordinals
                        // against the actual column count.
                        try
                        {
                            var dataColumn = new DataColumn(count.ToString(), typeof(CellData));
                            table.Columns.Add(dataColumn);
                        }
                        catch
                        {
                            Logger.Info("创建列失败");
                        }

                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the grid type under _asyn.
        /// </summary>
        public void SetGridType(GridType type)
        {
            lock (_asyn)
            {
                _type = type;
            }
        }

        /// <summary>
        /// Stores the grid state under _asyn.
        /// </summary>
        private void SetGridState(GridState state)
        {
            lock (_asyn)
            {
                _state = state;
            }
        }

        /// <summary>
        /// Stops retry polling without touching the counters; StopData also resets them.
        /// </summary>
        public void StopTimer()
        {
            _timer.Stop();
        }

        /// <summary>
        /// Replaces the retry securities and both retry field lists, keeping only IwencaiField
        /// entries, and resets retry_cout so the tick cadence starts over.
        /// </summary>
        protected void SetReTryFields(IEnumerable<Security> req_list, IEnumerable<Field> fields,
            IEnumerable<Field> full_fields)
        {
            lock (_asyn)
            {
                request_securities.Clear();
                request_securities.AddRange(req_list);

                iwencai_retry_fields.Clear();
                iwencai_retry_full_fields.Clear();
                foreach (var field in fields)
                {
                    if (field is IwencaiField)
                        iwencai_retry_fields.Add(field as IwencaiField);
                }

                foreach (var field in full_fields)
                {
                    if (field is IwencaiField)
                        iwencai_retry_full_fields.Add(field as IwencaiField);
                }


                retry_cout = 0;
            }
        }

        /// <summary>
        /// Returns a copy so the caller can enumerate after the lock is released; the partial list
        /// is chosen while time_try_count is 1 or less, the full list otherwise.
        /// </summary>
        protected List<Field> GetReTryFields()
        {
            lock (_asyn)
            {
                var list = new List<Field>();
                var iwencai_list = time_try_count <= 1 ? iwencai_retry_fields : iwencai_retry_full_fields;
                list.AddRange(iwencai_list);
                return list;
            }
        }

        /// <summary>
        /// Awaits the cached realtime request, then moves parsing and row writes to the thread
        /// pool; each security is written by update_single_security_data, and any exception in this
        /// stage is swallowed.
        /// </summary>
        private async Task RequestQuoteRealtime(IEnumerable<Security> securities,
            List<QuoteField> quote_fields)
        {
            var resp = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, quote_fields);
            try
            {
                if (resp.RealTimeResponse.IsTimeOutResponse())
                {
                    // Application.Current can be null during shutdown; the conditional access
                    // skips the call then.
                    Application.Current?.Dispatcher.Invoke(DataReplyDelayed);
                }

                await Task.Run(() =>
                {
                    var replyData = new RealtimeReplyDataWithCache(resp, securities, quote_fields);
                    foreach (var kvp in replyData.Data)
                    {
                        update_single_security_data(kvp.Key, kvp.Value);
                    }

                    // While the previous DataReplyed post is still pending, no second post is
                    // queued; the rows already hold the new values for that pending refresh to
                    // read.
                    if (QuoteRealtimeDispatcherOperation != null &&
                        QuoteRealtimeDispatcherOperation.Status == DispatcherOperationStatus.Pending)
                    {
                        return;
                    }

                    var args = new NotifyFieldsReplyArgs();
                    args.codes.AddRange(securities);
                    args.fields.AddRange(quote_fields);
                    args.fields.AddRange(LocalDealFields);

                    // The returned operation is stored so the next reply can check whether it is
                    // still pending.
                    QuoteRealtimeDispatcherOperation =
                        Application.Current?.Dispatcher.BeginInvoke(DataReplyed, args);
                });
            }
            catch (Exception)
            {
                // ignored
            }
        }

        // 申银万国5阶层行业
        private async Task RequestIndustryQuoteRealtime(StructRequest structRequest)
        {
            // The request id is captured before the await so a reply that arrives after a newer
            // RequestData is dropped.
            int CurrentRequestId = structRequest.requestID;
            var resp =
                await NewProtocol.DataCenter.RequestBelongIndustryNameV2(structRequest.securities);
            try
            {
                if (RequestId != CurrentRequestId)
                    return;

                var replyData = new RealtimeReplyData(resp);
                // The response is reset only after RealtimeReplyData has been built from it.
                resp.Reset();

                // Every requested security gets a cell; those missing from the reply get "--" so
                // earlier values do not linger.
                foreach (var replySecurity in structRequest.securities)
                {
                    if (replyData.data.Keys.Contains(replySecurity))
                    {
                        update_single_security_data(replySecurity, replyData.data[replySecurity]);
                    }
                    else
                    {
                        update_single_security_data(replySecurity, new Dictionary<Field, object>
                        {
                            [QuoteFields.industry] = "--"
                        });
                    }
                }

                // Notifies only the industry field for the requested securities.
                var args = new NotifyFieldsReplyArgs();
                args.codes.AddRange(structRequest.securities);
                args.fields.Add(QuoteFields.industry);
                Application.Current?.Dispatcher.BeginInvoke(FieldsReplyed, args);
            }
            catch (Exception)
            {
            }
        }

        // 证监会行业
        private async Task RequestSpecialIndustryQuoteRealtime(StructRequest structRequest)
        {
            // Reads the second industry field by querying industry for related securities and
            // copying each result back onto the requested security; for example, if BondsQuery
            // maps X to S, X's cell shows the industry reply for S, or "--" if S has none.
            int CurrentRequestId = structRequest.requestID;
            try
            {
                //获取股票对应的债券
                //转债的行业信息应该和正股保持一致
                var securities = NewUndirectedGraph.Instance.Query(structRequest.securities);
                var resp = await NewProtocol.DataCenter.RequestBelongIndustryNameV2(securities);

                // The stale-request check comes after the await, so results from a superseded
                // RequestData are discarded.
                if (CurrentRequestId != RequestId)
                    return;
                var replyData = new RealtimeReplyData(resp);
                resp.Reset();
                foreach (var replySecurity in structRequest.securities)
                {
                    var sec = NewUndirectedGraph.Instance.BondsQuery(replySecurity);
                    Dictionary<Field, object> cellData = new Dictionary<Field, object>
                    {
                        [QuoteFields.ZGIndustry] = "--"
                    };
                    if (replyData.data.Keys.Contains(sec))
                    {
                        if (replyData.data[sec].TryGetValue(QuoteFields.industry, out var value))
                        {
                            cellData[QuoteFields.ZGIndustry] = value;
                        }
                    }

                    update_single_security_data(replySecurity, cellData);
                }

                var args = new NotifyFieldsReplyArgs();
                args.codes.AddRange(structRequest.securities);
                args.fields.Add(QuoteFields.ZGIndustry);
                Application.Current?.Dispatcher.BeginInvoke(FieldsReplyed, args);
            }
            catch (Exception e)
            {
                Logger.Error($"RequestSpecialIndustryQuoteRealtime Error {e.ToString()}");
            }
        }

        // 富耀数据
        private async Task RequestTelsatixRealtime(IEnumerable<Security> securities,
            IEnumerable<TelsatixField> iwencai_list)
        {
            // Builds a cookie container for the Telsatix business URL and requests all data ids
            // for the given codes in one call.
            var apiUrl = DataCenterService.Current.GetBusinessUrl(ApiBusinessType.Telsatix);

            var cookieStr = await UGCHelpers.GetCookies();
            var cookies = UGCHelpers.MakeCookieContainer(cookieStr, apiUrl);
            var response = await NewProtocol.DataCenter.RequestTelsatixDataWithCookie(new TelsatixRequestModel
            {
                Include = new CodesTelsatixRequestRangeInfo
                {
                    Codes = securities
                },
                DataIds = iwencai_list.Select(f => f.DataId)
            }, cookies);
            // ToDictionary requires each DataId to occur once in iwencai_list; reply keys are
            // resolved back to fields through this map.
            var telsatixFieldsMap = iwencai_list.ToDictionary(i => i.DataId, f => f);
            try
            {
                // Only the first security in the reply may update headers, types and units, so
                // that metadata work happens once per reply.
                var isCanUpdateInfos = true;
                if (response?.Data != null)
                {
                    foreach (var item in response.Data)
                    {
                        UpdateSingleSecurityFuyaodata(item.Key, item.Value, telsatixFieldsMap, response,
                            isCanUpdateInfos);
                        isCanUpdateInfos = false;
                    }
                }

                // The notification is posted even when the reply carried no data, so the grid
                // still refreshes.
                if (Application.Current != null)
                {
                    var args = new NotifyFieldsReplyArgs();
                    args.codes.AddRange(securities);
                    args.fields.AddRange(iwencai_list);
                    Application.Current.Dispatcher?.BeginInvoke(IwencaiDataReplyed, args);
                }
            }
            catch (Exception exp)
            {
                // Failures are reported to APM under the widget name and logged with the stack
                // trace.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityGridWidget",
                    Business = "RequestTelsatixRealtime"
                }, exp);
                Logger.Error($@"RequestTelsatixRealtime:{exp.StackTrace}");
            }
        }


        /// <summary>
        /// Writes one security's Telsatix values into its row, creating the row if needed, since
        /// such replies can contain securities that were never requested. Metadata may rename the
        /// header, change the field type and set the unit; header and type changes are raised after
        /// the lock is released.
        /// </summary>
        public void UpdateSingleSecurityFuyaodata(Security replied_security,
            IDictionary<string, object> fields_data,
            IDictionary<string, TelsatixField> fieldsMap,
            ITelsatixReplyData telsatixData,
            bool isCanUpdateInfos)
        {
            var headerUpdateInfos = new List<TelsatixField>();
            var fieldUpdateTypes = new List<Field>();
            lock (this._asyn)
            {
                // 富耀特殊 有时请求后会返回之前没有请求过的 需要添加进去
                var row = table.Rows.Find(replied_security);
                if (row == null)
                    row = table.Rows.Add(new object[] { replied_security });
                row.BeginEdit();

                foreach (var telsatix_item in fields_data)
                {
                    // Reply keys without a requested field, columns without an ordinal or
                    // definition, and keys without metadata of the expected type are skipped.
                    if (!fieldsMap.TryGetValue(telsatix_item.Key, out var field)) continue;
                    int index = GetDataColumnIndex(field);
                    IDDtos def = GetDataColumnDef(field);
                    if (index < 0 || def == null) continue;
                    // 取本次请求数据的元数据结构
                    if (!telsatixData.MetaDataInfos.TryGetValue(telsatix_item.Key, out var rawMeta)) continue;
                    var metaData = rawMeta as TelsatixMetaData;
                    if (metaData == null)
                        continue;
                    // 匹配当前市场
                    var matchedMeta = metaData.Markets.FirstOrDefault(meta => meta.Market == replied_security.Market.OldIdOrNewMarket);
                    matchedMeta ??= metaData.Markets.FirstOrDefault();
                    // 匹配到了当前市场对应的元数据
                    if (matchedMeta != null && isCanUpdateInfos)
                    {
                        // 检查时间戳是否变化
                        if (field.Timestamp != matchedMeta.Timestamp)
                        {
                            // The rename happens only when bit 0 of Option is set. Example:
                            // ShowName "Foo" with a new timestamp "T2" becomes "Foo[T2]" in both
                            // the field and its header definition.
                            if ((field.Option & 0b001) == 0b001)
                            {
                                // 时间戳变化需要弹框
                                field.Timestamp = matchedMeta.Timestamp;
                                field.DisplayName = $"{field.ShowName}[{field.Timestamp}]";
                                def.FieldName = field.DisplayName;
                                headerUpdateInfos.Add(field);
                            }
                        }

                        // 数据类型变化
                        if (!string.IsNullOrEmpty(matchedMeta.ValueType) && field.type != matchedMeta.ValueType)
                        {
                            fieldUpdateTypes.Add(field);
                            field.type = matchedMeta.ValueType;
                        }

                        field.unit = matchedMeta.Unit;
                    }

                    // 无缓存情况
                    if (metaData.Status == _telsatixInvalidFlag)
                    {
                        if (!TelsatixNocacheFields.Contains(field))
                        {
                            TelsatixNocacheFields.Add(field);
                        }

                        continue;
                    }

                    // Bit 4 of Option turns on sign colouring; without it the default value brush
                    // is used.
                    var colorize = (field.Option & 0b010000) == 0b010000;
                    // A null value becomes "--", grey when colouring is on and the default brush
                    // otherwise.
                    if (telsatix_item.Value == null)
                    {
                        var fieldColor = colorize ? BrushKeys.Gray8 : BrushKeys.DataFieldValue;
                        CellData noDataCell = new CellData("--", fieldColor);
                        row[index] = noDataCell;
                        continue;
                    }

                    // The text conversion follows the field's current type, which may have just
                    // been changed from the metadata above.
                    var value = FieldTextConverter.Convert(
                        FieldTypeConvert.GetTelsatixDataType(field.type),
                        telsatix_item.Value);
                    var color = BrushKeys.DataFieldValue;
                    if (colorize)
                    {
                        color = FieldColorKeyCoverter.ConvertWhenByZero(telsatix_item.Value.ValueAsDouble());
                    }

                    var cell = new CellData(value, color);
                    row[index] = cell;
                }

                row.EndEdit();
            }

            // Events fire after the lock is released, so UI handlers that call back into this
            // cache can take _asyn; Invoke blocks this thread until they return.
            if (TelsatixHeaderUpdated != null && headerUpdateInfos.Any())
            {
                Application.Current.Dispatcher.Invoke(TelsatixHeaderUpdated, headerUpdateInfos);
            }

            if (IwencaiTypeUpdated != null && fieldUpdateTypes.Any())
            {
                Application.Current.Dispatcher.Invoke(IwencaiTypeUpdated, fieldUpdateTypes);
            }
        }

        //  问财数据
        private async Task RequestIwencaiRealtime(IEnumerable<Security> securities,
            IEnumerable<Field> iwencai_list)
        {
            WencaiRealtimeReplyData reply;
            if (NewProtocol.DataCenter.IsWencaiTest)
            {
                var data = await NewProtocol.DataCenter.RequestWencaiRealtimeV3(securities,
                    iwencai_list.Select(item => (item as IwencaiField).ui_text),
                    iwencai_list.Select(item => (item as IwencaiField).index),
                    iwencai_list.Select(item => (item as IwencaiField).timestamp));

                reply = new WencaiRealtimeReplyData(data);
            }
            else
            {
                var data = await NewProtocol.DataCenter.RequestWencaiRealtime(securities,
                    iwencai_list.Select(item => (item as IwencaiField).ui_text),
                    iwencai_list.Select(item => (item as IwencaiField).index.ToString()),
                    iwencai_list.Select(item => (item as IwencaiField).timestamp));

                reply = new WencaiRealtimeReplyData(data);
            }

            try //没办法了，不能让你崩。
            {
                var time_try = 0;
                // Some fields unreplied: retry just those every tick. All replied: the partial
                // list is empty and time_try_count 5 makes the timer re-request the full list
                // every tenth second.
                if (reply.notReplyedFields.Count > 0)
                {
                    SetReTryFields(securities, reply.notReplyedFields, iwencai_list);
                    time_try_count = 1;
                }
                else
                {
                    SetReTryFields(securities,
                        new List<Field>(),
                        iwencai_list);
                    time_try_count = 5;
                }

                // 周末 不含沪深A股时 获取接口返回值中的合约给交易日
                var exch_update_security =
                    reply.securities.FirstOrDefault(se =>
                        se.Market.IsOneOfShanghaiShenzhenStockA());

                // The timer starts whether or not anything is missing, so periodic polling
                // continues until StopTimer or StopData.
                _timer.Start();
                foreach (var kvp in reply.data)
                {
                    var include_request_security = false;
                    // Exactly one row per reply updates headers. Example: with reply entries HK1,
                    // SH1, SZ1 only SH1 updates; with no A-share entries only the first entry
                    // (time_try 0) does.
                    if ((Security.IsNullOrBad(exch_update_security) && time_try == 0) ||
                        (!Security.IsNullOrBad(exch_update_security) && exch_update_security.Equals(kvp.Key)))
                    {
                        include_request_security = true;
                    }

                    update_single_security_iwencaidata(kvp.Key, kvp.Value, include_request_security);
                    time_try++;
                }

                // The post is skipped when no Application exists, for example during shutdown.
                if (Application.Current != null)
                {
                    var args = new NotifyFieldsReplyArgs();
                    args.codes.AddRange(securities);
                    args.fields.AddRange(iwencai_list);
                    Application.Current.Dispatcher?.BeginInvoke(IwencaiDataReplyed, args);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Write-only flag, set under _asyn.
        /// </summary>
        public bool IsHasCheckNameBlock
        {
            set
            {
                lock (_asyn)
                {
                    _IsHasCheckNameBlock = value;
                }
            }
        }


        /// <summary>
        /// Cancels pending posts and retries, then runs the whole request pipeline as an async
        /// lambda queued at Send priority, so its steps resume on the UI thread between awaits.
        /// </summary>
        public void RequestData(List<Security> securities, List<Field> fields)
        {
            StopData();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(async () =>
            {
                // Limits are fetched for these A-share-type markets before anything else; the
                // reply is only logged here.
                List<Security> real_code_list =
                    securities.Where(p => p.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,
                        Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange)).ToList();
                var data = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(real_code_list, ListFields);
                var sec_data = new RealtimeReplyDataWithCache(data, ListFields);
                foreach (var kvp in sec_data.Data)
                {
                    Logger.Debug($"已请求{kvp.Key}");
                }

                // The id is bumped after the limit request completes; every handler started below
                // compares against it after its own await.
                RequestId++;
                int CurrentRequestId = RequestId;
                var f_list = fields.ToList();
                // 具体逐笔成交等
                var real_list = new List<Field>();
                // 问财等基本一致的逻辑
                var iwencaiList = new List<Field>();
                var telsatixFeilds = new List<TelsatixField>();
                foreach (var field in f_list)
                {
                    // A field accepted by a special test is filled by its handler, awaited inline,
                    // so a slow handler delays the fields after it and the quote batch.
                    if (_dicSpecialFieldToRequestFunc.Keys.Any(it => it.Invoke(field)))
                    {
                        var structRequest = new StructRequest();
                        structRequest.requestID = RequestId;
                        structRequest.securities = securities;
                        structRequest.fieldRequest = field;
                        await _dicSpecialFieldToRequestFunc.FirstOrDefault(it => it.Key.Invoke(field)).Value
                            .Invoke(structRequest);
                    }
                    else if (field is QuoteField && !field.IsBad() && !Sdk.list_head_scheme_manager.UnSurportIds.Contains(field.FieldID))
                    {
                        real_list.Add(field);
                    }
                    else if (field is IwencaiField) // 问财的进度单独处理
                    {
                        iwencaiList.Add(field);
                    }
                    else if (field is TelsatixField f)
                    {
                        // Each Telsatix field is kept once even if the field list repeats it.
                        telsatixFeilds.TryAddWithoutDuplicates(f);
                    }
                }

                // The realtime batch completes before the Telsatix and Iwencai requests start;
                // those two then run concurrently, each only if no newer RequestData has bumped
                // the id.
                await TaskDoRealtimeReques(securities, real_list.Select(item => item as QuoteField).ToList());

                var tasks = new List<Task>();
                if (telsatixFeilds.Any() && CurrentRequestId == RequestId)
                {
                    tasks.Add(RequestTelsatixRealtime(securities, telsatixFeilds));
                }

                if (iwencaiList.Any() && CurrentRequestId == RequestId)
                {
                    tasks.Add(RequestIwencaiRealtime(securities, iwencaiList));
                }

                await Task.WhenAll(tasks);
            }));
        }

        /// <summary>
        /// Requests one stats-calc field for all securities; after the await the reply is dropped
        /// if the request id moved on.
        /// </summary>
        private async Task RequestRealtimeStatsCalcV3(StructRequest structRequest)
        {

            var currentRequestID = structRequest.requestID;
            var req_fields = new[] { structRequest.fieldRequest };
            var response =
                await NewProtocol.DataCenter.RequestStatscalcRealtimeV3(structRequest.securities, req_fields);
            if (currentRequestID != RequestId) return;
            try
            {
                var replyData = new RealtimeReplyDataV3(response);
                //设置未返回为--。
                foreach (var sec in structRequest.securities)
                {
                    if (!replyData.data.ContainsKey(sec))
                    {
                        var d = new Dictionary<Field, object>();
                        replyData.data[sec] = d;
                        d[structRequest.fieldRequest] = "--";
                    }
                }

                foreach (var kvp in replyData.data)
                {
                    update_single_security_data(kvp.Key, kvp.Value);
                }

                var args = new NotifyFieldsReplyArgs();
                args.codes.AddRange(structRequest.securities);
                args.fields.AddRange(req_fields);
                // The post is registered so StopData can abort it if it is still queued.
                add_dipacher_operation(Application.Current?.Dispatcher.BeginInvoke(FieldsReplyed, args));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false when no web-table helper is present.
        /// </summary>
        internal bool IsDoubleFieldCellData(int Id)
        {
            return _requestPlatWebTableData?.IsDoubleFieldCellData(Id) ?? false;
        }

        /// <summary>
        /// Starts from an empty list, which the helper's out parameter replaces when it finds
        /// matching fields.
        /// </summary>
        internal List<QuoteField> FindFieldByPrimaryKey(Field field)
        {
            var fieldList = new List<QuoteField>();
            _requestPlatWebTableData?.FindFieldByPrimaryKey(field, out fieldList);
            return fieldList;
        }

        internal async Task<Dictionary<Security, Dictionary<Field, object>>>
            GetWebData(IEnumerable<Security> Securities, List<Field> quote_fields) // 调用成本高的
        {
            // Forwards to the web-table helper.
            return await _requestPlatWebTableData?.GetFieldData(Securities, quote_fields);
        }
        
        /// <summary>
        /// Forwards to the web-table helper with sort field, order, count and starting offset.
        /// </summary>
        internal async Task<Dictionary<Security, Dictionary<Field, object>>> GetWebSortedData(IEnumerable<Security> Codes, List<Field> fields,
            Field sortField, SortOrder sortOrder, int sortCount, int sortCountBegin)
        {
            return await _requestPlatWebTableData?.GetFieldDataBySorted(Codes, fields, sortField, sortOrder, sortCount, sortCountBegin)!;
        }

        /// <summary>
        /// Public entry point to the realtime quote request and its DataReplyed notification.
        /// </summary>
        public async Task TaskDoRealtimeReques(IEnumerable<Security> securities, List<QuoteField> quote_fields)
        {
            await RequestQuoteRealtime(securities, quote_fields);
        }

        /// <summary>
        /// Retry poll. With time_try_count 1 every tick fires; with 5, ticks 1-4 return and ticks
        /// 5, 10, 15 fire. Example: fields still missing on ticks 1-5 are retried each tick, then
        /// at tick 5 retry_cout reaches 5, the period becomes 5 and the next poll is tick 10 with
        /// the full list.
        /// </summary>
        private async void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
        {
            retry_cout++;
            if (retry_cout < time_try_count)
                return;
            if (time_try_count > 1)
            {
                if (retry_cout % time_try_count != 0)
                    return;
            }

            // The handler runs on a timer thread, so a failed retry is logged here rather than
            // left to end the process.
            try
            {
            // The retry lists themselves are not changed here; only SetReTryFields replaces them.
            var iwencai_list = GetReTryFields().Select(item => item as IwencaiField);

            WencaiRealtimeReplyData reply;
            if (NewProtocol.DataCenter.IsWencaiTest)
            {
                var data = await NewProtocol.DataCenter.RequestWencaiRealtimeV3(request_securities,
                    iwencai_list.Select(item => item.ui_text),
                    iwencai_list.Select(item => item.index),
                    iwencai_list.Select(item => item.timestamp));
                reply = new WencaiRealtimeReplyData(data);
            }
            else
            {
                var data = await NewProtocol.DataCenter.RequestWencaiRealtime(request_securities,
                    iwencai_list.Select(item => item.ui_text),
                    iwencai_list.Select(item => item.index.ToString()),
                    iwencai_list.Select(item => item.timestamp));

                reply = new WencaiRealtimeReplyData(data);
            }

            // After five ticks, or once every field has replied, polling drops to the slow
            // full-list cadence.
            if (retry_cout >= 5 || reply.notReplyedFields.Count == 0)
            {
                if (time_try_count != 5)
                    time_try_count = 5;
            }

            foreach (var kvp in reply.data)
            {
                // Retries call without updateHeader, so they never change header timestamps.
                update_single_security_iwencaidata(kvp.Key, kvp.Value);
            }

            if (Application.Current != null)
            {
                var args = new NotifyFieldsReplyArgs();
                args.fields.AddRange(iwencai_list);
                Application.Current.Dispatcher?.BeginInvoke(IwencaiDataReplyed, args);
            }
            }
            catch (Exception ex)
            {
                Logger.Error($"TimerIwencaiDoTryEventHandler Error {ex}");
            }
        }

        /// <summary>
        /// Drops completed operations before adding the new one, so the list holds only posts that
        /// have not completed; a null operation just prunes.
        /// </summary>
        public void add_dipacher_operation(DispatcherOperation operation)
        {
            lock (_asyn)
            {
                var rem_list = _ui_dispather_operations
                    .Where(item => (item.Status != DispatcherOperationStatus.Completed)).ToList();
                _ui_dispather_operations.Clear();
                _ui_dispather_operations = rem_list;

                if (operation != null)
                    _ui_dispather_operations.Add(operation);
            }
        }

        /// <summary>
        /// Returns -1 for a field without a column.
        /// </summary>
        private int GetDataColumnIndex(Field field)
        {
            lock (_asyn)
            {
                int result = -1;
                if (!DataColumnIndexs.ContainsKey(field))
                {
                    return result;
                }

                return DataColumnIndexs[field];
            }
        }

        /// <summary>
        /// Returns null for a field without a header definition.
        /// </summary>
        private IDDtos GetDataColumnDef(Field field)
        {
            lock (_asyn)
            {
                IDDtos result = null;
                if (ColumnDefinitions.ContainsKey(field))
                {
                    return ColumnDefinitions[field];
                }

                return result;
            }
        }

        /// <summary>
        /// Recolours the name cell and refreshes its number mark and sticky note, keeping the
        /// existing text; a missing row is created. Every early return calls EndEdit to balance
        /// BeginEdit.
        /// </summary>
        public void reset_check_name_data(Security replied_security)
        {
            var row = table.Rows.Find(replied_security);
            if (row == null)
            {
                row = table.Rows.Add(replied_security);
            }

            row.BeginEdit();
            var field = QuoteFields.security_name;
            var col_index = GetDataColumnIndex(field);
            if (col_index < 0)
            {
                row.EndEdit();
                return;
            }

            var def = GetDataColumnDef(field);
            if (def is null)
            {
                row.EndEdit();
                return;
            }

            if (field.Equals(QuoteFields.security_name))
            {
                // Colour comes from the security colour converter, falling back to the self-stock
                // or plain name brush when it returns nothing.
                var key = security_color_converter.GetSecurityColorKey(replied_security);
                if (string.IsNullOrEmpty(key))
                    key = NewProtocol.SelfStock.Contains(replied_security)
                        ? BrushKeys.SelfSecurityName
                        : BrushKeys.SecurityName;
                // A cell that is not CellData, such as a never-filled DBNull, has no text to keep,
                // so nothing is written.
                var cell = row[col_index] as CellData;
                if (cell == null)
                {
                    row.EndEdit();
                    return;
                }

                var cellData = new CellData(cell.value, key);
                cellData.security = replied_security;
                // A number mark is shown one-based: a mark value of 0 displays "1"; no mark gives
                // an empty string.
                var m = WidgetPluginService.MarkManager?.GetNumberMarkInfo(replied_security);
                var n = new CellData(m != null ? (m.Value + 1).ToString() : string.Empty,
                    security_color_converter.GetSecurityCheckColorKey(replied_security));
                cellData.extra = n;
                var stickyNote = WidgetPluginService.StickyNoteManager?.GetStickyNote(replied_security);
                if (stickyNote != null)
                {
                    cellData.Lbl_StickyNote = stickyNote;
                }

                row[col_index] = cellData;
            }

            row.EndEdit();
        }

        /// <summary>
        /// Returns the cached cell object, or double.NaN when the row, the field's column ordinal
        /// or the column itself is missing.
        /// </summary>
        public object GetData(Security QuerySecurity, Field field)
        {
            lock (_asyn)
            {
                var dr = table.Rows.Find(QuerySecurity);
                if (dr == null)
                {
                    return double.NaN;
                }

                int index = GetDataColumnIndex(field);
                if (index < 0)
                {
                    return double.NaN;
                }

                if (index >= dr.ItemArray.Length)
                {
                    return double.NaN;
                }

                return dr[index];
            }
        }

        /// <summary>
        /// Builds the name cell with colour, number mark and sticky note. With
        /// OnlyPlotNumberOrStickyNote it also writes the cell into the row; otherwise the caller
        /// writes it. The field needs a header definition, and in write mode a valid column.
        /// </summary>
        public CellData SetNameMarkStickyNote(Security replied_security, Dictionary<Field, object> fields_data,
            bool OnlyPlotNumberOrStickyNote)
        {
            DataRow row = null;
            int col_index = 0;
            QuoteField field = QuoteFields.security_name;
            IDDtos def = GetDataColumnDef(field);
            string key = null;
            if (OnlyPlotNumberOrStickyNote)
            {
                row = GetSecurityDataRow(replied_security);
                col_index = GetDataColumnIndex(field);
                row.BeginEdit();
            }

            // A colour rule on the header takes precedence; without one the security colour
            // converter decides.
            if (def.Color != FieldValueColor.No_Color)
            {
                key = FieldColorKeyCoverter.Convert(replied_security, field, fields_data, def.Color,
                    FieldColorKeyCoverter.ConvertStatus.Format);
            }
            else
            {
                key = security_color_converter.GetSecurityColorKey(replied_security);
            }

            if (string.IsNullOrEmpty(key))
                key = NewProtocol.SelfStock.Contains(replied_security)
                    ? BrushKeys.SelfSecurityName
                    : BrushKeys.SecurityName;
            var cellData = new CellData(FieldTextConverter.Convert(replied_security, field, fields_data, def.Format),
                key);
            cellData.security = replied_security;
            cellData.field = field;
            var m = WidgetPluginService.MarkManager?.GetNumberMarkInfo(replied_security);
            var n = new CellData(m != null ? (m.Value + 1).ToString() : string.Empty,
                security_color_converter.GetSecurityCheckColorKey(replied_security));
            cellData.extra = n;
            var stickyNote = WidgetPluginService.StickyNoteManager?.GetStickyNote(replied_security);
            if (stickyNote != null)
            {
                cellData.Lbl_StickyNote = stickyNote;
            }

            if (OnlyPlotNumberOrStickyNote)
            {
                row[col_index] = cellData;

                row.EndEdit();
            }

            return cellData;
        }

        /// <summary>
        /// Finds the row or adds one holding only the key; the other cells of a new row start as
        /// DBNull.
        /// </summary>
        private DataRow GetSecurityDataRow(Security replied_security)
        {
            var row = table.Rows.Find(replied_security);
            if (row == null)
            {
                row = table.Rows.Add(replied_security);
            }

            return row;
        }

        /// <summary>
        /// Full (non-push) write of one security's fields: every mapped field's cell is rebuilt and
        /// overwritten without comparing to the old value. Exceptions are logged instead of thrown.
        /// </summary>
        public void update_single_security_data(Security replied_security, Dictionary<Field, object> fields_data)
        {
            lock (_asyn)
            {
                try
                {
                    var row = GetSecurityDataRow(replied_security);
                    row.BeginEdit();
                    foreach (var dic_item in fields_data)
                    {
                        var field = dic_item.Key;

                        var col_index = GetDataColumnIndex(field);
                        var def = GetDataColumnDef(field);
                        // Fields without a column, a column past the row's width, or a header
                        // definition are skipped.
                        if (col_index < 0 || col_index >= row.ItemArray.Length || def is null)
                            continue;
                        CellData cell;
                        if (field.Equals(QuoteFields.full_code))
                        {
                            var code = replied_security.Code.ToString(); // 债券代码更新下, 指代码, 这里没有考虑债券期权
                            // With the option-code setting on, options and OTC funds show their
                            // option code from the name cache instead of the plain code.
                            if (Helpers.GetSpecialConfig(Functions.NewOrder_ShowDeclareOptionCodeInList))
                            {
                                if (replied_security.Market.IsOption() ||
                                    SecurityExtension.IsOtcFund(replied_security))
                                {
                                    code = StockNameCache.instance.GetOptionCodeByKey(replied_security);
                                }
                            }

                            cell = new CellData(
                                code,
                                NewProtocol.SelfStock.Contains(replied_security)
                                    ? BrushKeys.SelfSecurityName
                                    : BrushKeys.SecurityName)
                            {
                                security = replied_security
                            };
                        }
                        else if (field.Equals(QuoteFields.security_name))
                        {
                            cell = SetNameMarkStickyNote(replied_security, fields_data, false);
                        }
                        else if (field.Equals(QuoteFields.high) || field.Equals(QuoteFields.low) ||
                                 field.Equals(QuoteFields.open) || field.Equals(QuoteFields.latest))
                        {
                            cell = new CellData(
                                FieldTextConverter.Convert(replied_security, field, fields_data, def.Format),
                                FieldColorKeyCoverter.Convert(replied_security, field, fields_data, def.Color,
                                    FieldColorKeyCoverter.ConvertStatus.Format));
                            // For these markets price cells are underlined at limit-up or
                            // limit-down, using limits read from DataPool.
                            if (replied_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,
                                    Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange))
                            {
                                var upperlim =
                                    DataPool.GetDoubleValue(replied_security, QuoteFields.upperlim);
                                var lowerlim =
                                    DataPool.GetDoubleValue(replied_security, QuoteFields.lowerlim);
                                double latestvalue;
                                // Underlining needs numeric text; a "--" cell keeps the default.
                                var ret = double.TryParse(cell.value, out latestvalue);
                                if (ret)
                                    cell.isUnderline = Helpers.IsLimitUpOrLimitDown(
                                        replied_security,
                                        latestvalue,
                                        upperlim,
                                        lowerlim);
                            }
                        }
                        else
                        {
                            // 涨跌幅 和 换手率 颜色
                            cell = new CellData(
                                FieldTextConverter.Convert(replied_security, field, fields_data, def.Format),
                                FieldColorKeyCoverter.Convert(replied_security, field, fields_data, def.Color,
                                    FieldColorKeyCoverter.ConvertStatus.Format));
                            // Other fields also get a background key from the text converter.
                            cell.background_key = FieldTextConverter.IsChangeBackGroud(replied_security, field,
                                fields_data,
                                def.Color);
                        }

                        row[col_index] = cell;
                    }

                    row.EndEdit();
                }
                catch (Exception e)
                {
                    Logger.Error("列表存储异常 " + e.Message + " " + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Applies pushed values to an existing row and returns which fields were actually
        /// replaced; pushes never create rows, so an unknown security yields an empty change set.
        /// </summary>
        public CellChangeData update_single_security_push_data(Security replied_security,
            Dictionary<Field, object> fields_data, double _upperlim, double _lowerlim, bool forceRefresh = false)
        {
            CellChangeData changeData = new CellChangeData();
            changeData.security = replied_security;

            lock (_asyn)
            {
                var row = table.Rows.Find(replied_security);
                if (row == null)
                {
                    return changeData;
                }

                row.BeginEdit();
                foreach (var dic_item in fields_data)
                {
                    var field = dic_item.Key;
                    // Values flagged as no-update by IsPushNoUpdate, and null values below, leave
                    // the cell untouched.
                    if (dic_item.Value is double && ((double)dic_item.Value).IsPushNoUpdate(field))
                        continue;
                    if (dic_item.Value is string && ((string)dic_item.Value).IsPushNoUpdate())
                        continue;
                    var col_index = GetDataColumnIndex(field);
                    var def = GetDataColumnDef(field);

                    if (col_index < 0 || col_index >= row.ItemArray.Length || def is null)
                        continue;
                    if (dic_item.Value.IsNull())
                    {
                        continue;
                    }

                    CellData cell = null;
                    if (field.Equals(QuoteFields.full_code))
                    {
                        var original_cell = row[col_index];
                        var color = BrushKeys.Gray8;
                        // A code cell already painted Gray8 is kept as is.
                        if ((original_cell != null && original_cell is CellData 
                                && (original_cell as CellData).foreground_key == color))
                        {
                            continue;
                        }

                        var code = replied_security.Code.ToString(); // 债券代码更新下, 指代码, 这里没有考虑债券期权
                        if (Helpers.GetSpecialConfig(Functions.NewOrder_ShowDeclareOptionCodeInList))
                        {
                            if (replied_security.Market.IsOption() || SecurityExtension.IsOtcFund(replied_security))
                            {
                                code = StockNameCache.instance.GetOptionCodeByKey(replied_security);
                            }
                        }

                        cell = new CellData
                        (
                            code,
                            NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName
                        );
                    }
                    else if (field.Equals(QuoteFields.latest))
                    {
                        var original_cell = row[col_index];
                        var value =
                            FieldTextConverter.Convert(replied_security, field, fields_data, def.Format);
                        // Unchanged price text clears the flash marker on the existing cell in
                        // place and records no change.
                        if (original_cell != null &&
                            original_cell is CellData &&
                            (original_cell as CellData).value == value)
                        {
                            (original_cell as CellData).extra = null;
                            continue;
                        }

                        cell = new CellData(
                            value,
                            FieldColorKeyCoverter.Convert(replied_security, field, fields_data, def.Color,
                                FieldColorKeyCoverter.ConvertStatus.Format));
                        double latestvalue;
                        var ret = double.TryParse(cell.value, out latestvalue);
                        if (ret)
                            cell.isUnderline = Helpers.IsLimitUpOrLimitDown(replied_security, latestvalue, _upperlim,
                                _lowerlim);

                        // The flash marker compares old and new prices with a 0.00001 tolerance:
                        // "10.50" to "10.52" sets Rise_Brush, the reverse sets fall_Brush, and
                        // equal numbers clear it.
                        if (row[col_index] is CellData && row[col_index] != null)
                        {
                            var oldValue = (row[col_index] as CellData).value;
                            double old_number = 0.0;
                            double new_number = 0.0;
                            if (double.TryParse(oldValue, out old_number) && double.TryParse(value, out new_number))
                            {
                                if (new_number < old_number + 0.00001 && new_number > old_number - 0.00001)
                                {
                                    cell.extra = null;
                                }
                                else if (new_number > old_number)
                                {
                                    cell.extra = new CellData("background", "Rise_Brush");
                                }
                                else
                                {
                                    cell.extra = new CellData("background", "fall_Brush");
                                }
                            }
                        }
                    }
                    else if (field.Equals(QuoteFields.DATE1))
                    {
                        cell = new CellData(
                            FieldTextConverter.Convert(replied_security, field, fields_data, def.Format),
                            FieldColorKeyCoverter.Convert(replied_security, field, fields_data, def.Color,
                                FieldColorKeyCoverter.ConvertStatus.Format));
                        cell.background_key = FieldTextConverter.IsChangeBackGroud(replied_security, field,
                            fields_data,
                            def.Color);
                    }
                    else if (field.Equals(QuoteFields.high) || field.Equals(QuoteFields.low) ||
                             field.Equals(QuoteFields.open))
                    {
                        // High, low and open are underlined at the limits using the limits passed
                        // in rather than DataPool.
                        cell = new CellData(
                            FieldTextConverter.Convert(replied_security, field, fields_data, def.Format),
                            FieldColorKeyCoverter.Convert(replied_security, field, fields_data, def.Color,
                                FieldColorKeyCoverter.ConvertStatus.Format));
                        double latestvalue;
                        var ret = double.TryParse(cell.value, out latestvalue);
                        if (ret)
                            cell.isUnderline = Helpers.IsLimitUpOrLimitDown(replied_security, latestvalue, _upperlim,
                                _lowerlim);
                    }
                    else
                    {
                        var orgvalue = row[col_index];
                        var newValue =
                            FieldTextConverter.Convert(replied_security, field, fields_data, def.Format);

                        // A "--" rise percentage in RiseRate format is ignored, keeping the last
                        // shown value.
                        if (field.FieldID == QuoteFields.rise_percentage.FieldID &&
                            def.Format == FieldValueFormat.RiseRate && newValue == "--")
                        {
                            continue;
                        }
                        var newColor = FieldColorKeyCoverter.Convert(replied_security, field, fields_data, def.Color,
                            FieldColorKeyCoverter.ConvertStatus.Format);
                        // Unchanged text and colour skip the write unless forceRefresh is set.
                        if (orgvalue != null && orgvalue is CellData)
                        {
                            var cellData = orgvalue as CellData;
                            if (cellData.value == newValue &&
                                cellData.foreground_key == newColor &&
                                !forceRefresh)
                                continue;
                        }

                        cell = new CellData(
                            newValue,
                            newColor);
                    }


                    row[col_index] = cell;
                    // Only fields that reached this point are reported as changed.
                    changeData.fields.Add(field);
                }

                row.EndEdit();
            }

            return changeData;
        }

        /// <summary>
        /// Swaps the Iwencai field bound to column ordinal index: every Iwencai field mapped to
        /// that ordinal is removed from all three maps, then the new field and definition take its
        /// place. The column and its cells stay, so old values remain until new data is written.
        /// </summary>
        public void SetIwencaiField(int index, IwencaiField field, IDDtos def)
        {
            lock (_asyn)
            {
                if (index < 0)
                    return;
                var rem_field = (IwencaiField)null;
                var rem_fields = new List<IwencaiField>();

                foreach (var item in DataColumnIndexs)
                {
                    if (item.Value == index && item.Key is IwencaiField)
                    {
                        rem_fields.Add(item.Key as IwencaiField);
                    }
                }

                foreach (var remFiled in rem_fields)
                {
                    if (remFiled != null)
                    {
                        rem_field = remFiled;
                        IwencaiFields.Remove(rem_field);
                        if (DataColumnIndexs.ContainsKey(rem_field))
                            DataColumnIndexs.Remove(rem_field);
                        else
                            DataColumnIndexs[field] = index;

                        ColumnDefinitions.Remove(rem_field);
                    }
                }


                DataColumnIndexs[field] = index;
                ColumnDefinitions[field] = def;
                IwencaiFields.Add(field);
            }
        }

        /// <summary>
        /// Writes one security's Iwencai values, creating the row if needed. It may record header
        /// timestamp and type changes on the source fields, formats percentages and sign colours,
        /// and replaces cells of the margin-trading column with a market mark; events fire after
        /// the lock is released.
        /// </summary>
        public void update_single_security_iwencaidata(Security replied_security,
            Dictionary<Field, FieldValue> fields_data, bool updateHeader = false)
        {
            var headerUpdateInfos = new List<IwencaiField>();
            var fieldUpdateTypes = new List<Field>();
            lock (this._asyn)
            {
                var row = table.Rows.Find(replied_security);
                if (row == null)
                {
                    row = table.Rows.Add(replied_security);
                }

                row.BeginEdit();
                foreach (var dic_item in fields_data)
                {
                    var field = dic_item.Key;
                    var col_index = GetDataColumnIndex(field);
                    var def = GetDataColumnDef(field);

                    // Only mapped Iwencai fields whose ordinal lies within the table's columns are
                    // written.
                    if (col_index < 0 || def is null || col_index >= table.Columns.Count ||
                        !(field is IwencaiField))
                        continue;

                    // 时间戳可能会变化 => 变了需要弹框, 还需要记录 Last 和 更新 header 显示
                    if (updateHeader)
                    {
                        var timestamp = ((field as IwencaiField).timestamp);
                        if (!string.IsNullOrEmpty(timestamp))
                        {
                            var source_field = FindSourceField<IwencaiField>(field);
                            if (source_field is not null)
                            {
                                // The source field's display name is expected to end in
                                // "[timestamp]". Example: "Foo[T1]" with a reply timestamp "T2"
                                // sets the source timestamp to T2 and queues a header update;
                                // "Foo[T2]" queues nothing.
                                var pattern = $"{Regex.Escape(source_field.show_name)}\\[(.+)\\]";
                                try
                                {
                                    var match = Regex.Match(source_field.DisplayName, pattern);
                                    if (match.Success)
                                    {
                                        if (match.Groups[1].Value != timestamp)
                                        {
                                            source_field.timestamp = timestamp;
                                            headerUpdateInfos.Add(field as IwencaiField);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }

                    // 数据类型可能会变化
                    var requestFiledInfo = field as IwencaiField;
                    // A reply field with an empty type is skipped entirely, so its cell is not
                    // written.
                    if (string.IsNullOrEmpty(requestFiledInfo.type)) continue;
                    var wencai_source_field = FindSourceField<IwencaiField>(requestFiledInfo);
                    if (wencai_source_field is not null)
                    {
                        if (wencai_source_field.type != requestFiledInfo.type)
                        {
                            // A type change is recorded only from a valid value, so a bad value
                            // cannot flip the column type.
                            if (!dic_item.Value.IsBad)
                            {
                                fieldUpdateTypes.Add(requestFiledInfo);
                                wencai_source_field.type = requestFiledInfo.type;
                            }
                        }
                    }

                    var value = FieldTextConverter.Convert(dic_item.Value.datatype, dic_item.Value.value, null);
                    var color = BrushKeys.DataFieldValue;
                    // 特殊列头在这里特殊处理
                    if (def.Format == FieldValueFormat.Percent)
                    {
                        // 这是需求规定
                        if (!dic_item.Value.IsBad)
                        {
                            if (Double.TryParse(value, out var numValue))
                            {
                                // Percent format on valid values: "1.5" becomes "+1.5%", "-2"
                                // becomes "-2%", "0" becomes "0%", and non-numeric text just gets
                                // "%".
                                value = numValue > 0 ? $"+{value}%" : $"{value}%";
                            }
                            else
                            {
                                value = $"{value}%";
                            }
                        }

                    }

                    if (def.Color == FieldValueColor.Number_By_Zero)
                    {
                        if (!dic_item.Value.IsBad)
                        {
                            color = FieldColorKeyCoverter.ConvertWhenByZero(dic_item.Value.ValueAsDouble());
                        }
                    }

                    var cellData = new CellData(value, color);

                    row[col_index] = cellData;

                    //特殊列头在这里特殊处理
                    if (field.DisplayName.Contains("融资融券"))
                    {
                        var rzrq_text = "";
                        dic_item.Value.TryValueAsString(out rzrq_text);

                        bool isRzrq = replied_security.IsRzrq();
                        var symbol = SecurityToBlock.instance.GetSymbol(replied_security);
                        var mark = "";
                        if (symbol == "CDR" || symbol == "KCDR")
                        {
                            mark = "CDR";
                        }
                        else if (symbol == "K")
                        {
                            mark = isRzrq ? "KR" : "K";
                        }
                        else if (isRzrq)
                        {
                            mark = "R";
                        }

                        row[col_index] = new CellData(mark, BrushKeys.SecurityName);
                        // Bonds may then be overwritten with "Q", and Beijing A-shares with "BJ".
                        if (replied_security.Market.Equals(Markets.ShanghaiBond) ||
                            replied_security.Market.Equals(Markets.ShenzhenBond))
                        {
                            if (DicCodeToXiaoGongmu == null)
                            {
                                DicCodeToXiaoGongmu = new Dictionary<Security, bool>();
                            }

                            if (DicCodeToXiaoGongmu.TryGetValue(replied_security, out var isXGM))
                            {
                                if (isXGM)
                                {
                                    row[col_index] = new CellData("Q", BrushKeys.DataRise);
                                }
                            }
                            else if (SecurityToBlock.instance.IsXiaoGongMu(replied_security))
                            {
                                DicCodeToXiaoGongmu[replied_security] = true;
                                row[col_index] = new CellData("Q", BrushKeys.DataRise);
                            }
                            else
                            {
                                DicCodeToXiaoGongmu[replied_security] = false;
                            }
                        }
                        else if (SecurityToBlock.instance.IsBeiJingA(replied_security))
                        {
                            row[col_index] = new CellData("BJ", BrushKeys.DataRise);
                        }
                    }
                }

                row.EndEdit();
            }

            if (headerUpdateInfos.Any())
            {
                // The cached delegate is created on first use and reused afterwards.
                if (action == null)
                    action = IwencaiHeaderUpdated.Invoke;
                Application.Current.Dispatcher.Invoke(action, headerUpdateInfos);
            }

            if (fieldUpdateTypes.Any())
            {
                Application.Current.Dispatcher.Invoke(IwencaiTypeUpdated, fieldUpdateTypes);
            }
        }

        /// <summary>
        /// Copies the cached name cell into the display row at the position of the name field in
        /// fields; it returns silently when the row, the column or that position is missing.
        /// </summary>
        public void UpdateSecurityName(Security security, List<Field> fields, DataRow securityGridRow)
        {
            var row = table.Rows.Find(security);
            var security_name_cell_idx = fields.IndexOf(QuoteFields.security_name);
            var col_index = GetDataColumnIndex(QuoteFields.security_name);
            if (row == null || col_index < 0 || security_name_cell_idx < 0)
            {
                return;
            }

            var cell = row[col_index] as CellData;
            securityGridRow[security_name_cell_idx] = cell;
        }

        /// <summary>
        /// Decides whether an unchanged cell is still re-copied by a non-push update: JLR_NEW and
        /// the optional fields always are, Wencai fields only when their left/right alignment would
        /// change, and all others not.
        /// </summary>
        private static bool IsShouldUpdate(CellData preCellData, Field field)
        {
            if (field.Equals(QuoteFields.JLR_NEW))
            {
                return true;
            }

            if (field.Equals(QuoteFields.OptionalTime) || field.Equals(QuoteFields.OptionalProfit) ||
                field.Equals(QuoteFields.OptionalPrice))
            {
                return true;
            }

            if ((field != null && (field as Field) != null && field.IsBelongsToWenCai()))
            {
                // STR values align left and everything else aligns right; a matching alignment
                // means nothing needs copying.
                var isSTR = field.GetTelsatixValueType() == "STR" ? ColumnAlignment.Left : ColumnAlignment.Right;
                if (isSTR == preCellData.Alignment)
                {
                    return false; // 一样不需要更新
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies cached cells for one security into the display row, matching fields to target
        /// positions. TargetFields has to be a List&lt;Field&gt;; AGGLZT, Telsatix fields and the
        /// zero field are not copied here.
        /// </summary>
        public void UpdateTableRow(
            Security code,
            DataRow TargetRow,
            ICollection<Field> TargetFields,
            ICollection<Field> ShowFields,
            bool isPush)
        {
            lock (_asyn)
            {
                var row = table.Rows.Find(code);
                if (row == null)
                {
                    return;
                }

                foreach (var cSetting in ShowFields)
                {
                    int TargetRowIndex =
                        (TargetFields as List<Field>).IndexOf(cSetting);
                    if (cSetting.Equals(QuoteFields.zero) || TargetRowIndex < 0)
                    {
                        continue;
                    }

                    var col_index = GetDataColumnIndex(cSetting);
                    if (col_index < 0)
                    {
                        continue;
                    }

                    if (col_index >= row.ItemArray.Length)
                    {
                        continue;
                    }

                    var value = row[col_index];
                    if (TargetRowIndex < TargetRow.ItemArray.Length && // index 不要小于 -1
                        !cSetting.Equals(QuoteFields.AGGLZT) &&
                        !cSetting.IsBelongsToTelsaTix())
                    {
                        try
                        {
                            object oldValue = TargetRow[TargetRowIndex];
                            if (oldValue != null && oldValue is CellData)
                            {
                                var cell = oldValue as CellData;
                                if (value != null && value is CellData exCell)
                                {
                                    // An unchanged cell is skipped on push updates, and on other
                                    // updates unless IsShouldUpdate asks for it.
                                    if (cell.isValueNoChanged(exCell))
                                    {
                                        if (isPush || !IsShouldUpdate(cell, cSetting))
                                            continue;
                                    }
                                }
                            }

                            string _v = "";
                            if (value != null && value is CellData val)
                            {
                                _v = val.value;
                            }

                            if (cSetting.Equals(QuoteFields.JLR_NEW))
                            {
                                if (value != null && value is CellData cell && cell != null)
                                {
                                    cell.security = code;
                                    _v = cell.value;
                                }

                                int index = _v.IndexOf("|");
                                if (index > -1)
                                {
                                    _v = _v.Substring(0, index);
                                }
                            }


                            //问财字段值需要做 左右对齐处理
                            if (cSetting.IsBelongsToWenCai())
                            {
                                // The cached cell is tagged in place with security, field and
                                // alignment before being shared with the display row.
                                if ((value != null && value is CellData))
                                {
                                    CellData cell = value as CellData;
                                    if (cell != null)
                                    {
                                        cell.security = code;
                                        cell.field = cSetting;
                                        {
                                            var type = cSetting.GetTelsatixValueType();
                                            cell.Alignment = type == "STR" ? ColumnAlignment.Left : ColumnAlignment.Right;
                                        }
                                    }
                                }
                            }

                            if ((cSetting.Equals(QuoteFields.full_code)))
                            {
                                if (value != null && value is CellData cell && cell != null)
                                {
                                    cell.security = code;
                                }
                            }

                            // The same CellData reference is stored in both rows, so in-place
                            // changes, such as a push clearing the flash marker, show in both.
                            TargetRow[TargetRowIndex] = value;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search in child order: each child is tested before its subtree, and the
        /// first match wins. Returns default when nothing matches.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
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

        public void SubScribData()
        {
        }


        /// <summary>
        /// Removes all rows but keeps the columns and maps; does nothing before fields has been
        /// set.
        /// </summary>
        public void Clear()
        {
            lock (_asyn)
            {
                if (table == null)
                {
                    return;
                }

                table.Rows.Clear();
            }
        }

        /// <summary>
        /// Aborts the dispatcher posts registered through add_dipacher_operation, then stops the
        /// timer and resets the retry cadence; the retry lists are kept.
        /// </summary>
        public void StopData()
        {
            lock (_asyn)
            {
                if (table == null)
                {
                    return;
                }

                foreach (var item in _ui_dispather_operations)
                {
                    item.Abort();
                }

                _ui_dispather_operations.Clear();
            }

            _timer.Stop();
            retry_cout = 0;
            // Back to one, so the next timer run retries every tick until a reply switches it.
            time_try_count = 1;
        }
    }
}
