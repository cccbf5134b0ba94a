/*
 * Polls realtime quote data on a timer for the current set of push jobs and pushes one merged
 * result to every job. ChangeSubscribeToServer stores the job list under _sync and runs the timer
 * only while that list has entries. Each tick reads the list and folds overlapping subscription
 * parameters into fewer requests. It then fetches those requests one after another, merges the
 * replies and raises the pushed event on each job. A _doing flag under the same lock stops ticks
 * from overlapping, and _doCount, raised after each tick that runs, makes every other tick drop
 * DataApiField fields from its requests.
 */
using Weldalio;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Battlefield.Core;
using Api.Quotes.OrdersLevel;
using App.Text;

namespace RealtimeCalcFields
{
    internal class RealtimeCalcFieldsSubscriber : IRealtimeCalcFieldsSubscribeV2Operation, ISubscribeOperation
    {
        /// <summary>
        /// Created in the constructor with the dispatcher's default interval; only
        /// ChangeSubscribeToServer turns it on or off.
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// ChangeSubscribeToServer replaces the reference rather than editing the list, so a tick
        /// that already holds the old list keeps using it.
        /// </summary>
        private List<DataPushJob> _dataPushJobs;

        private object _sync;

        /// <summary>
        /// True while a tick runs; ticks that fire meanwhile return at once instead of queuing
        /// behind the running one.
        /// </summary>
        private bool _doing = false;

        /// <summary>
        /// Its parity decides whether DataApiField fields are fetched: even counts include them,
        /// odd counts strip them.
        /// </summary>
        private long _doCount = 0;

        public ISerializer CreateInstance() {
            return null;
        }

        public RealtimeCalcFieldsSubscriber() {
            _sync = new object();
            _doCount = 0;
            // Built disabled; it starts only once ChangeSubscribeToServer receives a non-empty job
            // list.
            _timer = new System.Timers.Timer(RealtimeSubscribeV2Dispatcher.GetDefaultIntervalMs());
            _timer.Elapsed += timer_Elapsed;
        }

        private List<DataPushJob> GetSubscribeToServer() {
            lock (_sync) {
                return this._dataPushJobs;
            }
        }

        /// <summary>
        /// The handler is async void, so the catch below is what keeps a failed fetch from escaping
        /// the timer callback.
        /// </summary>
        private async void timer_Elapsed(object sender, ElapsedEventArgs e) {
            lock (_sync) {
                if (_doing) {
                    return;
                }
                _doing = true;
            }
            try {
                var dataPushJobs = GetSubscribeToServer();
                if (dataPushJobs == null || dataPushJobs.Count == 0) {
                    return;
                }
                // Sorting by security count, largest first, lets broader parameters absorb
                // narrower ones when they are processed first.
                var paramsList = dataPushJobs.Select(x => x.Subscription.Subscribe as IRealtimeQuoteParameters).OrderByDescending(x => x.Securities.Count).ToList();
                //剔除重复与优化合并
                var paramList = new Queue(paramsList);
                IRealtimeReplyData data = null;
                // The queue keeps the sorted order, while paramsList shrinks as entries are
                // absorbed; a dequeued entry no longer in paramsList was already folded into an
                // earlier request.
                while (paramList.Count > 0 && paramList.Dequeue() is IRealtimeQuoteParameters param) {
                    if (!paramsList.Contains(param)) {
                        continue;
                    }
                    paramsList.Remove(param);
                    var securities = param.Securities;
                    var fields = param.Fields;
                    // Walks backwards so Remove does not shift entries not yet visited. Example:
                    // param {X,Y}/{F1}; {X}/{F1} is a subset and is dropped; {X,Y}/{F2} has equal
                    // securities, so fields become {F1,F2}. SequenceEqual is order-sensitive, so
                    // the same items in another order do not merge.
                    for (int i = paramsList.Count - 1; i >= 0; i--) {
                        var p = paramsList[i];
                        if (p.Securities.IsSubset(securities) && p.Fields.IsSubset(fields)) {
                            //如果p是param的子集，则移除p
                            paramsList.Remove(p);
                        }
                        else if (p.Securities.SequenceEqual(securities)) {
                            //如果p合param的Securities相等，则合并Fields，并移除p
                            fields = fields.Union(p.Fields).ToList();
                            paramsList.Remove(p);
                        }
                        else if (p.Fields.SequenceEqual(fields)) {
                            //如果p合param的Fields相等，则合并Securities，并移除p
                            securities = securities.Union(p.Securities).ToList();
                            paramsList.Remove(p);
                        }
                    }
                    // One request per merged group, awaited in turn rather than in parallel.
                    var result = await FetchRealtimeReplyAsync(securities, fields);
                    // The first non-empty reply becomes the accumulator, and later replies are
                    // merged into it.
                    if (result?.Data != null && result.Data.Count > 0) {
                        if (data == null)
                            data = result;
                        else
                            data.Merge(result.Data);
                    }
                }
                //推送结果
                if (data != null) {
                    var subscribeData = new QuoteDataStore()
                    {
                        Data = data.Data
                    };
                    // Every job gets the same combined store, including values requested by other
                    // jobs' subscriptions.
                    dataPushJobs.ForEach(x => x.RaisePushedEvent(subscribeData));
                }
            }
            catch (Exception ex) {
                Logger.Error(ex.Message + StringTable.Text44() + ex.StackTrace, true);
            }
            finally {
                lock (_sync) {
                    // Counted even when the tick returned early for lack of jobs, which still
                    // flips the DataApiField parity.
                    ++_doCount;
                    _doing = false;
                }
            }
        }

        private async Task<IRealtimeReplyData> FetchRealtimeReplyAsync(IReadOnlyCollection<Weldalio.Core.Security> securities, IReadOnlyCollection<QuoteField> fields) {
            // Example: _doCount 0 requests all fields; _doCount 1 removes DataApiField entries,
            // and a group made only of them returns null, so that group supplies no data on that
            // tick.
            if (_doCount % 2 != 0) {
                fields = fields.Where(x => !(x is DataApiField)).ToList();
                if (!(fields.Any())) {
                    return null;
                }
            }
            return await RealtimeExtention.GetGroupedRealtimeAsync(DataCenter.Current, ParamFactory.Realtime.Create(securities, fields));
        }

        private async Task<IDictionary<Security, IDictionary<QuoteField, object>>> GetNonIndexedCalcFieldsAsync(IReadOnlyCollection<Weldalio.Core.Security> securities, IReadOnlyCollection<QuoteField> fields) {
            // Unlike FetchRealtimeReplyAsync, this drops DataApiField entries on every call, and
            // it returns null when none remain or the reply is empty.
            fields = fields.Where(x => !(x is DataApiField)).ToList();
            if (!(fields.Any())) {
                return null;
            }
            var result = await
            RealtimeExtention.GetGroupedRealtimeAsync(DataCenter.Current, ParamFactory.Realtime.Create(securities, fields));
            if (result != null && result.Data != null && result.Data.Count > 0) {
                return result.Data;
            }
            else {
                return null;
            }
        }

        internal IDataAccessor GetDataAccessor() => DataCenterService.Current.DataAccessor;

        /// <summary>
        /// 实时指标
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        private async Task<IDictionary<Security, IDictionary<QuoteField, object>>> GetTelsatixCalcFieldsAsync(IReadOnlyCollection<Weldalio.Core.Security> securities, IReadOnlyCollection<QuoteField> fields) {
            #region 变换以得到特定的参数序列
            // Only DataApiField entries contribute, by their IndexId; with none, null is returned
            // before any query.
            var indexFields = new List<string>();
            foreach (var field in fields) {
                if (field is DataApiField f) {
                    indexFields.Add(f.IndexId);
                }
            }
            if (!indexFields.Any()) {
                return null;
            }
            // The source id is sent as the single query parameter.
            var queryParameters = new Dictionary<string, string>(1) { { StringTable.GetString745(), DataCenterService.Current.SourceId } };
            var specificCodeSelect = GetDataAccessor().ParameterFactory.Builders.CreateSpecificCodeSelectors().IncludeCodes(securities.ToList()).Build();
            var specificParameters = GetDataAccessor().ParameterFactory.TelsatixBuilders.CreateSpecificParameters(specificCodeSelect, indexFields.Select(BuildSpecificIndexes).ToList(), null, null, null);
            #endregion

            var response = await GetDataAccessor().QueryTelsatixSpecificDataAsync(specificParameters, null, queryParameters);
            var data = new Dictionary<Security, IDictionary<QuoteField, object>>();

            // Results are read only when the response carries data and an Ok code; otherwise the
            // empty dictionary is returned, not null.
            if (response?.Value?.Data?.Data != null && response.Value.ErrorCode == BussinessResponseCode.Ok) {
                var indexIds = response.Value.Data.Indexes?.Select(_ => _.IndexId).ToList();
                var metas = response.Value.Data.Data;
                foreach (var meta in metas) {
                    // Each code must split into exactly two parts to form a Security; other codes
                    // are skipped.
                    var codes = meta.Code.Split(new[] { StringTable.Text44() }, StringSplitOptions.None);
                    if (codes.Length == 2) {
                        var security = new Security(codes[0], codes[1]);
                        var dic = new Dictionary<QuoteField, object>();
                        // Value i is matched to the index id at position i, and the loop stops at
                        // the shorter of the two lists.
                        for (int i = 0; i < indexIds.Count && i < meta.Data?.Count; i++) {
                            var df = DataModelConstants.GetDataApiFieldByIndexId(indexIds[i]);
                            // Index ids that map to no field, or to one marked IsBad, leave no
                            // entry.
                            if (df == null || df.IsBad) {
                                continue;
                            }
                            dic[df] = meta.Data[i].Value;
                        }
                        data[security] = dic;
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 合并两个数据，且可返回null
        /// </summary>
        /// <param name="result"></param>
        /// <param name="overrides"></param>
        /// <returns></returns>
        private IDictionary<Security, IDictionary<QuoteField, object>> CombineData(IDictionary<Security, IDictionary<QuoteField, object>> result, IDictionary<Security, IDictionary<QuoteField, object>> overrides) {
            if (overrides == null || overrides.Count == 0) {
                return result;
            }
            // Returns overrides as it is, so later changes to the returned map also change overrides.
            if (result == null) {
                return overrides;
            }
            // Values in overrides overwrite those in result for the same security and field.
            // Security entries that result does not have are added by reference, not copied.
            foreach (var r in overrides) {
                // Example: result {S1:{F1:1}}, overrides {S1:{F1:2}, S2:{F2:3}} gives S1's F1 = 2,
                // and S2's dictionary is added as it is.
                if (!result.TryGetValue(r.Key, out IDictionary<QuoteField, object> dic)) {
                    result[r.Key] = r.Value;
                }
                else {
                    foreach (var d in r.Value) {
                        dic[d.Key] = d.Value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only swaps the job list and toggles the timer; no server subscription is made, so null
        /// is returned.
        /// </summary>
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe) {
            lock (_sync) {
                _dataPushJobs = pushJobs;
                _timer.Enabled = _dataPushJobs != null && _dataPushJobs.Any();
            }
            await Task.CompletedTask;
            return null;
        }

        public bool IsFilter(ISubscribe subscribe, Weldalio.Core.Protocols.DataPushKey key) {
            // No push key is filtered out for this operation.
            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData) {
            // Returns the earlier parsed data unchanged, since data reaches jobs through the
            // timer's RaisePushedEvent.
            return prePaseData;
        }

        private SpecificIndexes BuildSpecificIndexes(string indexId) {
            // Builds the index selector for one id; used by GetTelsatixCalcFieldsAsync to turn
            // each IndexId into a query parameter.
            return GetDataAccessor().ParameterFactory.Builders.CreateSpecificIndexes().Build(indexId);
        }
    }
}
