/*
 * Keeps a per-security cache of field values for a quote table and fills it from several back
 * ends. RequestDataAsync sorts the requested columns into special-field handlers, realtime quote
 * fields, Telsatix fields and Iwencai fields, and each branch merges its reply into the shared
 * pool before raising a WeldalioTableEventArgs through the single registered callback. Stale
 * replies are dropped by request id: special handlers compare against the internal RequestId
 * counter, the other branches compare the caller's id with CurRequestId, and a negative caller id
 * skips the check. CombineData records changed values in a push cache, and a 300 ms timer drains
 * that cache into one UpdatePushData event. A 2000 ms timer, started after each Iwencai reply,
 * re-requests missing Iwencai columns and later refreshes all of them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Timer = System.Timers.Timer;

using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
using Weldalio.Api.Quotes.Protocols.Telsatix;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using Weldalio.Table;
using Weldalio.Sdk.Datas.Telsatix;
using SortArgs = Weldalio.Core.SortArgs;

namespace Weldalio.Widgets
{
    public class RequestService : IRequestService
    {
        /// <summary>
        /// Groups what CombineTelsatixData produces: the values from one reply per security, the
        /// fields that actually appeared, and the reply metadata passed through. These become
        /// Args1, Args2 and Args3 of the UpdateRequestData event.
        /// </summary>
        private class TelsatixDataResult
        {
            public Dictionary<Security, Dictionary<Field, object>> Dictionary;
            public List<Field> ListFields;
            public IDictionary<string, ITelsatixMetaData> MetaDataInfos;
        }
        #region Varible
        /// <summary>
        /// The shared cache, keyed by security and then by field. CombineData, CombineTelsatixData
        /// and CombineWebData merge into it, and CombineData does so while holding _dataPoolLock.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _DataPool = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// An internal pass counter, raised once by each RequestDataAsync call that gets past its
        /// early returns. Special-field handlers capture it and compare it again once their reply
        /// arrives.
        /// </summary>
        private int RequestId = 0;
        /// <summary>
        /// Counts ticks of _updateTimer. RequestDataAsync and SetReTryFields reset it to 0, which
        /// restarts the retry schedule in TimerIwencaiDoTryEventHandler.
        /// </summary>
        private int RetryCount;
        /// <summary>
        /// Maps a field test to the handler that fetches that field separately. Each key is its own
        /// lambda, so entries never overwrite each other; if two tests matched one field,
        /// FirstOrDefault in RequestDataAsync would pick whichever pair enumerates first.
        /// </summary>
        private Dictionary<Predicate<Field>, Func<StructRequest, Task>> DicSpecialFieldToRequestFunc = new Dictionary<Predicate<Field>, Func<StructRequest, Task>>();
        /// <summary>
        /// Created lazily by GetWebSortedData, GetWebData or IsDoubleFieldCellData. Until one of
        /// those runs, FindFieldByPrimaryKey sees null and returns an empty list.
        /// </summary>
        private Weldalio.Sdk.Biz.Request.RequestPlatWebTableData _requestPlatWebTableData;
        /// <summary>
        /// Securities whose values changed since the last flush. The value is the whole reply row
        /// for that security, not only the changed fields, so it can carry unchanged values as
        /// well.
        /// </summary>
        private ConcurrentDictionary<Security, Dictionary<Field, object>> _dicPushCache = new ConcurrentDictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// Set of fields that changed since the last flush. Only the keys are used; the int is
        /// always 1.
        /// </summary>
        private ConcurrentDictionary<Field, int> _dicPushFields = new ConcurrentDictionary<Field, int>();
        /// <summary>
        /// Serialises push merges in CombinePushDataAsync against the flush in
        /// OnPushTimerElapsedAsync, so a flush never runs in the middle of a push merge.
        /// </summary>
        private SemaphoreSlim _semaphorePush = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Held for the whole of a CombineData merge and for the copy-and-clear of both push
        /// caches, so no change can be recorded between the copy and the clear.
        /// </summary>
        private readonly object _dataPoolLock = new object();
        /// <summary>
        /// The metadata status string that makes IsDataValid reject a Telsatix data id.
        /// </summary>
        private readonly string _telsatixInvalidFlag = "invalid";
        /// <summary>
        /// A single callback, not a multicast subscription list. SetEventHandler replaces it, and
        /// every raise uses ?. so events are dropped while it is null.
        /// </summary>
        public Action<WeldalioTableEventArgs> WeldalioTableEventChanged;

        /// <summary>
        /// Milliseconds that Telsatix and web requests may take before the columns are cleared. The
        /// request is still awaited after this and applied when it finally arrives.
        /// </summary>
        private int _requestTimeOutClean = 2000;

        /// <summary>
        /// Upper and lower limit fields that RequestDataAsync asks for on the listed stock markets
        /// before it starts its main requests.
        /// </summary>
        private static List<QuoteField> ListFields = new List<QuoteField> { QuoteFields.upperlim, QuoteFields.lowerlim };
        #endregion
        #region Public methods
        /// <summary>
        /// Returns the live pool, not a copy, so callers see and can change the same dictionaries
        /// that the merges write.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> GetDataPool()
        {
            return _DataPool;
        }

        /// <summary>
        /// Set by the caller to the id of its newest request. RequestQuoteRealtime,
        /// RequestTelsatixRealtime and RequestIwencaiRealtime drop a reply whose non-negative
        /// requestId differs from it.
        /// </summary>
        public int CurRequestId { set; get; }
        /// <summary>
        /// The securities that DoSubSubscribe subscribes to and that DoSubScribeReply uses to
        /// filter incoming pushes.
        /// </summary>
        public List<Security> Securities { set; get; } = new List<Security>();

        /// <summary>
        /// Fields the table shows but does not subscribe to pushes for.
        /// </summary>
        public List<Field> ListUnSupprotPushField { set; get; } = new List<Field>();

        /// <summary>
        /// The tables' quote server requests, as the table services hold them.
        /// </summary>
        public IRequestInterface RequestInterface => TableServiceProvider.Instance.RequestService;
        /// <summary>
        /// Jobs returned by SubscribeRealtimeV2. The shown code changes this list only inside
        /// Dispatcher.Invoke, in DoSubSubscribe and PushStop.
        /// </summary>
        List<DataPushJob> PushJobs = new List<DataPushJob>();
        /// <summary>
        /// Fields of the current subscription, used to decode each push in DoSubScribeReply.
        /// </summary>
        List<QuoteField> SubScribeFields = new List<QuoteField>();

        #endregion

        #region Main Methods
        /// <summary>
        /// Sets the Iwencai retry interval without starting that timer, because
        /// RequestIwencaiRealtime starts it. The push timer, by contrast, starts running as soon as
        /// the service is built.
        /// </summary>
        public RequestService()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so
            // TimerIwencaiDoTryEventHandler runs off the UI thread.
            _updateTimer.Interval = 2000;
            _updateTimer.Elapsed += new ElapsedEventHandler(TimerIwencaiDoTryEventHandler);
            FieldRegistToFunc();

            CreatePushTimer();
        }

        /// <summary>
        /// Replaces whatever timer _pushTimer held with a new 300 ms timer and starts it. It is
        /// also called after an ObjectDisposedException in the flush, to get a working timer again.
        /// </summary>
        private void CreatePushTimer()
        {
            _pushTimer = new Timer();
            _pushTimer.Interval = 300;
            _pushTimer.Elapsed += PushTimerElapsed;
            _pushTimer.Start();
        }

        /// <summary>
        /// Registers three handlers. The last one covers four limit-up fields, but each matching
        /// field is dispatched on its own, so requesting two of them sends two single-field stats
        /// requests.
        /// </summary>
        private void FieldRegistToFunc()
        {
            DicSpecialFieldToRequestFunc[fie => fie.FieldID == QuoteFields.industry.FieldID] = RequestIndustryQuoteRealtime;
            DicSpecialFieldToRequestFunc[fie => fie.FieldID == QuoteFields.ZGIndustry.FieldID] = RequestSpecialIndustryQuoteRealtime;
            DicSpecialFieldToRequestFunc[fie => fie.FieldID == QuoteFields.RiseLimitState.FieldID || fie.FieldID == QuoteFields.RiseLimitType.FieldID
            || fie.FieldID == QuoteFields.SCZTTIME.FieldID || fie.FieldID == QuoteFields.ZZZTTIME.FieldID] = RequestRealtimeStatsCalcV3;
        }

        /// <summary>
        /// The main fetch. It clears Iwencai retry state, filters out local and Telsatix columns,
        /// and fetches limit prices for A-share-type securities. It then raises RequestId, runs the
        /// special handlers one by one, and awaits the quote request. Finally it starts the
        /// Telsatix and Iwencai requests without waiting for them to finish.
        /// </summary>
        public async Task RequestDataAsync(List<Security> securities, HashSet<Field> requestFields, Block block, int requestId)
        {
            // Stopping the retry timer here ends the previous Iwencai retry cycle. Only a new
            // Iwencai reply restarts it, so a pass with no Iwencai columns leaves retries off.
            _updateTimer.Stop();
            RetryCount = 0;
            // TimeTryCount 1 puts the next retry cycle in fast mode, which retries only the
            // missing fields on every tick.
            TimeTryCount = 1;

            // Local columns are never fetched here, and Telsatix columns are fetched only through
            // GetWebDataNoSort or GetWebDataBySort. When only those kinds are requested, the
            // method returns without touching the view.
            List<Field> filterFields = requestFields.Where(item => !item.IsBelongsToLocal() && !item.IsBelongsToTelsaTix()).ToList();

            if (filterFields.Count <= 0)
            {
                return;
            }

            // This clear is reached only when there are fetchable columns. With only local or
            // Telsatix columns and no securities, the method returns above and nothing is cleared.
            if (securities == null || securities.Count <= 0)
            {
                WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.CleanColumnData });

                return;
            }
            // Duplicate securities are removed only for the favourites block; other blocks keep
            // the list exactly as given.
            if (block == Blocks.my_favourite)
            {
                securities = securities.Distinct().ToList();
            }

            var temp = securities.ToList();

            // Selects only securities in the five listed markets for the upper and lower limit
            // request that follows.
            var list_securities_type_stocka = securities.Where(p => p.Market.IsOneOf(Markets.ShanghaiStockA,
                                                                                 Markets.ShenzhenStockA,
                                                                                 Markets.ShanghaiRisk,
                                                                                 Markets.StockOff,
                                                                                 Markets.QuitArrange)).ToList();


            // Awaited before RequestId is raised, so a newer call that starts during this wait
            // raises the counter first.
            var realztResponse = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(list_securities_type_stocka, ListFields, "");
            var realztPushData = new RealtimeReplyDataWithCache(realztResponse, ListFields);

            // 请求标识
            RequestId++;

            // Snapshot of the request counter taken after the increment. The Telsatix and Iwencai
            // branches below compare it with RequestId to decide whether this pass is still the
            // newest. Nothing is awaited between the increment and those checks except the
            // special-field handlers and the realtime request, so a newer call can only overtake
            // this one during those awaits.
            int CurrentRequestId = RequestId;
            // Each field in filterFields goes to at most one destination: a special handler,
            // realList, iWencaiList or telsatixFeilds. A field that matches no branch, for example
            // a bad QuoteField or one whose id is in UnSurportIds, is not requested at all.
            var realList = new List<Field>();
            var iWencaiList = new List<Field>();
            var telsatixFeilds = new List<TelsatixField>();
            foreach (var field in filterFields)
            {
                // Runs every registered test against the field. The handler is looked up a second
                // time below with the same tests.
                if (DicSpecialFieldToRequestFunc.Keys.Any(it => it(field)))
                {
                    StructRequest request = new StructRequest();
                    // The handler receives the internal RequestId, not the caller's requestId.
                    // Each handler compares this value against RequestId once its reply arrives,
                    // so a superseded reply is dropped.
                    request.requestID = RequestId;
                    // Handlers receive the full security list, not the market-filtered subset used
                    // for the limit request.
                    request.securities = securities;
                    request.fieldRequest = field;
                    // Each special-field handler is awaited in turn inside the loop. One slow
                    // industry or stats request therefore delays the quote, Telsatix and Iwencai
                    // requests that follow.
                    await DicSpecialFieldToRequestFunc.FirstOrDefault(it => it.Key(field)).Value(request);
                }
                else if (field is QuoteField && !field.IsBad() && list_head_scheme_manager.UnSurportIds.IndexOf(field.FieldID) < 0)
                {
                    realList.Add(field);
                }
                else if (field is IwencaiField)
                {
                    iWencaiList.Add(field);
                }
                else if (field is TelsatixField f)
                {
                    // Telsatix fields are added without duplicates. A duplicate DataId would make the
                    // ToDictionary call in RequestTelsatixRealtime throw.
                    telsatixFeilds.TryAddWithoutDuplicates(f);
                }
            }

            //*实时接口*//
            await RequestQuoteRealtime(securities, realList.Select(item => (item as QuoteField)).ToList(), requestId);
            //*实时接口*//

            //info收集job
            List<Task> tasks = new List<Task>();
            //是否需要请求役牛词条
            if (telsatixFeilds.Any())
            {
                //首种情况：第一次请求或者请求没有过期
                var isTelsatixNoExpired = requestId < 0 || CurrentRequestId == RequestId;
                //判断是否需要请求
                if (isTelsatixNoExpired)
                {
                    // Passes the caller's requestId, which RequestTelsatixRealtime checks against
                    // CurRequestId. This is a separate guard from the CurrentRequestId comparison
                    // just above.
                    tasks.Add(RequestTelsatixRealtime(securities, telsatixFeilds, requestId));
                }
            }

            //是否需要请求问财
            if (iWencaiList.Any())
            {
                //首种情况：第一次请求或者请求没有过期
                var isWenxinNoExpired = requestId < 0 || CurrentRequestId == RequestId;
                //判断是否需要请求
                if (isWenxinNoExpired)
                {
                    // The tasks are collected but never awaited here, so the Telsatix and Iwencai
                    // requests finish after this method returns. Their exceptions are not observed
                    // by the caller.
                    tasks.Add(RequestIwencaiRealtime(securities, iWencaiList, requestId));
                }
            }
        }



        public List<Security> WebSortedData { set; get; }
        /// <summary>
        /// Drops null or bad securities and keeps only Telsatix columns. It asks the web table
        /// service for a window of visibleRowCount rows starting at visibleBegin, sorted by
        /// sortArgs. The reply is merged into the pool, and the reply's securities are returned as
        /// a list.
        /// </summary>
        public async Task<List<Security>> GetWebDataBySort(IEnumerable<Security> securities, HashSet<Field> listFields, SortArgs sortArgs, int visibleRowCount, int visibleBegin)
        {
            securities = securities.Where(code => !Security.IsNullOrBad(code)).ToList();
            var webData = await GetWebSortedData(securities, listFields.Where(field => field.IsBelongsToTelsaTix()).ToList(), sortArgs.sort_by, sortArgs.order, visibleRowCount, visibleBegin);
            CombineWebData(webData);
            return webData.Keys.ToList();
        }

        /// <summary>
        /// Runs only when there are Telsatix columns, at least one security, and a sort field that
        /// is not a Telsatix field; sorting on a Telsatix field goes through GetWebDataBySort
        /// instead. The request races a 2000 ms delay, and the result is merged and announced
        /// whenever it arrives.
        /// </summary>
        public async Task GetWebDataNoSort(IEnumerable<Security> securities, HashSet<Field> listFields, Field sortField)
        {
            var telsaTixFields = listFields.Where(field => field.IsBelongsToTelsaTix()).ToList();

            if (telsaTixFields.Any() && securities.Any() && !sortField.IsBelongsToTelsaTix())
            {
                // The delay starts before the request so that both are timed from the same moment.
                var timeoutTask = Task.Delay(_requestTimeOutClean);
                var requestTask = GetWebData(securities, telsaTixFields);
                await Task.WhenAny(requestTask, timeoutTask);

                bool isTimeOut = false;

                // Checks the delay rather than which task finished first. If both have completed
                // by now, the pass still counts as timed out and the columns are cleared once,
                // even though data is ready.
                if (timeoutTask.IsCompleted)
                {
                    isTimeOut = true;
                    WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.CleanColumnData });
                    Logger.Info($"WeldalioTable GetWebDataNoSort TimeOut", true);
                }

                // Waits for the request even after a timeout, so a late reply still refills the
                // columns that CleanColumnData emptied.
                var webData = await requestTask;


                if (webData == null)
                {
                    // When the timeout has already cleared the columns, a null result does not
                    // clear them a second time.
                    if (!isTimeOut)
                    {
                        WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.CleanColumnData });
                    }
                    return;
                }

                CombineWebData(webData);
                // Args1 holds only the values from this reply and Args2 the Telsatix columns that
                // were asked for.
                WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.UpdateRequestData, Args1 = webData, Args2 = telsaTixFields });
            }
        }


        /// <summary>
        /// Fetches quote fields through the cached realtime API. It then merges the reply into the
        /// pool and raises OnDataReturn with the caller's requestId, unless the caller has moved on
        /// to a newer request.
        /// </summary>
        private async Task RequestQuoteRealtime(IEnumerable<Security> securities, List<QuoteField> quoteFields, int requestId)
        {
            // The request is sent even when quoteFields is empty. It is awaited outside the try
            // below.
            var cache = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, quoteFields);
            void PackageData()
            {
                var realTimeReply = cache.RealTimeResponse;
                realTimeReply.IsTimeOutResponse();
                var realtimeReply = new RealtimeReplyDataWithCache(cache, securities, quoteFields);

                // A negative requestId always applies. A non-negative one applies only while it
                // still equals CurRequestId.
                if (requestId >= 0 && requestId != CurRequestId)
                {
                    return;
                }

                CombineData(realtimeReply.Data, false);

                // Checked again after the merge: if CurRequestId changed while CombineData ran,
                // the merged values stay in the pool but OnDataReturn is not raised.
                if (requestId >= 0 && requestId != CurRequestId)
                {
                    return;
                }

                //数据已返回后，通知界面更新界面
                WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.OnDataReturn, Args1 = requestId });
            }
            // Only the packaging step is guarded here; a failure of the awaited request itself
            // reaches the caller.
            try
            {
                PackageData();
            }
            catch (Exception error)
            {
                Logger.Error("RequestQuoteRealtime Error " + error.ToString(), true);
            }
        }

        /// <summary>
        /// Merges reply rows into the pool. Push values rejected by IsPushNoUpdate are skipped, and
        /// a null reply value keeps the pool value. A differing non-null value is written and
        /// recorded in the push cache, and a field new to the row is added without being recorded.
        /// For example, pool {A: {price 10}} and reply {A: {price 11, vol 5}} give pool {A: {price
        /// 11, vol 5}}, _dicPushCache[A] as the reply row and _dicPushFields {price}.
        /// </summary>
        private void CombineData(Dictionary<Security, Dictionary<Field, object>> replyData, bool isPush, IEnumerable<Field> iWencaiList = null)
        {
            if (replyData == null || replyData.Count == 0)
                return;

            void PackageData()
            {
                var dataPool = GetDataPool();

                var index = 0;
                // Chooses one marker security for Iwencai caption updates: the first Shanghai or
                // Shenzhen A-share in the reply, or the reply's first entry when none is present.
                // Captions are therefore rewritten from one row only, not once per security.
                var firstItem = replyData.Keys.FirstOrDefault(se => se.Market.IsOneOfShanghaiShenzhenStockA());
                foreach (var item in replyData)
                {
                    var security = item.Key;
                    var needUpDate = false;
                    if ((Security.IsNullOrBad(firstItem) && index == 0) ||
                        (!Security.IsNullOrBad(firstItem) && firstItem.Equals(security)))
                    {
                        needUpDate = true;
                    }
                    if (dataPool.ContainsKey(security))
                    {
                        var poolData = dataPool[security];
                        var temp = new Dictionary<Security, Dictionary<Field, object>>();
                        foreach (var fieldAndData in item.Value)
                        {
                            var field = fieldAndData.Key;
                            if (isPush)
                            {
                                // Values that the IsPushNoUpdate checks reject are skipped
                                // entirely: they neither overwrite the pool nor mark a change.
                                if (fieldAndData.Value is double && ((double)fieldAndData.Value).IsPushNoUpdate(field))
                                    continue;

                                if (fieldAndData.Value is string && ((string)fieldAndData.Value).IsPushNoUpdate())
                                    continue;
                            }
                            else
                            {
                                // Caption and type updates happen only for non-push merges that
                                // pass the column list, which means RequestIwencaiRealtime. The
                                // retry timer merges without a list, so its replies never change
                                // captions.
                                if (field is IwencaiField && needUpDate && iWencaiList != null)
                                {
                                    UpdateWencaiFieldDate(field, iWencaiList);
                                }
                            }

                            object v;
                            if (poolData.TryGetValue(fieldAndData.Key, out v))
                            {
                                var valueItem = fieldAndData.Value;

                                // A null value for a field already in the pool leaves the old
                                // value in place and records no change.
                                if (valueItem != null)
                                {
                                    if (!valueItem.Equals(v))
                                    {
                                        // The whole reply row is stored, so the flush sends every
                                        // field in that row, not only the one that changed.
                                        temp[security] = item.Value;
                                       _dicPushCache[security] = item.Value;
                                       _dicPushFields[field] = 1;
                                    }

                                    poolData[fieldAndData.Key] = valueItem;
                                }
                            }
                            else
                            {
                                // A field new to an existing row is written as is, including null,
                                // and is not reported as a push change.
                                poolData[fieldAndData.Key] = fieldAndData.Value;
                            }
                        }
                    }
                    else
                    {
                        foreach (var fieldAndData in item.Value)
                        {
                            var field = fieldAndData.Key;
                            if (field is IwencaiField && needUpDate && iWencaiList != null)
                            {
                                UpdateWencaiFieldDate(field, iWencaiList);
                            }
                        }

                        // A security new to the pool takes the reply's own dictionary as its row,
                        // and this first arrival is not reported as a push change.
                        dataPool[item.Key] = item.Value;
                    }
                    index++;
                }
            }
            try
            {
                // The whole merge runs under the lock. An exception is logged below, and rows
                // merged before it stay changed.
                lock (_dataPoolLock)
                {
                    PackageData();
                }
            }
            catch (Exception error)
            {
                Logger.Error("CombineData Error " + error.ToString(), true);
            }
        }

        /// <summary>
        /// Rewrites the column caption from "name[old]" to "name[timestamp]" when the reply carries
        /// a newer timestamp. For example, "PE[0901]" becomes "PE[0902]". show_name is
        /// escaped so that the name matches literally inside the pattern.
        /// </summary>
        private void UpdateWencaiFieldDate(Field field, IEnumerable<Field> iWencaiList)
        {
            // Finds the list entry equal to the reply field and copies the reply's timestamp and
            // type onto that entry.
            foreach (var tmpField in iWencaiList)
            {
                if (!(tmpField is IwencaiField))
                    continue;

                var wcField = (IwencaiField)tmpField;
                if (tmpField.Equals(field))
                {
                    var timestamp = (field as IwencaiField).timestamp;
                    if (!string.IsNullOrEmpty(timestamp))
                    {
                        var visiableName = wcField.show_name;
                        var pattern = Regex.Escape(visiableName) + "\\[(.+)\\]";
                        try
                        {
                            var match = Regex.Match(wcField.DisplayName, pattern);
                            // The caption changes only when it already has the "name[...]" form
                            // with a different value inside. A caption without brackets, such as
                            // "PE", stays unchanged, and its timestamp is not copied either.
                            if (match.Success && match.Groups[1].Value != timestamp)
                            {
                                wcField.DisplayName = visiableName + "[" + timestamp + "]";
                                wcField.timestamp = timestamp;
                            }
                        }
                        catch (Exception error)
                        {
                        }

                    }
                    //兼容前一个新版本中，type为空的场景
                    if (string.IsNullOrEmpty(wcField.type) && !string.IsNullOrEmpty((field as IwencaiField).type))
                    {
                        // The reply's type is copied only when the list entry has none of its own.
                        wcField.type = (field as IwencaiField).type;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the Telsatix reply, which is keyed by DataId string, onto the requested TelsatixField
        /// columns and writes them into the pool. DataIds that are not in fieldsMap are dropped.
        /// Returns only the values from this reply, plus the list of fields that actually appeared.
        /// </summary>
        private TelsatixDataResult CombineTelsatixData(Dictionary<Security, Dictionary<string, object>> replyData, IDictionary<string, TelsatixField> fieldsMap, IDictionary<string, ITelsatixMetaData> metaDataInfos)
        {
            var fields = new HashSet<Field>();

            Dictionary<Security, Dictionary<Field, object>> ret = new Dictionary<Security, Dictionary<Field, object>>();

            var dataPool = GetDataPool();

            foreach (var item in replyData)
            {
                var security = item.Key;

                var temp = new Dictionary<Field, object>();

                Dictionary<Field, object> poolData;
                // For a security already in the pool, each mapped value overwrites the pool,
                // whether or not the field was present, and is also copied into temp.
                if (dataPool.TryGetValue(security, out poolData))
                {
                    foreach (var it in item.Value)
                    {
                        TelsatixField newWencaiField;
                        if (fieldsMap.TryGetValue(it.Key, out newWencaiField))
                        {
                            var field = newWencaiField;
                            fields.Add(field);
                            object v;
                            if (poolData.TryGetValue(field, out v))
                            {
                                poolData[field] = it.Value;
                                temp[field] = it.Value;
                            }
                            else
                            {
                                poolData[field] = it.Value;
                                temp[field] = it.Value;
                            }
                        }
                    }
                    dataPool[security] = poolData;
                }
                else
                {
                    foreach (var it in item.Value)
                    {
                        TelsatixField newWencaiField;
                        if (fieldsMap.TryGetValue(it.Key, out newWencaiField))
                        {
                            var field = newWencaiField;
                            fields.Add(field);
                            temp[field] = it.Value;
                        }

                    }
                    // For a new security, temp becomes both the pool row and the returned row, so
                    // later merges into the pool also show up in the returned dictionary.
                    dataPool[security] = temp;
                }

                // For an existing security, temp is a separate dictionary holding only this
                // reply's mapped values.
                ret[security] = temp;
            }

            return new TelsatixDataResult()
            {
                Dictionary = ret,
                ListFields = fields.ToList(),
                MetaDataInfos = metaDataInfos
            };
        }



        /// <summary>
        /// Merges web results into the pool. Unlike CombineData, a null value does overwrite, and
        /// nothing is recorded for the push flush. A new security takes the reply's dictionary as
        /// its row.
        /// </summary>
        private void CombineWebData(Dictionary<Security, Dictionary<Field, object>> replyData)
        {
            var dataPool = GetDataPool();
            foreach (var item in replyData)
            {
                var security = item.Key;
                if (dataPool.ContainsKey(security))
                {
                    var poolData = dataPool[security];
                    foreach (var it in item.Value)
                    {
                        var field = it.Key;
                        object v;
                        if (poolData.TryGetValue(field, out v))
                        {
                            var valueItem = it.Value;
                            poolData[field] = valueItem;
                        }
                        else
                        {
                            poolData[field] = it.Value;
                        }
                    }
                }
                else
                {
                    dataPool[item.Key] = item.Value;
                }
            }
        }



        /// <summary>
        /// Public entry that applies the same merge as CombineWebData to a realtime reply's data.
        /// </summary>
        public void AddDataToDataPool(RealtimeReplyData replyData)
        {
            CombineWebData(replyData.data);
        }

        /// <summary>
        /// CombineData catches its own exceptions, so the semaphore is always released after the
        /// merge.
        /// </summary>
        private async Task CombinePushDataAsync(Dictionary<Security, Dictionary<Field, object>> pushData)
        {
            await _semaphorePush.WaitAsync();
            CombineData(pushData, true);
            _semaphorePush.Release();
        }

        /// <summary>
        /// Starts the asynchronous flush without awaiting it. The flush catches its own exceptions.
        /// </summary>
        private void PushTimerElapsed(object sender, ElapsedEventArgs e)
        {
            OnPushTimerElapsedAsync();
        }
        /// <summary>
        /// Stops the timer so ticks cannot overlap during the await. It takes the push semaphore,
        /// then copies and clears both caches under the pool lock, raises UpdatePushData with the
        /// copies, and restarts the timer. If an exception other than ObjectDisposedException
        /// escapes before the restart, the timer stays stopped.
        /// </summary>
        private async Task OnPushTimerElapsedAsync()
        {
            try
            {
                _pushTimer?.Stop();
                if (_dicPushCache.Count > 0)
                {
                    await _semaphorePush.WaitAsync();
                    try
                    {
                        // 复制处理到处理列表
                        Dictionary<Security, Dictionary<Field, object>> tempDicPushCache;
                        List<Field> tempDicPushFields;
                        lock (_dataPoolLock)
                        {
                            // The copy is shallow: each row is the reply dictionary that
                            // CombineData stored for that security.
                            tempDicPushCache = new Dictionary<Security, Dictionary<Field, object>>(_dicPushCache);
                            _dicPushCache.Clear();
                            tempDicPushFields = _dicPushFields.Keys.ToList();
                            _dicPushFields.Clear();
                        }

                        WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.UpdatePushData, Args1 = tempDicPushCache, Args2 = tempDicPushFields });
                    }
                    finally
                    {
                        _semaphorePush.Release();
                    }
                }
                _pushTimer?.Start();
            }
            catch (Exception error)
            {
                // The new timer from CreatePushTimer is already started, so flushing resumes on
                // the next interval.
                if (error is ObjectDisposedException)
                {
                    // 如果已经被释放则重新创建
                    CreatePushTimer();
                }
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "RequestService", Business = "OnPushTimerElapsedAsync" }, error);
            }
        }
        /// <summary>
        /// Replaces any callback set before; it does not add a second one.
        /// </summary>
        public void SetEventHandler(Action<WeldalioTableEventArgs> eventChanged)
        {
            WeldalioTableEventChanged = eventChanged;
        }


        /// <summary>
        /// Builds a cookie container for the business URL and requests the given DataIds for the
        /// securities, racing a 2000 ms delay. Ids are then mapped back to TelsatixField columns,
        /// ids that IsDataValid rejects are dropped, and the rest is merged and announced with the
        /// reply metadata. Replies for an outdated requestId are ignored.
        /// </summary>
        private async Task RequestTelsatixRealtime(IEnumerable<Security> securities, IEnumerable<TelsatixField> iwencaiList, int requestId)
        {
            var domain = DataCenterService.Current.GetBusinessUrl(ApiBusinessType.Business);
            // Fetching cookies happens before the delay is created, so its time does not count
            // toward the 2000 ms limit.
            var cookies = await UGCHelpers.GetCookies();
            var cookieContainer = UGCHelpers.MakeCookieContainer(cookies, domain);

            //制作超时任务
            var timeoutTask = Task.Delay(_requestTimeOutClean);
            var requestTask = NewProtocol.DataCenter.RequestTelsatixDataWithCookie(new TelsatixRequestModel
            {
                Include = new CodesTelsatixRequestRangeInfo
                {
                    Codes = securities
                },
                DataIds = iwencaiList.Select(f => f.DataId)
            }, cookieContainer);

            //获取task结果
            await Task.WhenAny(requestTask, timeoutTask);

            bool isTimeOut = false;

            if (timeoutTask.IsCompleted)
            {
                // When the delay finishes and the request is already outdated, the method returns
                // without awaiting the request, and its result is never read.
                if (requestId >= 0 && requestId != CurRequestId)
                {
                    return;
                }
                isTimeOut = true;
                WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.CleanColumnData });
            }

            //获取结果
            var reply = await requestTask;
            // Checked again after the reply arrives, because CurRequestId may have moved on while
            // waiting.
            if (requestId >= 0 && requestId != CurRequestId)
            {
                return;
            }
            //处理结果为失败或者空结果
            if (reply.Data == null)
            {
                if (!isTimeOut)
                {
                    WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.CleanColumnData });
                }
                return;
            }
            //处理正常结果
            var wdic = iwencaiList.ToDictionary(i => i.DataId, f => f);
            try
            {
                // Only DataIds whose metadata is a TelsatixMetaData with a status other than
                // "invalid" are kept. Ids with no metadata are dropped as well.
                var dic = reply.Data.ToDictionary(k => k.Key, k => k.Value.Where(it => IsDataValid(it.Key, reply)).ToDictionary(j => j.Key, j => j.Value));
                // The pool is updated only for a current reply, and only with ids found in wdic.
                var ret = CombineTelsatixData(dic, wdic, reply.MetaDataInfos);
                WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.UpdateRequestData, Args1 = ret.Dictionary, Args2 = ret.ListFields, Args3 = ret.MetaDataInfos });
            }
            catch (Exception error)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityGridWidget", Business = "RequestTelsatixRealtime" }, error);
                Logger.Error("RequestTelsatixRealtime:" + error.StackTrace, true);
            }
        }

        /// <summary>
        /// Keeps an id only when its metadata exists, is a TelsatixMetaData, and has a status other
        /// than "invalid". For example, a missing id, metadata of another type, or a status of
        /// "invalid" each give false. It is called once for each security and id pair.
        /// </summary>
        private bool IsDataValid(string newWencaiId, ITelsatixReplyData reply)
        {
            if (reply.MetaDataInfos.TryGetValue(newWencaiId, out var metaInfo))
            {
                if (metaInfo is TelsatixMetaData data)
                {
                    return data.Status != _telsatixInvalidFlag;
                }
            }

            return false;
        }

        /// <summary>
        /// Requests Iwencai columns through RequestWencaiRealtimeV3 when IsWencaiTest is set, or
        /// through RequestWencaiRealtime otherwise; the older call gets index as a string. A
        /// current reply is merged with caption updates, the retry lists are stored, the retry
        /// timer starts, and UpdateRequestData is raised.
        /// </summary>
        private async Task RequestIwencaiRealtime(IEnumerable<Security> securities, IEnumerable<Field> iWencaiList, int requestId)
        {
            WencaiRealtimeReplyData realReply;
            if (NewProtocol.DataCenter.IsWencaiTest)
            {
                realReply = new WencaiRealtimeReplyData(await NewProtocol.DataCenter.RequestWencaiRealtimeV3(securities, iWencaiList.Select(item => ((item as IwencaiField).ui_text)),
                    iWencaiList.Select(item => ((item as IwencaiField).index)),
                    iWencaiList.Select(item => ((item as IwencaiField).timestamp))));
            }
            else
            {
                realReply = new WencaiRealtimeReplyData(await NewProtocol.DataCenter.RequestWencaiRealtime(securities, iWencaiList.Select(item => ((item as IwencaiField).ui_text)),
                    iWencaiList.Select(item => ((item as IwencaiField).index.ToString())),
                    iWencaiList.Select(item => ((item as IwencaiField).timestamp))));
            }

            // Both branches above await before this check, so an outdated reply never reaches the
            // pool or the retry state.
            if (requestId >= 0 && requestId != CurRequestId)
            {
                return;
            }

            void PackageData()
            {
                var dic = realReply.data.ToDictionary(k => k.Key, k => k.Value.ToDictionary(it => it.Key, it => (object)it.Value));
                CombineData(dic, false, iWencaiList);

                // Stores the unanswered fields and the full column list for the retry timer, and
                // resets RetryCount to 0.
                SetReTryFields(securities, realReply.notReplyedFields, iWencaiList);
                if (realReply.notReplyedFields.Count > 0)
                {
                    // Any unanswered field returns the retry schedule to fast mode. When
                    // everything was answered, TimeTryCount keeps its current value.
                    TimeTryCount = 1;
                }

                // Started even when every field was answered. In that case the first tick sends an
                // empty retry and then moves to the slow full refresh.
                _updateTimer.Start();

                //数据已返回后，通知界面更新界面
                WeldalioTableEventChanged?.Invoke(new WeldalioTableEventArgs() { MessageType = WeldalioTableEventMessageType.UpdateRequestData, Args1 = dic, Args2 = iWencaiList.ToList() });
            }
            try
            {
                PackageData();
            }
            catch (Exception error)
            {
                Logger.Error("RequestIwencaiRealtime Error " + error.ToString(), true);
            }
        }

        /// <summary>
        /// Replaces both retry lists and the retry security list under AsynLockObject, keeping only
        /// IwencaiField entries, and resets RetryCount.
        /// </summary>
        protected void SetReTryFields(IEnumerable<Security> req_list, IEnumerable<Field> fields, IEnumerable<Field> full_fields)
        {
            lock (AsynLockObject)
            {
                iWencaiRetryFields.Clear();
                iWencaiRetryFullFields.Clear();
                foreach (var tmpField in fields)
                {
                    if (tmpField is IwencaiField)
                        iWencaiRetryFields.Add(tmpField as IwencaiField);
                }
                foreach (var tmpField in full_fields)
                {
                    if (tmpField is IwencaiField)
                        iWencaiRetryFullFields.Add(tmpField as IwencaiField);
                }
                RequestSecurities = req_list.ToList();

                RetryCount = 0;
            }
        }

        /// <summary>
        /// Requests industry names for all securities and ignores the reply if RequestId has moved
        /// on. Otherwise it merges one row per requested security, with "--" as the industry for
        /// any security the reply missed. For example, for [A, B] with a reply for A only, B gets
        /// {industry: "--"}.
        /// </summary>
        private async Task RequestIndustryQuoteRealtime(StructRequest structRequest)
        {
            int currentRequestID = structRequest.requestID;
            //请求数据
            var belongIndustryResponse = await NewProtocol.DataCenter.RequestBelongIndustryNameV2(structRequest.securities, "");
            // A newer request raises RequestId, so this check drops a superseded reply.
            try
            {
                if (currentRequestID >= 0 && currentRequestID != RequestId)
                {
                    return;
                }

                //准备数据
                var realtimeReply = new RealtimeReplyData(belongIndustryResponse);
                belongIndustryResponse.Reset();
                var additionalData = new Dictionary<Security, Dictionary<Field, object>>();
                foreach (var security in structRequest.securities)
                {
                    if (realtimeReply.data.Keys.Contains(security))
                    {
                        additionalData[security] = realtimeReply.data[security];
                    }
                    else
                    {
                        additionalData[security] = new Dictionary<Field, object>()
                    {
                        {QuoteFields.industry,"--"}
                    };
                    }
                }
                //最后更新数据，确保数据全部准备完毕
                CombineData(additionalData, false);
            }
            catch (Exception error)
            {
            }
        }

        /// <summary>
        /// Runs the securities through NewUndirectedGraph.Instance.Query and requests industry
        /// names for the result. For each original security, it copies the industry of the security
        /// that BondsQuery returns into ZGIndustry, or "--" when that lookup finds nothing.
        /// </summary>
        private async Task RequestSpecialIndustryQuoteRealtime(StructRequest structRequest)
        {
            int currentRequestID = structRequest.requestID;
            try
            {
                // The industry request is sent for the queried list, but the result rows are keyed
                // by the original securities.
                var securities = NewUndirectedGraph.Instance.Query(structRequest.securities);
                var belongIndustryResponse = await NewProtocol.DataCenter.RequestBelongIndustryNameV2(securities, "");
                //准备数据
                if (currentRequestID >= 0 && currentRequestID != RequestId)
                {
                    return;
                }
                var realtimeReply = new RealtimeReplyData(belongIndustryResponse);
                belongIndustryResponse.Reset();
                var additionalData = new Dictionary<Security, Dictionary<Field, object>>();
                foreach (var security in structRequest.securities)
                {
                    var bondSecu = NewUndirectedGraph.Instance.BondsQuery(security);
                    var originData = new Dictionary<Field, object>()
                    {
                        {QuoteFields.ZGIndustry,"--"}
                    };
                    if (realtimeReply.data.Keys.Contains(bondSecu) && realtimeReply.data[bondSecu].TryGetValue(QuoteFields.industry, out var industryName))
                    {
                        originData[QuoteFields.ZGIndustry] = industryName;
                    }
                    additionalData[security] = originData;
                }
                //最后更新数据，确保数据全部准备完毕
                CombineData(additionalData, false);

            }
            catch (Exception error)
            {
                Logger.Error("RequestSpecialIndustryQuoteRealtime Error " + error.ToString(), true);
            }
        }

        /// <summary>
        /// Requests one stats field for all securities. When RequestId is unchanged, it adds "--"
        /// rows for securities the reply missed before merging, so every requested security gets a
        /// value.
        /// </summary>
        private async Task RequestRealtimeStatsCalcV3(StructRequest structRequest)
        {
            int currentRequestID = structRequest.requestID;
            //请求数据
            var statsCalcResponse = await NewProtocol.DataCenter.RequestStatscalcRealtimeV3(structRequest.securities, new Field[] { structRequest.fieldRequest });
            if (currentRequestID >= 0 && currentRequestID != RequestId)
            {
                return;
            }
            try
            {
                //准备数据
                var realtimeReply = new RealtimeReplyDataV3(statsCalcResponse);
                foreach (var security in structRequest.securities)
                {
                    if (!realtimeReply.data.ContainsKey(security))
                    {
                        var originData = new Dictionary<Field, object>();
                        realtimeReply.data[security] = originData;
                        originData[structRequest.fieldRequest] = "--";
                    }
                }
                //最后更新数据，确保数据全部准备完毕
                CombineData(realtimeReply.data, false);
            }
            catch (Exception error)
            {
                Logger.Error("RequestRealtimeStatsCalcV3 Error " + error.ToString(), true);
            }
        }
        #endregion

        #region Task

        #region 超时任务常量和全局变量
        /// <summary>
        /// Securities used by the retry timer, as last stored by SetReTryFields.
        /// </summary>
        List<Security> RequestSecurities = new List<Security>();
        /// <summary>
        /// Iwencai fields the last reply did not answer. Fast-mode retries request only these.
        /// </summary>
        List<IwencaiField> iWencaiRetryFields = new List<IwencaiField>();
        /// <summary>
        /// Every Iwencai column from the last request. Slow-mode refreshes request all of them.
        /// </summary>
        List<IwencaiField> iWencaiRetryFullFields = new List<IwencaiField>();
        /// <summary>
        /// Retry timer with a 2000 ms interval. RequestIwencaiRealtime starts it, and
        /// RequestDataAsync and PushStop stop it.
        /// </summary>
        private Timer _updateTimer = new Timer();
        /// <summary>
        /// Replaced by CreatePushTimer in the constructor before it is ever started.
        /// </summary>
        private Timer _pushTimer = new Timer();
        private readonly object AsynLockObject = new object();
        #endregion

        #region 超时任务问财处理
        /// <summary>
        /// Retry mode: 1 retries the missing fields on every tick; 5 refreshes the full list on
        /// every fifth tick.
        /// </summary>
        int TimeTryCount = 1;
        /// <summary>
        /// Fast mode retries the missing fields each tick until everything is answered or
        /// RetryCount reaches 5, then TimeTryCount becomes 5. For example, switching at RetryCount
        /// 2 skips ticks 3 and 4 and requests the full list at 5, 10, 15 and so on, every 10 s. As
        /// an async void handler, it catches its own exceptions.
        /// </summary>
        private async void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
        {
            try
            {
                RetryCount++;

                // 跳过RetryCount比较小
                if (RetryCount < TimeTryCount)
                    return;

                // In slow mode, only ticks where RetryCount is a multiple of TimeTryCount go on to
                // send a request.
                if (TimeTryCount > 1 && (RetryCount % TimeTryCount) != 0)
                {
                    return;
                }

                var fields = GetReTryFields().Select((item) => (item as IwencaiField));
                WencaiRealtimeReplyData realReply;
                if (NewProtocol.DataCenter.IsWencaiTest)
                {
                    realReply = new WencaiRealtimeReplyData(await NewProtocol.DataCenter.RequestWencaiRealtimeV3(RequestSecurities, fields.Select(item => (item.ui_text)),
                    fields.Select(item => (item.index)),
                    fields.Select(item => (item.timestamp))));
                }
                else
                {
                    realReply = new WencaiRealtimeReplyData(await NewProtocol.DataCenter.RequestWencaiRealtime(RequestSecurities, fields.Select(item => (item.ui_text)),
                    fields.Select(item => (item.index.ToString())),
                    fields.Select(item => (item.timestamp))));
                }

                //判断是否要加快加载速度
                if (RetryCount >= 5 || realReply.notReplyedFields.Count == 0)
                {
                    if (TimeTryCount != 5)
                    {
                        TimeTryCount = 5;
                    }
                }
                var dic = realReply.data.ToDictionary(k => k.Key, k => k.Value.ToDictionary(it => it.Key, it => (object)it.Value));
                CombineData(dic, false);
            }
            catch (Exception error)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "RequestService", Business = "TimerIwencaiDoTryEventHandler" }, error);
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so the caller can enumerate it while SetReTryFields
        /// replaces the lists. Which list is copied depends on the current TimeTryCount.
        /// </summary>
        protected List<Field> GetReTryFields()
        {
            lock (AsynLockObject)
            {
                var fields = new List<Field>();
                var TmpiWencaiRetryFields = TimeTryCount > 1 ? iWencaiRetryFullFields : iWencaiRetryFields;
                fields.AddRange(TmpiWencaiRetryFields);
                return fields;
            }
        }
        #endregion

        #endregion

        #region Web request

        /// <summary>
        /// Creates the web table helper on first use and returns its sorted result, or null when
        /// the helper returns null.
        /// </summary>
        internal async Task<Dictionary<Security, Dictionary<Field, object>>> GetWebSortedData(IEnumerable<Security> Codes, List<Field> fields, Field sortField, SortOrder sortOrder, int sortCount, int sortCountBegin)
        {
            if (_requestPlatWebTableData == null)
            {
                _requestPlatWebTableData = new RequestPlatWebTableData();
            }

            var result = await _requestPlatWebTableData?.GetFieldDataBySorted(Codes, fields, sortField, sortOrder, sortCount, sortCountBegin);
            if (result == null)
                return null;
            return result;
        }

        #region TelsaTix Service

        /// <summary>
        /// Creates the web table helper on first use and returns its unsorted field data, or null
        /// when the helper returns null.
        /// </summary>
        internal async Task<Dictionary<Security, Dictionary<Field, object>>> GetWebData(IEnumerable<Security> securities, List<Field> quote_fields)
        {
            if (_requestPlatWebTableData == null)
            {
                _requestPlatWebTableData = new RequestPlatWebTableData();
            }

            var result = await _requestPlatWebTableData?.GetFieldData(securities, quote_fields);

            if (result == null)
                return null;
            return result;
        }

        /// <summary>
        /// Creates the web table helper on first use so it can answer whether this id's cell holds
        /// two values.
        /// </summary>
        public bool IsDoubleFieldCellData(int Id)
        {
            if (_requestPlatWebTableData == null)
            {
                _requestPlatWebTableData = new RequestPlatWebTableData();
            }

            return _requestPlatWebTableData?.IsDoubleFieldCellData(Id) ?? false;
        }
        #endregion

        #endregion
        #region Push

        /// <summary>
        /// Returns an empty list while the web table helper has not been created; otherwise it
        /// returns whatever the helper writes to the out parameter.
        /// </summary>
        public List<QuoteField> FindFieldByPrimaryKey(Field field)
        {
            List<QuoteField> value = new List<QuoteField>();
            _requestPlatWebTableData?.FindFieldByPrimaryKey(field, out value);
            return value;
        }

        /// <summary>
        /// Replaces the push subscription. It returns early when there are no fields, no
        /// Securities, or only local and Telsatix fields. It then stops the old jobs, subscribes
        /// the quote fields not in ListUnSupprotPushField for every non-bad security, attaches
        /// handlers on the UI thread, and restarts the flush timer.
        /// </summary>
        public void DoSubSubscribe(HashSet<Field> requestFields)
        {
            var listFields = requestFields;
            if (listFields.Count <= 0)
            {
                return;
            }
            if (Securities.Count <= 0)
            {
                return;
            }
            var filterFields = requestFields.Where(item => !item.IsBelongsToLocal() && !item.IsBelongsToTelsaTix()).ToList();
            if (filterFields.Count <= 0)
            {
                return;
            }
            // listFields is the caller's own set, so AGGLZT is removed from the caller's set too.
            listFields.Remove(QuoteFields.AGGLZT);
            var quote_fields = new List<QuoteField>();
            // Loops over listFields rather than filterFields, and keeps only QuoteField entries
            // that are not on the unsupported-push list.
            foreach (var field in listFields)
            {
                if (field is QuoteField && !ListUnSupprotPushField.Contains(field))
                {
                    quote_fields.Add((field as QuoteField));
                }
            }
            // PushStop also stops the Iwencai retry timer, which stays off until the next Iwencai
            // reply.
            PushStop();

            var temp_push_jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(Securities.Where((item) => !Security.IsNullOrBad(item)), quote_fields);

            // Invoke blocks until the UI thread has attached the handlers and stored the jobs, so
            // PushJobs changes only on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var temp_job in temp_push_jobs)
                {
                    temp_job.Pushed += new PushedEventHandler<DataResponse>(DoSubScribeReply);
                }
                SubScribeFields = quote_fields;
                PushJobs.AddRange(temp_push_jobs);
            });
            _pushTimer.Start();
        }

        /// <summary>
        /// 停止订阅
        /// </summary>
        public void PushStop()
        {
            // Stops flushing and Iwencai retries. It then detaches the push handler from every
            // job, stops the jobs and clears the list on the UI thread.
            _pushTimer.Stop();
            _updateTimer.Stop();
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var job in PushJobs)
                {
                    job.Pushed -= DoSubScribeReply;
                }

                PushJobs.Stop();
                PushJobs.Clear();
            });
        }

        /// <summary>
        /// Ignores a push that contains none of the current Securities. It decodes the push with
        /// SubScribeFields, collects one row per security keyed by the full_code value, and hands
        /// the rows to CombinePushDataAsync. That merge is not awaited, so concurrent pushes queue
        /// on the semaphore.
        /// </summary>
        public async void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            try
            {
                Dictionary<Security, Dictionary<Field, object>> Data = new Dictionary<Security, Dictionary<Field, object>>();
                var Datas = (rsp_v2 as DataResponseV2).AsPushChanged();
                // A snapshot of Securities, taken so the filter below sees a fixed list.
                var secs = Securities.ToList();
                if (Datas.Keys.ToList().Where(se => secs.Contains(se)).Any())
                {
                    var push_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, SubScribeFields);

                    foreach (Dictionary<Field, object> security_data in push_data.data)
                    {
                        // A row without full_code, or with a value that is not a Security, throws
                        // and is reported through the catch below.
                        var replied_security = (Security)security_data[QuoteFields.full_code];
                        if (replied_security.Market.IsOneOf(Markets.ShanghaiStockA,
                                                                                     Markets.ShenzhenStockA,
                                                                                     Markets.ShanghaiRisk,
                                                                                     Markets.StockOff,
                                                                                     Markets.QuitArrange))
                        {
                            var ListFields = new List<QuoteField> { QuoteFields.upperlim, QuoteFields.lowerlim };
                            var realztResponse = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { replied_security }, ListFields, "");
                            var realztPushData = new RealtimeReplyDataWithCache(realztResponse, ListFields);
                        }
                        // When one push carries several rows for the same security, the last row
                        // wins.
                        Data[replied_security] = security_data;
                    }
                    CombinePushDataAsync(Data);
                }
            }
            catch (Exception error)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "RequestService", Business = "DoSubScribeReply" }, error);
            }

        }
        #endregion
    }
}
