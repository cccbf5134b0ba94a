/*
 * Builds a per-minute trend line for an option strategy by combining the latest price of each leg
 * into one strategy value. A request clears the result cache and stops live pushes. It then
 * fetches each leg's previous close and minute trend data, merges them into per-security minute
 * tables, and computes the combined value for every minute into a MultiReplyData that OnDataGot
 * turns into series visual data. Trend pushes are passed to the UI dispatcher, merged into the
 * same tables, and only the pushed minutes are recomputed before the chart is replotted. The
 * result cache is guarded by its SyncRoot reader/writer lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Common;
using GalvoLin;
using GalvoLin.Charting;
using GalvoLin.Abstractions;
using Weldalio.Interface;
using Weldalio.Util;
using Weldalio.CompositeControl.OptionControl;
using System.Xaml;
using Jalsavan.Sdk;
using Weldalio.Sdk.OptionStrategy;

namespace Weldalio.Widgets
{
    public class OptionStrategyTrendPack : SeriesPackBase, ISeriesRequestable, Weldalio.Widgets.SeriesPacks.IDatetimeSettable
    {
        private MultiReplyData<DateTime> _dataCache = new MultiReplyData<DateTime>();
        private readonly List<DataPushJob> _pushJobList = new();
        /// <summary>
        /// Combined previous close of the whole strategy, set by PreRequestAsync and written at the
        /// first plotted minute in TrendChart.PreCloseValueDic.
        /// </summary>
        private object _strategyPreClose;
        public DateTime Datetime { get ; set; }

        public MultiReplyData<DateTime> DataCache => _dataCache;
        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<MultiReplyData<DateTime>>();
        public OptionStrategyTrendChart TrendChart { get; set; }
        /// <summary>
        /// Starts as the manager's NoneStrategy until a caller assigns a real strategy; its
        /// LegCount and operations drive both the pre-request and the combination step.
        /// </summary>
        public Interface.OptionStrategy OptionStrategy = OptionStrategyManage.Instance.NoneStrategy;
        public List<Core.Security> Securities
        {
            get => _securities;
            // Replacing the leg list prunes minute caches only for good securities that are no
            // longer listed, so legs that remain keep their cached trend data across requests.
            set
            {
                _securities = value;
                var tempCache = _securityCacheDic.Keys.ToList();
                foreach (var key in tempCache)
                {
                    if (Security.IsGood(key) && !_securities.Contains(key))
                    {
                        _securityCacheDic.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Fields for live trend pushes, while _trendFields are the fields for the initial trend
        /// request.
        /// </summary>
        private readonly List<QuoteField> _subscribeFields = new() { QuoteFields.date_time, QuoteFields.latest, };
        private readonly List<QuoteField> _trendFields = new() { QuoteFields.latest, QuoteFields.date_time, };
        private List<Core.Security> _securities = new();
        private List<OptionStrategySelectModel> _selectModels = new();
        /// <summary>
        /// Per-leg minute table: security, then minute truncated to zero seconds, then field
        /// values; filled by the trend request and by pushes.
        /// </summary>
        private readonly Dictionary<Security, Dictionary<DateTime, Dictionary<Field, object>>> _securityCacheDic = new();
        /// <summary>
        /// Fields from the realtime snapshot of each leg, of which prev_close seeds the
        /// carry-forward value for missing trend points.
        /// </summary>
        private readonly Dictionary<Security, Dictionary<Field, object>> _preDataDicCache = new();
        /// <summary>
        /// Distinct, ascending minutes seen across all legs, which DoRequest hands to
        /// CaculateGroupSecurityData.
        /// </summary>
        private List<DateTime> _plotDateTimeList = new();
        public List<OptionStrategySelectModel> SelectModelList
        {
            get => _selectModels;
            // Securities is rebuilt from each model's OptionSecurity in model order, which keeps
            // the leg argument order in CaculateGroupSecurityData aligned with the models given to
            // GetAdapteOperates.
            set
            {
                _selectModels = value;
                this.Securities = value.Select(item => item.OptionSecurity).ToList();

            }
        }
        public OptionStrategyTrendPack(params SeriesVisual[] packs) : base(packs)
        {

        }

        /// <summary>
        /// Fetches prev_close for every leg, stores each snapshot in _preDataDicCache, and combines
        /// the collected previous closes through the strategy's mapped operations into
        /// _strategyPreClose.
        /// </summary>
        public async Task PreRequestAsync()
        {
            // When more securities are selected than the strategy has legs, nothing is fetched and
            // _strategyPreClose keeps its earlier value.
            if (this.Securities.Count > this.OptionStrategy.LegCount)
            {
                return;
            }
            var rrdreply = new RealtimeReplyData(await DataCenterWrap.RequestRealtimeV2(200, this.Securities, new List<QuoteField>() { QuoteFields.prev_close }));
            List<object> prevCloseObjects = new();
            foreach (var security in this.Securities)
            {
                if (rrdreply.data.TryGetValue(security, out var snapshot))
                {
                    if (!_preDataDicCache.ContainsKey(security))
                    {
                        _preDataDicCache[security] = new Dictionary<Field, object>();
                    }
                    foreach (var kvPair in snapshot)
                    {
                        _preDataDicCache[security][kvPair.Key] = kvPair.Value;
                        if (kvPair.Key == QuoteFields.prev_close)
                        {
                            // Only legs that returned a snapshot with prev_close add an entry, so
                            // this list can be shorter than Securities.
                            prevCloseObjects.Add(kvPair.Value);
                        }
                    }
                }
            }
            var operates = this.OptionStrategy.GetOperates();
            var mapedOperates = OptionStrategySecurityHelper.GetAdapteOperates(this.SelectModelList, operates);
            _strategyPreClose = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.prev_close, prevCloseObjects, mapedOperates, new Dictionary<Field, object>());
        }
        /// <summary>
        /// Runs the full reload: clear results, stop pushes, reload previous closes and trend data,
        /// resubscribe, then compute every plotted minute.
        /// </summary>
        public async Task<SeriesReplyData> DoRequest(System.Threading.CancellationToken token)
        {
            // The old cache is emptied under its write lock before anything else, so an empty-leg
            // request returns an empty cache.
            _dataCache.SyncRoot.EnterWriteLock();
            _dataCache.Data.Clear();
            _dataCache.SyncRoot.ExitWriteLock();
            try
            {
                if (this.Securities == null || !this.Securities.Any())
                {
                    return _dataCache;
                }
                StopDataFeedBack();
                _plotDateTimeList.Clear();

                // Chart previous-close markers are cleared before PreRequestAsync and
                // UpdateSecurityCacheAsync, since the latter writes the new strategy previous
                // close.
                TrendChart.PreCloseValueDic.Clear();
                await this.PreRequestAsync();
                await UpdateSecurityCacheAsync();
                // StopDataFeedBack cleared the job list above, so this check runs after the awaits
                // and starts a new subscription without waiting for it.
                if (_pushJobList.Count <= 0)
                    _ = SubscribeData();
                // The cache is swapped for the object returned by BadReplyData, which is then
                // filled and marked successful below, or returned unfilled if the request was
                // cancelled.
                _dataCache = this.BadReplyData as MultiReplyData<DateTime>;

                // check if request aborted
                if (token.IsCancellationRequested)
                    return _dataCache;
                CaculateGroupSecurityData(_plotDateTimeList);
                _dataCache.Success = true;

                return _dataCache;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionStrategyTrendPack.DoRequest");
                _dataCache = this.BadReplyData as MultiReplyData<DateTime>;
            }
            return _dataCache;
        }

        /// <summary>
        /// Requests trend data for all legs in parallel and waits for all of them. Each reply is
        /// matched to a leg by comparing its full_code with Market plus Code, and its points are
        /// folded into that leg's minute table.
        /// </summary>
        public async Task UpdateSecurityCacheAsync()
        {
            List<Task<DataResponseV2>> tasks = new List<Task<DataResponseV2>>();
            foreach (var security in this.Securities)
            {
                tasks.Add(DataCenterWrap.RequestTrendV2(207, security, "0", _trendFields, true));
            }

            foreach (var dataResponse in await Task.WhenAll(tasks))
            {
                var trendReplyData = new TrendReplyData(dataResponse);
                // A leg with no trend data is skipped, so the other legs in the reply are still
                // cached for this request.
                if (trendReplyData.data == null) continue;

                string code = trendReplyData.data_ex[QuoteFields.full_code].ValueAsString();
                var security = this.Securities.FirstOrDefault(x => (x.Market + x.Code).Equals(code));
                if (!Security.IsNullOrBad(security))
                {
                    // Carry-forward value for missing points: the leg's prev_close if cached,
                    // otherwise -1, and afterwards the last valid latest price.
                    double preCloseValue = -1;
                    Dictionary<Field, object> securitySnapshot;
                    object objectValue;
                    if (_preDataDicCache.TryGetValue(security, out securitySnapshot) && securitySnapshot.TryGetValue(QuoteFields.prev_close, out objectValue))
                    {
                        preCloseValue = objectValue.ValueAsDouble();
                    }
                    if (!_securityCacheDic.TryGetValue(security, out var dateTimeKeyedDic))
                    {
                        dateTimeKeyedDic = new Dictionary<DateTime, Dictionary<Field, object>>();
                        _securityCacheDic[security] = dateTimeKeyedDic;
                    }
                    foreach (var trendReplyDataItem in trendReplyData.data)
                    {
                        // Points are keyed by minute, e.g. 10:31:45 becomes 10:31:00, so legs line
                        // up on shared keys and a later point in the same minute overwrites an
                        // earlier one.
                        var key = new DateTime(
                                trendReplyDataItem.date_time.Year,
                                trendReplyDataItem.date_time.Month,
                                trendReplyDataItem.date_time.Day,
                                trendReplyDataItem.date_time.Hour,
                                trendReplyDataItem.date_time.Minute, 0);
                        if (!dateTimeKeyedDic.ContainsKey(key))
                        {
                            dateTimeKeyedDic[key] = new Dictionary<Field, object>();
                        }
                        var value = trendReplyDataItem.field_values[QuoteFields.latest].ValueAsDouble();
                        // The double.MinValue marker is filled with the carry-forward value: with
                        // prev_close 2.5 and points MinValue, 2.6, MinValue the stored values are
                        // 2.5, 2.6, 2.6.
                        if (value.Equals(double.MinValue))
                        {
                            dateTimeKeyedDic[key][QuoteFields.latest] = preCloseValue;
                        }
                        else if (double.IsNaN(value) || double.IsInfinity(value))
                        {
                            // NaN and infinite points are stored as NaN and do not change the
                            // carry-forward value.
                            dateTimeKeyedDic[key][QuoteFields.latest] = double.NaN;
                        }
                        else
                        {
                            dateTimeKeyedDic[key][QuoteFields.latest] = value;
                            preCloseValue = value;
                        }
                        _plotDateTimeList.Add(key);
                    }
                }
            }
            // Merges the minutes of all legs into one ascending list without duplicates.
            _plotDateTimeList = _plotDateTimeList.Distinct().OrderBy(x => x).ToList();
            if (_plotDateTimeList.Count > 0)
            {
                var firstTime = _plotDateTimeList.FirstOrDefault();
                // The strategy's previous close is anchored at the earliest plotted minute.
                TrendChart.PreCloseValueDic[firstTime] = _strategyPreClose.ValueAsDouble();
            }
        }

        /// <summary>
        /// Copies the cached minute results into each series whose SeriesType is a QuoteField, and
        /// returns false for a bad reply without touching the series.
        /// </summary>
        public override Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad())
                return Task.FromResult(false);


            if (result is MultiReplyData<DateTime> rawData)
            {
                foreach (SeriesVisual series in this.SeriesVisuals)
                {
                    var type = series.SeriesType as Weldalio.Core.QuoteField;
                    if (type != null)
                    {
                        rawData.SyncRoot.EnterReadLock();
                        try
                        {
                            // Keeps only minutes that carry this series' field and orders them by
                            // time; since dictionary keys are unique, each group holds one entry.
                            var data =
                                 rawData.Data.Where(it => it.Value.ContainsKey(type))
                                 .OrderBy(it => it.Key)
                                 .GroupBy(it => it.Key)
                                 .Select(g => g.Last())
                                 .OrderBy(it => it.Key)
                                 .ToDictionary(it => it.Key, it => it.Value[type])
                                 .ToFormatVisualData();
                            series.VisualData = data;
                        }
                        finally
                        {
                            rawData.SyncRoot.ExitReadLock();
                        }
                    }
                }

            }


            return Task.FromResult(true);
        }
        public void StopDataFeedBack()
        {
            _pushJobList?.Stop();
            _pushJobList?.Clear();
        }
        /// <summary>
        /// Subscribes one trend push job per leg in _securities order and routes every push to
        /// OnDataPushed.
        /// </summary>
        public async Task SubscribeData()
        {
            StopDataFeedBack();
            foreach (var security in _securities)
            {
                var job = await DataCenterWrap.SubscribeTrendV2("trend_push", security, _subscribeFields);

                if (_pushJobList != null)
                {
                    _pushJobList.Add(job);
                    job.Pushed += this.OnDataPushed;
                }
            }
        }

        /// <summary>
        /// For each given minute, collects one value per leg in _securities order and combines them
        /// with the strategy operations into the latest value stored in _dataCache.
        /// </summary>
        private void CaculateGroupSecurityData(List<DateTime> plotTimes)
        {
            var operates = this.OptionStrategy.GetOperates();
            foreach (var plotTime in plotTimes)
            {
                List<object> args = new();
                foreach (var security in _securities)
                {
                    // A leg with no minute table adds no argument at all, unlike a missing minute,
                    // which adds NaN.
                    if (_securityCacheDic.TryGetValue(security, out var dateTimeValueDic))
                    {
                        if (!dateTimeValueDic.TryGetValue(plotTime, out var dataDic))
                        {
                            args.Add(double.NaN);
                        }
                        else
                        {
                            // A minute entry that has no latest value adds NaN, so the argument
                            // list keeps one slot per leg in leg order.
                            if (dataDic!=null&&dataDic.TryGetValue(QuoteFields.latest, out var obj))
                            {
                                args.Add(obj.ValueAsDouble());
                            }
                            else
                            {
                                args.Add(double.NaN);
                            }
                        }
                    }
                }
                // A fresh copy of the operations is mapped for every minute before
                // GetAdapteOperates is called.
                var localOperates = operates.ToList();
                var mapedOperates = OptionStrategySecurityHelper.GetAdapteOperates(this.SelectModelList, localOperates);
                object caculateValue = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.latest, args, mapedOperates, new Dictionary<Field, object>());
                // Each minute is written under its own write lock, so readers can run between
                // minutes.
                _dataCache.SyncRoot.EnterWriteLock();
                try
                {
                    if (!_dataCache.Data.ContainsKey(plotTime))
                    {
                        _dataCache.Data[plotTime] = new Dictionary<Core.QuoteField, double>();
                    }
                    _dataCache.Data[plotTime][QuoteFields.latest] = caculateValue.ValueAsDouble();
                }
                finally
                {
                    _dataCache.SyncRoot.ExitWriteLock();
                }

            }
        }

        /// <summary>
        /// Pushes arrive outside the UI thread, so handling is queued on the application
        /// dispatcher.
        /// </summary>
        private void OnDataPushed(DataPushJob pushedJob, DataResponse replied)
        {
            var reply = new TrendPushDataV2(replied as DataResponseV2);
            Application.Current.Dispatcher.InvokeAsync(() => OnPushedDoneUI(reply));
        }
        /// <summary>
        /// Merges one pushed leg into its minute table, recomputes the combined value for just the
        /// pushed minutes, rebuilds all series data and replots.
        /// </summary>
        private void OnPushedDoneUI(TrendPushDataV2 trendReplyData)
        {
            if (trendReplyData == null) return;
            Core.Security security = new(trendReplyData.FullCode.Market, trendReplyData.FullCode.Code);
            _dataCache.SyncRoot.EnterWriteLock();
            try
            {
                // A missing cache or data dictionary is replaced by the BadReplyData object with
                // an empty dictionary, so later writes have a target; Success is not set here.
                if (_dataCache == null || _dataCache?.Data == null)
                {
                    _dataCache = this.BadReplyData as MultiReplyData<DateTime>;
                    _dataCache.Data = new Dictionary<DateTime, Dictionary<QuoteField, double>>();
                }
            }
            finally
            {
                _dataCache.SyncRoot.ExitWriteLock();
            }
            List<DateTime> nowTimes = new();
            // Pushes are merged only for legs already loaded by UpdateSecurityCacheAsync; for
            // other securities nothing is merged and nowTimes stays empty.
            if (_securityCacheDic.TryGetValue(security, out var dateTimeKeyedDic))
            {
                DateTime key = DateTimeService.ServerTime;
                foreach (var item in trendReplyData.data)
                {
                    if (item != null)
                    {
                        key = new DateTime(item.date_time.Year, item.date_time.Month, item.date_time.Day,
                                                    item.date_time.Hour, item.date_time.Minute, 0);
                        if (!dateTimeKeyedDic.ContainsKey(key))
                        {
                            dateTimeKeyedDic[key] = new Dictionary<Field, object>();
                        }
                        if (item.field_values.TryGetValue(QuoteFields.latest, out FieldValue value))
                        {
                            double temp = value.ValueAsDouble();
                            // Invalid pushed prices leave any earlier value for that minute in
                            // place, but the minute is still recorded and recomputed.
                            if (!double.IsNaN(temp) && !double.IsInfinity(temp) && !temp.Equals(double.MinValue))
                            {
                                dateTimeKeyedDic[key][QuoteFields.latest] = temp;
                            }
                        }
                        nowTimes.Add(key);
                        _plotDateTimeList.Add(key);
                    }
                }
                nowTimes = nowTimes.Distinct().OrderBy(x => x).ToList();
                _plotDateTimeList = _plotDateTimeList.Distinct().OrderBy(x => x).ToList();

            }
            // Only the minutes in this push are recomputed; the other cached minutes keep their
            // values.
            CaculateGroupSecurityData(nowTimes);
            foreach (SeriesVisual series in this.SeriesVisuals)
            {
                var type = series.SeriesType as Core.QuoteField;
                if (type != null)
                {
                    _dataCache.SyncRoot.EnterReadLock();
                    try
                    {
                        var data =
                                 _dataCache.Data.Where(it => it.Value.ContainsKey(type))
                                 .OrderBy(it => it.Key)
                                 .GroupBy(it => it.Key)
                                 .Select(g => g.Last())
                                 .OrderBy(it => it.Key)
                                 .ToDictionary(it => it.Key, it => it.Value[type])
                                 .ToFormatVisualData();
                        series.VisualData = data;
                    }
                    finally
                    {
                        _dataCache.SyncRoot.ExitReadLock();
                    }
                }
            }
            // Series data is refreshed even when no chart is attached; only the replot needs
            // TrendChart.
            if(this.TrendChart==null)
            {
                return;
            }
            this.TrendChart.Replot();
            this.TrendChart.ShowLatestData();
        }
    }
}
