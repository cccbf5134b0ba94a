/*
 * Turns pushed intraday-trend and realtime quote packets into per-minute items in a cached
 * TrendReplyData. It also loads the initial trend and realtime snapshot, or one past day's trend,
 * on request. Both push handlers derive a minute key from the packet time and pass the fields to
 * DealCacheReplyData. That method drops packets whose cumulative volume or amount is below the
 * stored float-window sums, snaps the key to the x axis, and then either updates the matching item
 * or appends a new one, filling any skipped minutes. The per-security float-window dictionary
 * supplies the previous minute's sums and position, so nothing is merged for a security until it
 * has an entry there. RequestDataAsync sets trendReplyData, trendReplyDataCache, data_ex and
 * pre_close, which the push path then extends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Common;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Logger = Weldalio.Core.Protocols.Logger;
using Weldalio.DataVisualization.Interface;
using Microsoft.Scripting.Runtime;
using Google.Protobuf;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Weldalio.Sdk.Apm;

namespace Weldalio.DataVisualization
{
    public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, ITrendLimitDataProvider
    {
        /// <summary>
        /// 错误的分时推送数据过滤，过滤成交量或成交额小于前一个点累计值的数据
        /// </summary>
        /// <param name="now_time">当前时间</param>
        /// <param name="pretime">前一个分钟</param>
        /// <param name="field_values">分时推送面板数据字段</param>
        /// <param name="sec">证券</param>
        /// <returns>过滤或者不过滤</returns>
        private bool IllegalDataFilter(DateTime now_time, DateTime pretime, Dictionary<QuoteField, FieldValue> field_values, Security sec)
        {
            #region 过滤异常成交量极少数的情况

            // The bool result of TryGetValue is ignored; the out value is read whether or not the
            // field was present.
            field_values.TryGetValue(QuoteFields.transaction_volume, out var changeFiledValue);
            var changeValue = changeFiledValue.ValueAsDouble();

            // 注意：现货金银分时推送的前一条量会存在大于当前量的情况，所以前一条量大于当前量的情况下跳过当前包
            bool isIllegalVolume = false;
            double prevolume = 0;
            #endregion


            #region 异常成交额的过滤
            field_values.TryGetValue(QuoteFields.transaction_amount, out var changeAmountFiledValue);
            var changeAmount = changeAmountFiledValue.ValueAsDouble();

            // 注意：现货白银分时推送的前一条成交额会存在大于当前量的情况，所以前一条量大于当前量的情况下跳过当前包
            bool isIllegalAmount = false;
            double preamount = 0;
            #endregion
            double volume = 0;
            double amount = 0;
            // The reference sums come from the float-window entry for the packet's own minute if
            // there is one, otherwise from the previous minute; with neither, the packet passes
            // unfiltered.
            FloatWindowDic.TryGetValue(sec, out var timeLastValues);
            if (timeLastValues != null && timeLastValues.ContainsKey(now_time))
            {
                volume = timeLastValues[now_time].sum_transaction_volume;
                amount = timeLastValues[now_time].sum_transaction_amount;
            }
            else if (timeLastValues != null && timeLastValues.ContainsKey(pretime))
            {
                volume = timeLastValues[pretime].sum_transaction_volume;
                amount = timeLastValues[pretime].sum_transaction_amount;
            }
            else
            {
                return false;
            }

            // Volume and amount are treated as running totals, so an incoming value below the
            // stored sum counts as bad. Example: stored sum 1500 and pushed 1200 flags the packet
            // and it is dropped, while a pushed value of 1500 or more passes. A value of
            // double.MinValue is excluded, so that value never flags a packet.
            isIllegalVolume = changeValue < volume && changeValue != double.MinValue;
            prevolume = volume;
            isIllegalAmount = changeAmount < amount && changeAmount != double.MinValue;
            preamount = amount;

            // The non-short-circuit | evaluates both flags; if either is true, both pairs of
            // values are logged.
            if (isIllegalVolume | isIllegalAmount)
            {
                Logger.Error(
                    $"{nameof(TrendDataHandler)} -> IllegalDataFilter -> 非法数据: Security={sec}, Time={now_time:HH:mm:ss}, " +
                    $"Volume={changeValue}, PreVolume={prevolume}, Amount={changeAmount}, PreAmount={preamount}", true);
            }

            // A true result makes DealCacheReplyData discard the whole packet, not just the bad
            // field.
            return isIllegalVolume | isIllegalAmount;
        }

        /// <summary>
        /// 是否关注盘前集合竞价时间
        /// </summary>
        internal void SetAuctionState(bool state)
        {
            // Read by GeFloatWindowData: while true, dates inside the auction range resolve to the
            // last float-window entry instead of an exact match.
            _isAuctionShow = state;
        }

        /// <summary>
        /// 是否关注盘后集合竞价时间
        /// </summary>
        internal void SetAuctionCloseState(bool state)
        {
            _isAuctionCloseShow = state;
        }

        #region 分时推送数据处理

        /// <summary>
        /// Only reply[0] is processed. An empty reply throws inside the try and is logged, and any
        /// further entries in the list are ignored.
        /// </summary>
        protected virtual void CacheTrendPushedData(IList<Dictionary<QuoteField, object>> reply, TrendReplyData cachedData, Security sec)
        {
            try
            {
                var changeDic = reply[0];
                double newValue = changeDic[QuoteFields.latest].ValueAsDouble();
                if (double.IsNaN(newValue) || newValue == 0 || newValue == double.MinValue)
                {
                    newValue = GridBaseLineValue;
                }

                // The packet time comes from date_time; GetDateTime falls back to the current UTC
                // time when that field is missing.
                DateTime changeTime = GetDateTime(changeDic);
                DateTime trueTime;
                DateTime changeFilterTime = default;
                if (time_zone_market_info_service.instance.IsNewTime(sec))
                {
                    // FilterTrendData may supply a replacement minute through changeFilterTime;
                    // when it returns true, that value is used unchanged.
                    if (FilterTrendData(changeTime, sec, ref changeFilterTime))
                    {
                        trueTime = changeFilterTime;
                    }
                    else
                    {
                        // Rounds up to the next whole minute: seconds are removed, a minute is
                        // added, and rebuilding the DateTime drops milliseconds. Example:
                        // 09:30:15.200 becomes 09:31:00, and an exact 09:30:00 also becomes
                        // 09:31:00.
                        var dateTimeMinute = changeTime.AddSeconds(-changeTime.Second).AddMinutes(1);
                        trueTime = new DateTime(dateTimeMinute.Year, dateTimeMinute.Month, dateTimeMinute.Day, dateTimeMinute.Hour, dateTimeMinute.Minute, 0);

                        // 美股夏令时开端特殊处理，时间是24小时制的所以不过滤以16:01来显示
                        if (trueTime.Minute == 1 && trendXAxisHandler.GetXAxis().DateTimeToIndex(trueTime) < 0)
                        {
                            // A rounded hh:01 time that is not on the x axis is pulled back one
                            // minute, e.g. 16:01 becomes 16:00, so the point still lands on the
                            // axis.
                            trueTime = trueTime.AddMinutes(-1);
                        }
                    }
                }
                else if (FilterTrendData(changeTime, sec, ref changeFilterTime))
                {
                    trueTime = changeFilterTime;
                }
                else
                {
                    // Other markets floor to the minute start; only whole seconds are removed, so
                    // any milliseconds stay in the key.
                    trueTime = changeTime.AddSeconds(-changeTime.Second);
                }

                // Raw values are wrapped into FieldValue so that both push paths share
                // DealCacheReplyData.
                DealCacheReplyData(sec, trueTime, changeDic.ToDictionary(p => p.Key, p => new FieldValue(p.Value)), cachedData);
            }
            catch (Exception ex)
            {
                // Errors are logged and reported to APM but not rethrown, so the exception does
                // not propagate to the push caller.
                Logger.Error($"{nameof(TrendDataHandler)} -> {nameof(CacheTrendPushedData)} -> {ex}", true);

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(TrendDataHandler),
                    Business = nameof(CacheTrendPushedData),
                    Message = "分时推送回来的数据处理"
                }, ex);
            }
        }

        /// <summary>
        /// Converts a DateTimeOffset to UTC and returns a DateTime as it is, without adjusting its
        /// Kind. The current UTC time is used when the field is missing or of another type.
        /// </summary>
        private static DateTime GetDateTime(Dictionary<QuoteField, object> push_item)
        {
            if (push_item.TryGetValue(QuoteFields.date_time, out object obj_time))
            {
                if (obj_time is DateTimeOffset)
                {
                    return ((DateTimeOffset)obj_time).UtcDateTime;
                }
                if (obj_time is DateTime)
                {
                    DateTime time = (DateTime)obj_time;
                    return time;
                }
            }
            return DateTime.UtcNow;
        }

        private void CacheRealtimePushedData(IDictionary<QuoteField, object> datalist, TrendReplyData cachedData, Security sec)
        {
            // 熔断触发时datalist为null 需要return出来，添加判断，避免钩子程序崩溃
            try
            {
                // An empty dictionary is skipped as well, since there is nothing to merge.
                if (datalist == null || !datalist.Any())
                {
                    return;
                }
                // The user setting decides whether timestamps are converted to exchange-local
                // time; only the exact string "true" enables it.
                bool isExchangeTime = personal_center.instance.GetValue("function_set/other_settle/exchange_local_time") == "true";
                ConvertTimeArg convertTimeArg = Helpers.GetTimeConvertArg(sec, isExchangeTime, sec);
                // date_time is preferred over Extr as the timestamp source. With neither present
                // the packet is dropped, because no minute can be derived.
                if (datalist.ContainsKey(QuoteFields.date_time))
                {
                    convertTimeArg.TimeStamp = datalist[QuoteFields.date_time].ValueAsInt64();
                }
                else if (datalist.ContainsKey(QuoteFields.Extr))
                {
                    convertTimeArg.TimeStamp = datalist[QuoteFields.Extr].ValueAsInt64();
                }
                else
                {
                    return;
                }
                var change_time = convertTimeArg.PushTimeStampToDateTime();
                DateTime trueTime;
                DateTime changeFilterTime = default;
                if (time_zone_market_info_service.instance.IsNewTime(sec))
                {
                    if (FilterTrendData(change_time, sec, ref changeFilterTime))
                    {
                        trueTime = changeFilterTime;
                    }
                    else
                    {
                        // Ceiling to the minute: subtracting 1 ms before truncating keeps an exact
                        // boundary in its own minute. Example: 09:30:00.000 stays 09:30, while
                        // 09:30:00.001 becomes 09:31. This differs from CacheTrendPushedData,
                        // which always advances to the next minute.
                        DateTime now_time = change_time.AddMinutes(1).AddMilliseconds(-1);
                        var dateTimeMinute = now_time;
                        trueTime = new DateTime(dateTimeMinute.Year, dateTimeMinute.Month, dateTimeMinute.Day, dateTimeMinute.Hour, dateTimeMinute.Minute, 0);

                        // 美股夏令时开端特殊处理，时间是24小时制的所以不过滤以16:01来显示
                        if (trueTime.Minute == 1 && trendXAxisHandler.GetXAxis().value_to_index(trueTime) < 0)
                        {
                            trueTime = trueTime.AddMinutes(-1);
                        }
                    }
                }
                else
                {
                    // Outside new-time markets the filtered time wins; otherwise only the seconds
                    // are dropped, as in the trend push path.
                    trueTime = FilterTrendData(change_time, sec, ref changeFilterTime) ?
                        changeFilterTime : change_time.AddSeconds(-change_time.Second);
                }

                var subscribe_fields = new Dictionary<QuoteField, FieldValue>();
                var realtime_fields = GetRealtimeSubscribeFields(sec);
                foreach (var item in datalist)
                {
                    var field = item.Key;
                    // Entries with a null key are skipped rather than stored.
                    if (field == null)
                    {
                        continue;
                    }

                    // full_code is stored as its string form; every other value is wrapped as
                    // received.
                    subscribe_fields[field] = field.Equals(QuoteFields.full_code) ?
                        new FieldValue(item.Value.ToString()) : new FieldValue(item.Value); //对全码做特殊处理
                }

                DealCacheReplyData(sec, trueTime, subscribe_fields, cachedData);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString(), true);

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(TrendDataHandler),
                    Business = nameof(CacheRealtimePushedData),
                    Message = "实时数据推送回来的数据处理"
                }, ex);
            }
        }

        /// <summary>
        /// Merges one packet into cachedData at date_key. If the float-window dictionary has no
        /// entry for the security, the method returns before anything is filtered or merged.
        /// </summary>
        private void DealCacheReplyData(Security security, DateTime date_key, Dictionary<QuoteField, FieldValue> fieldValues, TrendReplyData cachedData)
        {
            try
            {
                DateTime minuteTime = DateTime.MinValue;
                bool isExite = FloatWindowDic.TryGetValue(security, out var flotWindows);

                if (flotWindows == null)
                {
                    return;
                }

                // 遍历拿到最新一条分时时间
                foreach (var temp in flotWindows)
                {
                    // minuteTime ends as the latest float-window key strictly before date_key, or
                    // DateTime.MinValue when there is none. Example: keys 09:30, 09:31 and 09:33
                    // with date_key 09:33 give 09:31.
                    if (temp.Key < date_key && temp.Key > minuteTime)
                    {
                        minuteTime = temp.Key;
                    }
                }

                if (IllegalDataFilter(date_key, minuteTime, fieldValues, security))
                {
                    return;
                }

                // A position of double.MinValue is replaced by the previous minute's float-window
                // position. This changes the caller's dictionary, which is later stored in the
                // cached item.
                if (fieldValues.ContainsKey(QuoteFields.position))
                {
                    if (fieldValues[QuoteFields.position].ValueAsDouble() == double.MinValue &&
                        flotWindows.ContainsKey(minuteTime))
                    {
                        fieldValues[QuoteFields.position] = new FieldValue(flotWindows[minuteTime].position);
                    }
                }

                // 数据判空，分时线定位失败的情况
                if (cachedData == null || cachedData.data.Count == 0 || trend_series_data.Points.Count == 0)
                {
                    return;
                }

                // The key is snapped to the x axis's own DateTime for its index. An index below
                // zero or above the scale count falls back to the last cached item's time, so the
                // packet then updates that item.
                int index = trendXAxisHandler.GetIndexByDatetime(date_key);
                if (index < 0 || index > trendXAxisHandler.GetScalesCount())
                {
                    date_key = cachedData.data.Last().date_time;
                }
                else
                {
                    date_key = trendXAxisHandler.GetDatetimeByIndex(index);
                }


                bool isNew = true;
                TrendReplyDataItem tempt = null;
                // Scans for the previous-minute item, kept as the source for gap filling, and for
                // the item at date_key. A match overwrites only the incoming fields and keeps the
                // others. The loop stops at the match, so tempt is set only if the previous-minute
                // item appears earlier in the list.
                foreach (var trend_reply_data in cachedData.data)
                {
                    if (trend_reply_data.date_time == minuteTime)
                    {
                        tempt = trend_reply_data;
                    }

                    var localTime = date_key;
                    if (trend_reply_data.date_time == localTime)
                    {
                        foreach (var field_value in fieldValues)
                        {
                            trend_reply_data.field_values[field_value.Key] = field_value.Value;
                        }

                        isNew = false;
                        break;
                    }
                }

                // No item exists for this minute yet, so skipped minutes are filled first and the
                // new item is appended after them.
                if (isNew)
                {
                    int indexCurrentsec = trendXAxisHandler.GetXAxis().DateTimeToIndex(date_key);

                    int indexEndsec1 = trendXAxisHandler.GetXAxis().DateTimeToIndex(minuteTime);

                    // Filling needs a real previous minute and at least one missing index.
                    // Example: previous at index 10 and new at 13 add items for 11 and 12 built
                    // from the previous item's field_values, then the new item at 13. Nothing is
                    // filled when the previous-minute item is not in the cache.
                    if (((indexCurrentsec - indexEndsec1) >= 2) && !minuteTime.Equals(DateTime.MinValue))
                    {
                        for (int i = indexEndsec1 + 1; i < indexCurrentsec; i++)
                        {
                            var time = trendXAxisHandler.GetXAxis().IndexToDateTime(i);
                            if (tempt != null)
                            {
                                // Every append to cachedData.data in this method is made under
                                // _lock.
                                lock (_lock)
                                {
                                    cachedData.data.Add(new TrendReplyDataItem(time, tempt.field_values, true));
                                }
                            }
                        }
                    }

                    var item_dynamic = new TrendReplyDataItem(date_key, fieldValues, true);
                    lock (_lock)
                    {
                        cachedData.data.Add(item_dynamic);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("DealCacheReplyData Error " + ex.ToString(), true);

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(TrendDataHandler),
                    Business = nameof(DealCacheReplyData)
                }, ex);
            }
        }

        #endregion




        /// <summary>
        /// 请求历史分时的数据
        /// </summary>
        private async Task RequestHistoryTrendDataAsync(Security reqSecurity)
        {
            // Loads one past day's trend for _historyTrendDate, sets the baseline, rewrites the
            // session strings to that day and replaces trendReplyData. If either data or data_ex
            // is missing, nothing is changed.
            var historyTrendReplyData = await GetPerDayRequestAsync(reqSecurity, GetFormattedDateTimeStr(_historyTrendDate));
            if (historyTrendReplyData.data == null || historyTrendReplyData.data_ex == null)
            {
                return;
            }

            string yesterdayDateStr = "";
            string historyStr = GetFormattedDateTimeStr(_historyTrendDate);
            // A stored previous-day close takes priority when it is non-zero, not NaN and has a
            // date string. In that case the sessions keep that date through yesterdayDateStr.
            if (_yesterdayPreClose != 0 && _yesterdayStr != "" && !double.IsNaN(_yesterdayPreClose))
            {
                yesterdayDateStr = _yesterdayStr;
                pre_close = _yesterdayPreClose;

                //初始化基准线
                GridBaseLineValue = _yesterdayPreClose;
            }
            else if (historyTrendReplyData.data_ex.ContainsKey(QuoteFields.prev_close) ||
                     historyTrendReplyData.data_ex.ContainsKey(QuoteFields.pre_settlement))
            {
                // This indexer falls back to pre_settlement when prev_close is absent, because the
                // branch can also be entered when only pre_settlement is present.
                var resultValueTemp = historyTrendReplyData.data_ex[historyTrendReplyData.data_ex.ContainsKey(QuoteFields.prev_close) ? QuoteFields.prev_close : QuoteFields.pre_settlement];
                double resultValue = resultValueTemp.ValueAsDouble();
                // Options and markets whose rise percent is based on the previous settlement
                // prefer pre_settlement, falling back to prev_close.
                if (security.Market.IsOption() || security.Market.IsCalRisePercentByPreSettle())
                {
                    resultValueTemp = historyTrendReplyData.data_ex[historyTrendReplyData.data_ex.ContainsKey(QuoteFields.pre_settlement) ? QuoteFields.pre_settlement : QuoteFields.prev_close];
                    resultValue = resultValueTemp.ValueAsDouble();
                }

                // In this branch the same value becomes the baseline, pre_settlement and
                // pre_close, and the history date is used as the previous-day date.
                GridBaseLineValue = resultValue;

                pre_settlement = GridBaseLineValue;
                yesterdayDateStr = historyStr;
                pre_close = GridBaseLineValue;
            }

            // The realtime snapshot is fetched after the baseline is set, and is stored through
            // CachePreRealtimeData.
            var realtime_data_request = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(
                new List<Security>() { reqSecurity }, GetPreRequestField(reqSecurity), "");

            preReplyData = new RealtimeReplyDataWithCache(realtime_data_request,
                new List<Security>() { reqSecurity }, GetPreRequestField(reqSecurity));

            CachePreRealtimeData(preReplyData.Data, security, false);


            // Sessions arrive as a comma-separated list. lastTimeStr is the last session with its
            // final four characters removed, or the history date when no usable session exists.
            var windowStr = time_zone_market_info_service.instance.GetSession(security);
            string[] names = windowStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sb = new StringBuilder();
            string lastTimeStr;
            if (names.Length != 0 && names[names.Length - 1].Length > 3)
            {
                lastTimeStr = names[names.Length - 1].Substring(0, names[names.Length - 1].Length - 4);
            }
            else
            {
                lastTimeStr = historyStr;
            }

            foreach (var str in names)
            {
                sb.Append(str + ",");
            }

            // When the latest day is shown and it matches the last session, the session string is
            // applied as it is.
            if (_isLatestDay && historyStr == lastTimeStr && !string.IsNullOrEmpty(sb.ToString()))
            {
                var timeConvertArgs = GetTimeConvertArg(security);
                TradeTimeSpanCollectionHelper.ChangeTradeTime(security.Market, sb.ToString(), timeConvertArgs);
                BaseXAxisHandler.SetTradeTimeSpan(security.Market.Info.TradeTime);
            }
            else
            {
                sb = new StringBuilder();
                foreach (var str in names)
                {
                    // Otherwise each session's leading date part is replaced. Sessions whose first
                    // eight characters differ from lastTimeStr take yesterdayDateStr, the rest
                    // take the history date, and the text after that prefix length is kept.
                    if (str.Substring(0, 8) != lastTimeStr)
                    {
                        sb.Append(yesterdayDateStr + str.Substring(yesterdayDateStr.Length, str.Length - yesterdayDateStr.Length) + ",");
                    }
                    else
                    {
                        sb.Append(historyStr + str.Substring(historyStr.Length, str.Length - historyStr.Length) + ",");
                    }
                }

                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    var timeConvertArgs = GetTimeConvertArg(security);
                    TradeTimeSpanCollectionHelper.ChangeTradeTime(security.Market, sb.ToString(), timeConvertArgs);
                    BaseXAxisHandler.SetTradeTimeSpan(security.Market.Info.TradeTime);
                }

                // The x axis session collection is rebuilt from the times of the history items.
                var arraylist = new List<DateTime>();
                foreach (var item in historyTrendReplyData.data)
                {
                    arraylist.Add(item.date_time);
                }

                BaseXAxisHandler.SetTradeSessionCollection(arraylist);
            }


            // trendReplyData is replaced only after the axis sessions and baseline have been
            // updated.
            trendReplyData = historyTrendReplyData;
        }

        private async Task<TrendReplyData> GetTrendReplyDataAsync(Security reqSecurity)
        {
            // Time conversion follows _isShowExchangeTime.
            ConvertTimeArg timeConvertArgs = Helpers.GetTimeConvertArg(reqSecurity, _isShowExchangeTime, reqSecurity);

            var requestFields = GetTrendRequestField(reqSecurity);
            // Hong Kong markets use the intraday request from offset 0 to the latest point, with
            // the conversion time zone forced to 0.
            if (reqSecurity.Market.IsOneOfHongkong())
            {
                timeConvertArgs = Helpers.GetTimeConvertArg(reqSecurity, _isShowExchangeTime, reqSecurity);
                timeConvertArgs.TimeZone = 0;
                var timeRange = DataAccessor.ParameterFactory.Builders.CreateTimeRange().FromOffSet(0).ToLatest().Build();
                var parameters = DataAccessor.ParameterFactory.Trend.Create(reqSecurity, requestFields, timeRange);
                
                // ConfigureAwait(false) lets the rest of this method continue on a thread-pool
                // thread.
                var hk = await DataAccessor.RequestIntradayTrendDataAsync(parameters)
                    .ConfigureAwait(false);

                // An empty reply yields a TrendReplyData with no items and only full_code in
                // data_ex, so callers get an object rather than null.
                if (hk.Data == null || hk.Data.Count <= 0)
                {
                    Logger.Error($"{reqSecurity} GetTrendReplyDataAsync empty!!!", true);

                    return new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>
                    {
                        [QuoteFields.full_code] = new FieldValue(reqSecurity.ToString())
                    });
                }

                return new TrendReplyData(new[] { hk }, timeConvertArgs);
            }

            // Other markets use RequestTrendV2; a missing request or a timed-out response produces
            // the same empty placeholder.
            var trend_data = await NewProtocol.DataCenter.RequestTrendV2(
                207, reqSecurity, "0",
                requestFields).ConfigureAwait(false);
            if (trend_data.Request != null && !trend_data.IsTimeOutResponse)
            {
                return new TrendReplyData(trend_data, timeConvertArgs);
            }

            return new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>
            {
                [QuoteFields.full_code] = new FieldValue(reqSecurity.ToString())
            });

        }

        /// <summary>
        /// Loads the trend and realtime snapshot for the current security. A bad security, or one
        /// that is not the current one, is ignored.
        /// </summary>
        public virtual async Task RequestDataAsync(Security reqSecurity)
        {
            if (Security.IsNullOrBad(reqSecurity) || !reqSecurity.Equals(security))
            {
                return;
            }

            if (_isHistoryTrend)
            {
                await RequestHistoryTrendDataAsync(reqSecurity);
                return;
            }

            // 已经缓存了准实时和分时的请求后处理，这个请求可能是重复的分时或者准实时请求，所以进行拦截剔除掉
            if (trendReplyData != null && trendReplyDataCache != null)
            {
                return;
            }

            // The realtime and trend requests run concurrently, and both are awaited before either
            // result is used.
            var realtime_parameters = DataAccessor.ParameterFactory.Realtime.Create(reqSecurity, GetPreRequestField(reqSecurity));
            var realtime_request_task = DataAccessor.RequestRealtimeDataAsync(realtime_parameters);
            var requestFields = GetTrendRequestField(reqSecurity);
            var trend_request_task = GetTrendReplyDataAsync(reqSecurity);

            await Task.WhenAll(realtime_request_task, trend_request_task);

            trendReplyData = await trend_request_task;

            // The security may change while the requests are awaited. A stale reply stays in
            // trendReplyData but is not copied to trendReplyDataCache.
            if (trendReplyData.data == null || !reqSecurity.Equals(security))
            {
                return;
            }

            // The cache gets its own list of the same items, so appends to one list do not appear
            // in the other.
            trendReplyDataCache = new TrendReplyData(trendReplyData.data.ToList(), trendReplyData.data_ex);

            var realtime_data = await realtime_request_task;
            if (realtime_data.Data == null || !realtime_data.Data.TryGetValue(reqSecurity, out var realtime_dic))
            {
                return;
            }
            if (reqSecurity != security)
            {
                return;
            }

            if (trendReplyData != null)
            {
                var pre_close_str = realtime_dic.ToDictionary<KeyValuePair<QuoteField, object>, Field, object>(p => p.Key, p => p.Value);
                var cache_reply = new Dictionary<Security, Dictionary<Field, object>>() { { reqSecurity, pre_close_str } };
                CachePreRealtimeData(cache_reply, reqSecurity, false);

                // data_ex is replaced by the realtime fields, dropping whatever the trend reply
                // had put there.
                trendReplyData.data_ex = realtime_dic.ToDictionary<KeyValuePair<QuoteField, object>, Field, FieldValue>(p => p.Key, p => new FieldValue(p.Value));

                // pre_close is updated only when prev_close is present. For options and
                // pre-settlement markets it is then overwritten with pre_settlement.
                if (trendReplyData.data_ex.TryGetValue(QuoteFields.prev_close, out var prevClose))
                {

                    pre_close = prevClose.ValueAsDouble();

                    if (reqSecurity.Market.IsOption() || reqSecurity.Market.IsCalRisePercentByPreSettle())
                    {
                        trendReplyData.data_ex.TryGetValue(QuoteFields.pre_settlement, out var pre_settlement);
                        pre_close = pre_settlement.ValueAsDouble();
                    }
                }
            }
        }

        #region 准实时数据处理

        /// <summary>
        /// 获取缓存中面板数据
        /// </summary>
        /// <param name="sec">证券</param>
        /// <param name="quoteField">字段</param>
        /// <returns>准实时某字段的值</returns>
        private string GetRealtimeFieldValue(Security sec, QuoteField quoteField)
        {
            // A null cache is created empty, and the call returns an empty string.
            if (PreRealtimeCache == null)
            {
                PreRealtimeCache = new Dictionary<Security, Dictionary<Field, FieldValue>>();
                return "";
            }

            PreRealtimeCache.TryGetValue(sec, out var dic);
            if (dic != null)
            {
                // The inner lookup uses the indexer, so a field that is not cached for the
                // security throws KeyNotFoundException.
                return dic[quoteField].ValueAsString();
            }

            // A security with no cached entry also yields an empty string.
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Returns an empty set when the security has no float-window data. Otherwise it returns
        /// the entry for date, falling back to the last entry.
        /// </summary>
        private FloatWindowDataSet GeFloatWindowData(Security reqSecurity, DateTime date)
        {
            FloatWindowDic.TryGetValue(reqSecurity, out var result);
            if (result == null)
            {
                return new FloatWindowDataSet();
            }

            if (result.Keys.Count <= 0)
            {
                return new FloatWindowDataSet();
            }

            // 集合竞价显示时，取最后一条浮动窗口数据
            if (_isAuctionShow && !IsMultiStatus() && !IsOutOfAuctionRange(date))
            {
                return GetIllegalDateTime(result);
            }

            if (result.ContainsKey(date))
            {
                return result[date];
            }

            return GetIllegalDateTime(result);
        }

        /// <summary>
        /// 获取时间位于交易时间之外的滚动指标信息
        /// </summary>
        private FloatWindowDataSet GetIllegalDateTime(Dictionary<DateTime, FloatWindowDataSet> floatWindow)
        {
            // Takes the last key in the dictionary's enumeration order. An empty dictionary yields
            // DateTime.MinValue and therefore an empty set.
            var tem = floatWindow.Keys.LastOrDefault();
            if (tem == DateTime.MinValue)
            {
                return new FloatWindowDataSet();
            }
            else
            {
                var data = floatWindow[tem];
                return data;
            }
        }
    }



}
