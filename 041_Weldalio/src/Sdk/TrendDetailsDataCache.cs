/*
 * Caches tick-by-tick trade details and per-day extra fields for each security and trading date,
 * and keeps them current from server pushes. A caller registers interest with SubData and then
 * calls RequestData. The three requests started by DoAllRequests store their results only for keys
 * that already have a subscriber, so calling them in the other order returns an empty reply. After
 * loading, CalcAllDataItem writes derived change, amplitude, average, commission, turnover and
 * ratio fields into every item. For the current trade date, push jobs append new items through
 * HandlePushData and forward them to subscriber handlers on the UI dispatcher. All dictionaries
 * share the static _sync lock, and a network reconnect or system resume clears everything and
 * re-requests each subscribed key.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TradeHistoryReplyData = Weldalio.Context.Misc.TradeHistoryReplyData;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;

namespace Weldalio.Sdk
{
    public class TrendDetailsDataCache : ITrendDetailsDataCache, IWeldalioInterface
    {
        /// <summary>
        /// Offset in seconds added to every converted tick timestamp: 8 * 3600 = 28800 seconds, so
        /// each timestamp is shifted forward by eight hours.
        /// </summary>
        public const double OffSetTimeZone = 8 * 3600;
        /// <summary>
        /// Created lazily by the instance getter. The static GetFindKey(Security, string) overload
        /// also goes through the singleton to parse dates.
        /// </summary>
        private static TrendDetailsDataCache _instance;
        /// <summary>
        /// Converts a push or reply response into the Misc reply type by copying each item's
        /// date_time and values into a new item, then copying Code. The values dictionaries are
        /// passed by reference, not rebuilt, so later enrichment in HandlePushData changes the same
        /// dictionaries this method hands out.
        /// </summary>
        public static TradeHistoryReplyData FromDataResponseV2(DataResponseV2 rspData)
        {
            Weldalio.Core.TradeHistoryReplyData reply_data = new Weldalio.Core.TradeHistoryReplyData(rspData);
            var data = new TradeHistoryReplyData(
                reply_data.data.Select(
                    item =>
                    {
                        return new TradeHistroyDataItem
                        {
                            date_time = item.date_time,
                            values = item.values,
                        };
                    }
                ).ToList()
            )
            {
                Code = reply_data.Code,
            };
            return data;
        }
        /// <summary>
        /// Returns null, not an empty reply, when the input or its Data is null. FromTickReplyData
        /// instead returns an empty list for null data.
        /// </summary>
        public static TradeHistoryReplyData FromTickMarketReplyData(ITickMarketReplyData rspData)
        {
            if (rspData == null || rspData.Data == null)
            {
                return null;
            }
            return FromTickReplyData(rspData.Security, rspData.Data);
        }
        /// <summary>
        /// Builds a reply from raw tick rows. Null rows are skipped, and so are rows without a
        /// date_time or whose date_time is neither DateTimeOffset nor DateTime. A null data list
        /// still yields a reply carrying the security.
        /// </summary>
        public static TradeHistoryReplyData FromTickReplyData(Security security, IList<IDictionary<QuoteField, object>> data)
        {
            var historyItem = new List<TradeHistroyDataItem>();
            if (data == null)
            {
                return new TradeHistoryReplyData(historyItem)
                {
                    Code = security,
                };
            }
            foreach (var item in data)
            {
                if (item == null)
                {
                    continue;
                }
                if (!item.TryGetValue(QuoteFields.date_time, out object obj) || obj == null)
                {
                    continue;
                }
                // A DateTimeOffset is first normalised to UTC and then shifted by OffSetTimeZone.
                // For example, 01:30 at offset +00:00 becomes 09:30.
                if (obj is DateTimeOffset dateDTO)
                {
                    // Re-keys the row as Field and wraps each raw object in a FieldValue, so the
                    // item's values no longer depend on the source dictionary.
                    var keyValues = item.ToDictionary(p => (Field)p.Key, p => new FieldValue(p.Value));
                    historyItem.Add(new TradeHistroyDataItem
                    {
                        date_time = dateDTO.UtcDateTime.AddSeconds(OffSetTimeZone),
                        values = keyValues,
                    });
                }
                else if (obj is DateTime dateDT)
                {
                    var keyValues = item.ToDictionary(p => (Field)p.Key, p => new FieldValue(p.Value));
                    historyItem.Add(new TradeHistroyDataItem
                    {
                        date_time = dateDT.AddSeconds(OffSetTimeZone),
                        values = keyValues,
                    });
                }
            }
            return new TradeHistoryReplyData(historyItem)
            {
                Code = security,
            };
        }
        /// <summary>
        /// Double-checked creation under _sync. The outer null test avoids taking the lock once the
        /// instance exists, and the inner test stops two threads that both passed the outer test
        /// from each building an instance.
        /// </summary>
        public static TrendDetailsDataCache instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_sync)
                    { //不应使用lock(this)
                        if (_instance == null)
                        {
                            _instance = new TrendDetailsDataCache();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Performs the actual network requests for details and candle extras; this class only
        /// awaits them and stores the replies.
        /// </summary>
        private readonly TrendDetailsDataRequest Requestor = new TrendDetailsDataRequest();
        /// <summary>
        /// Tick items per (security, date) key. An entry is written only while a subscriber holds
        /// that key, and it is removed when the last subscriber for the key cancels.
        /// </summary>
        private Dictionary<TrendDetailsFindKey, TradeHistoryReplyData> DetailsDataCache { get; } = new Dictionary<TrendDetailsFindKey, TradeHistoryReplyData>();
        /// <summary>
        /// Per-key field values from the two candle requests: prev_close and open used by the
        /// calculations, outstanding_shares for turnover, and JLR, ZGB and the derived PRETYPE for
        /// the P/E ratio.
        /// </summary>
        private Dictionary<TrendDetailsFindKey, Dictionary<Field, FieldValue>> ExtraDataCache { get; } = new Dictionary<TrendDetailsFindKey, Dictionary<Field, FieldValue>>();
        /// <summary>
        /// In-flight DoAllRequests tasks per key. Concurrent RequestData calls for the same key
        /// await one shared task instead of issuing duplicate requests.
        /// </summary>
        private Dictionary<TrendDetailsFindKey, Task> RequestTasks { get; } = new Dictionary<TrendDetailsFindKey, Task>();
        #region 实时推送相关
        /// <summary>
        /// Subscriptions keyed by the Guid returned from SubData. Several Guids may share one find
        /// key, and a key counts as wanted as long as any of them remains.
        /// </summary>
        private Dictionary<Guid, TrendDetailsSubInfo> Subscribetors { get; } = new Dictionary<Guid, TrendDetailsSubInfo>();
        /// <summary>
        /// Active push jobs per security: one trade-history job and one realtime job. The jobs are
        /// keyed by security only, so they are started once whatever the date.
        /// </summary>
        private Dictionary<Security, List<DataPushJob>> SubDataPushJobs { get; } = new Dictionary<Security, List<DataPushJob>>();
        /// <summary>
        /// Latest realtime field values per security, used to fill gaps in pushed tick items.
        /// Values that signal no update are never stored here.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, FieldValue>> SubDataCache { get; } = new Dictionary<Security, Dictionary<Field, FieldValue>>();
        #endregion
        /// <summary>
        /// The handlers are attached to static events, so the singleton stays referenced by them
        /// for the life of the process.
        /// </summary>
        public TrendDetailsDataCache()
        {
            NewProtocol.DataCenter.Onlined += OnlineChangedEvent;
            SystemEvents.PowerModeChanged += PowerModeChangedEvent;
        }
        private void PowerModeChangedEvent(object sender, PowerModeChangedEventArgs e)
        {
            //PowerMode.Resume事件 系统唤醒后 清理数据缓存并重新请求逐笔数据
            if (e.Mode == PowerModes.Resume)
            {
                ResetSuperTradeCache();
            }
        }
        private void OnlineChangedEvent()
        {
            //网络恢复后 重新请求数据
            ResetSuperTradeCache();
        }
        /// <summary>
        /// Clearing happens first so that the re-requests below cannot find stale cached keys and
        /// skip fetching. Subscribers are kept, which is what lets their keys be collected and
        /// refetched.
        /// </summary>
        private void ResetSuperTradeCache()
        {
            //清理缓存
            ClearAllData();
            //重新请求数据
            List<TrendDetailsFindKey> resetKeys;
            lock (_sync)
            {
                // Distinct keys are collected under the lock, and RequestData is called outside
                // it. The returned tasks are not awaited, so the refetch completes in the
                // background.
                resetKeys = Subscribetors.Select(it => it.Value.FindKey).Distinct().ToList();
            }
            foreach (var key in resetKeys)
            {
                RequestData(key.Code, key.Date);
            }
        }
        private void ClearAllData()
        {
            lock (_sync)
            {
                // Stops push jobs and drops realtime snapshots before clearing the two caches.
                // In-flight request tasks and subscribers are left untouched.
                StopAllSubScribe();
                DetailsDataCache.Clear();
                ExtraDataCache.Clear();
            }
        }
        /// <summary>
        /// Returns the cached reply if present; otherwise it starts or joins the shared load for
        /// the key. The returned reply is the cached object itself, not a copy. If no subscriber
        /// holds the key, the load stores nothing and an empty reply is returned.
        /// </summary>
        public async Task<TradeHistoryReplyData> RequestData(Security code, DateTime date)
        {
            var key = GetFindKey(code, date);
            Task setTask = null;
            lock (_sync)
            {
                // The existing task is reused only when nothing is cached yet. If the key is
                // already cached, setTask stays null and the cached value is returned without
                // waiting.
                if (!DetailsDataCache.ContainsKey(key) && !RequestTasks.TryGetValue(key, out setTask))
                {
                    setTask = DoAllRequests(code, date);
                    RequestTasks[key] = setTask;
                }
            }
            if (setTask != null)
            {
                try
                {
                    await setTask;
                }
                finally
                {
                    // Every awaiter removes the entry, and repeated Remove calls are harmless.
                    // Removal also runs when the task faults, so a later call can retry; the
                    // exception still propagates to each awaiting caller.
                    RemoveRequestTask(key);
                }
            }
            lock (_sync)
            {
                return DetailsDataCache.TryGetValue(key, out TradeHistoryReplyData data) ? data : new TradeHistoryReplyData(new List<TradeHistroyDataItem>());
            }
        }
        private void RemoveRequestTask(TrendDetailsFindKey key)
        {
            lock (_sync)
            {
                RequestTasks.Remove(key);
            }
        }
        /// <summary>
        /// Parses a yyyyMMdd-style string into a midnight DateTime. A null or empty string is
        /// replaced by the market's current trade date for the security. A parse failure returns
        /// DateTime.MinValue after logging and an APM report, and does not throw.
        /// </summary>
        public DateTime GetDateTime(Security code, string date, string format = "yyyyMMdd")
        {
            if (string.IsNullOrEmpty(date))
            {
                date = time_zone_market_info_service.instance.GetTradeDate(code);
            }
            DateTime searchTime;
            try
            {
                searchTime = DateTime.ParseExact(date, format, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                searchTime = DateTime.MinValue;
                Logger.Error("GetDateTime Error " + ex.ToString(), true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "TrendDetailsDataCache",
                    Business = "GetDateTime",
                    Message = "转换日期异常"
                }, ex);
            }
            return searchTime;
        }
        /// <summary>
        /// Key equality decides cache sharing, so two calls with the same security and the same
        /// DateTime value reach the same entries.
        /// </summary>
        internal static TrendDetailsFindKey GetFindKey(Security code, DateTime date)
        {
            return new TrendDetailsFindKey(code, date);
        }
        /// <summary>
        /// Delegates parsing to GetDateTime on the singleton. An unparsable string therefore
        /// produces a key with DateTime.MinValue.
        /// </summary>
        internal static TrendDetailsFindKey GetFindKey(Security code, string date)
        {
            return new TrendDetailsFindKey(code, instance.GetDateTime(code, date));
        }
        /// <summary>
        /// Returns a new list with the same item objects as the cached one. Callers can add or
        /// remove items without touching the cache, but changing an item's values changes the
        /// cached item too.
        /// </summary>
        public TradeHistoryReplyData GetData(Security code, DateTime time)
        {
            var key = GetFindKey(code, time);
            lock (_sync)
            {
                if (DetailsDataCache.TryGetValue(key, out var data))
                {
                    return new TradeHistoryReplyData(data.data?.ToList())
                    {
                        Code = data.Code,
                    };
                }
            }
            return new TradeHistoryReplyData(new List<TradeHistroyDataItem>());
        }
        public Dictionary<Field, FieldValue> GetDataItem(Security code, DateTime time, List<QuoteField> fields)
        {
            var key = GetFindKey(code, time);
            lock (_sync)
            {
                // Matches only an item whose date_time equals time exactly; the first such item
                // wins. Any other time returns an empty dictionary.
                if (DetailsDataCache.TryGetValue(key, out var data) && data.data.FirstOrDefault(it => it.date_time == time)
                    is TradeHistroyDataItem item)
                {
                    return item.values.Where(it => fields.Contains(it.Key)).ToDictionary(
                        x => x.Key,
                        y => y.Value);
                }
            }
            return new Dictionary<Field, FieldValue>();
        }
        /// <summary>
        /// NaN signals that the key or field is missing, and the calculations check for NaN before
        /// using the value.
        /// </summary>
        public double GetExtraDataAsDouble(Security code, DateTime date, QuoteField id)
        {
            var key = GetFindKey(code, date);
            lock (_sync)
            {
                if (ExtraDataCache.TryGetValue(key, out var data) && data.TryGetValue(id, out var value))
                {
                    return value.ValueAsDouble();
                }
            }
            return double.NaN;
        }
        /// <summary>
        /// The three requests run concurrently. The calculation waits for all of them because
        /// CalcAllDataItem reads prev_close and open from ExtraDataCache, and those arrive through
        /// a different request than the tick items.
        /// </summary>
        private async Task DoAllRequests(Security code, DateTime date)
        {
            var tasks = new List<Task>();
            tasks.Add(DoRequestExtraData(code, date));
            tasks.Add(DoRequestFinanceData(code, date));
            tasks.Add(DoRequestDetailsDataTask(code, date));
            await Task.WhenAll(tasks);
            CalcAllDataItem(code, date);
        }
        private async Task DoRequestExtraData(Security code, DateTime date)
        {
            // The reply is passed to HandleCandlePrecloseReplyData, which files each row under the
            // date parsed from that row, not under the requested date.
            var replied_data = await Requestor.RequestExtraData(code, date, TrendDetailsRequestIds.CandleExtraFields);
            HandleCandlePrecloseReplyData(replied_data);
        }
        private async Task DoRequestFinanceData(Security code, DateTime date)
        {
            // The reply is passed to HandleCandleExtraDataReplyData, which files every row under
            // the requested code and date.
            var replied_data = await Requestor.RequestExtraData(code, date, TrendDetailsRequestIds.CandleFinanceFields);
            HandleCandleExtraDataReplyData(code, date, replied_data);
        }
        private async Task DoRequestDetailsDataTask(Security code, DateTime date)
        {
            var key = GetFindKey(code, date);
            // This check runs outside _sync. The lock is taken only around the store below.
            if (!DetailsDataCache.ContainsKey(key))
            {
                var data = await Requestor.RequestDetailsData(code, date);
                // Starts push jobs only after the initial details reply arrives, so pushes find a
                // cached list to extend. DoSubScribeDetail itself skips dates other than the
                // current trade date and securities that already have jobs.
                DoSubScribeDetail(code, date);
                lock (_sync)
                {
                    TradeHistroyDataItem firstItem = data.data?.FirstOrDefault();
                    if (firstItem != null)
                    {
                        // The comparison uses the date part of the first item against the key
                        // date, which GetDateTime produces at midnight. Only the first item is
                        // checked and removed.
                        if (firstItem.date_time.Date != date)
                        {
                            //数据不是对应的日期 舍弃掉
                            data.data.Remove(firstItem);
                        }
                    }
                    // Checked again after the await because the subscriber may have cancelled
                    // while the request was in flight; in that case the reply is discarded.
                    if (IsSubScribeData(key))
                    {
                        DetailsDataCache[key] = data;
                    }
                }
            }
        }
        private void HandleCandleExtraDataReplyData(Security code, DateTime date, CandleReplyDataV2 replied_data)
        {
            lock (_sync)
            {
                //总市值 流通市值 是否需要数据缓存 流通股本
                var findkey = GetFindKey(code, date);
                // An empty reply or an unsubscribed key leaves ExtraDataCache unchanged, so the
                // P/E and turnover fields later stay bad or unset.
                if (replied_data.data.Count <= 0 || !IsSubScribeData(findkey))
                {
                    return;
                }
                if (!ExtraDataCache.TryGetValue(findkey, out Dictionary<Field, FieldValue> dict))
                {
                    dict = new Dictionary<Field, FieldValue>();
                    ExtraDataCache[findkey] = dict;
                }
                foreach (var data in replied_data.data)
                {
                    foreach (var item in data)
                    {
                        // The row's date_time is not copied as a field; it is used below only to
                        // derive PRETYPE.
                        if (item.Key.Equals(QuoteFields.date_time))
                        {
                            continue;
                        }
                        if (item.Value.IsBad)
                        {
                            continue;
                        }
                        dict[item.Key] = item.Value;
                        // PRETYPE is derived from the last four digits of the row's date_time: 331
                        // gives 1, 630 gives 2, 930 gives 3, and 1231 gives 4. For example, a
                        // value ending in 0930 gives 930 % 10000 = 930, so PRETYPE is 3. Any other
                        // ending leaves PRETYPE unset, and CalcDataItem then marks the P/E ratio
                        // bad.
                        if (item.Key.Equals(QuoteFields.JLR) && data.TryGetValue(QuoteFields.date_time, out var date_time) && !date_time.IsBad)
                        {
                            int monthday = date_time.ValueAsInt32() % 10000;
                            var JLR_AllYear = monthday;
                            if (JLR_AllYear == 331)
                            {
                                dict[QuoteFields.PRETYPE] = new FieldValue(FieldDataType.Integer, 1);
                            }
                            else if (JLR_AllYear == 630)
                            {
                                dict[QuoteFields.PRETYPE] = new FieldValue(FieldDataType.Integer, 2);
                            }
                            else if (JLR_AllYear == 930)
                            {
                                dict[QuoteFields.PRETYPE] = new FieldValue(FieldDataType.Integer, 3);
                            }
                            else if (JLR_AllYear == 1231)
                            {
                                dict[QuoteFields.PRETYPE] = new FieldValue(FieldDataType.Integer, 4);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each row is keyed by its own date_time string parsed with the default yyyyMMdd format,
        /// so one reply can fill several dates. Rows for dates nobody subscribes to are dropped,
        /// and all values, bad ones included, are copied over earlier entries.
        /// </summary>
        private void HandleCandlePrecloseReplyData(CandleReplyDataV2 replied_data)
        {
            lock (_sync)
            {
                try
                {
                    var security = replied_data.RequestSecurity;
                    foreach (var item in replied_data.data)
                    {
                        // The indexer throws when a row has no date_time. The catch below then
                        // logs the error and abandons the remaining rows.
                        var date_time = item[QuoteFields.date_time].ValueAsString();
                        var findkey = GetFindKey(security, date_time);
                        if (IsSubScribeData(findkey))
                        {
                            if (!ExtraDataCache.TryGetValue(findkey, out Dictionary<Field, FieldValue> dict))
                            {
                                dict = new Dictionary<Field, FieldValue>();
                                ExtraDataCache[findkey] = dict;
                            }
                            //prev_close high 是否需要数据缓存
                            foreach (var valueItem in item)
                            {
                                dict[valueItem.Key] = valueItem.Value;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("HandleCandlePrecloseReplyData Error " + ex.ToString(), true);
                }
            }
        }
        #region 逐笔明细，实时数据推送
        /// <summary>
        /// Returns null for Guid.Empty or an unknown Guid, so callers must check before using the
        /// key.
        /// </summary>
        public TrendDetailsFindKey GetSubInfo(Guid guid)
        {
            lock (_sync)
            {
                if (guid != Guid.Empty && Subscribetors.TryGetValue(guid, out var item))
                {
                    return item.FindKey;
                }
            }
            return null;
        }
        /// <summary>
        /// 订阅逐笔明细数据
        /// </summary>
        /// <param name="code"></param>
        /// <param name="date"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public Guid SubData(Security code, DateTime date, OnTradeHistoryDataPushChanged handler = null)
        {
            if (date == DateTime.MinValue)
            {
                date = GetDateTime(code, string.Empty);
            }
            var guid = Guid.NewGuid();
            lock (_sync)
            {
                Subscribetors[guid] = new TrendDetailsSubInfo(guid, code, date, handler);
                return guid;
            }
        }
        /// <summary>
        /// 取消订阅逐笔明细数据
        /// </summary>
        /// <param name="guid"></param>
        public void CancelSubData(Guid guid)
        {
            lock (_sync)
            {
                if (guid != Guid.Empty && Subscribetors.ContainsKey(guid))
                {
                    var findkey = Subscribetors[guid].FindKey;
                    Subscribetors.Remove(guid);
                    // Cached details are dropped only when this was the last subscriber for the
                    // key. Push jobs are stopped only when that key is for the current trade date,
                    // because only those keys start jobs.
                    if (!Subscribetors.Any(it => it.Value.FindKey.Equals(findkey)) && DetailsDataCache.ContainsKey(findkey))
                    {
                        DetailsDataCache.Remove(findkey);
                        if (findkey.Date == GetDateTime(findkey.Code, string.Empty))
                        {
                            StopSubScribeDetail(findkey.Code);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Safe to call while _sync is already held, because C# lock is re-entrant on the same
        /// thread.
        /// </summary>
        private bool IsSubScribeData(TrendDetailsFindKey key)
        {
            lock (_sync)
            {
                if (Subscribetors.Any(it => it.Value.FindKey.Equals(key)))
                {
                    return true;
                }
            }
            return false;
        }
        private void DoSubScribeDetail(Security code, DateTime date)
        {
            lock (_sync)
            {
                if (SubDataPushJobs.ContainsKey(code))
                {
                    return;
                }
                // Compares the yyyyMMdd text of the date with the market's current trade date, so
                // historical dates never open push jobs.
                if (date.ToString("yyyyMMdd") != time_zone_market_info_service.instance.GetTradeDate(code))
                { //订阅实时推送时 仅订阅当前交易日的数据
                    return;
                }
                List<DataPushJob> jobs = new List<DataPushJob>();
                // The jobs list is registered before the subscriptions are created, so the
                // realtime handler finds this security in SubDataPushJobs.
                SubDataPushJobs[code] = jobs;
                var securites = new Security[]
                {
                    code,
                };
                // Level-2 accounts request the Level2 field set; every other account gets the
                // default set. The realtime job asks for the extra fields plus the same query
                // fields.
                var queryFields = !NewProtocol.CurrentToken.AuthPassport.IsLevel2() ? TrendDetailsRequestIds.DefaultFields : TrendDetailsRequestIds.Level2DefaultFields;
                var pushJob = NewProtocol.DataCenter.SubscribeTradeHistoryV2(code, queryFields);
                pushJob.Pushed += DoSubScribeHistoryData;
                jobs.Add(pushJob);
                var extraFields = TrendDetailsRequestIds.ExtraDefaultFields.ToList();
                extraFields.AddRange(queryFields);
                var realtimeJob = NewProtocol.DataCenter.SubscribeRealtimeV2(code, extraFields);
                realtimeJob.Pushed += DoSubScribeRealtimeData;
                jobs.Add(realtimeJob);
            }
        }
        private void StopSubScribeDetail(Security code)
        {
            lock (_sync)
            {
                if (SubDataPushJobs.TryGetValue(code, out List<DataPushJob> jobs) && jobs != null)
                {
                    // Stops every job for the security, then removes both the jobs and its
                    // realtime snapshot.
                    Weldalio.Table.PushJobsExtension.Stop(jobs);
                    jobs.Clear();
                    SubDataPushJobs.Remove(code);
                }
                SubDataCache.Remove(code);
            }
        }
        private void StopAllSubScribe()
        {
            lock (_sync)
            {
                foreach (var jobs in SubDataPushJobs.Values)
                {
                    Weldalio.Table.PushJobsExtension.Stop(jobs);
                    jobs.Clear();
                }
                SubDataPushJobs.Clear();
                SubDataCache.Clear();
            }
        }
        /// <summary>
        /// The push response is converted into the reply type; its Code identifies the security
        /// used to find the cached list.
        /// </summary>
        private void DoSubScribeHistoryData(DataPushJob pushJob, DataResponse data)
        {
            var replyData = FromDataResponseV2(data as DataResponseV2);
            HandlePushData(replyData.Code, replyData);
        }
        #region 明细逐笔
        /// <summary>
        /// Appends pushed ticks to the cached list for the date of the first pushed item. When
        /// nothing is cached for that key, or the cached list is empty, the push is ignored and no
        /// subscriber is notified.
        /// </summary>
        private void HandlePushData(Security code, TradeHistoryReplyData replyData)
        {
            if (replyData.data == null || !replyData.data.Any())
            {
                return;
            }
            var date = replyData.data.First().date_time.Date;
            var findkey = GetFindKey(code, date);
            lock (_sync)
            {
                if (!DetailsDataCache.TryGetValue(findkey, out var data))
                {
                    return;
                }
                var lastItem = data.data.LastOrDefault();
                if (lastItem == null)
                {
                    return;
                }
                // The running high and low start from the last cached item, so pushed items extend
                // the same session extremes that CalcAllDataItem computed.
                var calc = new TrendDetailsCalcItem(code, date);
                calc.PreClose = GetExtraDataAsDouble(code, date, QuoteFields.prev_close);
                calc.Open = GetExtraDataAsDouble(code, date, QuoteFields.open);
                if (lastItem.values.TryGetValue(QuoteFields.high, out FieldValue highValue))
                {
                    calc.Highest = highValue.ValueAsDouble();
                }
                if (lastItem.values.TryGetValue(QuoteFields.low, out FieldValue lowValue))
                {
                    calc.Lowest = lowValue.ValueAsDouble();
                }
                SubDataCache.TryGetValue(code, out Dictionary<Field, FieldValue> extraDataDict);
                foreach (var item in replyData.data)
                {
                    // Items older than the current last item are skipped; equal timestamps are
                    // accepted. Because lastItem advances after each accepted item, a batch is
                    // taken in timestamp order. Skipped items are not enriched, yet they still
                    // reach the handlers in replyData.
                    if (lastItem.date_time > item.date_time)
                    {
                        continue;
                    }
                    // Fills gaps in the pushed item from the realtime snapshot. A field is taken
                    // from the snapshot when it is missing, bad, or holds a value that signals no
                    // update; otherwise the pushed value is kept.
                    if (extraDataDict != null)
                    {
                        foreach (var valueItem in extraDataDict)
                        {
                            Field key = valueItem.Key;
                            if (!item.values.ContainsKey(key))
                            {
                                item.values[key] = valueItem.Value;
                            }
                            else
                            {
                                var value = item.values[key];
                                if (value.IsBad)
                                {
                                    item.values[key] = valueItem.Value;
                                }
                                else
                                {
                                    value.TryValueAsDouble(out double valueDouble);
                                    if (valueDouble.IsPushNoUpdate())
                                    {
                                        item.values[key] = valueItem.Value;
                                    }
                                }
                            }
                        }
                    }
                    // Calculation runs before the append so the cached item already carries its
                    // derived fields. The same item object is shared with replyData, so handlers
                    // see those fields as well.
                    CalcDataItem(item, calc);
                    data.data.Add(item);
                    lastItem = item;
                }
            }
            // Called outside the lock. Dispatcher.Invoke blocks until the UI thread runs the
            // handler, so a handler that calls back into this cache does not have to wait for
            // _sync held by this thread.
            DistributeSubscribe(code, date, replyData);
        }
        private void DistributeSubscribe(Security code, DateTime date, TradeHistoryReplyData replyData)
        {
            var findkey = GetFindKey(code, date);
            List<TrendDetailsSubInfo> subtos;
            lock (_sync)
            {
                subtos = Subscribetors.Where(
                    item => item.Value.FindKey.Equals(findkey)
                ).Select(sub => sub.Value).ToList();
            }
            foreach (var subInfo in subtos)
            {
                // Subscribers already match on find key; this also compares their code with the
                // pushed security.
                if (!subInfo.Code.Equals(code))
                {
                    continue;
                }
                var handler = subInfo.ChangedHandler;
                if (handler != null)
                {
                    Application.Current.Dispatcher.Invoke(handler, code, replyData);
                }
            }
        }
        /// <summary>
        /// Recomputes every cached item in list order with one shared calc object, so each item's
        /// high and low are the running extremes up to that item.
        /// </summary>
        private void CalcAllDataItem(Security code, DateTime date)
        {
            var findkey = GetFindKey(code, date);
            lock (_sync)
            {
                if (DetailsDataCache.TryGetValue(findkey, out var data))
                {
                    var calc = new TrendDetailsCalcItem(code, date);
                    calc.PreClose = GetExtraDataAsDouble(code, date, QuoteFields.prev_close);
                    calc.Open = GetExtraDataAsDouble(code, date, QuoteFields.open);
                    foreach (var item in data.data)
                    {
                        CalcDataItem(item, calc);
                    }
                }
            }
        }
        /// <summary>
        /// Writes derived fields into the item's values in place and updates the running Highest
        /// and Lowest in calcItem. Any exception is logged and swallowed, leaving the item partly
        /// updated.
        /// </summary>
        private void CalcDataItem(TradeHistroyDataItem dataItem, TrendDetailsCalcItem calcItem)
        {
            try
            {
                var preClose = calcItem.PreClose;
                var open = calcItem.Open;
                var values = dataItem.values;
                values.TryGetValue(QuoteFields.latest, out FieldValue latestValue);
                latestValue.TryValueAsDouble(out var latest);
                // prev_close and open are stamped on every item, even when they are NaN.
                dataItem.values[QuoteFields.prev_close] = new FieldValue(FieldDataType.Double, preClose);
                dataItem.values[QuoteFields.open] = new FieldValue(FieldDataType.Double, open);
                // Change example: latest 10.5 and preClose 10 give a rise_amount of 0.5 and a
                // rise_percentage of 0.5 / 10 * 100 = 5.
                if (!double.IsNaN(latest)
                    && !double.IsNaN(preClose)
                    && preClose > 0)
                {
                    values[QuoteFields.rise_amount] = new FieldValue(FieldDataType.Double, latest - preClose);
                    values[QuoteFields.rise_percentage] = new FieldValue(FieldDataType.Double, (latest - preClose) / preClose * 100);
                }
                if (values.TryGetValue(QuoteFields.buy_in, out FieldValue buyInValue))
                {
                    values[QuoteFields.bid_price_1] = buyInValue;
                }
                if (values.TryGetValue(QuoteFields.buy_out, out FieldValue buyOutValue))
                {
                    values[QuoteFields.ask_price_1] = buyOutValue;
                }
                // This branch runs only when both volume and amount are present and not bad.
                // Otherwise average_price falls back to the latest value, and high and low repeat
                // the running extremes unchanged.
                if (values.TryGetValue(QuoteFields.transaction_volume, out FieldValue transaction_volumeValue) && !transaction_volumeValue.IsBad
                     && values.TryGetValue(QuoteFields.transaction_amount, out FieldValue transaction_amountValue) && !transaction_amountValue.IsBad)
                {
                    transaction_volumeValue.TryValueAsDouble(out var volume);
                    transaction_amountValue.TryValueAsDouble(out var amount);
                    double averageValue = double.NaN;
                    var highest = calcItem.Highest;
                    var lowest = calcItem.Lowest;
                    // A tick moves the running high and low only when it carries a positive
                    // volume. The first such tick seeds both from latest, because they start out
                    // NaN.
                    if (!double.IsNaN(latest)
                        && !double.IsNaN(volume)
                        && volume > 0)
                    {
                        highest = double.IsNaN(highest) ? latest : Math.Max(latest, highest);
                        lowest = double.IsNaN(lowest) ? latest : Math.Min(latest, lowest);
                    }
                    // Average is amount divided by volume, for example 21000 / 2000 = 10.5. It
                    // stays NaN when either value is zero, negative or NaN.
                    if (!double.IsNaN(volume)
                        && volume > 0
                        && !double.IsNaN(amount)
                        && amount > 0)
                    {
                        averageValue = amount / volume;
                    }
                    // Amplitude example: highest 11, lowest 9.5 and preClose 10 give (11 - 9.5) /
                    // 10 * 100 = 15.
                    if (!double.IsNaN(highest)
                        && !double.IsNaN(lowest)
                        && !double.IsNaN(preClose)
                        && preClose > 0)
                    {
                        values[QuoteFields.amplitude] = new FieldValue(FieldDataType.Double, (highest - lowest) / preClose * 100);
                    }
                    calcItem.Highest = highest;
                    calcItem.Lowest = lowest;
                    values[QuoteFields.high] = new FieldValue(FieldDataType.Double, highest);
                    values[QuoteFields.low] = new FieldValue(FieldDataType.Double, lowest);
                    values[QuoteFields.average_price] = new FieldValue(FieldDataType.Double, averageValue);
                }
                else
                {
                    values[QuoteFields.average_price] = latestValue;
                    values[QuoteFields.high] = new FieldValue(FieldDataType.Double, calcItem.Highest);
                    values[QuoteFields.low] = new FieldValue(FieldDataType.Double, calcItem.Lowest);
                }
                if (values.TryGetValue(QuoteFields.all_buy_count, out FieldValue all_buy_count_FieldValue)
                    && !all_buy_count_FieldValue.IsBad
                    && values.TryGetValue(QuoteFields.all_sell_count, out FieldValue all_sell_count_FieldValue)
                    && !all_sell_count_FieldValue.IsBad)
                {
                    all_buy_count_FieldValue.TryValueAsDouble(out var all_buy_count);
                    all_sell_count_FieldValue.TryValueAsDouble(out var all_sell_count);
                    // Example: all_buy_count 300 and all_sell_count 100 give a difference of 200
                    // and a ratio of 200 / 400 * 100 = 50. The ratio is written only when the sum
                    // is positive.
                    var difference = all_buy_count - all_sell_count;
                    var sum = all_buy_count + all_sell_count;
                    values[QuoteFields.Level2commission_difference] = new FieldValue(FieldDataType.Double, difference);
                    if (sum > 0)
                    {
                        values[QuoteFields.Level2commission_ratio] = new FieldValue(FieldDataType.Double, difference / sum * 100);
                    }
                }
                // The Level-1 bid and ask fields are summed separately, skipping bad and NaN
                // values. The difference is always written, even when it is 0, but the ratio only
                // when the sum is positive.
                double buyValue = 0;
                double salesValue = 0;
                foreach (var buyItem in TrendDetailsRequestIds.Level1BidFields)
                {
                    if (values.TryGetValue(buyItem, out FieldValue fieldValue) && !fieldValue.IsBad)
                    {
                        var value = fieldValue.ValueAsDouble();
                        if (!double.IsNaN(value))
                        {
                            buyValue += value;
                        }
                    }
                }
                foreach (var salesItem in TrendDetailsRequestIds.Level1AskFields)
                {
                    if (values.TryGetValue(salesItem, out FieldValue fieldValue) && !fieldValue.IsBad)
                    {
                        var value = fieldValue.ValueAsDouble();
                        if (!double.IsNaN(value))
                        {
                            salesValue += value;
                        }
                    }
                }
                var level1Difference = buyValue - salesValue;
                var level1Sum = buyValue + salesValue;
                values[QuoteFields.commission_difference] = new FieldValue(FieldDataType.Double, level1Difference);
                if (level1Sum > 0)
                {
                    values[QuoteFields.commission_ratio] = new FieldValue(FieldDataType.Double, level1Difference / level1Sum * 100);
                }
                if (values.TryGetValue(QuoteFields.out_volume, out FieldValue out_volumeValue)
                    && !out_volumeValue.IsBad
                    && values.TryGetValue(QuoteFields.transaction_volume, out FieldValue totalVolumeValue)
                    && !totalVolumeValue.IsBad)
                {
                    out_volumeValue.TryValueAsDouble(out var out_volume);
                    totalVolumeValue.TryValueAsDouble(out var transaction_volume);
                    // Inner volume is the total traded volume minus the outer volume.
                    var in_volumeValue = transaction_volume - out_volume;
                    values[QuoteFields.in_volume] = new FieldValue(FieldDataType.Double, in_volumeValue);
                }
                var findkey = GetFindKey(calcItem.Code, calcItem.Date);
                // Turnover and P/E are written only when extra data exists for the key; without
                // it, whatever values the item already had are left as they are.
                if (ExtraDataCache.TryGetValue(findkey, out var extraDataDict))
                {
                    if (extraDataDict.TryGetValue(QuoteFields.outstanding_shares, out FieldValue outstanding_sharesFieldValue)
                        && !outstanding_sharesFieldValue.IsBad
                        && values.TryGetValue(QuoteFields.transaction_volume, out FieldValue turnoverVolumeValue)
                        && !turnoverVolumeValue.IsBad
                        )
                    {
                        turnoverVolumeValue.TryValueAsDouble(out var transaction_volume);
                        outstanding_sharesFieldValue.TryValueAsDouble(out var outstanding_shares);
                        // Turnover example: transaction_volume 5000 and outstanding_shares 1000000
                        // give 5000 / 1000000 * 100 = 0.5.
                        values[QuoteFields.turnover_rate] = new FieldValue(FieldDataType.Double, transaction_volume / outstanding_shares * 100);
                    }
                    else
                    {
                        values[QuoteFields.turnover_rate] = FieldValue.bad_value;
                    }
                    if (extraDataDict.ContainsKey(QuoteFields.JLR)
                        && extraDataDict.ContainsKey(QuoteFields.ZGB)
                        && extraDataDict.ContainsKey(QuoteFields.PRETYPE))
                    {
                        extraDataDict[QuoteFields.JLR].TryValueAsDouble(out var JLR);
                        extraDataDict[QuoteFields.ZGB].TryValueAsDouble(out var ZGB);
                        extraDataDict[QuoteFields.PRETYPE].TryValueAsInt32(out var PRETYPE);
                        // P/E is latest divided by JLR / ZGB scaled by 4 / PRETYPE. For example,
                        // JLR 200, ZGB 100 and PRETYPE 2 give 200 / 100 * 4 / 2 = 4, so latest 20
                        // yields 5. Any NaN, zero or negative input writes the bad value instead.
                        if (!double.IsNaN(JLR) && !double.IsNaN(ZGB) && PRETYPE > 0 && ZGB > 0 && !double.IsNaN(latest) && latest > 0)
                        {
                            values[QuoteFields.price_to_earning_ratio] = new FieldValue(FieldDataType.Double, latest / (JLR / ZGB * 4 / PRETYPE));
                        }
                        else
                        {
                            values[QuoteFields.price_to_earning_ratio] = FieldValue.bad_value;
                        }
                    }
                    else
                    {
                        values[QuoteFields.price_to_earning_ratio] = FieldValue.bad_value;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CalcDataItem Error " + ex.ToString(), true);
            }
        }
        #endregion
        #region 其余字段
        private void DoSubScribeRealtimeData(DataPushJob pushJob, DataResponse data)
        {
            HandleRealtimePushData(new GenericSubscribePushData(data as DataResponseV2));
        }
        /// <summary>
        /// Merges realtime pushes into SubDataCache, but only for securities that still have push
        /// jobs. Securities whose jobs were stopped are ignored, so their snapshot is not
        /// recreated.
        /// </summary>
        private void HandleRealtimePushData(GenericSubscribePushData replied_data)
        {
            lock (_sync)
            {
                foreach (var code in replied_data.GetSecurities())
                {
                    if (SubDataPushJobs.ContainsKey(code))
                    {
                        if (!SubDataCache.TryGetValue(code, out Dictionary<Field, FieldValue> dict))
                        {
                            dict = new Dictionary<Field, FieldValue>();
                            SubDataCache[code] = dict;
                        }
                        var result = replied_data.find_data_by_security(code);
                        if (result == null)
                        {
                            return;
                        }
                        foreach (var item in result)
                        {
                            // full_code is stored as its string form. Every other field is stored
                            // only when its value does not signal no update, so the snapshot keeps
                            // the last real value.
                            if (item.Key.Equals(QuoteFields.full_code))
                            {
                                dict[item.Key] = new FieldValue((object)item.Value.ToString());
                            }
                            else
                            {
                                item.Value.TryValueAsDouble(out var value);
                                if (!value.IsPushNoUpdate())
                                {
                                    dict[item.Key] = new FieldValue(item.Value);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Shared by the singleton getter and every cache operation. It is static and initialised
        /// by the class's static initialiser before any static member runs, so the instance getter
        /// can lock on it on first use.
        /// </summary>
        private static object _sync = new object();
    }
}
