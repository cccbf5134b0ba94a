/*
 * Caches grid cell values per security in a DataTable whose key column holds the Security and
 * whose other columns each hold one CellData per field. Setting fields rebuilds the table and the
 * field-to-column maps. RequestData then queues a chain on the UI dispatcher: quotes, Iwencai
 * fields, industry, then rise-limit state and type. Each stage writes rows through
 * update_single_security_data or update_single_security_iwencaidata and then raises its reply
 * handler on the dispatcher. A two-second timer re-requests Iwencai fields, push updates report
 * the cells they changed, and UpdateTableRow copies cached cells into a grid row by field
 * position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using System.Linq.Expressions;

namespace Weldalio.Widgets.B2B
{
    public class GridCache
    {
        /// <summary>
        /// Guards the table, both field maps, iwencai_fields, the retry lists and the
        /// dispatcher-operation list. C# lock is reentrant on one thread, so methods that already
        /// hold it can still call GetDataColumnIndex and GetDataColumnDef, which lock again.
        /// </summary>
        private readonly object _asyn = new object();
        /// <summary>
        /// Supplies CurrentHeadList. The fields setter reads it by position, so its entries must
        /// line up one-to-one with the fields passed in.
        /// </summary>
        ISecurityGridConfigurable GridReleatedWidget;
        private GridState _state;
        private DataTable table;
        /// <summary>
        /// Column index of each field in the table. Column 0 is the Security key, so field indexes
        /// start at 1. A field missing from this map makes GetDataColumnIndex return -1, and
        /// writers skip that field.
        /// </summary>
        private Dictionary<Field, int> DataColumnIndexs = new Dictionary<Field, int>();
        /// <summary>
        /// Definition of each mapped field. Its m_format and m_color drive the text and color
        /// converters when a cell is built.
        /// </summary>
        private Dictionary<Field, RelatedQuotationDefinition> ColumnDefinitions = new Dictionary<Field, RelatedQuotationDefinition>();
        /// <summary>
        /// The stored field objects that header timestamps and types are later written onto through
        /// GetIwencai_fields. A field listed twice in the layout appears here twice, because it is
        /// added before the duplicate check.
        /// </summary>
        private List<IwencaiField> iwencai_fields = new List<IwencaiField>();
        /// <summary>
        /// Raises Elapsed every 2000 ms without a SynchronizingObject, so
        /// TimerIwencaiDoTryEventHandler runs on a thread-pool thread. It starts only after an
        /// Iwencai reply and keeps running until StopTimer or StopData.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer();
        /// <summary>
        /// Tick divisor for Iwencai retries. At 1, every tick sends only the fields left
        /// unanswered. At 5, every fifth tick (every 10 s) re-requests the full Iwencai list.
        /// GetReTryFields picks the list from this value.
        /// </summary>
        private int time_try_count = 1;

        public QuotationNotifyFieldsReplyEventHandler DataReplyed;
        public QuotationNotifyFieldsReplyEventHandler IwencaiDataReplyed;
        public QuotationNotifyFieldsReplyEventHandler FieldsReplyed;
        public QuotationReplyDelayEventHandler DataReplyDelayed;
        public IwencaiHeaderEventHandler IwencaiHeaderUpdated;
        public IwencaiHeaderEventHandler IwencaiTypeUpdated;
        /// <summary>
        /// Number of timer ticks since the last SetReTryFields or StopData. It is compared against
        /// time_try_count to decide whether a tick sends a request.
        /// </summary>
        private int retry_cout = 0;

        /// <summary>
        /// Iwencai fields that went unanswered in the last reply. Used while time_try_count is 1.
        /// </summary>
        private List<IwencaiField> iwencai_retry_fields = new List<IwencaiField>();
        /// <summary>
        /// Every Iwencai field of the last request. Used once time_try_count is above 1.
        /// </summary>
        private List<IwencaiField> iwencai_retry_full_fields = new List<IwencaiField>();
        /// <summary>
        /// The securities that timer retries are sent for, replaced by each SetReTryFields call.
        /// </summary>
        private List<Security> request_securities = new List<Security>();
        public GridCache(ISecurityGridConfigurable releated)
        {
            // Only the timer's interval and handler are set here. The timer is not started until
            // RequestIwencaiRealtime runs.
            GridReleatedWidget = releated;
            _timer.Interval = 2000;
            _timer.Elapsed += TimerIwencaiDoTryEventHandler;
        }

        /// <summary>
        /// The last queued DataReplyed notification. While it is still pending, a later quote reply
        /// writes the table but queues no second notification.
        /// </summary>
        private DispatcherOperation QuoteRealtimeDispatcherOperation;
        /// <summary>
        /// Incremented once per RequestData dispatch. Each queued chain keeps its own copy and
        /// skips its later stages once a newer RequestData has raised the counter.
        /// </summary>
        private int RequestId = 0;
        public Security securities
        {
            set
            {
                lock (_asyn)
                {
                }
            }
        }

        /// <summary>
        /// Replaces the whole table, so every cached row is dropped and rows are recreated by the
        /// next reply. Column names are the 1-based positions as strings. Each new field takes its
        /// header definition from CurrentHeadList[count-1].
        /// </summary>
        public ICollection<Field> fields { set {
                lock (_asyn)
                {

                    table = new DataTable();
                    int count = 1;
                    //股票代码列
                    DataColumn keyColumn = new DataColumn("code", typeof(Security));
                    // The key column is set as the primary key so Rows.Find(security) can locate a
                    // row. Security equality therefore decides row identity.
                    table.Columns.Add(keyColumn);
                    table.PrimaryKey = new DataColumn[] { keyColumn };
                    //清空列和代码的对应关系
                    DataColumnIndexs.Clear();
                    ColumnDefinitions.Clear();
                    iwencai_fields.Clear();
                    //重新产生新列
                    foreach (var item in value)
                    {
                        if (item is IwencaiField)
                        {
                            // The copy() result is stored rather than the field that was passed
                            // in.
                            iwencai_fields.Add((item as IwencaiField).copy());
                        }
                        // A duplicate field still advances count. Its column number and header
                        // slot are skipped, so later fields stay aligned with CurrentHeadList. For
                        // fields A, A, B, A is column 1, B is column 3, and column "2" is an
                        // unused placeholder.
                        if (!DataColumnIndexs.ContainsKey(item))
                        {
                            DataColumnIndexs[item] = count;
                            // The definition is taken from the header entry at the same position
                            // as the field, which is why count must also advance for duplicates.
                            ColumnDefinitions[item] = GridReleatedWidget.CurrentHeadList[count-1];
                            DataColumn column = new DataColumn(count.ToString(), typeof(CellData));
                            table.Columns.Add(column);
                            count++;
                        }
                        else
                        {
                            table.Columns.Add(new DataColumn(count.ToString(), typeof(CellData)));
                            count++;
                        }
                        
                    }
                }
            }
        }

        private void SetGridState(GridState state)
        {
            lock (_asyn)
            {
                _state = state;
            }
        }
        /// <summary>
        /// Stops retries but leaves retry_cout and time_try_count as they are. StopData is the call
        /// that also resets them.
        /// </summary>
        public void StopTimer()
        {
            _timer.Stop();
        }
        /// <summary>
        /// Keeps only the Iwencai entries of both field lists and replaces the retry securities. It
        /// resets the tick counter to 0 so the schedule set next by the caller starts from the
        /// first tick.
        /// </summary>
        protected void SetReTryFields(IEnumerable<Security> req_list,IEnumerable<Field> fields, IEnumerable<Field> full_fields)
        {
            lock (_asyn)
            {
                request_securities.Clear();
                request_securities.AddRange(req_list);
                iwencai_retry_fields.Clear();
                iwencai_retry_full_fields.Clear();
                foreach (var item in fields)
                {
                    if (item is IwencaiField)
                    {
                        iwencai_retry_fields.Add(item as IwencaiField);
                    }
                }
                foreach (var item in full_fields)
                {
                    if (item is IwencaiField)
                    {
                        iwencai_retry_full_fields.Add(item as IwencaiField);
                    }
                }
                retry_cout = 0;
            }
        }
        /// <summary>
        /// Returns a new list so the timer handler can enumerate it and build requests outside the
        /// lock. With time_try_count 1 it returns the unanswered fields; with 5 it returns the full
        /// list.
        /// </summary>
        protected List<Field> GetReTryFields()
        {
            lock (_asyn)
            {
                List<Field> re = new List<Field>();
                List<IwencaiField> list =  time_try_count <= 1 ? iwencai_retry_fields : iwencai_retry_full_fields;
                re.AddRange(list);
                return re;
            }
        }

        /// <summary>
        /// The request is awaited before the try, so a failure of the request itself reaches the
        /// caller instead of being logged here. A timed-out response still has its data parsed
        /// after DataReplyDelayed is raised.
        /// </summary>
        private async Task RequestQuoteRealtime(IEnumerable<Security> securities, List<QuoteField> quote_fields)
        {
            var resp =await NewProtocol.DataCenter.RequestRealtimeV2(securities, quote_fields);
            try
            {
                if (resp.IsTimeOutResponse())
                {
                    // Invoke is synchronous, so the delay handler finishes on the UI thread before
                    // the reply is parsed.
                    Application.Current?.Dispatcher.Invoke(DataReplyDelayed);
                }


                // Parsing and row writes run on the thread pool instead of the dispatcher thread
                // that RequestData's chain resumes on. update_single_security_data takes the lock
                // for each security.
                await Task.Run(() => {
                    RealtimeReplyData data = new RealtimeReplyData(resp, securities, quote_fields);
                    foreach (var item in data.data)
                    {
                        update_single_security_data(item.Key, item.Value);
                    }
                    // A pending notification will be handled after these rows were written, so
                    // only the table is updated and no extra event is queued.
                    if (this.QuoteRealtimeDispatcherOperation != null && this.QuoteRealtimeDispatcherOperation.Status == DispatcherOperationStatus.Pending)
                    {
                        return;
                    }
                    var args = new NotifyFieldsReplyArgs();
                    args.codes.AddRange(securities);
                    args.fields.AddRange(quote_fields);
                    // When Application.Current is null, the stored operation becomes null and the
                    // next reply queues a new one.
                    QuoteRealtimeDispatcherOperation = System.Windows.Application.Current?.Dispatcher.BeginInvoke(DataReplyed, args);
                });
            }

            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("行情数据处理异常 " + e.Message + " " + e.StackTrace, true);
            }
        }

        /// <summary>
        /// The reply is parsed where the await resumes. Under RequestData that is the dispatcher
        /// thread, because the awaiting code captured its context. Only the industry field is named
        /// in the FieldsReplyed arguments.
        /// </summary>
        private async Task RequestIndustryQuoteRealtime(IEnumerable<Security> securities)
        {
            var resp = await NewProtocol.DataCenter.RequestBelongIndustryNameV2(securities);
            try
            {
                RealtimeReplyData data = new RealtimeReplyData(resp);
                resp.Reset();
                foreach (var item in data.data)
                {
                    update_single_security_data(item.Key, item.Value);
                }
                var args = new NotifyFieldsReplyArgs();
                args.codes.AddRange(securities);
                args.fields.Add(QuoteFields.industry);
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(FieldsReplyed, args);
            }

            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("行业数据处理异常 " + e.Message + " " + e.StackTrace, true);
            }
        }

        /// <summary>
        /// IsWencaiTest selects the V3 request, which takes each field's index as it is; the other
        /// request takes index.ToString(). Every entry is cast to IwencaiField, so callers pass
        /// only Iwencai fields, as RequestData does.
        /// </summary>
        private async Task RequestIwencaiRealtime(IEnumerable<Security> securities, IEnumerable<Field> iwencai_list)
        {
            WencaiRealtimeReplyData repData;
            if (NewProtocol.DataCenter.IsWencaiTest)
            {
                repData = new WencaiRealtimeReplyData(
                await NewProtocol.DataCenter.RequestWencaiRealtimeV3(securities, iwencai_list.Select(item => (item as IwencaiField).ui_text), iwencai_list.Select(item => (item as IwencaiField).index), iwencai_list.Select((item) => (item as IwencaiField).timestamp)));
            }
            else
            {
                repData = new WencaiRealtimeReplyData(
                await NewProtocol.DataCenter.RequestWencaiRealtime(securities, iwencai_list.Select(item => (item as IwencaiField).ui_text), iwencai_list.Select(item => (item as IwencaiField).index.ToString()), iwencai_list.Select((item) => (item as IwencaiField).timestamp)));
            }
            try {
                int count = 0;
                // Sets the retry schedule. Example: three fields with one unanswered gives
                // time_try_count 1, so the next tick, 2 s later, asks for that one field. If all
                // three were answered, ticks 5, 10 and so on re-request all three.
                if (repData.notReplyedFields.Count > 0)
                {
                    SetReTryFields(securities, repData.notReplyedFields, iwencai_list);
                    time_try_count = 1;
                }
                else 
                {
                    SetReTryFields(securities, new List<Field>(), iwencai_list);
                    time_try_count = 5;
                }
                // The first Shanghai or Shenzhen A-share security in the reply supplies the header
                // timestamps. If the reply has none, the first entry of repData.data is used
                // instead.
                var first_security = repData.securities.FirstOrDefault((se) => se.Market.IsOneOfShanghaiShenzhenStockA());
                // Start has no further effect while the timer is already running, so repeated
                // requests keep one 2-second schedule going.
                _timer.Start();
                foreach (var item in repData.data)
                {
                    bool updateHeader = false;
                    // && binds tighter than ||. Example: with no A-share, only the entry where
                    // count is 0 updates the header; with A-share S present, only S's entry does.
                    if(Security.IsNullOrBad(first_security) && count == 0 || !Security.IsNullOrBad(first_security) && first_security.Equals(item.Key)) {
                        updateHeader = true;
                    }
                    update_single_security_iwencaidata(item.Key, item.Value,updateHeader);
                    count++;
                }
                if(Application.Current != null)
                {
                    // The notification carries both the requested securities and the Iwencai
                    // fields.
                    var args = new NotifyFieldsReplyArgs();
                    args.codes.AddRange(securities);
                    args.fields.AddRange(iwencai_list);
                    Application.Current.Dispatcher?.BeginInvoke(IwencaiDataReplyed, args);
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("问财数据处理异常 " + e.Message + " " + e.StackTrace, true);
            }
        }
        /// <summary>
        /// 股票涨停状态
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        private async Task RequestRiseLimitStateRealtime(IEnumerable<Security> securities)
        {
            // Rise-limit state comes from the statistics request. Its reply is filled out so every
            // requested security gets a value.
            var req_fields = new QuoteField[] { QuoteFields.RiseLimitState };
            //将返回的结果给更新到缓存然后触发刷新
            var repData = await Weldalio.Core.DataCenterExtension.RequestStatscalcRealtimeV3(NewProtocol.DataCenter, securities, req_fields);
            try
            {
                var dds = new RealtimeReplyDataV3(repData);
                //先把没更新到缓存的给更新到缓存
                foreach (var code in securities)
                {
                    // A security missing from the reply gets 0, so its cell is rewritten with the
                    // default instead of keeping an earlier state.
                    if (!dds.data.ContainsKey(code))
                    {
                        Dictionary<Field, object> default_values = new Dictionary<Field, object>();
                        dds.data[code] = default_values;
                        default_values[QuoteFields.RiseLimitState] = 0;
                    }

                }



                foreach (var item in dds.data)
                {
                    update_single_security_data(item.Key, item.Value);
                }
                //更新完成后在执行传递事件的操作
                NotifyFieldsReplyArgs args = new NotifyFieldsReplyArgs();
                args.codes.AddRange(securities);
                args.fields.AddRange(req_fields);

                // The operation is registered so StopData can abort it if a new request starts
                // before the UI thread handles it.
                add_dipacher_operation(System.Windows.Application.Current?.Dispatcher.BeginInvoke(FieldsReplyed,args));
            }
            catch (Exception e)
            {
            }
        }

        private async Task RequestRiseLimitTypeRealtime(IEnumerable<Security> securities)
        {
            // Same flow as the rise-limit state request, for RiseLimitType, with 0 as the default
            // for securities missing from the reply.
            var req_fields = new QuoteField[] { QuoteFields.RiseLimitType };
            //将返回的结果给更新到缓存然后触发刷新
            var repData = await Weldalio.Core.DataCenterExtension.RequestStatscalcRealtimeV3(NewProtocol.DataCenter, securities, req_fields);
            try
            {
                var dds = new RealtimeReplyDataV3(repData);
                //先把没更新到缓存的给更新到缓存
                foreach (var code in securities)
                {
                    if (!dds.data.ContainsKey(code))
                    {
                        Dictionary<Field, object> default_values = new Dictionary<Field, object>();
                        dds.data[code] = default_values;
                        default_values[QuoteFields.RiseLimitType] = 0;
                    }

                }



                foreach (var item in dds.data)
                {
                    update_single_security_data(item.Key, item.Value);
                }
                //更新完成后在执行传递事件的操作
                NotifyFieldsReplyArgs args = new NotifyFieldsReplyArgs();
                args.codes.AddRange(securities);
                args.fields.Add(QuoteFields.RiseLimitType);

                add_dipacher_operation(System.Windows.Application.Current?.Dispatcher.BeginInvoke(FieldsReplyed, args));
            }
            catch (Exception e)
            {
            }
        }

        public void RequestData(IEnumerable<Security> securities, IEnumerable<Field> fields)
        {
            // Aborts registered UI notifications and resets the Iwencai retry schedule before the
            // new chain is queued.
            StopData();

            // The chain runs at Send priority on the dispatcher. Its awaits resume there, so
            // RequestId is read and written only on that thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(async () => {
                RequestId++;
                int CurrentRequestId = RequestId;
                var lFields = fields.ToList();
                #region 请求模块调度
                // Industry and the two rise-limit fields are removed from the general list and
                // requested through their own calls after the quote request. Only the first equal
                // entry of each is removed.
                Field industry_field = lFields.FirstOrDefault((item) => item.Equals(QuoteFields.industry));
                if(industry_field != null)
                {
                    lFields.Remove(industry_field);
                }
                Field RiseLimitState = lFields.FirstOrDefault((item) => item.Equals(QuoteFields.RiseLimitState));
                if (RiseLimitState != null)
                {
                    lFields.Remove(RiseLimitState);
                }
                Field RiseLimitType = lFields.FirstOrDefault((item) => item.Equals(QuoteFields.RiseLimitType));
                if (RiseLimitType != null)
                {
                    lFields.Remove(RiseLimitType);
                }
                // Quote fields marked IsBad are never requested. Fields that are neither quote nor
                // Iwencai fields are dropped here.
                var quote_list = lFields.Where((item) => item is QuoteField && !item.IsBad);
                var iwencai_list = lFields.Where((item) => item is IwencaiField);
                // The quote stage is always awaited first, even with an empty list. Later stages
                // run only if no newer RequestData has started meanwhile.
                await TaskDoRealtimeReques(securities, quote_list.Select((item)=>item as QuoteField).ToList());
                if(iwencai_list.Any() && CurrentRequestId == this.RequestId)
                {
                    await this.RequestIwencaiRealtime(securities, iwencai_list);
                }
                if (industry_field != null && CurrentRequestId == this.RequestId)
                {
                    await this.RequestIndustryQuoteRealtime(securities);
                }
                if (RiseLimitState != null && CurrentRequestId == this.RequestId)
                {
                    await this.RequestRiseLimitStateRealtime(securities);
                }
                if (RiseLimitType != null && CurrentRequestId == this.RequestId)
                {
                    await this.RequestRiseLimitTypeRealtime(securities);
                }
                if (RiseLimitType != null && CurrentRequestId == this.RequestId)
                {
                    await this.RequestRiseLimitTypeRealtime(securities);
                }
                #endregion
            }));
        }


        /// <summary>
        /// A public entry point for the quote request that just awaits RequestQuoteRealtime.
        /// </summary>
        public async Task TaskDoRealtimeReques(IEnumerable<Security> securities, List<QuoteField> quote_fields)
        {
            await this.RequestQuoteRealtime(securities, quote_fields);
        }
        /// <summary>
        /// async void, so the try/catch here is the only thing that logs failures of a tick.
        /// Example with time_try_count 5: ticks 1–4 return at the first check, tick 5 sends a
        /// request, ticks 6–9 return at the modulo check, and tick 10 sends again.
        /// </summary>
        private async void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
        {
            try
            {
            retry_cout++;
            if (retry_cout < time_try_count)
            {
                return;
            }
            // With time_try_count 1 this check never applies, so every tick sends a request.
            if (time_try_count > 1 && retry_cout % time_try_count != 0)
            {
                return;
            }
            // Built from a copied list, so the request does not enumerate the shared retry fields
            // while another thread changes them.
            var iwencai_list = GetReTryFields().Select((item) => item as IwencaiField);
            WencaiRealtimeReplyData repData;
            if (NewProtocol.DataCenter.IsWencaiTest)
            {
                repData = new WencaiRealtimeReplyData(
                await NewProtocol.DataCenter.RequestWencaiRealtimeV3(request_securities, iwencai_list.Select(item => (item as IwencaiField).ui_text), iwencai_list.Select(item => (item as IwencaiField).index), iwencai_list.Select((item) => (item as IwencaiField).timestamp)));
            }
            else
            {
                repData = new WencaiRealtimeReplyData(
                await NewProtocol.DataCenter.RequestWencaiRealtime(request_securities, iwencai_list.Select(item => (item as IwencaiField).ui_text), iwencai_list.Select(item => (item as IwencaiField).index.ToString()), iwencai_list.Select((item) => (item as IwencaiField).timestamp)));
            }
            // Switches to the slow schedule once everything is answered or after the fifth tick.
            // retry_cout is not reset. Example: unanswered on ticks 1–3 and all answered on tick
            // 3, then tick 4 returns and tick 5 requests the full list.
            if (retry_cout >= 5 || repData.notReplyedFields.Count == 0)
            {
                if (time_try_count != 5)
                {
                    time_try_count = 5;
                }
            }
            // Retry replies never pass updateHeader, so header timestamps change only through
            // RequestIwencaiRealtime.
            foreach (var item in repData.data)
            {
                update_single_security_iwencaidata(item.Key, item.Value);
            }
            if (Application.Current != null)
            {
                // Unlike the first Iwencai reply, the retry notification names only the fields and
                // no securities.
                var args = new NotifyFieldsReplyArgs();
                args.fields.AddRange(iwencai_list);
                Application.Current.Dispatcher?.BeginInvoke(IwencaiDataReplyed, args);
            }
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("问财重试异常 " + ex.Message + " " + ex.StackTrace, true);
            }
        }
        public bool IsHasCheckNameBlock { set {
                lock (_asyn)
                {
                    _IsHasCheckNameBlock = value;
                }
            }
        }
        private bool _IsHasCheckNameBlock = false;

        /// <summary>
        /// Caches, for each Shanghai or Shenzhen bond, whether its blocks include
        /// Blocks.xiaogongmu_bonds. It is created on first use and is not emptied by the fields
        /// setter or Clear.
        /// </summary>
        private Dictionary<Security, bool> DicCodeToXiaoGongmu;
        /// <summary>
        /// Keeps every operation whose status is not Completed and drops the rest before appending,
        /// so the list holds only work that StopData may still abort.
        /// </summary>
        public void add_dipacher_operation(DispatcherOperation operation)
        {
            lock (_asyn)
            {
                var _ui_dispather_operations_temp = _ui_dispather_operations.Where((item) => item.Status != DispatcherOperationStatus.Completed).ToList();
                _ui_dispather_operations.Clear();
                _ui_dispather_operations = _ui_dispather_operations_temp;
                _ui_dispather_operations.Add(operation);
            }
        }
        /// <summary>
        /// Returns -1 for a field with no column, which every caller treats as "skip this field".
        /// </summary>
        private int GetDataColumnIndex(Field field)
        {
            lock (_asyn)
            {
                var default_res = -1;
                if (!DataColumnIndexs.ContainsKey(field))
                {
                    return default_res;
                }
                return DataColumnIndexs[field];
            }
        }

        /// <summary>
        /// Returns null for a field outside the current layout. Writers skip the field when either
        /// the index or the definition is missing.
        /// </summary>
        public RelatedQuotationDefinition GetDataColumnDef(Field field)
        {
            lock (_asyn)
            {
                if (!ColumnDefinitions.ContainsKey(field))
                {
                    return null;
                }
                return ColumnDefinitions[field];
            }
        }
        /// <summary>
        /// Rebuilds only the color, self-stock number and sticky note of the security_name cell and
        /// keeps its text. Each early return first closes the row edit. A row that has no name cell
        /// yet is left unchanged.
        /// </summary>
        public void reset_check_name_data(Security replied_security)
        {
            var sign = string.Empty;
            lock (_asyn)
            {
            // The row is found or added under the lock, and each early return ends the edit
            // first.
            var row = table.Rows.Find(replied_security);
            if (row == null)
            {
                row = table.Rows.Add(replied_security);
            }
            List<Field> cell_colums = new List<Field>();
            row.BeginEdit();
            Field f = QuoteFields.security_name;
            var dataColumn = GetDataColumnIndex(f);
            if (dataColumn < 0) { row.EndEdit(); return; }
            var definition = GetDataColumnDef(f);
            if (definition == null) { row.EndEdit(); return; }
            if (f.Equals(QuoteFields.security_name))
            {
                string security_color = security_color_converter.GetSecurityColorKey(replied_security);
                if (string.IsNullOrEmpty(security_color))
                {
                    // With no color from the security converter, the color depends on whether the
                    // security is in the self-stock list.
                    security_color = NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
                }
                var oldV = row[dataColumn] as CellData;
                if (oldV == null)
                {
                    row.EndEdit();
                    return;
                }
                var data = new CellData(oldV.value, security_color);
                data.security = replied_security;
                //写入自选股编号
                var check_number = SelfStockManager.instance.get_number_check(replied_security.ToString());
                // get_number_check appears to be zero-based here. Example: 0 is shown as "1", and
                // a negative value shows an empty string.
                var exdata = new CellData(check_number >= 0 ? (check_number + 1).ToString() : string.Empty, security_color_converter.GetSecurityCheckColorKey(replied_security));
                data.extra = exdata;
                //写入
                if (ini_file.IsWriteContent(Helpers.GetCurUserName(), replied_security))
                {
                    // A sticky note is attached only when no self-stock number is shown.
                    if (data.extra?.value == "-1" || string.IsNullOrEmpty(data.extra?.value))
                        data.Lbl_StickyNote = ini_file.GetSecurityContents(Helpers.GetCurUserName(), replied_security);
                }
                row[dataColumn] = data;
            }
            row.EndEdit();
            }
        }
        /// <summary>
        /// Returns double NaN when the row, the field's column or the column position is missing.
        /// Otherwise it returns the raw cell, which is DBNull.Value for a column never written
        /// since the row was added.
        /// </summary>
        public object GetData(Security QuerySecurity, Field field)
        {
            lock (_asyn)
            {
                var row = table.Rows.Find(QuerySecurity);
                if (row == null)
                {
                    return Double.NaN;
                }
                var col_index = GetDataColumnIndex(field);
                if (col_index < 0)
                {
                    return Double.NaN;
                }
                if (col_index >= row.ItemArray.Length)
                {
                    return Double.NaN;
                }
                return row[col_index];
            }
        }



        /// <summary>
        /// Creates the row on first reply, then rebuilds each mapped field's cell from the
        /// definition's format and color. full_code and security_name have their own rules; every
        /// other field uses the generic text and color converters. Fields outside the current
        /// layout are skipped.
        /// </summary>
        public void update_single_security_data(Security replied_security, Dictionary<Field, object> fields_data)
        {
            
            lock (_asyn)
            {
                try
                {
                    var row = table.Rows.Find(replied_security);
                    if (row == null)
                    {
                        // Rows.Add with only the Security fills the key column. Every field column
                        // stays DBNull until written.
                        row = table.Rows.Add(replied_security);
                    }
                    List<Field> cell_colums = new List<Field>();
                    row.BeginEdit();
                    foreach (var item in fields_data)
                    {
                        Field f = item.Key;
                        var dataColumn = GetDataColumnIndex(f);
                        var definition = GetDataColumnDef(f);
                        if (dataColumn < 0 || definition == null) continue;
                        //有些会改变单元格样式的属性需要动态修改的需要特殊处理

                        CellData data;
                        if (f.Equals(QuoteFields.full_code))
                        {
                            //名字 前缀
                            var prefix_name = replied_security.Code.ToString();
                            if (replied_security.IsOtcFund())
                            {
                                //1803200143 保持 场外 键值 下
                                StockNameCache.instance.GetOptionCodeByKey(replied_security);
                            }
                            // The code cell's text is the bare Code, colored by whether the
                            // security is in the self-stock list.
                            data = new CellData(replied_security.Code.ToString(), NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName);
                        }
                        else if (f.Equals(QuoteFields.security_name))
                        {

                            string security_color = null;
                            // A definition other than SecurityColor uses the generic color
                            // converter. SecurityColor uses the per-security color. Either way an
                            // empty result falls back to the self-stock-based key below.
                            if (definition.m_color != FieldValueColor.SecurityColor)
                            {
                                security_color = FieldColorKeyCoverter.Convert(replied_security, f, fields_data, definition.m_color);
                            }
                            else
                            {
                                //代码颜色
                                security_color = security_color_converter.GetSecurityColorKey(replied_security);
                            }
                            if (string.IsNullOrEmpty(security_color))
                            {
                                security_color = NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
                            }
                            data = new CellData(FieldTextConverter.Convert(replied_security, f, fields_data, definition.m_format), security_color);
                            data.security = replied_security;
                            //写入自选股编号
                            var check_number = SelfStockManager.instance.get_number_check(replied_security.ToString());
                            // The self-stock number is attached as the extra cell, with its own
                            // check color key.
                            var exdata = new CellData(check_number >= 0 ? (check_number + 1).ToString() : string.Empty, security_color_converter.GetSecurityCheckColorKey(replied_security));
                            data.extra = exdata;
                            //写入
                            if (ini_file.IsWriteContent(Helpers.GetCurUserName(), replied_security))
                            {
                                if (data.extra?.value == "-1" || string.IsNullOrEmpty(data.extra?.value))
                                    data.Lbl_StickyNote = ini_file.GetSecurityContents(Helpers.GetCurUserName(), replied_security);
                            }
                        }
                        else
                        {
                            data = new CellData(FieldTextConverter.Convert(replied_security, f, fields_data, definition.m_format),
                                    FieldColorKeyCoverter.Convert(replied_security, f, fields_data, definition.m_color));
                        }
                        row[dataColumn] = data;
                    }
                    row.EndEdit();
                }
                catch (Exception e)
                {
                    Weldalio.Core.Protocols.Logger.Error("列表存储异常 " + e.Message + " " + e.StackTrace, true);
                }
                
            }
        }
        /// <summary>
        /// 更新数据的 和初始化调用不同的方法 ，初始化调用的方法里国的是一个复制版本，而这个方法必须修改的是直接在缓存里面修改的这种方式拿才能接到通知
        /// 更新数据需要注意，数据颜色最好是静态的，不然需要修改全部的，否则代码一旦变动，颜色就不正确了
        /// </summary>
        /// <param name="replied_security"></param>
        /// <param name="fields_data"></param>
        /// <param name="forceRefresh"></param>
        /// <returns></returns>
        public CellChangeData update_single_security_push_data(Security replied_security, Dictionary<Field, object> fields_data, bool forceRefresh = false)
        {
            // Push updates never create rows. A security first needs a row from a reply, and with
            // no row the result names no fields. Only fields whose cells were replaced are added
            // to cdt.fields.
            var cdt = new CellChangeData();
            cdt.security = replied_security;
            lock (_asyn)
            {
                //这里缓存一定存在的
                var row = table.Rows.Find(replied_security);
                if (row == null)
                {
                    return cdt;
                }
                List<Field> cell_colums = new List<Field>();
                row.BeginEdit();
                foreach (var item in fields_data)
                {
                    Field f = item.Key;
                    //跳过不需要更新的列
                    if ((item.Value is double && Weldalio.Core.Protocols.DoubleExtension.IsPushNoUpdate((Double)item.Value,f)) || (item.Value is string && Weldalio.Core.Protocols.StringExtension.IsPushNoUpdate((string)item.Value))) continue;

                    var dataColumn = GetDataColumnIndex(f);
                    var definition = GetDataColumnDef(f);
                    if (dataColumn < 0 || definition == null) continue;
                    //判断为空值
                    if (Weldalio.Core.Extension.FieldValueExtension.IsNull(item.Value)) continue;
                    //有些会改变单元格样式的属性需要动态修改的需要特殊处理
                    CellData data;
                    if (f.Equals(QuoteFields.full_code))
                    {
                        var old_value = row[dataColumn];
                        CellData _old_cellData = null;
                        string _tempForegroundKey = BrushKeys.Gray8;

                        // 待定值不跳动
                        if (old_value != null && old_value is CellData && (old_value as CellData).foreground_key == _tempForegroundKey)
                        {
                            continue;
                        }
                        data = new CellData(replied_security.Code.ToString(), NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName);
                    }
                    else if (f.Equals(QuoteFields.latest))
                    {
                        //最新价特殊处理，用于显示箭头，当新值大于等于旧值时候，显示向上箭头，当新值低于旧值，显示向下箭头，当价格不合法的时候，用上次的价格哦给替代
                        //如果价格不变的话就不显示背景，如果价格变换了要显示背景
                        var old_value = row[dataColumn];
                        var newValue = FieldTextConverter.Convert(replied_security, f, fields_data, definition.m_format);
                        CellData _old_cellData = null;
                        if (old_value != null && old_value is CellData)
                        {
                            _old_cellData = old_value as CellData;
                            if (_old_cellData.value == newValue)
                            {
                                // Text unchanged: the flash is cleared on the existing cell object
                                // in place, and the field is not reported as changed.
                                _old_cellData.extra = null;
                                continue;
                            }
                        }
                        data = new CellData(newValue, FieldColorKeyCoverter.Convert(replied_security, f, fields_data, definition.m_color));
                        if (row[dataColumn] is CellData && row[dataColumn] != null)
                        {
                            var oldStr = (row[dataColumn] as CellData).value;
                            var oldD = 0.0;
                            var newD = 0.0;
                            if (double.TryParse(oldStr, out oldD) && double.TryParse(newValue, out newD))
                            {
                                if (newD < oldD + 0.00001 && newD > oldD - 0.00001)
                                {
                                    data.extra = null;
                                }
                                else
                                {
                                    if (newD > oldD)
                                    {
                                        data.extra = new CellData("background", "Rise_Brush");
                                    }
                                    else
                                    {
                                        data.extra = new CellData("background", "fall_Brush");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //涨幅 值等于 0 时 要做 规整 兼容现货
                        var old_value = row[dataColumn];
                        string forKey = FieldTextConverter.Convert(replied_security, f, fields_data, definition.m_format);
                        // A rise percentage in PERCENT format that converts to "--" is skipped, so
                        // the last real percentage stays. The match is by FieldID, not by Equals.
                        if (f.FieldID == QuoteFields.rise_percentage.FieldID && definition.m_format == FieldValueFormat.PERCENT && forKey == "--")
                        {
                            continue;
                        }
                        var secolor = FieldColorKeyCoverter.Convert(replied_security, f, fields_data, definition.m_color);
                        if (old_value != null && old_value is CellData)
                        {
                            CellData old_cellData = old_value as CellData;

                            // 待定值没跳动
                            if (old_cellData.value == forKey && old_cellData.foreground_key == secolor && !forceRefresh)
                            {
                                continue;
                            }
                        }

                        data = new CellData(forKey,
                                secolor);
                    }
                    row[dataColumn] = data;
                    // Recorded so the caller knows which cells of this security to repaint.
                    cdt.fields.Add(f);
                }
                row.EndEdit();
            }
            return cdt;
        }
        /// <summary>
        /// Copies the list, but the IwencaiField objects are the stored ones. Header and type
        /// changes made through it therefore change the fields the cache keeps.
        /// </summary>
        private List<IwencaiField> GetIwencai_fields()
        {
            lock (_asyn)
            {
                return iwencai_fields.ToList();
            }
        }
        /// <summary>
        /// Points column index at a new Iwencai field and definition, and removes whichever Iwencai
        /// fields were mapped there. The table's columns are reused. A negative index does nothing.
        /// </summary>
        public void SetIwencaiField(int index,  IwencaiField field , RelatedQuotationDefinition def)
        {
            lock (_asyn)
            {
                if (index < 0) {
                    return;
                }
                IwencaiField replayField = null;
                List<IwencaiField> iwencaiFields = new List<IwencaiField>();
                // Matches are collected first because DataColumnIndexs cannot be changed while it
                // is being enumerated.
                foreach (var item in DataColumnIndexs)
                {
                    if (item.Value == index && item.Key is IwencaiField)
                    {
                        iwencaiFields.Add(item.Key as IwencaiField);
                    }
                }
                foreach(var item in iwencaiFields)
                {
                    if (item != null)
                    {
                        replayField = item;
                        iwencai_fields.Remove(replayField);
                        if (DataColumnIndexs.ContainsKey(replayField))
                        {
                            DataColumnIndexs.Remove(replayField);
                        }
                        else
                        {
                            DataColumnIndexs[field] = index;
                        }
                        ColumnDefinitions.Remove(replayField);
                    }
                }
                // The new field takes over the column and is appended to iwencai_fields, so later
                // replies for it land in the same column.
                DataColumnIndexs[field] = index;
                ColumnDefinitions[field] = def;
                iwencai_fields.Add(field);
            }
        }
        /// <summary>
        /// 拿之前如果有数据不能改变，显示写会提示中的问题
        /// </summary>
        /// <param name="replied_security"></param>
        /// <param name="fields_data"></param>
        public void update_single_security_iwencaidata(Security replied_security, Dictionary<Field, FieldValue> fields_data,bool updateHeader = false)
        {
            // Header and type changes are gathered under the lock and raised after it is released.
            // Dispatcher.Invoke blocks, so holding _asyn while waiting on a UI handler that also
            // wanted _asyn would stall both threads.
            var updateHeaderArr = false;
            var updateTypeArr = false;
            var updateHeaderList = new List<IwencaiField>();
            var updateTypeList = new List<IwencaiField>();
            lock (_asyn)
            {
                var row = table.Rows.Find(replied_security);
                if (row == null)
                {
                    row = table.Rows.Add(replied_security);
                }
                row.BeginEdit();
                foreach (var item in fields_data)
                {
                    Field f = item.Key;
                    var dataColumn = GetDataColumnIndex(f);
                    var definition = GetDataColumnDef(f);
                    // Only Iwencai fields that have both a column and a definition are written.
                    // Other entries of the reply are ignored.
                    if (dataColumn < 0 || definition == null || !(f is IwencaiField)) continue;
                    //有些会改变单元格样式的属性需要动态修改的需要特殊处理
                    if(f is IwencaiField)
                    {
                        //更新头部数据，很少有问财数据会更新时间戳
                        if (updateHeader)
                        {
                            var timestamp = (f as IwencaiField).timestamp;
                            if (!string.IsNullOrEmpty(timestamp)) {
                                foreach (var re in this.GetIwencai_fields())
                                {
                                    if (re.Equals(f) )
                                    {
                                        //timestamp
                                        string pattern = re.show_name.Replace("(", "\\(").Replace(")", "\\)") + "\\[(.+)\\]";
                                        try {
                                            var match = System.Text.RegularExpressions.Regex.Match((re as Field).DisplayName, pattern);
                                            if (match.Success)
                                            {
                                                if (match.Groups[1].Value != timestamp)
                                                {
                                                    re.timestamp = timestamp;
                                                    updateHeaderList.Add(f as IwencaiField);
                                                    updateHeaderArr = true;
                                                }
                                            }
                                            // Stops at the first stored field equal to f, whether
                                            // or not its timestamp changed.
                                            break;
                                        }
                                        catch (System.Exception e)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        var ifiled = f as IwencaiField;
                        //更新类型
                        if(ifiled.type != null)
                        {
                            // A type is copied at most once: only a valid value, with type "STR"
                            // in any case and a display name that does not start with the literal,
                            // fills a stored field whose type is still null.
                            if (!item.Value.IsBad && ifiled.type.ToUpper() == "STR" && !f.DisplayName.StartsWith("融资融券"))
                            {
                                //更新头部数据
                                var replace = this.GetIwencai_fields().FirstOrDefault((t) => t.Equals(ifiled));
                                if (replace != null && replace.type == null)
                                {
                                    updateTypeList.Add(ifiled);
                                    updateTypeArr = true;
                                    replace.type = ifiled.type;
                                }
                            }
                        }
                    }

                    // The value is converted without a format. PERCENT then adds "%", and
                    // STATS_COLORING picks a color through ConvertWhenByZero, both only for values
                    // that are not bad.
                    String str = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(item.Value.datatype, item.Value.value, null);
                    
                    string foregroundKey = BrushKeys.DataFieldValue;

                    //处理财务类问财的百分比
                    if (definition.m_format == FieldValueFormat.PERCENT)
                    {
                        if(!item.Value.IsBad)
                            str += "%";
                    }
                    //处理财务类问财的颜色恒红恒绿
                    if(definition.m_color == FieldValueColor.STATS_COLORING)
                    {
                        if(!item.Value.IsBad)
                            foregroundKey = FieldColorKeyCoverter.ConvertWhenByZero((item.Value as FieldValue).ValueAsDouble());
                    }
                    var cell_DATA = new CellData(str, foregroundKey);
                    
                    row[dataColumn] = cell_DATA;

                    // For fields whose display name contains this literal, the text cell is
                    // replaced by a marker. Symbol CDR or KCDR gives "CDR". Symbol K gives "KR"
                    // when the value contains the same literal, else "K". Other symbols give "R"
                    // when it does, else an empty string.
                    if (f.DisplayName.Contains("融资融券"))
                    {
                        var valuestr = "";
                        item.Value.TryValueAsString(out valuestr);
                        var is_wenziai_can_rongzi = valuestr.Contains("融资融券");
                        var symbol = SecurityToBlock.instance.GetSymbol(replied_security);
                        var show_txt = "";
                        if (symbol == "CDR" || symbol == "KCDR")
                        {
                            show_txt = "CDR";
                        }
                        else if (symbol == "K")
                        {
                            if (is_wenziai_can_rongzi)
                            {
                                show_txt = "KR";
                            }
                            else
                            {
                                show_txt = "K";
                            }
                        }
                        else
                        {
                            if (is_wenziai_can_rongzi)
                            {
                                show_txt = "R";
                            }
                        }
                        row[dataColumn] = new CellData(show_txt, BrushKeys.SecurityName);
                        // A Shanghai or Shenzhen bond in Blocks.xiaogongmu_bonds is shown as "Q"
                        // in the rise color instead of the marker.
                        if (replied_security.Market.Equals(Markets.ShanghaiBond) || replied_security.Market.Equals(Markets.ShenzhenBond))
                        {
                            if (DicCodeToXiaoGongmu == null)
                            {
                                DicCodeToXiaoGongmu = new Dictionary<Security, bool>();
                            }
                            // The block lookup runs once per bond and the result is reused. An
                            // empty block list is cached as false.
                            if (DicCodeToXiaoGongmu.TryGetValue(replied_security, out var have))
                            {
                                if (have)
                                {
                                    row[dataColumn] = new CellData("Q", BrushKeys.DataRise);
                                }
                            }
                            else
                            {
                                var blocks = InitTransXml.GetAllBlockBySecurityCode(replied_security);
                                if (blocks.Count > 0)
                                {
                                    if (blocks.Contains(Blocks.xiaogongmu_bonds))
                                    {
                                        row[dataColumn] = new CellData("Q", BrushKeys.DataRise);
                                        DicCodeToXiaoGongmu[replied_security] = true;
                                    }
                                    else
                                    {
                                        DicCodeToXiaoGongmu[replied_security] = false;
                                    }
                                }
                                else
                                {
                                    DicCodeToXiaoGongmu[replied_security] = false;
                                }
                            }
                        }
                    }
                }
                row.EndEdit();
            }
            if (updateHeaderArr)
            {
                var headerHandler = IwencaiHeaderUpdated;
                if (headerHandler != null)
                {
                    // Both notifications run synchronously on the UI thread, and here
                    // Application.Current must be non-null.
                    Application.Current.Dispatcher.Invoke(headerHandler, updateHeaderList);
                }
            }
            if (updateTypeArr)
            {
                Application.Current.Dispatcher.Invoke(IwencaiTypeUpdated, updateTypeList);
            }
        }

        /// <summary>
        /// Copies cached cells into a grid row. Target positions come from TargetFields, which must
        /// really be a List&lt;Field&gt;, because the as cast gives null otherwise. It skips the
        /// zero field, fields missing from TargetFields or the table, AGGLZT, and cells that
        /// isValueNoChanged reports as unchanged.
        /// </summary>
        public void UpdateTableRow(Security code, DataRow TargetRow, ICollection<Field> TargetFields, ICollection<Field> ShowFields, bool isPush)
        {
            lock (_asyn)
            {
                DataRow table_row = table.Rows.Find(code);
                if (table_row == null)
                {
                    return;
                }
                foreach (Field f in ShowFields)
                {
                    var target_index = (TargetFields as List<Field>).IndexOf(f);
                    //特殊处理的零列跳过
                    if (f.Equals(QuoteFields.zero) || target_index < 0) continue;
                    var source_colum_index = GetDataColumnIndex(f);
                    if (source_colum_index >= 0 && source_colum_index < table_row.ItemArray.Length)
                    {
                        var new_value = table_row[source_colum_index];
                        if (target_index < TargetRow.ItemArray.Length && !f.Equals(QuoteFields.AGGLZT))
                        {
                            try
                            {
                                var old_v = TargetRow[target_index];
                                if (old_v != null && old_v is CellData)
                                {

                                    var old_cell_data = old_v as CellData;
                                    //如果没有变化不进行处理
                                    if (new_value != null && new_value is CellData && old_cell_data.isValueNoChanged(new_value as CellData))
                                    {
                                        continue;
                                    }
                                }

                                if (f.Equals(QuoteFields.JLR_NEW) && new_value != null)
                                {
                                    var cell = new_value as CellData;
                                    if (cell != null)
                                    {
                                        // This sets security on the cached CellData itself,
                                        // because the table and the grid row share the same
                                        // object.
                                        cell.security = code;
                                    }
                                }
                                // The grid row gets the same CellData instance, so in-place
                                // changes such as the cleared price flash show in the grid without
                                // another copy.
                                TargetRow[target_index] = new_value;

                            }
                            catch (Exception e)
                            {
                                Weldalio.Core.Protocols.Logger.Error("列表行更新异常 " + e.Message + " " + e.StackTrace, true);
                            }
                        }
                    }
                }
            }
        }



        public void SubScribData()
        {
            
        }


        /// <summary>
        /// Removes the rows but keeps the columns and field maps, so the next reply refills the
        /// same layout. Does nothing before fields has been set.
        /// </summary>
        public void Clear()
        {
            lock (_asyn)
            {
                if (table == null) return;
                table.Rows.Clear();
            }
        }
        List<DispatcherOperation> _ui_dispather_operations = new List<DispatcherOperation>();
        
        /// <summary>
        /// Aborts every operation registered through add_dipacher_operation, which in this class
        /// are the rise-limit notifications. It then stops the timer and puts the retry schedule
        /// back to every tick. Before fields has been set it returns at once and leaves the timer
        /// alone.
        /// </summary>
        public void StopData()
        {
            lock (_asyn)
            {
                if(table == null)
                    return;
                foreach (var o in _ui_dispather_operations)
                {
                    o.Abort();
                }
                _ui_dispather_operations.Clear();
            }
            // The timer and counters are handled after the lock is released. A tick that is
            // already running may still finish its request.
            _timer.Stop();
            retry_cout = 0;
            time_try_count = 1;
        }
    }
}
