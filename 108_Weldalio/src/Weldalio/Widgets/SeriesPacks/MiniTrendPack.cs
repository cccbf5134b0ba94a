/*
 * Builds a small trend series for one security, where each point is the percentage change from the
 * previous close: (price − previous close) / previous close. DoRequest first gets the trading
 * session, either from the shared session store or by fetching and saving it. It then builds the
 * trade-time axis, requests the previous close and the day's trend, and returns the bad reply
 * object on every early exit. OnDataGot turns a reply into visual data and gives that same object
 * to every series visual. DoSubscribe registers a trend push, and OnPushCache writes each push as
 * one point into the cached reply from DoRequest.
 */
namespace Weldalio.Widgets.SeriesPacks
{
    using Weldalio.Context;
    using Weldalio.Core;
    using Weldalio.Core.Extension;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk;
    using GalvoLin;
    using GalvoLin.Abstractions;
    using GalvoLin.Charting;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;

    /// <summary>
    /// 迷你走势图组.
    /// </summary>
    public class MiniTrendPack : SubscribeSeriesPackBase, ISeriesRequestable, ISecuritySettable, IDatetimeSettable
    {
        /// <summary>
        /// Both the one-shot trend request and the push subscription ask for exactly these fields:
        /// the latest price and its timestamp.
        /// </summary>
        private readonly List<QuoteField> fields = new()
        {
            QuoteFields.latest,
            QuoteFields.date_time,
        };

        /// <summary>
        /// True when Security no longer matches the snapshot taken when the request began.
        /// DoRequest checks this after each await so it can drop results that belong to a security
        /// that has since been replaced.
        /// </summary>
        private bool IsParamsChanged(Security oldSecurity) => oldSecurity != this.Security;

        /// <summary>
        /// Time of the last accepted push. Because it starts at construction time, pushes that
        /// arrive within the first second are also dropped.
        /// </summary>
        private DateTime dateTime = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="MiniTrendPack"/> class.
        /// </summary>
        /// <param name="packs"></param>
        public MiniTrendPack(params SeriesVisual[] packs)
            : base(packs)
        {
        }

        /// <summary>
        /// 交易代码.
        /// </summary>
        public Security Security { get; set; }

        public DateTime Datetime { get; set; }

        /// <summary>
        /// 返回一个坏的数据类型.
        /// </summary>
        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<SingleReplyData<DateTime>>();

        /// <summary>
        /// 请求数据.
        /// </summary>
        /// <param name="token">Task停止令牌.</param>
        /// <returns></returns>
        public async Task<SeriesReplyData> DoRequest(System.Threading.CancellationToken token)
        {
            // Every early return hands back this bad reply. After the ExtraData assignments below,
            // it may already carry the axis, the security and the previous close.
            var data = this.BadReplyData as SingleReplyData<DateTime>;
            // Snapshot of Market and Code taken before any await, so later checks compare against
            // the security the request started with.
            Security context_security = new(Security.Market, Security.Code);
            if (Security.IsBad())
            {
                return data;
            }

            // Forces the rest of the method to run as a continuation, which gives a setter change
            // a chance to show up in the check that follows.
            await System.Threading.Tasks.Task.Yield();
            if (this.IsParamsChanged(context_security))
            {
                Logger.Prompt($"【DoRequest】:{context_security}IsParamsChanged", true);
                return data;
            }

            if (token.IsCancellationRequested)
            {
                Logger.Prompt($"【DoRequest】:{context_security}token.IsCancellationRequested", true);
                return data;
            }
            // The shared session store is read first. Only an empty session triggers a network
            // fetch, whose result is saved and then read back below, so both paths use the stored
            // value.
            var session = time_zone_market_info_service.instance.GetSession(context_security);
            if (string.IsNullOrEmpty(session))
            {
                var rspSession = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(context_security).ConfigureAwait(false);
                if (this.IsParamsChanged(context_security))
                {
                    return data;
                }

                if (token.IsCancellationRequested)
                {
                    Logger.Prompt("【DoRequest】:token.IsCancellationRequested", true);
                    return data;
                }
                var sessionValue = rspSession.AsString();
                time_zone_market_info_service.instance.SaveData(context_security, sessionValue);
            }
            session = time_zone_market_info_service.instance.GetSession(context_security);

            var convertTimeArg = context_security.GetTimeConvertArg();
            TradeTimeSpanCollection trade_time_chart = null;
            if (!string.IsNullOrEmpty(session))
            {
                // Without a session the axis stays null, and that null is still written to
                // ExtraData.
                trade_time_chart = TradeTimeSpanCollectionHelper.GetTradeTime(context_security.Market, session, convertTimeArg);
            }
            else
            {
                Logger.Error("时间轴获取失败", true);
            }

            // Written before the trend request, so even a failed reply carries the axis and the
            // security.
            data.ExtraData[QuoteFields.trade_time] = trade_time_chart;
            data.ExtraData[QuoteFields.security_name] = context_security;
            Dictionary<DateTime, double> trueData = new();
            try
            {
                var pre_close = await context_security.RequestPreClose().ConfigureAwait(false);
                data.ExtraData[QuoteFields.prev_close] = pre_close;
                await System.Threading.Tasks.Task.Yield();
                if (this.IsParamsChanged(context_security))
                {
                    Logger.Prompt("【DoRequest】:IsParamsChanged", true);
                    return data;
                }

                if (token.IsCancellationRequested)
                {
                    Logger.Prompt("【DoRequest】:token.IsCancellationRequested", true);
                    return data;
                }

                Logger.Prompt($"左侧小图请求{context_security}发送", true);

                var trendRsp = await NewProtocol.DataCenter.RequestTrendV2(207, context_security, date: "0", this.fields).ConfigureAwait(false);
                Logger.Prompt($"左侧小图请求{context_security}回报成功", true);
                if (this.IsParamsChanged(context_security))
                {
                    Logger.Prompt($"【DoRequest】:{context_security}IsParamsChanged", true);
                    return data;
                }
                if (token.IsCancellationRequested)
                {
                    Logger.Prompt($"【DoRequest】:{context_security}token.IsCancellationRequested", true);
                    return data;
                }
                // Checked only after the trend reply arrives. It rejects a missing previous close
                // or a zero one, which would otherwise divide by zero in the ratio below.
                if (double.IsNaN(pre_close) || pre_close == 0)
                {

                    Logger.Error($"左侧小图昨收{context_security}获取失败", true);
                    AddTradeLog($"左侧小图昨收{context_security}获取失败");
                    return data;
                }

                TrendReplyData trendReplyData = new(trendRsp, convertTimeArg);
                if (!trendReplyData.IsBad())
                {
                    if (trendReplyData.data.Count == 0)
                    {
                        Logger.Error($"【DoRequest】:{context_security}咋没数据呢", true);
                        AddTradeLog($"【DoRequest】:{context_security}没数据");
                    }

                    foreach (TrendReplyDataItem item in trendReplyData.data)
                    {
                        // A NaN price is replaced by the previous close, so that minute plots as 0
                        // change instead of leaving a gap.
                        var price_value = item.field_values[QuoteFields.latest].ValueAsDouble();
                        if (double.IsNaN(price_value))
                        {
                            price_value = pre_close;
                        }

                        // Example: previous close 10 and latest 10.5 give (10.5 − 10) / 10 = 0.05.
                        // If two items share a timestamp, the later one overwrites the earlier.
                        trueData[item.date_time] = ((price_value - pre_close) * 1.0) / pre_close;
                    }

                    data.Success = true;
                    data.Data = trueData;
                    return data;
                }
                else
                {
                    Logger.Error($"【DoRequest】:{context_security}数据坏了吧", true);
                    AddTradeLog($"【DoRequest】:{context_security}数据坏了吧");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and traced, then control falls through to the final return
                // of the bad reply.
                Logger.Error($"【DoRequest】:{context_security}哪里出问题了{e.Message}{e.InnerException?.Message}", true);
                AddTradeLog($"【DoRequest】:{context_security}哪里出问题了{e.Message}{e.InnerException?.Message}");
            }

            return data;
        }

        private void AddTradeLog(string logTypeString)
        {
            // Records a trace entry with fixed identifiers; only the message text varies between
            // callers.
            TraceIDControl.Instance.AddTraceID("MiniTrendPackTimeOut", 10000154, "小图超时", "1012", logTypeString);
        }

        /// <summary>
        /// 收到数据事件.
        /// </summary>
        /// <param name="context">ChartContext.</param>
        /// <param name="result">SeriesReplyData.</param>
        /// <returns></returns>
        public override Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            ContextData visualData = null;
            if (result is SingleReplyData<DateTime> data)
            {
                Logger.Prompt($"【OnDataGot】:{context.Security}", true);
                if (!data.IsBad())
                {
                    // The read lock on SyncRoot is held while the dictionary is converted, so the
                    // conversion reads data under that lock.
                    data.SyncRoot.EnterReadLock();
                    try
                    {
                        visualData = data.Data.ToFormatVisualData();
                    }
                    finally
                    {
                        data.SyncRoot.ExitReadLock();
                    }

                }
            }

            // A bad or mistyped reply becomes an empty series, so the visuals are cleared rather
            // than left showing the previous security.
            visualData ??= new Dictionary<DateTime, double>().ToFormatVisualData();

            // All visuals receive the same visualData instance.
            foreach (SeriesVisual item in this.SeriesVisuals)
            {
                item.VisualData = visualData;
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// 订阅数据.
        /// </summary>
        /// <returns></returns>
        public override List<DataPushJob> DoSubscribe()
        {
            // A bad security gets an empty job list, so nothing is subscribed.
            if (this.Security.IsBad())
            {
                return new List<DataPushJob>();
            }

            var subscriber = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", this.Security, this.fields);
            return new List<DataPushJob>
            {
                subscriber,
            };
        }

        public override async Task<SeriesReplyData> OnPushCache(DataPushJob push_job, DataResponse rsp)
        {
            var badData = this.BadReplyData;
            // Pushes only update the reply cached from DoRequest. Without a good cached reply,
            // each push is rejected.
            if (this.CacheData is not SingleReplyData<DateTime> result_data || result_data.IsBad)
            {
                Logger.Error("【小图缓存坏了】", true);
                return badData;
            }
            // Throttle: a push arriving less than one second after the last accepted push is
            // dropped. The timestamp is reset only after the security check passes.
            if ((DateTime.Now - dateTime).TotalSeconds < 1)
            {
                return badData;
            }
            var convertTimeArg = this.Security.GetTimeConvertArg();
            TrendPushDataV2 data = new(rsp as DataResponseV2, convertTimeArg);

            // Pushes for any other security are ignored.
            if (data.FullCode != this.Security)
            {
                return badData;
            }

            this.dateTime = DateTime.Now;
            // Only the first pushed item is used. The TryGetValue result is discarded, and the
            // IsBad check below decides whether a price exists.
            _ = data.data[0].field_values.TryGetValue(QuoteFields.latest, out FieldValue price_field);

            var price_value = double.NaN;
            if (!price_field.IsBad())
            {
                price_value = price_field.ValueAsDouble();
            }

            var date_key = data.data[0].date_time;
            DateTime DateKey;
            // In this branch the key has its seconds removed and is moved to the next minute, so
            // 09:31:25 becomes 09:32. A result whose minute is 1 is moved back instead, so
            // 10:00:40 stays at 10:00.
            if (time_zone_market_info_service.instance.IsNewTime(this.Security))
            {
                DateKey = date_key.AddSeconds(-date_key.Second).AddMinutes(1);
                if (DateKey.Minute==1)
                {
                    DateKey = DateKey.AddMinutes(-1);
                }
            }
            else
            {
                // Otherwise only the seconds are removed, so 09:31:25 becomes 09:31.
                DateKey = date_key.AddSeconds(-date_key.Second);
            }
            // Starts as the aligned key; FilterTrendData may replace it with the session start.
            DateTime startTime = DateKey;
            this.FilterTrendData(DateKey, ref startTime);
            try
            {
                result_data.ExtraData.TryGetValue(QuoteFields.prev_close, out var pre_close_obj);
                double pre_close;
                // The previous close comes from the ExtraData that DoRequest stored. If it is
                // absent or not a double, the cache is returned unchanged.
                if (!pre_close_obj.IsBad() && pre_close_obj is double)
                {
                    pre_close = (double)pre_close_obj;
                }
                else
                {
                    Logger.Error($"小图 推送昨收获取失败", true);
                    return result_data ?? badData;
                }

                // A price marked as no update, or a bad one, leaves the cached series as it is.
                if (price_value.IsPushNoUpdate())
                {
                    return result_data ?? badData;
                }

                if (price_value.IsBad())
                {
                    return result_data ?? badData;
                }

                // Uses the same ratio as DoRequest. Example: previous close 20 and price 19 give
                // (19 − 20) / 20 = −0.05 at startTime.
                result_data.UpdateData(startTime, ((price_value - pre_close) * 1.0) / pre_close);
                return result_data;
            }
            catch (Exception e)
            {
                Logger.Error($"【OnPushCache】:{Security}哪里出问题了{e.Message}{e.InnerException?.Message}", true);
                return result_data ?? badData;
            }
        }

        /// <summary>
        /// Parses the first comma-separated session entry as yyyyMMddHHmm, and only when the
        /// session has at least four entries. A key at or before that start time is moved onto the
        /// start, so pushes before the open land on the first point.
        /// </summary>
        private void FilterTrendData(DateTime date_key, ref DateTime StartTime)
        {
            var session = time_zone_market_info_service.instance.GetSession(this.Security);
            if (string.IsNullOrEmpty(session))
            {
                return;
            }

            var times = session.Split(',');
            if (times.Length >= 4)
            {
                var start_time = times[0];
                try
                {
                    // If parsing fails, the value is DateTime.MinValue, so the comparison below
                    // does not move the key.
                    DateTime.TryParseExact(start_time, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, DateTimeStyles.None, out var trade_start_time);
                    if (date_key.Ticks <= trade_start_time.Ticks)
                    {
                        StartTime = trade_start_time;
                    }
                }
                catch
                {
                    Logger.Error("start_time: " + start_time, true);
                    Logger.Error("小图 时间轴未取到", true);
                }
            }
        }
    }
}
