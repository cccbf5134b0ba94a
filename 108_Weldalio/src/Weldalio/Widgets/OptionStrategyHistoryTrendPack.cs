/*
 * Builds one day's intraday value series for a multi-leg option strategy and hands it to the chart
 * visuals. DoRequest runs three steps in order: PreRequestAsync combines each leg's previous close
 * into one strategy pre-close, RequestHistoryTrendDataAsync fetches and caches each leg's per-time
 * latest price and records the strategy pre-close at the first plotted time, and
 * CaculateMultiTrendData combines the leg prices at each time into _dataCache. OnDataGot then
 * copies each field's series into the matching visual. Changing Datetime or SelectModelList
 * empties the per-leg caches so the next request fetches everything again.
 */
using Weldalio.Interface;
using Flight.SDK;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using GalvoLin.Memory;
using System.Threading;
using Weldalio.Core.Protocols;
using System.Collections;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.Api.Quotes.Strategy;
using Weldalio.BusinessModule;
using Weldalio.Core.Extension;
using Weldalio.Widgets.SeriesPacks;
using static Jalsavan.Sdk.ThemeService;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Acts as a series pack that can be requested for a given date; legs come from
    /// SelectModelList, and the strategy's operates come from TrendChart.
    /// </summary>
    public class OptionStrategyHistoryTrendPack : SeriesPackBase, ISeriesRequestable, IDatetimeSettable
    {
        /// <summary>
        /// Holds the combined strategy value per time under SyncRoot, written by
        /// CaculateMultiTrendData and read by OnDataGot.
        /// </summary>
        private MultiReplyData<DateTime> _dataCache = new MultiReplyData<DateTime>();
        /// <summary>
        /// Holds the strategy pre-close that PreRequestAsync combines and
        /// RequestHistoryTrendDataAsync writes into TrendChart.
        /// </summary>
        private object _strategyPreClose = null;
        private readonly Dictionary<Security, Dictionary<Field, object>> _preDataCacheDic = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// Maps each leg to its latest price per time; a leg's presence as a key marks it as
        /// already fetched.
        /// </summary>
        private readonly Dictionary<Security, Dictionary<DateTime, double>> _securityCacheDic = new Dictionary<Security, Dictionary<DateTime, double>>();
        /// <summary>
        /// Holds the union of all legs' trend times, kept sorted and without duplicates after each
        /// fetch.
        /// </summary>
        private List<DateTime> _plotDateTimeList = new List<DateTime>();

        private readonly List<QuoteField> _trendFields = new List<QuoteField>
        {
            QuoteFields.latest,
            QuoteFields.date_time
        };

        /// <summary>
        /// Applies RightStatus.None with volume not excluded to the previous-close candle requests.
        /// </summary>
        private readonly RightArgs RightOpt = new RightArgs()
        {
            Status = RightStatus.None,
            IsVolumeExclude = false
        };

        /// <summary>
        /// Follows the order of SelectModelList, and that order is the order in which leg values
        /// are collected for combining.
        /// </summary>
        private List<Security> _securities = new List<Security>();
        private List<OptionStrategySelectModel> _selectModels = new List<OptionStrategySelectModel>();

        public OptionStrategyHistoryTrendPack(params SeriesVisual[] packs) : base(packs)
        {

        }

        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<MultiReplyData<DateTime>>();

        private DateTime _datetime;

        /// <summary>
        /// Gives the trading date whose yyyyMMdd form is sent with both the candle and trend
        /// requests.
        /// </summary>
        public DateTime Datetime
        {
            get { return _datetime; }
            set
            {
                // Setting the same date again keeps the caches.
                if (_datetime != value)
                {
                    _datetime = value;
                    // A new date makes all cached previous-close and trend data stale.
                    ClearPackCache();
                }
            }
        }

        public List<OptionStrategySelectModel> SelectModelList
        {
            get { return _selectModels; }
            set
            {
                _selectModels = value;
                // Derives the leg list from the models, so a null list throws here before any
                // cache is cleared.
                _securities = value.Select(item => item.OptionSecurity).ToList();
                ClearPackCache();
            }
        }

        public OptionStrategyTrendChart TrendChart { get; set; }

        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            try
            {
                // The reply starts out bad, so if cancellation is already requested or a later
                // step throws, this bad reply is what gets returned; Success is set only at the
                // end of CaculateMultiTrendData.
                _dataCache = (MultiReplyData<DateTime>)BadReplyData;

                if (token.IsCancellationRequested)
                    return _dataCache;

                await PreRequestAsync();

                await RequestHistoryTrendDataAsync();

                CaculateMultiTrendData();
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "OptionStrategyHistoryTrendPack.DoRequest", "");
            }

            return _dataCache;
        }

        public override Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad())
                return Task.FromResult(false);

            if (result is MultiReplyData<DateTime> trends)
            {
                foreach (var visual in this.SeriesVisuals)
                {
                    // Only visuals whose series type is a QuoteField get data, and each one
                    // receives just the times that carry that field.
                    if (visual.SeriesType is QuoteField fieldType)
                    {
                        // The read lock keeps CaculateMultiTrendData's writes from changing Data
                        // while the series is built.
                        trends.SyncRoot.EnterReadLock();

                        // Grouping by time and keeping the last entry leaves one value per time,
                        // which is then sorted ascending before formatting.
                        visual.VisualData = trends.Data.Where(it => it.Value.ContainsKey(fieldType))
                            .OrderBy(it => it.Key).GroupBy(it => it.Key)
                            .Select(g => g.Last()).OrderBy(it => it.Key)
                            .ToDictionary(it => it.Key, it => it.Value[fieldType])
                            .ToFormatVisualData();

                        trends.SyncRoot.ExitReadLock();
                    }
                }
            }

            return Task.FromResult(true);
        }

        private async Task PreRequestAsync()
        {
            var preTasks = new List<Task<IEnumerable<DataResponseV2>>>();

            foreach (var sec in _securities)
            {
                // Requests one day candle per leg, ending at Datetime, with only prev_close.
                preTasks.Add(DataCenterWrap.RequestCandleV2(sec, Periods.day, 1, Datetime.ToString("yyyyMMdd"),
                    new List<QuoteField>() { QuoteFields.prev_close }, RightOpt));
            }

            var preDataList = await Task.WhenAll(preTasks);

            var preCloseFieldValueList = new List<object>();
            foreach (var respList in preDataList)
            {
                var replied = new CandleReplyDataV2(respList, Periods.day, null);
                // Replies are matched to legs through RequestSecurity rather than by position, and
                // a reply that matches no leg is skipped.
                var sec = _securities.FirstOrDefault(o => replied.RequestSecurity == o);
                if (sec == null) continue;

                if (!_preDataCacheDic.ContainsKey(sec))
                    _preDataCacheDic[sec] = new Dictionary<Field, object>();

                var data = new Dictionary<Field, FieldValue>();
                // With two rows the second is used, otherwise the first; a reply with no rows
                // throws here, and DoRequest catches it.
                if (replied.data.Count == 2)
                {
                    //第二位是要的数据
                    data = replied.data[1];
                }
                else
                {
                    data = replied.data[0];
                }

                foreach (var it in data)
                {
                    _preDataCacheDic[sec][it.Key] = it.Value.value;
                    if (it.Key == QuoteFields.prev_close)
                    {
                        // Only prev_close values reach the combining step, in the order the
                        // replies arrived, without the legs that were skipped.
                        preCloseFieldValueList.Add(it.Value);
                    }
                }
            }

            // The operates are adapted to the current select models before the per-leg values are
            // combined into one strategy value.
            var operates = TrendChart?.CurOptionStrategy.GetOperates();
            var adaptoperates = OptionStrategySecurityHelper.GetAdapteOperates(SelectModelList, operates);
            _strategyPreClose = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.prev_close, preCloseFieldValueList, adaptoperates, new Dictionary<Field, object>());
        }

        private async Task RequestHistoryTrendDataAsync()
        {
            var pendingRequestSecList = new List<Security>();
            foreach (var sec in _securities)
            {
                // Legs already cached are not fetched again. The cache is emptied when
                // SelectModelList is replaced or Datetime changes.
                if (!_securityCacheDic.ContainsKey(sec))
                {
                    pendingRequestSecList.Add(sec);
                }
            }

            foreach (var sec in pendingRequestSecList)
            {
                DataResponseV2 respData = null;

                respData = (
                            await DataCenterWrap.RequestTrendV2(sec, Datetime.ToString("yyyyMMdd"),
                                _trendFields)
                    ).FirstOrDefault();

                // A leg whose trend reply is missing or bad gets no cache entry, so the next
                // request tries it again.
                if (respData == null || respData.IsBad) continue;

                var trendReq = JalsavanSdkHelper.GetTimeConvertArg(sec, false, sec);
                var trends = new TrendReplyData(respData, trendReq);

                foreach (var trend in trends.data)
                {
                    var ptime = trend.date_time;
                    if (!_plotDateTimeList.Contains(ptime))
                        _plotDateTimeList.Add(ptime);
                    
                    if (!_securityCacheDic.ContainsKey(sec))
                        _securityCacheDic[sec] = new Dictionary<DateTime, double>();
                    
                    // If a time repeats within one reply, the later value overwrites the earlier
                    // one.
                    _securityCacheDic[sec][ptime] = trend.field_values[QuoteFields.latest].value.ValueAsDouble();
                }
            }

            // Times gathered across several legs, and across earlier requests since the last
            // clear, are merged into one ascending list.
            _plotDateTimeList = _plotDateTimeList.Distinct().OrderBy(o => o).ToList();

            //插入第一笔买点昨收收益率
            if (_plotDateTimeList.Count > 0)
            {
                var firstTime = _plotDateTimeList.FirstOrDefault();
                // The earliest plotted time is keyed to the strategy pre-close. For example, if
                // the first trend time is 09:30, PreCloseValueDic at 09:30 gets the combined
                // previous close.
                TrendChart.PreCloseValueDic[firstTime] = _strategyPreClose.ValueAsDouble();
            }
        }

        private void CaculateMultiTrendData()
        {
            // The operates are read once per request and adapted again at each time inside the
            // loop.
            var operates = TrendChart?.CurOptionStrategy.GetOperates();
            foreach (var plotTime in _plotDateTimeList)
            {
                // 收盘数据
                var latestFieldValueList = new List<object>();
                foreach (var sec in _securities)
                {
                    // A leg with no value at this time is left out rather than set to zero. The
                    // value list is then shorter than the operates, and the combined value at that
                    // time is NaN.
                    if (_securityCacheDic.TryGetValue(sec, out var secCacheDic) &&
                        secCacheDic.TryGetValue(plotTime, out var latestValue))
                    {
                        latestFieldValueList.Add(latestValue);
                    }
                }

                // 更新到dataCache
                _dataCache.SyncRoot.EnterWriteLock();
                try
                {
                    // Only the latest field is written here, so OnDataGot fills only visuals typed
                    // as latest.
                    if (!_dataCache.Data.ContainsKey(plotTime))
                        _dataCache.Data[plotTime] = new Dictionary<QuoteField, double>();

                    var adaptoperates = OptionStrategySecurityHelper.GetAdapteOperates(SelectModelList, operates);
                    var latestStrategyResult = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.latest, latestFieldValueList, adaptoperates, new Dictionary<Field, object>());
                    _dataCache.Data[plotTime][QuoteFields.latest] = latestStrategyResult.ValueAsDouble();
                }
                finally
                {
                    _dataCache.SyncRoot.ExitWriteLock();
                }
            }

            // The reply is marked successful even when some times lack values for some legs.
            _dataCache.Success = true;
        }
        /// <summary>
        /// Clears the leg caches and the time list together so that no cached data from a different
        /// date or leg set is mixed in; _strategyPreClose is not cleared because PreRequestAsync
        /// recomputes it on every request.
        /// </summary>
        private void ClearPackCache()
        {
            _preDataCacheDic.Clear();
            _plotDateTimeList.Clear();
            _securityCacheDic.Clear();
            ClearCache();
        }
    }
}
