/*
 * Builds the data behind an intraday trend chart. CachePreRealtimeData keeps the last realtime
 * snapshot for each security and, for the live main trend, widens the stored high/low extremes and
 * the limit prices. CalculateOverlapRepliedData turns an overlaid security's items into a price
 * line. CalculateAveragePrice walks reply items in order and fills a price polyline, an
 * average-price polyline and, per item time, a FloatWindowDataSet in FloatWindowDic. The push-item
 * average recomputations read back the dic entries that earlier items wrote. When rise-trend
 * values were collected, GetResetedHlzData scales them against the shared
 * _trendMaxValue/_trendMinValue and max_hlz_value fields.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Protocols;
using Weldalio.DrawLineLib;
using Weldalio.Core.DataModel;
using Log = Weldalio.Core.Protocols.Logger;
using Weldalio.Sdk.Apm;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 分时图数据提供
    /// </summary>
    public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, ITrendLimitDataProvider
    {
        #region 缓存上次分时数据的最高最低价  ====>给过阈值使用..
        /// <summary>
        /// 缓存上次分时数据的最高最低价
        /// </summary>
        /// <param name="replyData"></param>
        /// <param name="security"></param>
        /// <param name="isOverlap">是否是叠加数据</param>
        protected void CachePreRealtimeData(IDictionary<Security, Dictionary<Field, object>> replyData, Security security, bool isOverlap)
        {
            // Any exception is logged and reported to APM, not rethrown. Because the cache write
            // is the last step, a failure before it leaves this security's previous cached
            // snapshot in place.
            try
            {
                // The cache is created lazily on first use. After this block it is never null, so
                // the check before the write below always passes.
                if (PreRealtimeCache == null)
                {
                    PreRealtimeCache = new Dictionary<Security, Dictionary<Field, FieldValue>>();
                }
                Dictionary<Field, object> dicValues;
                // With a null reply, or no entry for the requested security, the method returns
                // without touching the extremes, the limits or the cache.
                if (replyData == null || (!replyData.TryGetValue(security, out dicValues)))
                {
                    return;
                }
                // Only a live main trend adjusts the shared extremes and limits. Overlap data and
                // history trends skip this block but are still cached below.
                if (!isOverlap && !_isHistoryTrend)
                {
                    object highValue;
                    object lowValue;
                    object upperLimitValue;
                    object lowerLimitValue;

                    // The high can only raise _trendMaxValue, and NaN is ignored. Example: stored
                    // 10.5 with high 10.8 gives 10.8; high 10.2 leaves 10.5.
                    if (dicValues.TryGetValue(QuoteFields.high, out highValue))
                    {
                        double upDouble;
                        upDouble = FieldValueExtension.ValueAsDouble(highValue);
                        if (!double.IsNaN(upDouble) && upDouble > _trendMaxValue)
                        {
                            _trendMaxValue = upDouble;
                        }
                    }
                    // Mirror of the high check: the low can only lower _trendMinValue, and NaN is
                    // ignored.
                    if (dicValues.TryGetValue(QuoteFields.low, out lowValue))
                    {
                        double upDouble;
                        upDouble = FieldValueExtension.ValueAsDouble(lowValue);
                        if (!double.IsNaN(upDouble) && upDouble < _trendMinValue)
                        {
                            _trendMinValue = upDouble;
                        }
                    }
                    // This runs after the high/low update on purpose. A non-positive or NaN upper
                    // limit (NaN > 0 is false) falls back to the just-updated maximum rounded to 2
                    // places. Example: upperlim 0 with max 12.3456 gives 12.35.
                    if (dicValues.TryGetValue(QuoteFields.upperlim, out upperLimitValue))
                    {
                        _trendLimitUpValue = FieldValueExtension.ValueAsDouble(upperLimitValue);
                        _trendLimitUpValue = _trendLimitUpValue > 0 ? _trendLimitUpValue : Math.Round(_trendMaxValue, 2);
                    }
                    // Same fallback for the lower limit, using the rounded updated minimum.
                    if (dicValues.TryGetValue(QuoteFields.lowerlim, out lowerLimitValue))
                    {
                        _trendLimitDownValue = FieldValueExtension.ValueAsDouble(lowerLimitValue);
                        _trendLimitDownValue = _trendLimitDownValue > 0 ? _trendLimitDownValue : Math.Round(_trendMinValue, 2);
                    }
                }
                if (PreRealtimeCache != null)
                {
                    // Replaces any earlier snapshot for this security with a converted copy of the
                    // reply's field values.
                    PreRealtimeCache[security] = dicValues.ConvertToFieldValueDic();
                }
            }
            catch (Exception ex) {
                Log.Error($"TrendDataHandler CachePreRealtimeData {ex}",true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "TrendDataHandler",
                    Business = "CachePreRealtimeData"
                },ex);
            }
        }
        #endregion
        #region 计算分时的数据拿到相应的最新价数据集和均价数据集还有最高最低价
        /// <summary>
        /// Returns shares per volume unit. It is 100 when the market has no Info, otherwise the
        /// market's ShareCountPerUnit; CalculateAveragePrice divides raw volume by it.
        /// </summary>
        private uint GetVolumeUnit(Security security)
        {
            uint volumnUnit = 100;
            if (security.Market.Info != null)
            {
                volumnUnit = security.Market.Info.ShareCountPerUnit;
            }
            return volumnUnit;
        }

        /// <summary>
        /// 计算叠加数据
        /// </summary>
        /// <param name="sec">股票</param>
        /// <param name="trendReplyDataItems">分时返回的PUSH数据</param>
        /// <returns></returns>
        private TrendCalculateData CalculateOverlapRepliedData(Security sec, List<TrendReplyDataItem> trendReplyDataItems, PolyLineDataSet overlapTrendSeriesData = null)
        {
            // The extremes start at the opposite sentinels so the first valid price sets both. If
            // no item has a valid price, TrendMax stays double.MinValue and TrendMin stays
            // double.MaxValue.
            var trendCalculateData = new TrendCalculateData();

            double trendMax = double.MinValue;
            double trendMin = double.MaxValue;
            // A caller-supplied set is appended to, not cleared, so repeated calls with the same
            // set keep growing it.
            if (overlapTrendSeriesData == null)
            {
                overlapTrendSeriesData = new PolyLineDataSet();
            }
            Dictionary<DateTime, FloatWindowDataSet> dic;
            // Reuses the security's existing float-window dictionary so entries accumulate across
            // calls; a new one is registered further down.
            FloatWindowDic.TryGetValue(sec, out dic);
            if (dic == null)
            {
                dic = new Dictionary<DateTime, FloatWindowDataSet>();
            }
            foreach (var trendReplyDataItem in trendReplyDataItems)
            {
                // A missing price field gives NaN, so the item is skipped.
                TryGetFieldValueAsDouble(trendReplyDataItem.field_values, QuoteFields.latest, out double latestPrice);
                if (!double.IsNaN(latestPrice))
                {
                    if (latestPrice > trendMax) trendMax = latestPrice;
                    if (latestPrice < trendMin) trendMin = latestPrice;
                    overlapTrendSeriesData.Points.Add(new PolyLinePoint(latestPrice, trendReplyDataItem.date_time));

                    // Float-window entries are written here only for securities other than the
                    // handler's own security. Entries are keyed by item time, so a repeated time
                    // overwrites the earlier entry.
                    if (sec != security)
                    {
                        FloatWindowDataSet data = new FloatWindowDataSet()
                        {
                            date_time = trendReplyDataItem.date_time,
                            lastest_price = latestPrice,
                        };
                        dic[trendReplyDataItem.date_time] = data;
                    }
                }
            }
            // A new dictionary is added once. An existing one was already updated in place through
            // dic.
            if (sec != security)
            {
                if (!FloatWindowDic.ContainsKey(sec))
                {
                    FloatWindowDic.Add(sec, dic);
                }
            }
            trendCalculateData.TrendMax = trendMax;
            trendCalculateData.TrendMin = trendMin;

            trendCalculateData.TrendPolyLinedataSet = overlapTrendSeriesData;
            return trendCalculateData;
        }
        /// <summary>
        /// Decides whether the running accumulators reset before an item in multi-day trends. For
        /// most markets it resets when GetFormattedDateTimeStr differs between the previous and
        /// current item times. For markets picked by IsRecalculateBySecurity it resets when the
        /// previous item's hour and minute equal the stop of the last trade session. On the first
        /// call preTime is default(DateTime), so an ordinary market usually resets accumulators
        /// that are already zero.
        /// </summary>
        bool IsRecalculate(Security CalSecurity, TrendReplyDataItem DataItem, DateTime PreTime)
        {
            bool result = false;
            // Only the last trade session of the market matters for the futures restart check.
            // Without Market.Info there is no session stop to compare against.
            var marketInfo = CalSecurity.Market.Info;
            var tradeTime = marketInfo?.TradeTime.LastOrDefault();
            // && binds tighter than ||, so this is two alternatives: the time-string comparison
            // for ordinary markets, or the session-stop match for the futures-like markets.
            if (!IsRecalculateBySecurity(CalSecurity) && GetFormattedDateTimeStr(PreTime) != GetFormattedDateTimeStr(DataItem.date_time)
                || (IsRecalculateBySecurity(CalSecurity) && marketInfo != null && PreTime.Hour.Equals(tradeTime.stop.Hour) && PreTime.Minute.Equals(tradeTime.stop.Minute)))
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// True for China futures and for the markets parsed from "UFIA" and "UFIK"; these use the
        /// session-stop reset rule.
        /// </summary>
        bool IsRecalculateBySecurity(Security CalSecurity)
        {
            return CalSecurity.Market.IsChinaFutures() || CalSecurity.Market.Equals((Market)"UFIA") || CalSecurity.Market.Equals((Market)"UFIK");
        }
        /// <summary>
        /// 计算均价分时
        /// </summary>
        /// <param name="calSecurity">股票</param>
        /// <param name="trendReplyDataItems">分时返回的PUSH数据</param>
        /// <param name="preClose">昨收</param>
        /// <returns></returns>
        private TrendCalculateData CalculateAveragePrice(Security calSecurity, List<TrendReplyDataItem> trendReplyDataItems, double preClose, PolyLineDataSet trendSeriesData, PolyLineDataSet maSeriesData, bool isMultipleTrend = false)
        {
            // The result carries the price line, the average line, the extremes of both and, for
            // the HLZ case, the scaled reference points.
            var trendCalculateData = new TrendCalculateData();

            if (trendSeriesData == null)
            {
                trendSeriesData = new PolyLineDataSet();
            }
            if (maSeriesData == null)
            {
                maSeriesData = new PolyLineDataSet();
            }
            // Collects the scaled rise-trend values keyed by item time; they are turned into HLZ
            // parameters after the loop.
            var trendSortedDict = new Dictionary<DateTime, double>();
            // These running accumulators carry across items. In multi-trend mode IsRecalculate
            // zeroes them at each day or session boundary.
            var volumnUnit = GetVolumeUnit(calSecurity);
            double totalVolume = 0;
            double sumAmount = 0;
            double sumAveragePriceOneShareVolume = 0;
            double lastAverageVolume = 0;
            double position = 0;
            double lastTransVolume = 0;
            double lastTransAmount = 0;
            DateTime preTime = default(DateTime);

            // Same sentinel start as the overlap calculation. If no item gets past the early
            // skips, these sentinels are returned unchanged.
            double trendMax = double.MinValue;
            double trendMin = double.MaxValue;
            Dictionary<DateTime, FloatWindowDataSet> dic;
            // This dictionary persists in FloatWindowDic across calls. The push-path
            // recomputations below look up earlier items' entries in it by point time.
            FloatWindowDic.TryGetValue(calSecurity, out dic);
            if (dic == null)
            {
                dic = new Dictionary<DateTime, FloatWindowDataSet>();
            }

            TradeTimeSpan AuctionCloseTradeTimeSpan;
            // A TrendDetailsDataHandler supplies its own auction-close span. Any other handler
            // computes one through GetAuctionCloseTradeTimeSpan.
            TrendDetailsDataHandler detailsHandler = this as TrendDetailsDataHandler;
            if (detailsHandler != null)
            {
                AuctionCloseTradeTimeSpan = detailsHandler.AuctionCloseTradeTimeSpan;
            }
            else
            {
                AuctionCloseTradeTimeSpan = GetAuctionCloseTradeTimeSpan(true, AuctionTimeSecondOffset);
            }
            // With no span, CallAuctionTime stays default; the auction filter below is then
            // skipped anyway because of its null check.
            DateTime CallAuctionTime = default(DateTime);
            if (AuctionCloseTradeTimeSpan != null)
            {
                CallAuctionTime = AuctionCloseTradeTimeSpan.start;
            }
            foreach (var trendReplyDataItem in trendReplyDataItems)
            {
                // Each item is guarded on its own, so one bad item is logged and the loop moves
                // on. An item that throws after its price point was added leaves trendSeriesData
                // longer than maSeriesData.
                try
                {
                    if (isMultipleTrend)
                    {
                        // preTime is updated before the skip on a missing latest field, so skipped
                        // items still count when checking for day boundaries.
                        if (IsRecalculate(calSecurity, trendReplyDataItem, preTime))
                        {
                            totalVolume = 0;
                            sumAmount = 0;
                            sumAveragePriceOneShareVolume = 0;
                            lastAverageVolume = 0;
                            position = 0;
                            lastTransVolume = 0;
                            lastTransAmount = 0;
                        }
                        preTime = trendReplyDataItem.date_time;
                    }
                    // An item without a latest field adds no point, changes no accumulator and
                    // writes no float-window entry.
                    if (!trendReplyDataItem.field_values.ContainsKey(QuoteFields.latest))
                    {
                        continue;
                    }

                    double latestPrice = trendReplyDataItem.field_values.ContainsKey(QuoteFields.latest) ? trendReplyDataItem.field_values[QuoteFields.latest].ValueAsDouble() : Double.NaN;
                    // NaN and the double.MinValue sentinel both mean no price, so preClose is used
                    // instead. The item is then dropped only when preClose is NaN too.
                    if (double.IsNaN(latestPrice) || double.MinValue == latestPrice)
                    {
                        latestPrice = preClose;
                    }
                    if (double.IsNaN(preClose) && double.IsNaN(latestPrice))
                    {
                        continue;
                    }
                    // For these market families a zero price is also replaced by preClose.
                    // Example: latest 0 with preClose 1.25 plots 1.25.
                    if (calSecurity.Market.IsOneOfNewThreeOrBeiJing() || calSecurity.Market.IsCalRisePercentByPreSettle() || calSecurity.Market.IsOption())
                    {
                        if (latestPrice == 0)
                        {
                            latestPrice = preClose;
                        }
                    }
                    // The extremes are widened before the auction filter, so an item dropped by
                    // that filter still affects TrendMax/TrendMin.
                    if (latestPrice > trendMax) trendMax = latestPrice;
                    if (latestPrice < trendMin) trendMin = latestPrice;
                    // A dropped item adds no points, writes no float-window entry and does not
                    // update lastTransVolume/lastTransAmount.
                    if (_isAuctionCloseShow && AuctionCloseTradeTimeSpan != null && trendReplyDataItem.date_time > CallAuctionTime) //此处说明是具有集合竞价的显示集合竞价最后一分钟，其余时间过滤掉
                    {
                        continue;
                    }
                    var datekey = default(DateTime);
                    // When FilterTrendData maps the time to datekey, an existing point at that key
                    // has its value replaced, so several items collapse into one point that keeps
                    // the last price. The lookup is a linear scan of the points.
                    if (FilterTrendData(trendReplyDataItem.date_time, security, ref datekey))
                    {
                        var polylinePoints = trendSeriesData.Points.FirstOrDefault(it => it.DateTime == datekey);
                        if (polylinePoints != null)
                        {
                            polylinePoints.Value = latestPrice;
                        }
                        else
                        {
                            trendSeriesData.Points.Add(new PolyLinePoint(latestPrice, datekey));
                        }
                    }
                    else
                    {
                        // Unfiltered items always append a new point at their own time, even if a
                        // point with that time already exists.
                        trendSeriesData.Points.Add(new PolyLinePoint(latestPrice, trendReplyDataItem.date_time));
                    }


                    double sum_transaction_volume = 0;
                    // The transaction volume field is handled as a cumulative figure: the per-item
                    // volume stored later is its difference from the previous item.
                    trendReplyDataItem.field_values.TryGetValue(QuoteFields.transaction_volume, out FieldValue volumenValue);
                    sum_transaction_volume = volumenValue.ValueAsDouble();
                    if (!double.IsNaN(sum_transaction_volume) && double.MinValue != sum_transaction_volume)
                    {
                        // totalVolume sums the volumes in market units. Example: 35000 with a unit
                        // of 100 adds 350.
                        totalVolume += sum_transaction_volume / (double)(double)volumnUnit;
                    }


                    double sum_transaction_amount = 0;
                    trendReplyDataItem.field_values.TryGetValue(QuoteFields.transaction_amount, out FieldValue amountValue);
                    sum_transaction_amount = amountValue.ValueAsDouble();
                    // The check keeps NaN amounts out of the running sumAmount.
                    if (!double.IsNaN(sumAmount) && !double.IsNaN(sum_transaction_amount) && double.MinValue != sumAmount)
                    {
                        sumAmount += sum_transaction_amount;
                    }
                    // In multi-trend mode this sets the pre_close field from the per-day close
                    // map, or to the latest price when the day is missing. The preClose parameter
                    // used in the calculations below does not change.
                    if (isMultipleTrend)
                    {
                        if (_multipleTrendDateToCloseValueDic.ContainsKey(GetFormattedDateTimeStr(trendReplyDataItem.date_time)))
                        {
                            pre_close = _multipleTrendDateToCloseValueDic[GetFormattedDateTimeStr(trendReplyDataItem.date_time)];
                        }
                        else
                        {
                            pre_close = latestPrice;
                        }
                    }
                    double averagePrice = 0d;//均价线
                    double futureAveragePrice = 0d;

                    double risetrend = double.NaN;//风险线，激励线
                    // Rise trend is read only for Shanghai/Shenzhen indexes when _needHlz is set,
                    // and scaled down by 100. Example: 250 becomes 2.5.
                    if (_needHlz && calSecurity.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                    {
                        trendReplyDataItem.field_values.TryGetValue(QuoteFields.rise_trend, out FieldValue risetrendValue);
                        risetrend = risetrendValue.ValueAsDouble();
                        if (!double.IsNaN(risetrend) && double.MinValue != risetrend)
                        {
                            risetrend /= 100;
                        }
                    }
                    // Push items recompute the average from all earlier points and their
                    // float-window entries, so each costs time in proportion to the series length.
                    // Non-push items use the running accumulators instead.
                    if (trendReplyDataItem.is_push_item)
                    {
                        var compensated = true;
                        // These index markets get no average line; a NaN point is still added so
                        // the average series stays aligned with items.
                        if (calSecurity.Market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry))
                        {
                            averagePrice = double.NaN;
                        }
                        else if (calSecurity.Market.IsOneOf(Markets.GuangZhouFutures, Markets.GZOption))
                        {
                            averagePrice = trendReplyDataItem.field_values.ContainsKey(QuoteFields.index_futures_average) ? trendReplyDataItem.field_values[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
                        }
                        else if (calSecurity.Market.CanSupportLeadIndex())//均价线即领先指数
                        {
                            // A valid lead index gives the average through the ten-thousandths
                            // formula. Example: 50 with preClose 3000 gives 1.005 × 3000 = 3015.
                            // Without one, the last average point is repeated, or NaN when there
                            // is none.
                            double leadIndexVaule = double.NaN;
                            if (trendReplyDataItem.field_values.TryGetValue(QuoteFields.lead_index, out FieldValue leadIndex) && leadIndex.TryValueAsDouble(out double leadIndexDouble))
                            {
                                leadIndexVaule = leadIndexDouble;
                            }
                            if (!double.IsNaN(leadIndexVaule) && double.MinValue != leadIndexVaule)//存在领先指数
                            {
                                averagePrice = (leadIndexVaule / 10000 + 1) * preClose; //领先指数是以万份为基础的
                            }
                            else if (maSeriesData.Points.Count > 0)//前面存在均价
                            {
                                averagePrice = maSeriesData.Points[maSeriesData.Points.Count - 1].Value;
                            }
                            else
                            {
                                averagePrice = double.NaN;
                            }
                        }
                        else if (calSecurity.Market.IsOneOf(Markets.HongkongIndex))
                        {
                            // Amount-weighted average. Each earlier point's price is weighted by
                            // the growth of cumulative amount since the previous matched point.
                            // Example: prices 10 at 100 and 11 at 300, then latest 12 at 400:
                            // 100×10 + 200×11 + 100×12 = 4400, and 4400/400 = 11. A non-positive
                            // total falls back to the latest price.
                            double tempInteger = 0.0;
                            double tempLastVol = 0.0;
                            // The walk reads the points from trendSeriesData by the index of
                            // maSeriesData and stops at the end of the shorter of the two lists.
                            // compensated is always true here, so the early break
                            // is never taken.
                            for (int i = 0; i < maSeriesData.Points.Count && i < trendSeriesData.Points.Count; i++)
                            {
                                if (!compensated && i == (maSeriesData.Points.Count - 1))
                                {
                                    break;
                                }
                                var trendValue = trendSeriesData.Points[i];
                                double prePrice = trendValue.Value;
                                if (dic.ContainsKey(trendValue.DateTime))
                                {
                                    double preSumTransAmount = dic[trendValue.DateTime].sum_transaction_amount;
                                    tempInteger += (preSumTransAmount - tempLastVol) * prePrice;
                                    tempLastVol = preSumTransAmount;
                                }
                            }
                            tempInteger += (sum_transaction_amount - tempLastVol) * latestPrice; //补上本次
                            averagePrice = (tempInteger > 0 ? tempInteger / sum_transaction_amount : latestPrice);
                        }
                        else if ((calSecurity.Market.IsChinaFutures() && !calSecurity.Market.Equals(Markets.CommodityIndex)) || calSecurity.Market.IsOneofBonds() || calSecurity.Market.IsOption())
                        {
                            // A valid server average is used directly. Otherwise the average is
                            // recomputed as above, weighted by cumulative volume. If the current
                            // cumulative volume is zero, the division gives NaN or infinity.
                            var ai = trendReplyDataItem.field_values.ContainsKey(QuoteFields.index_futures_average) ? trendReplyDataItem.field_values[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
                            if (!double.IsNaN(ai) && ai != double.MinValue)
                            {
                                averagePrice = ai;
                            }
                            else
                            {
                                double tempInteger = 0.0;
                                double tempLastVol = 0.0;
                                for (int i = 0; i < maSeriesData.Points.Count; i++)
                                {
                                    if (!compensated && i == (maSeriesData.Points.Count - 1))
                                    {
                                        break;
                                    }
                                    var trendValue = trendSeriesData.Points[i];
                                    double prePrice = trendValue.Value;
                                    if (dic.ContainsKey(trendValue.DateTime))
                                    {
                                        double preSumTransVol = dic[trendValue.DateTime].sum_transaction_volume;
                                        tempInteger += (preSumTransVol - tempLastVol) * prePrice;
                                        tempLastVol = preSumTransVol;
                                    }
                                }
                                tempInteger += (sum_transaction_volume - tempLastVol) * latestPrice; //补上本次
                                averagePrice = tempInteger / sum_transaction_volume;
                            }
                        }
                        else if (calSecurity.Market.IsForeignExchange() || calSecurity.Market.Equals(Markets.ShenWanIndex))
                        {
                            // Here double.MinValue from the server means the last average is kept,
                            // or 0 when there is no earlier average point. NaN triggers the
                            // volume-weighted recomputation.
                            var ai = trendReplyDataItem.field_values.ContainsKey(QuoteFields.index_futures_average) ? trendReplyDataItem.field_values[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
                            if (!double.IsNaN(ai) && ai != double.MinValue)
                            {
                                averagePrice = ai;
                            }
                            else if (ai == double.MinValue)
                            {
                                if (maSeriesData.Points.Count > 0)
                                {
                                    averagePrice = maSeriesData.Points.Last().Value;
                                }
                            }
                            else
                            {
                                double tempInteger = 0.0;
                                double tempLastVol = 0.0;
                                for (int i = 0; i < maSeriesData.Points.Count; i++)
                                {
                                    if (!compensated && i == (maSeriesData.Points.Count - 1))
                                    {
                                        break;
                                    }
                                    var trendValue = trendSeriesData.Points[i];
                                    double prePrice = trendValue.Value;
                                    if (dic.ContainsKey(trendValue.DateTime))
                                    {
                                        double preSumTransVol = dic[trendValue.DateTime].sum_transaction_volume;
                                        // A NaN cumulative volume is replaced by the previous one,
                                        // so that point adds a zero increment instead of turning
                                        // the sum into NaN.
                                        preSumTransVol = double.IsNaN(preSumTransVol) ? tempLastVol : preSumTransVol;
                                        tempInteger += (preSumTransVol - tempLastVol) * prePrice;
                                        tempLastVol = preSumTransVol;
                                    }
                                }
                                // The current item's NaN volume gets the same replacement before
                                // its own increment is added.
                                sum_transaction_volume = double.IsNaN(sum_transaction_volume) ? tempLastVol : sum_transaction_volume;
                                tempInteger += (sum_transaction_volume - tempLastVol) * latestPrice; //补上本次
                                averagePrice = tempInteger / sum_transaction_volume;
                            }
                        }
                        else if (calSecurity.Market.IsOneOf(Markets.SpecialFutures, Markets.CommodityIndex, Markets.HongkongJalsavanIndex, Market.Parse("UFIA"), Market.Parse("UFIK")))
                        {
                            // These markets always use the volume-weighted recomputation, with the
                            // same NaN handling.
                            double tempInteger = 0.0;
                            double tempLastVol = 0.0;
                            for (int i = 0; i < maSeriesData.Points.Count; i++)
                            {
                                if (!compensated && i == (maSeriesData.Points.Count - 1))
                                {
                                    break;
                                }
                                var trendValue = trendSeriesData.Points[i];
                                double prePrice = trendValue.Value;
                                if (dic.ContainsKey(trendValue.DateTime))
                                {
                                    double preSumTransVol = dic[trendValue.DateTime].sum_transaction_volume;
                                    preSumTransVol = double.IsNaN(preSumTransVol) ? tempLastVol : preSumTransVol;
                                    tempInteger += (preSumTransVol - tempLastVol) * prePrice;
                                    tempLastVol = preSumTransVol;
                                }
                            }
                            sum_transaction_volume = double.IsNaN(sum_transaction_volume) ? tempLastVol : sum_transaction_volume;
                            tempInteger += (sum_transaction_volume - tempLastVol) * latestPrice; //补上本次
                            averagePrice = tempInteger / sum_transaction_volume;
                        }
                        else
                        {
                            // The default average is cumulative amount over cumulative volume.
                            // Example: 1,050,000 / 100,000 gives 10.5. Any NaN or MinValue input
                            // gives NaN.
                            if (double.IsNaN(sum_transaction_amount) || double.IsNaN(sum_transaction_volume) || sum_transaction_amount == double.MinValue || sum_transaction_volume == double.MinValue)
                            {
                                averagePrice = Double.NaN;
                            }
                            else
                            {
                                averagePrice = sum_transaction_amount / sum_transaction_volume;
                            }
                        }
                    }
                    else
                    {
                        // The non-push path treats these index markets the same way: a NaN average
                        // point.
                        if (calSecurity.Market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry))//缺失线值
                        {
                            averagePrice = double.NaN;
                        }
                        else if (calSecurity.Market.IsOneOf(Markets.GuangZhouFutures, Markets.GZOption))//缺失线值
                        {
                            averagePrice = trendReplyDataItem.field_values.ContainsKey(QuoteFields.index_futures_average) ? trendReplyDataItem.field_values[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
                        }
                        else if (calSecurity.Market.CanSupportLeadIndex())
                        {
                            // Unlike the push path, there is no fallback to the previous average
                            // when the lead index is missing.
                            trendReplyDataItem.field_values.TryGetValue(QuoteFields.lead_index, out FieldValue leadOffDegreeValue);
                            averagePrice = (leadOffDegreeValue.ValueAsDouble() / 10000 + 1) * preClose;
                        }
                        else
                        {
                            if (calSecurity.Market == Markets.HongkongIndex)//港股指
                            {
                                // Running amount-weighted sum: each item adds (cumulative amount −
                                // previous cumulative amount) × price, using preClose when the
                                // price is not positive. A non-positive sum gives preClose.
                                var tempInteger = preClose;
                                var tempVol = latestPrice > 0 ? latestPrice : tempInteger;
                                sumAveragePriceOneShareVolume += (sum_transaction_amount - lastAverageVolume) * tempVol;
                                averagePrice = double.IsNaN(sumAveragePriceOneShareVolume) ? double.NaN : (sumAveragePriceOneShareVolume > 0 ? sumAveragePriceOneShareVolume / sum_transaction_amount : tempInteger);
                                lastAverageVolume = sum_transaction_amount;
                            }
                            else if (((calSecurity.Market.IsChinaFutures() && !calSecurity.Market.Equals(Markets.CommodityIndex)) || calSecurity.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond) || calSecurity.Market.IsOption()))
                            {
                                // A NaN cumulative volume reuses the previous one, so this item
                                // adds nothing to the running sum.
                                sum_transaction_volume = double.IsNaN(sum_transaction_volume) ? lastAverageVolume : sum_transaction_volume;
                                var tempInteger = preClose;
                                var tempVol = latestPrice > 0 ? latestPrice : tempInteger;
                                sumAveragePriceOneShareVolume += (sum_transaction_volume - lastAverageVolume) * tempVol;
                                var ai = trendReplyDataItem.field_values[QuoteFields.index_futures_average];

                                if (!double.IsNaN(ai.ValueAsDouble()) && ai.ValueAsDouble() != double.MinValue)
                                {
                                    averagePrice = ai.ValueAsDouble();
                                }
                                else if (double.IsNaN(sumAveragePriceOneShareVolume))
                                {
                                    averagePrice = double.NaN;
                                }
                                else
                                {
                                    averagePrice = sumAveragePriceOneShareVolume / sum_transaction_volume;
                                }

                                // For Zhengzhou/Dalian futures and options, the running-sum
                                // average is preferred and the server average is used only when
                                // that result is NaN or infinite. futureAveragePrice ends equal to
                                // averagePrice in both cases.
                                if (calSecurity.Market.IsOneOf(Markets.ZhengZhouFutures, Markets.DaLianFutures) || calSecurity.Market.IsOption())
                                {
                                    futureAveragePrice = averagePrice;
                                    averagePrice = double.IsNaN(sumAveragePriceOneShareVolume) ? double.NaN : sumAveragePriceOneShareVolume / sum_transaction_volume;
                                    if (double.IsNaN(averagePrice) || double.IsInfinity(averagePrice))
                                    {
                                        averagePrice = futureAveragePrice;
                                    }
                                    else
                                    {
                                        futureAveragePrice = averagePrice;
                                    }
                                }
                                // This item's cumulative volume becomes the base for the next
                                // item's increment.
                                lastAverageVolume = sum_transaction_volume;
                            }
                            else if (calSecurity.Market.IsForeignExchange() || calSecurity.Market.Equals(Markets.ShenWanIndex))
                            {
                                // Same running sum as the futures branch. A server value of
                                // double.MinValue keeps the last average point, or leaves 0 when
                                // there is none.
                                sum_transaction_volume = double.IsNaN(sum_transaction_volume) ? lastAverageVolume : sum_transaction_volume;
                                var tempInteger = preClose;
                                var tempVol = latestPrice > 0 ? latestPrice : tempInteger;
                                sumAveragePriceOneShareVolume += (sum_transaction_volume - lastAverageVolume) * tempVol;
                                var ai = trendReplyDataItem.field_values.ContainsKey(QuoteFields.index_futures_average) ? trendReplyDataItem.field_values[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
                                if (!double.IsNaN(ai) && ai != double.MinValue)
                                {
                                    averagePrice = ai;
                                }
                                else if (ai == double.MinValue)
                                {
                                    if (maSeriesData.Points.Count > 0)
                                    {
                                        averagePrice = maSeriesData.Points.Last().Value;
                                    }
                                }
                                else
                                {
                                    averagePrice = double.IsNaN(sumAveragePriceOneShareVolume) ? double.NaN : sumAveragePriceOneShareVolume / sum_transaction_volume;
                                }
                                lastAverageVolume = sum_transaction_volume;
                            }
                            else if (calSecurity.Market.IsOneOf(Markets.SpecialFutures, Markets.CommodityIndex, Markets.HongkongJalsavanIndex, Market.Parse("UFIA"), Market.Parse("UFIK")))
                            {
                                // These markets rely only on the running volume-weighted sum; no
                                // server average is consulted.
                                sum_transaction_volume = double.IsNaN(sum_transaction_volume) ? lastAverageVolume : sum_transaction_volume;
                                var tempInteger = preClose;
                                var tempVol = latestPrice > 0 ? latestPrice : tempInteger;
                                sumAveragePriceOneShareVolume += (sum_transaction_volume - lastAverageVolume) * tempVol;
                                averagePrice = double.IsNaN(sumAveragePriceOneShareVolume) ? double.NaN : sumAveragePriceOneShareVolume / sum_transaction_volume;
                                lastAverageVolume = sum_transaction_volume;
                            }
                            else
                            {
                                // Uses the server's average_price field unless it is marked bad,
                                // then falls back to the cumulative amount over volume ratio.
                                trendReplyDataItem.field_values.TryGetValue(QuoteFields.average_price, out FieldValue avgValue);
                                averagePrice = avgValue.IsBad ? (double.IsNaN(sum_transaction_amount) || double.IsNaN(sum_transaction_volume) || sum_transaction_amount == double.MinValue || sum_transaction_volume == double.MinValue ? double.NaN : sum_transaction_amount / sum_transaction_volume) : avgValue.ValueAsDouble();
                            }
                        }
                    }
                    // Only nonzero, valid rise-trend values are recorded. max_hlz_value is a field
                    // that persists across calls and keeps the largest magnitude seen, with its
                    // sign.
                    if (_needHlz && calSecurity.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                    {
                        if (!double.IsNaN(risetrend) && risetrend != 0 && double.MinValue != risetrend)
                        {
                            if (Math.Abs(max_hlz_value) < Math.Abs(risetrend))
                            {
                                max_hlz_value = risetrend;
                            }
                            trendSortedDict[trendReplyDataItem.date_time] = risetrend;
                        }
                    }
                    // The average widens the extremes unless it is NaN, the MinValue sentinel, or
                    // the market IsNeedReveal. The point itself is added either way.
                    if (!double.IsNaN(averagePrice) && double.MinValue != averagePrice && !calSecurity.Market.IsNeedReveal())
                    {
                        if (averagePrice > trendMax)
                            trendMax = averagePrice;
                        if (averagePrice < trendMin)
                            trendMin = averagePrice;
                    }
                    // One average point is added per processed item, even when it is NaN, so point
                    // indexes stay comparable between the two series.
                    maSeriesData.Points.Add(new PolyLinePoint(averagePrice, trendReplyDataItem.date_time));

                    // Example: latest 10.5 with preClose 10 gives a change of 0.5 and a rise of
                    // 0.05. A zero preClose makes the ratio infinite or NaN.
                    var riseAndFall = latestPrice - preClose; //涨跌 
                    var risePrecent = (double)(latestPrice - preClose) / preClose; //涨幅
                    var transPosition = trendReplyDataItem.field_values.ContainsKey(QuoteFields.position) ? trendReplyDataItem.field_values[QuoteFields.position].ValueAsDouble() : Double.NaN;
                    #region 中证，大连期货均价用均价字段算
                    bool isDalianZhengZhouFuture = calSecurity.Market.IsOneOf(Markets.ZhengZhouFutures, Markets.DaLianFutures) || calSecurity.Market.IsOption();
                    #endregion
                    // Per-item volume and amount are differences of the cumulative figures.
                    // Example: cumulative volume 1200 then 1500 stores 300 for the second item.
                    var data = new FloatWindowDataSet()
                    {
                        date_time = trendReplyDataItem.date_time,
                        lastest_price = latestPrice,
                        average_price = isDalianZhengZhouFuture && !trendReplyDataItem.is_push_item ? futureAveragePrice : averagePrice,
                        position = transPosition,
                        rise_and_fall = riseAndFall,
                        rise_precent = risePrecent,
                        sum_transaction_amount = sum_transaction_amount,
                        sum_transaction_volume = sum_transaction_volume,
                        transaction_volume = sum_transaction_volume - lastTransVolume,
                        transaction_amount = sum_transaction_amount - lastTransAmount
                    };

                    //过滤掉负数
                    if (sum_transaction_volume - lastTransVolume < 0)
                    {
                        data.transaction_volume = 0;
                    }
                    if (sum_transaction_amount - lastTransAmount < 0)
                    {
                        data.transaction_amount = 0;
                    }
                    lastTransVolume = sum_transaction_volume;
                    lastTransAmount = sum_transaction_amount;
                    // A NaN or MinValue cumulative figure resets the base to 0, so the next item's
                    // difference is its full cumulative value.
                    if (double.IsNaN(lastTransVolume) || double.MinValue == lastTransVolume)
                    {
                        lastTransVolume = 0;
                    }
                    if (double.IsNaN(lastTransAmount) || double.MinValue == lastTransAmount)
                    {
                        lastTransAmount = 0;
                    }

                    // The position increase is measured against the previous item. The first item,
                    // or the first after a multi-trend reset, reports its whole position because
                    // position starts at 0.
                    if (calSecurity.Market.IsOption() || calSecurity.Market.IsCalRisePercentByPreSettle())
                    {
                        var posValue = trendReplyDataItem.field_values[QuoteFields.position];
                        data.set_extra_data(QuoteFields.position, posValue);
                        var curPosition = posValue.ValueAsDouble();
                        var posIncrease = curPosition - position;
                        position = curPosition;
                        data.set_extra_data(QuoteFields.position_increase, new FieldValue(posIncrease));//持仓增量
                    }
                    // Spot markets also carry the bid and ask counts in the window data.
                    if (calSecurity.Market.IsSpot())
                    {
                        FieldValue bidCountValue = trendReplyDataItem.field_values[QuoteFields.bid_count];
                        data.set_extra_data(QuoteFields.bid_count, bidCountValue);//买申
                        FieldValue askCountValue = trendReplyDataItem.field_values[QuoteFields.ask_count];
                        data.set_extra_data(QuoteFields.ask_count, askCountValue);//卖申
                    }
                    // One entry per item time; a later item with the same time replaces it. The
                    // dictionary is added to FloatWindowDic only once.
                    dic[trendReplyDataItem.date_time] = data;
                    if (!FloatWindowDic.ContainsKey(calSecurity))
                    {
                        FloatWindowDic.Add(calSecurity, dic);
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged here, while the APM report gets the
                    // full exception.
                    Log.Error($"TrendDataHandler -> CalculateAveragePrice -> 分时数据异常{ex.Message}",true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = "TrendDataHandler",
                        Business = "CalculateAveragePrice",
                        Message = "计算分时的数据拿到相应的最新价数据集和均价数据集还有最高最低价"
                    },ex);
                }
            }
            trendCalculateData.TrendMax = trendMax;
            trendCalculateData.TrendMin = trendMin;
            trendCalculateData.MaPolyLineDataSet = maSeriesData;
            trendCalculateData.TrendPolyLinedataSet = trendSeriesData;
            // HLZ parameters are built only for the same markets and flag that filled
            // trendSortedDict.
            if (_needHlz && calSecurity.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                trendCalculateData.HlzLineParameters = GetResetedHlzData(trendSortedDict, trendMin, trendMax);
            }
            return trendCalculateData;
        }

        /// <summary>
        /// Runs a full non-multi-trend pass over the stored reply data, with GridBaseLineValue as
        /// preClose and fresh series, only to take its HLZ parameters. The pass still rewrites
        /// float-window entries, max_hlz_value and the shared extremes.
        /// </summary>
        internal void SetMultiplePushedHlzParameter()
        {
            if (trendReplyData == null || trendReplyData.data == null)
            {
                return;
            }
            TrendCalculateData trendCalculateData = CalculateAveragePrice(security, trendReplyData.data, this.GridBaseLineValue, null, null, false);
            HlzSeriesLineParameterList = trendCalculateData.HlzLineParameters;
        }
        #endregion
        #region 获取HlzParameterData
        /// <summary>
        /// Maps each rise-trend value to a chart Y position: base + (y_max − base) × (value /
        /// |max_hlz_value|) × 0.4. Example: base 3000, y_max 3100, max 5, value 2.5 gives 3000 +
        /// 100 × 0.5 × 0.4 = 3020, with sign 1. A value of −5 gives 2960, with sign −1.
        /// </summary>
        private Dictionary<DateTime, Tuple<double, double>> GetResetedHlzData(Dictionary<DateTime, double> hlzData, double trendMin, double trendMax)
        {
            var resultDict = new Dictionary<DateTime, Tuple<double, double>>();
            // The passed extremes are merged into the stored ones first, so the Y range covers
            // both this pass and earlier data.
            _trendMaxValue = Math.Max(trendMax, _trendMaxValue);
            _trendMinValue = Math.Min(trendMin, _trendMinValue);
            // Uses _hlzBaseValue unless it is NaN. With a single trend the base is always
            // GridBaseLineValue.
            double _hlzRefBaseValue = double.IsNaN(_hlzBaseValue) ? this.GridBaseLineValue : _hlzBaseValue;
            _hlzRefBaseValue = _multipleTrendCount == 1 ? this.GridBaseLineValue : _hlzRefBaseValue;
            YSingleRange resetYAxisData = GetYAxisRange(security, true, _hlzRefBaseValue, _trendMaxValue, _trendMinValue);
            foreach (var kvp in hlzData)
            {
                // Entries exist only for nonzero values, and each one has already set
                // max_hlz_value to a nonzero magnitude, so this divisor is never zero.
                double heightScaleFactor = kvp.Value / Math.Abs(max_hlz_value);
                double hlzRefLineValue = (resetYAxisData.y_max - _hlzRefBaseValue) * heightScaleFactor * 0.4 + _hlzRefBaseValue;
                resultDict.Add(kvp.Key, new Tuple<double, double>(hlzRefLineValue, kvp.Value > 0 ? 1 : -1));
            }
            return resultDict;
        }
        #endregion
    }
}
