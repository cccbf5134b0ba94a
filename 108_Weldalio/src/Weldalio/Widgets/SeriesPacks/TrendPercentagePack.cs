/*
 * Series pack that fetches a security's intraday trend and expresses each price as a fractional
 * change from the previous close. DoRequest takes a snapshot of the security and makes sure its
 * trading session is cached. It then requests the previous close and the trend rows, and returns a
 * bad reply whenever the Security property changes or cancellation is requested after an await.
 * OnDataGot turns the reply into visual data shared by all series. DoSubscribe opens one trend
 * push job, and OnPushCache folds each push into the cached reply. That last step depends on the
 * prev_close value that DoRequest stored in the reply's ExtraData.
 */
using GalvoLin;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context;
using GalvoLin.Charting;
using Weldalio.Widgets.Analysis;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using System;
using GalvoLin.Abstractions;
using Weldalio.Core.Extension;

namespace Weldalio.Widgets.SeriesPacks
{
    public class TrendPercentagePack : SubscribeSeriesPackBase, ISeriesRequestable, ISecuritySettable, IDatetimeSettable
    {
        /// <summary>
        /// The same two fields, latest price and time, are used for both the request and the push
        /// subscription.
        /// </summary>
        private readonly List<QuoteField> fields = new List<QuoteField> { QuoteFields.latest, QuoteFields.date_time };
        public TrendPercentagePack(params SeriesVisual[] packs) : base(packs)
        {

        }

        public Security Security
        {
            get;
            set;
        }

        public DateTime Datetime { get; set; }

        /// <summary>
        /// True once the Security property no longer matches the snapshot, for example when the
        /// user switches security while a request is awaiting.
        /// </summary>
        private bool IsParamsChanged(Security oldSecurity)
        {
            return oldSecurity != Security ;
        }
        /// <summary>
        /// Evaluated on each access, so every call builds its own bad reply.
        /// </summary>
        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<SingleReplyData<DateTime>>();
        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            double pre_close = double.NaN;
            // Starts as a bad reply; every early return hands it back, and only the success path
            // marks it successful.
            var data = BadReplyData as SingleReplyData<DateTime>;

            // Snapshot of market and code, so later checks can detect that the Security property
            // was reassigned during an await.
            Security _security = new Security(Security.Market, Security.Code);
            if (Security.IsBad())
            {
                return data;
            }
            // Forces the rest of the method to continue asynchronously before the first change and
            // cancellation checks.
            await Task.Yield();
            if (IsParamsChanged(_security))
            {
                Logger.Prompt($"【DoRequest】:{_security.ToString()}IsParamsChanged");
                return data;
            }

            if (token.IsCancellationRequested)
            {
                Logger.Prompt($"【DoRequest】:{_security.ToString()}token.IsCancellationRequested");
                return data;
            }
            string _session;
            // The session text is cached per security; the today-time request is made only when no
            // session is stored yet, and its raw string is saved to the cache.
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(_security)))
            {
                DataResponseV2 rsp = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(_security, "").ConfigureAwait(false);
                if (IsParamsChanged(_security))
                {
                    return data;
                }
                if (token.IsCancellationRequested)
                {
                    Logger.Prompt($"【DoRequest】:token.IsCancellationRequested");
                    return data;
                }
                string result = rsp.AsString();
                time_zone_market_info_service.instance.SaveData(_security, result);

            }
            _session = time_zone_market_info_service.instance.GetSession(_security);

            var _TimeArgs = _security.GetTimeConvertArg();
            TradeTimeSpanCollection temp = null;
            // Trade time spans need a session; without one, null is stored as trade_time and an
            // error is logged, but the request goes on.
            if (!string.IsNullOrEmpty(_session))
            {

                temp = TradeTimeSpanCollectionHelper.GetTradeTime(_security.Market, _session, _TimeArgs);

            }
            else
            {
                Logger.Error("时间轴获取失败");
            }

            data.ExtraData[QuoteFields.trade_time] = temp;
            data.ExtraData[QuoteFields.security_name] = _security;

            var trueData = new Dictionary<DateTime, double>();
            try
            {
                // The previous close is stored in ExtraData before any later check, because
                // OnPushCache reads it from the cached reply to convert pushes.
                pre_close = await _security.RequestPreClose().ConfigureAwait(false);
                data.ExtraData[QuoteFields.prev_close] = pre_close;
                await Task.Yield();
                if (IsParamsChanged(_security))
                {
                    Logger.Prompt($"【DoRequest】:IsParamsChanged");
                    return data;
                }

                if (token.IsCancellationRequested)
                {
                    Logger.Prompt($"【DoRequest】:token.IsCancellationRequested");
                    return data;
                }
                Logger.Prompt("左侧小图请求" + _security.ToString() + "发送");
                var rsp = await Weldalio.Sdk.NewProtocol.DataCenter.RequestTrendV2(207, _security, "0", fields, true).ConfigureAwait(false);
                Logger.Prompt("左侧小图请求" + _security.ToString() + "回报成功");
                if (IsParamsChanged(_security))
                {
                    Logger.Prompt($"【DoRequest】:{_security.ToString()}IsParamsChanged");
                    return data;
                }

                if (token.IsCancellationRequested)
                {
                    Logger.Prompt($"【DoRequest】:{_security.ToString()}token.IsCancellationRequested");
                    return data;
                }
                // A NaN or zero previous close would make the percentage division meaningless, so
                // the reply stays bad.
                if (Double.IsNaN(pre_close) || pre_close == 0)
                {
                    Logger.Error("左侧小图昨收" + _security.ToString() + "获取失败");
                    return data;
                }

                TrendReplyData dataResult = new TrendReplyData(rsp, _TimeArgs);
                if (!dataResult.IsBad())
                {
                    if(dataResult.data.Count == 0)
                    {
                        Logger.Error($"【DoRequest】:{_security.ToString()}咋没数据呢");
                    }
                    foreach (TrendReplyDataItem item in dataResult.data)
                    {
                        // A missing latest price becomes the previous close, giving a change of 0.
                        var latest = item.field_values[QuoteFields.latest].ValueAsDouble();
                        if (Double.IsNaN(latest))
                        {
                            latest = pre_close;
                        }
                        // Fractional change per time. Example: previous close 10 and latest 10.5
                        // give (10.5 - 10) / 10 = 0.05. Rows with the same time overwrite each
                        // other.
                        trueData[item.date_time] = (latest - pre_close) * 1.0 / pre_close;

                    }
                    // Only this branch yields a successful reply; a bad trend result or an
                    // exception falls through to return the bad reply.
                    data.Success = true;
                    data.Data = trueData;
                    return data;
                }
                else
                {
                    Logger.Error($"【DoRequest】:{_security.ToString()}数据坏了吧");
                }
                
                
            }
            catch (Exception e)
            {
                // Any exception from the requests or parsing is logged and swallowed, and the
                // caller receives the bad reply.
                Logger.Error($"【DoRequest】:{_security.ToString()}哪里出问题了" + e.Message + e.InnerException?.Message);
            }
            
            return data;
        }

        /// <summary>
        /// Converts a good reply under its read lock. Bad replies and other reply types become
        /// empty visual data, so the series are cleared instead of keeping stale points.
        /// </summary>
        public override Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            ContextData trueResult = null;
            if (result is SingleReplyData<DateTime> dt)
            {
                Logger.Prompt($"【{"OnDataGot"}】:{context.Security}");
                if (!dt.IsBad())
                {
                    dt.SyncRoot.EnterReadLock();
                    try
                    {
                        trueResult = dt.Data.ToFormatVisualData();
                    }
                    finally
                    {
                        dt.SyncRoot.ExitReadLock();
                    }

                }

            }
            trueResult ??= new Dictionary<DateTime, double>().ToFormatVisualData();
            foreach (var item in this.SeriesVisuals)
            {
                // Every series visual of the pack is given the same visual data object.
                item.VisualData = trueResult;
            }
            return Task.FromResult(true);
            
        }

        public override List<DataPushJob> DoSubscribe()
        {
            // A bad security yields no push jobs, so nothing is subscribed.
            if (Security.IsBad())
            {
                return new List<DataPushJob>();
            }

            DataPushJob trendPushJob = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", Security, fields);
            
            return new List<DataPushJob>
            {
                 trendPushJob
            };
        }

        /// <summary>
        /// Applies one push to the cached reply and returns it, or returns a new bad reply when
        /// there is no usable cache or the push is for another security.
        /// </summary>
        public override async Task<SeriesReplyData> OnPushCache(DataPushJob push_job, DataResponse rsp)
        {
            
            var data = this.MakeBadReplyData<SingleReplyData<DateTime>>();

            SingleReplyData<DateTime> _cacheData = CacheData as SingleReplyData<DateTime>;
            if(_cacheData == null || _cacheData.IsBad)
            {
                Logger.Error($"【小图缓存坏了】");
                return data;
            }
            ConvertTimeArg _TimeArgs = Security.GetTimeConvertArg();
            TrendPushDataV2 result = new TrendPushDataV2(rsp as DataResponseV2, _TimeArgs);

            if (result.FullCode != Security)
            {
                return data;
            }
            try
            {

                // Only the first pushed row is used.
                var latest = result.data[0].field_values[QuoteFields.latest].ValueAsDouble();
                DateTime time = result.data[0].date_time;
                DateTime _time;
                // On the new-time path, seconds are dropped and a minute is added, so 09:30:25
                // becomes 09:31:00. If that lands on minute 1, as 10:00:40 becoming 10:01:00 does,
                // it is pulled back to 10:00:00. Otherwise seconds are simply dropped, so 09:30:25
                // becomes 09:30:00.
                if (time_zone_market_info_service.instance.IsNewTime(Security))
                {
                    _time = time.AddSeconds(-time.Second).AddMinutes(1);
                    if(_time.Minute == 1)
                    {
                        _time = _time.AddMinutes(-1);
                    }
                } else
                {
                    _time = time.AddSeconds(-time.Second);
                }
                
                object pre_close;
                // If the key is absent, pre_close stays null and the check below returns the cache
                // unchanged.
                _cacheData.ExtraData.TryGetValue(QuoteFields.prev_close, out pre_close);

                double dealPreClose;
                // Without a usable double previous close, the cache is returned unchanged.
                if (pre_close.IsBad() || !(pre_close is double))
                {
                    Logger.Error("小图 推送昨收获取失败");
                    return _cacheData ?? data;
                } else
                {
                    dealPreClose = (double)pre_close;
                }
                
                // A push that carries no update, or a bad price, counts as equal to the previous
                // close, giving a change of 0.
                if (latest.IsPushNoUpdate()  || latest.IsBad())
                {
                    latest = dealPreClose;
                }
                // Writes the change at the minute key, so pushes within the same minute update one
                // point; for example, previous close 20 and latest 19 store -0.05.
                _cacheData.UpdateData(_time, (latest - dealPreClose) * 1.0 / dealPreClose);
                return _cacheData;

            }
            catch (Exception e)
            {
                Logger.Error($"【OnPushCache】:{Security.ToString()}哪里出问题了" + e.Message + e.InnerException?.Message);
            }

            
            // Reached after an exception; the cache is returned as it was when the failure
            // occurred.
            return _cacheData ?? data;
        }

        
    }
}
