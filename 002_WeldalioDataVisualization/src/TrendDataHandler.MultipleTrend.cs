/*
 * Builds the intraday chart's price, average-price and call-auction series for one security, and
 * manages a multi-day view of up to ten trading days. CalcTrendData reads the current trend reply
 * and the real-time cache, then sets the baseline and previous close. It rebuilds the trend and MA
 * points and widens the running extremes, which GetYAxisRange later turns into a symmetric price
 * axis and a percentage axis. Auction rows pass through CalAuctionReplyData, DealDataFromTable and
 * TrySetFloatData, which fill sorted point sets, per-time float-window records and the auction
 * extremes. The multi-day methods share _multipleDateList, _multipleTrendCount and the per-date
 * caches; the date list is loaded before any add, reduce or ten-day request, and index 1 resolves
 * to the last date in the list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Util;
using DataCenterExtension = Weldalio.Core.DataCenterExtension;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 分时图数据处理类
    /// </summary>
    public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, IBaseOuterDataProvider, ITrendLimitDataProvider
    {
        /// <summary>
        /// 根据分时数据解析分时图需要用到的其他数据
        /// </summary>
        /// <param name="security">合约信息</param>
        /// <param name="isPush">是否是推送</param>
        internal virtual void CalcTrendData(Security security, bool isPush)
        {
            // Any exception is logged and reported to the APM center below, and whatever series
            // and extremes were already updated stay in place.
            try
            {
                // Without a reply or its extra-field map there is nothing to compute, so the
                // previous series and extremes are kept.
                if (trendReplyData == null || trendReplyData.data_ex == null)
                {
                    return;
                }

                // The local pre_close read here is the reply's previous close. It is this value
                // that is passed to CalculateAveragePrice, even when the field of the same name is
                // later replaced by the previous settlement.
                this.trendReplyData.data_ex.TryGetValue(QuoteFields.prev_close, out var pre_close);
                this.pre_close = pre_close.ValueAsDouble();
                //单天重置基准线值 多天暂时不做处理[1000-10尊专有需求]
                if (!_isHistoryTrend && !isPush && this._multipleTrendCount == 1)
                {
                    // Reached only for a single live day on a full reply. History views, pushes
                    // and multi-day views keep the existing GridBaseLineValue and max_hlz_value.
                    max_hlz_value = 0;
                    //主合约昨收作为基准线值
                    if (PreRealtimeCache == null)
                    {
                        // A missing cache or cache entry ends the whole calculation here, so the
                        // trend series are not rebuilt on this call.
                        return;
                    }
                    this.PreRealtimeCache.TryGetValue(security, out var realTimeDataDic);
                    if (realTimeDataDic == null)
                    {
                        return;
                    }
                    // Options and markets that measure change against the previous settlement take
                    // the baseline from pre_settlement; others take it from prev_close. The next
                    // two steps fall back to prev_close and then to open when the chosen value is
                    // NaN. Example: an option with pre_settlement NaN and prev_close 2.5 gets a
                    // baseline of 2.5.
                    this.GridBaseLineValue = realTimeDataDic[security.Market.IsOption() || security.Market.IsCalRisePercentByPreSettle() ? QuoteFields.pre_settlement : QuoteFields.prev_close].ValueAsDouble();
                    if (security.Market.IsOption() || security.Market.IsCalRisePercentByPreSettle())
                    {
                        if (double.IsNaN(this.GridBaseLineValue))
                            this.GridBaseLineValue = realTimeDataDic[QuoteFields.prev_close].ValueAsDouble();
                    }
                    // If open is also NaN, the baseline stays NaN, and GetYAxisRange then returns
                    // an empty range.
                    this.GridBaseLineValue = double.IsNaN(this.GridBaseLineValue) ? realTimeDataDic[QuoteFields.open].ValueAsDouble() : this.GridBaseLineValue;
                }
                if (security.Market.IsOption() || security.Market.IsCalRisePercentByPreSettle())
                {
                    // For these markets pre_settlement is refreshed on every call, pushes
                    // included. When the security has no cache entry, the previous value is kept.
                    if (PreRealtimeCache.TryGetValue(security, out var realTimedic))
                    {
                        if (realTimedic != null)
                        {
                            pre_settlement = realTimedic[QuoteFields.pre_settlement].ValueAsDouble();
                        }
                    }
                }
                //当前合约的价格范围（计算集合竞价数据）
                if (_multipleTrendCount == 1 && FutureHelper.IsAuctionSupportedBySecurity(security))
                {
                    // Auction series are rebuilt only for a single day on an auction-capable
                    // security, and only when at least one of the opening or closing auction
                    // replies is present. Otherwise the old auction points stay.
                    if (bidReplyData != null || auctionCloseReplyData != null)
                    {
                        CalAuctionReplyData(security, bidReplyData, auctionCloseReplyData, AuctionSeriesData, AuctionLeadIndexData, AuctionCloseSeriesData, AuctionCloseLeadIndexData, isPush);
                    }
                }

                if (security.Market.IsOption() || security.Market.IsCalRisePercentByPreSettle())
                {
                    if (!double.IsNaN(pre_settlement))
                    {
                        // A settlement at or below 1e-10 is treated as absent, so the previous
                        // close is kept. A positive settlement replaces the pre_close field used
                        // elsewhere in the handler.
                        if (pre_settlement > 1e-10)
                        {
                            this.pre_close = pre_settlement;
                        }
                    }
                }

                // Both series are emptied first because CalculateAveragePrice fills them from the
                // points in data.
                trend_series_data.Points.Clear();
                ma_series_data.Points.Clear();

                var data = trendReplyData.data.ToList();

                var trendResult = CalculateAveragePrice(security, data, pre_close.ValueAsDouble(), trend_series_data, ma_series_data, false);
                // The line parameters from the same pass replace the previous
                // HlzSeriesLineParameterList.
                HlzSeriesLineParameterList = trendResult.HlzLineParameters;
                // The extremes only grow here: each call keeps the larger of the new and stored
                // maximum. A narrower day never shrinks the axis until ResetMultipleTrend or
                // ClearTrendCalculateDataState restores the sentinels. Auction extremes count only
                // when the opening auction reply is non-empty and auctions are shown. Example:
                // stored max 10.2, trend max 10.1 and auction max 10.3 give 10.3.
                if (_multipleTrendCount == 1 && FutureHelper.IsAuctionSupportedBySecurity(security) && bidReplyData != null && !bidReplyData.IsEmpty && _isAuctionShow)
                {
                    _trendMaxValue = new double[] { trendResult.TrendMax, _trendMaxValue, _auctionMax }.Max();
                    _trendMinValue = new double[] { trendResult.TrendMin, _trendMinValue, _auctionMin }.Min();
                }
                else
                {
                    // Without shown auction data, only the trend extremes are merged.
                    _trendMaxValue = System.Math.Max(trendResult.TrendMax, _trendMaxValue);
                    _trendMinValue = System.Math.Min(trendResult.TrendMin, _trendMinValue);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error("TrendDataHandler -> CalcTrendData -> " + ex.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "TrendDataHandler", Business = "CalcTrendData", Message = "当前合约分时数据的计算" }, ex);
            }
        }
        /// <summary>
        /// 集合竞价数据处理方法
        /// </summary>
        /// <param name="calSecurity">当前计算集合竞价数据的合约</param>
        /// <param name="auctionReplyData">当前合约集合竞价数据</param>
        /// <param name="auctionCloseReplyData">当前合约收盘集合竞价数据</param>
        /// <param name="auctionSeriesData">集合竞价数据(移动中的点)</param>
        /// <param name="auctionLeadIndexData">集合竞价领先指标数据</param>
        /// <param name="auctionCloseSeriesData">收盘集合竞价数据(移动中的点)</param>
        /// <param name="auctionCloseLeadIndexData">收盘集合竞价领先指标数据</param>
        /// <param name="isPush">是否是推送</param>
        protected virtual void CalAuctionReplyData(Security calSecurity, ICallAuctionReplyData auctionReplyData, ICallAuctionReplyData auctionCloseReplyData, PolyLineDataSet auctionSeriesData, PolyLineDataSet auctionLeadIndexData, PolyLineDataSet auctionCloseSeriesData, PolyLineDataSet auctionCloseLeadIndexData, bool isPush)
        {
            // All four sets are cleared before either reply is processed, so a missing reply
            // leaves its series empty rather than showing stale points.
            auctionSeriesData.Points.Clear();
            auctionLeadIndexData.Points.Clear();
            auctionCloseSeriesData.Points.Clear();
            auctionCloseLeadIndexData.Points.Clear();
            //重置集合竞价最值
            _auctionMin = double.MaxValue;
            _auctionMax = double.MinValue;
            if (auctionReplyData != null && auctionReplyData.ListDictionary.Count > 0)
            {
                //集合竞价数据不为空时处理数据
                DealDataFromTable(auctionReplyData, auctionSeriesData, auctionLeadIndexData, calSecurity, false, isPush);
            }

            if (auctionCloseReplyData != null && auctionCloseReplyData.ListDictionary.Count > 0)
            {
                // The closing auction passes isCloseAuction as true, which changes how
                // TrySetFloatData stores the order-imbalance value.
                DealDataFromTable(auctionCloseReplyData, auctionCloseSeriesData, auctionCloseLeadIndexData, calSecurity, true, isPush);
            }
        }

        /// <summary>
        /// Each row with a timestamp becomes one point keyed by its time. The sorted dictionaries
        /// put the points in time order and keep only the last row for a repeated timestamp.
        /// </summary>
        private void DealDataFromTable(ICallAuctionReplyData auctionReplyData, PolyLineDataSet seriesData, PolyLineDataSet leadIndexData, Security calSecurity, bool isCloseAuction, bool isPush)
        {
            if (auctionReplyData.ListDictionary.Count <= 0)
            {
                return;
            }
            // The Hong Kong check uses the handler's security field, not calSecurity.
            var isHongkong = security.Market.IsOneOfHongkong();
            SortedDictionary<DateTime, PolyLinePoint> dicResult = new SortedDictionary<DateTime, PolyLinePoint>();
            SortedDictionary<DateTime, PolyLinePoint> indicationResult = new SortedDictionary<DateTime, PolyLinePoint>();
            foreach (var tempDictionary in auctionReplyData.ListDictionary.ToList())
            {
                // Rows without a date_time field are skipped entirely.
                var result = tempDictionary.TryGetValue(QuoteFields.date_time, out var timeStamp);
                if (result)
                {
                    //判断集合竞价数据中是否有时间戳信息
                    DateTime dt = (timeStamp is FieldValue fv ? fv.ValueAsInt64() : timeStamp.ValueAsInt64()).UnixTimeStampToDateTime();
                    FloatWindowDataSet floatData = new FloatWindowDataSet() { date_time = dt };
                    double leadIndexValue = double.NaN;
                    // leadIndexValue stays NaN unless TrySetFloatData finds a lead index, so the
                    // indication line gets points only where the row had one.
                    var latestResultValue = TrySetFloatData(tempDictionary, floatData, isHongkong, isCloseAuction, ref leadIndexValue, isPush);
                    // A sentinel or non-positive price means the row adds neither a point nor a
                    // float-window entry.
                    if (latestResultValue == double.MinValue || latestResultValue <= 0)
                    {
                        //没有最新价且不是休市就过滤
                        continue;
                    }
                    dicResult[dt] = new PolyLinePoint(latestResultValue, dt);
                    if (!double.IsNaN(leadIndexValue))
                    {
                        indicationResult[dt] = new PolyLinePoint(leadIndexValue, dt);
                    }
                    // FloatWindowDic keeps one time-to-record map per security. Opening and
                    // closing auction rows share it, and a later row with the same time overwrites
                    // the earlier one.
                    if (FloatWindowDic.ContainsKey(calSecurity))
                    {
                        FloatWindowDic[calSecurity][dt] = floatData;
                    }
                    else
                    {
                        FloatWindowDic.Add(calSecurity, new Dictionary<System.DateTime, FloatWindowDataSet>() { { dt, floatData } });
                    }
                }
            }
            // Points are appended only after every row is processed, in ascending time order. The
            // caller has already cleared the sets.
            seriesData.Points.AddRange(dicResult.Values);
            leadIndexData.Points.AddRange(indicationResult.Values);
        }

        /// <summary>
        /// Returns the row's price for the auction line and fills floatData. It also widens
        /// _auctionMax and _auctionMin and sets leadIndexValue through ref. A NaN price is replaced
        /// by GridBaseLineValue. double.MinValue or a non-positive price is returned at once, with
        /// floatData untouched, so the caller drops the row.
        /// </summary>
        private double TrySetFloatData(Dictionary<Field, object> tempDictionary, FloatWindowDataSet floatData, bool isHongkong, bool isCloseAuction, ref double leadIndexValue, bool isPush)
        {
            // The price candidates are passed in this order, and the first tuple item is taken as
            // the price.
            double latestValue = TryGetValueFromDictionary(tempDictionary, new List<QuoteField>()
            {
                QuoteFields.bid_price_1, QuoteFields.ask_price_1, QuoteFields.latestVolume, QuoteFields.latest
            }).Item1;
            if (double.IsNaN(latestValue))
            {
                latestValue = GridBaseLineValue;
            }
            else if (latestValue == double.MinValue || latestValue <= 0)
            {
                return latestValue;
            }

            floatData.lastest_price = latestValue;
            _auctionMax = System.Math.Max(_auctionMax, latestValue);
            _auctionMin = System.Math.Min(_auctionMin, latestValue);
            // The lead index is read only for markets that support it and rows that contain it. A
            // NaN lead index is placed on the baseline, and any parsed value widens the auction
            // extremes just as the price does.
            if (security.Market.CanSupportLeadIndex() && tempDictionary.TryGetValue(QuoteFields.lead_index, out var leadIndex))
            {
                var result = TryGetDoubleValue(leadIndex, out leadIndexValue);
                if (result)
                {
                    if (double.IsNaN(leadIndexValue))
                    {
                        leadIndexValue = GridBaseLineValue;
                    }
                    _auctionMax = System.Math.Max(_auctionMax, leadIndexValue);
                    _auctionMin = System.Math.Min(_auctionMin, leadIndexValue);
                }
            }
            //获取委比和成交量中非NoN的值给成交量赋值
            double transaction_volume = TryGetValueFromDictionary(tempDictionary, new List<QuoteField>()
            {
                QuoteFields.QZXCJL, QuoteFields.ask_count_1, QuoteFields.bid_count_1, QuoteFields.latest_transaction_volume
            }).Item1;
            floatData.transaction_volume = transaction_volume;
            //获取委差和 委买二和量
            var tupleValue = TryGetValueFromDictionary(tempDictionary, new List<QuoteField>()
            {
                QuoteFields.UsaAfterPrice, QuoteFields.ZPWPPL, QuoteFields.ask_count_2, QuoteFields.bid_count_2, QuoteFields.bid_count_1, QuoteFields.ask_count_1
            });//方法确保了返回值一定有值

            // Item2 is the field the value came from; the closing-auction branch uses it to choose
            // the sign.
            double sentimentValue = tupleValue.Item1;
            var field = tupleValue.Item2;
            // Nothing extra is stored when no candidate yielded a value or no source field was
            // reported.
            if (sentimentValue != double.MinValue && field != null)
            {//先淡去魔改委差 采用二档盘口的委卖委买
                if (isHongkong)
                {
                    // For Hong Kong pushes that carry both level-1 counts, the difference is
                    // recomputed from those counts, each cleaned by GetValidCount, and the volume
                    // becomes the smaller of the two. Example: bid 300 and ask 500 store a
                    // difference of -200 under UsaAfterPrice and a volume of 300.
                    if (isPush && tempDictionary.ContainsKey(QuoteFields.bid_count_1) && tempDictionary.ContainsKey(QuoteFields.ask_count_1))
                    {
                        double bid_1 = GetValidCount(QuoteFields.bid_count_1, tempDictionary);
                        double ask_1 = GetValidCount(QuoteFields.ask_count_1, tempDictionary);
                        var weicha = bid_1 - ask_1;
                        var latest = weicha < 0 ? bid_1 : ask_1;
                        floatData.set_extra_data(QuoteFields.UsaAfterPrice, new FieldValue(weicha));
                        floatData.transaction_volume = latest;
                    }
                    else
                    {
                        // For a full reply, or a push missing a level-1 count, the value from the
                        // candidate list is stored unchanged.
                        floatData.set_extra_data(QuoteFields.UsaAfterPrice, new FieldValue(sentimentValue));
                    }
                }
                else
                {
                    if (isCloseAuction)//收盘集合竞价和竞价数据委比和委差颜色显示反了
                    {
                        // For closing auctions the sign depends on the source field: a value read
                        // from ask_count_2 is kept, and a value from any other field is negated.
                        // The result is stored under ZPWPPL.
                        floatData.set_extra_data(QuoteFields.ZPWPPL, new FieldValue(field.FieldID == QuoteFields.ask_count_2.FieldID ? sentimentValue : -sentimentValue));
                    }
                    else
                    {
                        // For opening auctions the two level-2 counts are stored separately, each
                        // only when it parses.
                        if (TryGetDoubleValueFromDic(tempDictionary, QuoteFields.bid_count_2, out var bid_count_2))
                        {
                            floatData.set_extra_data(QuoteFields.bid_count_2, new FieldValue(bid_count_2));
                        }

                        if (TryGetDoubleValueFromDic(tempDictionary, QuoteFields.ask_count_2, out var ask_count_2))
                        {
                            floatData.set_extra_data(QuoteFields.ask_count_2, new FieldValue(ask_count_2));
                        }
                    }
                }
            }
            // A price that was NaN reaches here as the baseline value, so such a row plots flat on
            // the baseline.
            return latestValue;
        }

        /// <summary>
        /// Reads a count that is never negative. A missing field, an unparsable value, NaN or a
        /// negative number all give 0. Example: -5 gives 0, and 120 gives 120.
        /// </summary>
        public static double GetValidCount(QuoteField field, Dictionary<Field, object> dataDictionary)
        {
            double count = 0;
            var result = dataDictionary.TryGetValue(field, out var val);
            if (result)
            {
                result = TryGetDoubleValue(val, out count);
                if (result)
                {
                    if (double.IsNaN(count) || count < 0)
                    {
                        return 0;
                    }
                    return count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Uses the limit-up and limit-down values as the maximum and minimum around the current
        /// baseline. The range is still empty while the stored trend extremes hold their sentinels,
        /// because GetYAxisRange checks the fields, not the passed values.
        /// </summary>
        internal YSingleRange GetLimitUpAndDownRange(Security se)
        {
            return GetYAxisRange(se, true, GridBaseLineValue, _trendLimitUpValue, _trendLimitDownValue);
        }

        /// <summary>
        /// 获取Y轴范围数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="isOverride">是否传基准线值和最大值最小值</param>
        /// <param name="gridBaseLineValue">基准线值</param>
        /// <param name="trendMax">分时线最大值</param>
        /// <param name="trendMin">分时线最小值</param>
        /// <returns></returns>
        public YSingleRange GetYAxisRange(Security security, bool isOverride = false, double gridBaseLineValue = 0, double trendMax = 0, double trendMin = 0)
        {
            // Without isOverride, the three value parameters are ignored and the stored baseline
            // and extremes are used.
            if (!isOverride)
            {
                gridBaseLineValue = GridBaseLineValue;
                trendMax = _trendMaxValue;
                trendMin = _trendMinValue;
            }
            var tempYRange = new YSingleRange();
            // An invalid plot area or unset extremes return a default YSingleRange, which leaves
            // the chart's default axis in use.
            var isPlotAreaValid = plotAreaData.IsPlotAreaValid();
            if (!isPlotAreaValid)
            {
                return tempYRange;
            }
            if (_trendMaxValue == double.MinValue || _trendMinValue == double.MaxValue)
            {
                //最大值或者最小至未被赋值是使用绘图区域默认的Y轴范围
                return tempYRange;
            }
            // Allows one grid step per 30 pixels of half the height, with a minimum of one.
            // Example: a height of 300 gives floor(300 / 2 / 30) = 5.
            var gridNumber = (uint)System.Math.Floor(plotAreaData.PlotAreaHeight / 2 / 30);
            if (gridNumber < 1) { gridNumber = 1; }
            if (gridNumber == 0)
            {
                return tempYRange;
            }
            var max = System.Math.Abs(gridBaseLineValue - trendMax);
            var min = System.Math.Abs(gridBaseLineValue - trendMin);
            var differMax = System.Math.Max(max, min);
            // The largest distance from the baseline is converted to ticks, one tick being
            // 10^-decimals. Example: two decimals give a tick of 0.01, so a distance of 0.03 is 3
            // ticks.
            uint decimalNumber = security.GetCodeDecimal();
            var differMaxV = differMax / (1 / System.Math.Pow(10, decimalNumber));
            if (double.IsNaN(differMax) || double.IsNaN(gridBaseLineValue))
            {
                return tempYRange;
            }
            // When the move is smaller than the grid count, the axis is widened to gridNumber
            // ticks on each side. Example: baseline 10.00, max 10.03, min 9.98 and gridNumber 5
            // give a price axis of 9.95 to 10.05 and a percentage axis of -0.5% to +0.5%.
            if (differMaxV < gridNumber)
            {
                var yTempMin = gridBaseLineValue - gridNumber * (1 / System.Math.Pow(10, decimalNumber));
                var yTempMax = gridBaseLineValue + gridNumber * (1 / System.Math.Pow(10, decimalNumber));
                tempYRange.y_min = System.Math.Round(yTempMin, (int)decimalNumber);
                tempYRange.y_max = System.Math.Round(yTempMax, (int)decimalNumber);
                if (differMax == 0d && !double.IsNaN(gridBaseLineValue))
                {
                    differMax = yTempMax - gridBaseLineValue;
                }
                // The percentage axis is the price range relative to the baseline. It is set only
                // when both ratios are numbers.
                var yMinLp = (tempYRange.y_min - gridBaseLineValue) / gridBaseLineValue;
                var yMaxLp = (tempYRange.y_max - gridBaseLineValue) / gridBaseLineValue;
                if (!double.IsNaN(yMinLp) && !double.IsNaN(yMaxLp))
                {
                    tempYRange.ya_min = yMinLp;
                    tempYRange.ya_max = yMaxLp;
                }
            }
            else
            {
                // Otherwise the range is symmetric around the baseline at the largest distance,
                // which keeps the baseline in the middle. Example: baseline 10, max 10.5 and min
                // 9.9 give 9.5 to 10.5 and ±5%.
                var yTempMin = gridBaseLineValue - differMax;
                var yTempMax = gridBaseLineValue + differMax;
                if (yTempMin == double.MinValue || yTempMax == double.MaxValue || double.IsNaN(yTempMin) || double.IsNaN(yTempMax))
                {
                    return tempYRange;
                }
                tempYRange.y_min = System.Math.Round(yTempMin, (int)decimalNumber);
                tempYRange.y_max = System.Math.Round(yTempMax, (int)decimalNumber);
                var yMinLp = (-differMax) / gridBaseLineValue;
                var yMaxLp = differMax / gridBaseLineValue;
                if (!double.IsNaN(yMinLp) && !double.IsNaN(yMaxLp))
                {
                    tempYRange.ya_min = yMinLp;
                    tempYRange.ya_max = yMaxLp;
                }
            }
            return tempYRange;
        }
        /// <summary>
        /// Returns the first X-axis scale formatted as yyyyMMdd, or an empty string when the axis
        /// has no scales. GetTenDayDateAsync uses it to add the chart's own date.
        /// </summary>
        private string GetFirstDate()
        {
            var result = this.BaseXAxisHandler.GetScales();
            if (result.Count <= 0)
            {
                return "";
            }
            return result[0].ToString("yyyyMMdd");
        }
        /// <summary>
        /// Counts from the end of the list: index 1 is the last date, and 2 is the one before it.
        /// Example: with ten dates, index 3 returns the eighth. An index above the list size
        /// returns an empty string.
        /// </summary>
        private string GetMultipleTrendDate(int index)
        {
            if (_multipleDateList.Count < index)
            {
                return "";
            }
            return _multipleDateList[_multipleDateList.Count - index];
        }

        /// <summary>
        /// Loads the date list the first time it is needed. With at most one date there is nothing
        /// to compare, so the handler is forced back to single-day mode and the list is emptied.
        /// </summary>
        private async Task SetMultipleDate()
        {
            if (_multipleDateList.Count <= 0)
            {
                _multipleDateList = await GetTenDayDateAsync();
            }
            if (_multipleDateList.Count <= 1)
            {
                _multipleTrendCount = 1;
                (BaseXAxisHandler as TrendXAxisHandler).MultipleTrendCount = _multipleTrendCount;
                (BaseXAxisHandler as TrendXAxisHandler).IsMultipleTrend = _multipleTrendCount > 1;
                _multipleDateList.Clear();
            }
        }
        /// <summary>
        /// Adds one older day to the view. Returns false when the view already holds ten days, and
        /// the count reverts to 10. Otherwise returns true, including when no date exists for the
        /// new count; in that case the count falls back to the number of known dates and nothing is
        /// requested.
        /// </summary>
        internal async Task<bool> AddMultipleTrendAsync()
        {
            await SetMultipleDate();
            ++_multipleTrendCount;
            (BaseXAxisHandler as TrendXAxisHandler).IsMultipleTrend = _multipleTrendCount > 1;
            (BaseXAxisHandler as TrendXAxisHandler).MultipleTrendCount = _multipleTrendCount;
            // The count is incremented and passed to the axis before this check, so the axis also
            // receives 10 again when the cap is hit.
            if (_multipleTrendCount >= 11)
            {
                (BaseXAxisHandler as TrendXAxisHandler).MultipleTrendCount = 10;
                _multipleTrendCount = 10;
                return false;
            }
            var date = GetMultipleTrendDate(_multipleTrendCount);
            if (date == "")
            {
                _multipleTrendCount = _multipleDateList.Count == 0 ? 1 : _multipleDateList.Count;
                (BaseXAxisHandler as TrendXAxisHandler).MultipleTrendCount = _multipleTrendCount;
                (BaseXAxisHandler as TrendXAxisHandler).IsMultipleTrend = _multipleTrendCount > 1;
                return true;
            }
            // For a valid date, a notify-trend protocol is sent with the date and
            // "get_mulday_bst". The date is then registered with TradePointManager and the order
            // lines are redrawn; an already registered date skips the redraw.
            TradeProtocolFactory.GetInstance().ShowTrendDate.CreateNotifyTrendProtocol(security, date, "get_mulday_bst");

            //股指合约初始化时默认时间为空是不绘制十日定单 可能异常为止
            if (!TradePointManager.instance._multipleDateList.Contains(GetMultipleTrendDate(_multipleTrendCount)))
            {
                TradePointManager.instance._multipleDateList.Add(GetMultipleTrendDate(_multipleTrendCount));

                //刷新定单线
                AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent() { BTSPeriod = Periods.trend });
            }

            return true;
        }

        /// <summary>
        /// Removes the oldest shown day. Its date is taken out of TradePointManager before the
        /// count drops, because after the decrement the same index points to a newer date.
        /// </summary>
        internal async Task<bool> ReduceMultipleTrendAsync()
        {
            await SetMultipleDate();
            if (TradePointManager.instance._multipleDateList.Contains(GetMultipleTrendDate(_multipleTrendCount)))
            {
                TradePointManager.instance._multipleDateList.Remove(GetMultipleTrendDate(_multipleTrendCount));
                //刷新定单线
                AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent() { BTSPeriod = Periods.trend });
            }

            // Dropping below one restores a count of 1 and returns false. That branch does not
            // update MultipleTrendCount on the axis.
            --_multipleTrendCount;
            (BaseXAxisHandler as TrendXAxisHandler).IsMultipleTrend = _multipleTrendCount > 1;
            if (_multipleTrendCount <= 0)
            {
                _multipleTrendCount = 1;
                return false;
            }
            else if (_multipleTrendCount >= 1)
            {
                (BaseXAxisHandler as TrendXAxisHandler).MultipleTrendCount = _multipleTrendCount;
                //移除最后一天的数据
                RemoveMultipleTrendData(GetMultipleTrendDate(_multipleTrendCount + 1));
                // After the decrement, index count+1 is the day just dropped, and its data was
                // removed above. The new outermost day's stored close, when present, becomes both
                // pre_close and the baseline before the extremes are recomputed from the cached
                // reply. Example: going from 3 days to 2 removes index 3 and reads the close
                // stored for index 2.
                if (_multipleTrendDateToCloseValueDic.ContainsKey(GetMultipleTrendDate(_multipleTrendCount)))
                {
                    this.pre_close = _multipleTrendDateToCloseValueDic[GetMultipleTrendDate(_multipleTrendCount)];
                    this.GridBaseLineValue = this.pre_close;
                }
                CalculateMultipleTrendMaxMinValue(security, trendReplyDataCache, true);
            }
            return true;
        }

        /// <summary>
        /// Returns to a single-day view. It clears the registered order dates and redraws them,
        /// empties the multi-day series, and restores the extreme sentinels so the next
        /// CalcTrendData starts from scratch. It also drops the cached reply and the real-time
        /// cache, while the date list and per-date caches are kept.
        /// </summary>
        internal void ResetMultipleTrend()
        {
            this._multipleTrendCount = 1;

            TradePointManager.instance._multipleDateList.Clear();

            //刷新定单线
            AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent() { BTSPeriod = Periods.trend });

            (BaseXAxisHandler as TrendXAxisHandler).IsMultipleTrend = false;
            (BaseXAxisHandler as TrendXAxisHandler).MultipleTrendCount = _multipleTrendCount;
            MultipleTrendSeriesData.Clear();
            MultipleMaSeriesData.Clear();
            MultipleHlzSeriesLineParameterList.Clear();
            _trendMaxValue = double.MinValue;
            _trendMinValue = double.MaxValue;
            this.trendReplyDataCache = null;
            this.PreRealtimeCache?.Clear();
        }
        /// <summary>
        /// 请求十日定日数据
        /// </summary>
        /// <returns></returns>
        private async Task<IList<string>> GetTenDayDateAsync()
        {
            // An unusable or unsupported security returns the current list unchanged.
            if (security.IsBad() || security.isUnsurpport)
            {
                return this._multipleDateList;
            }
            // Dates are requested only while the close-value map is empty, so the list is built
            // once until ClearTrendCalculateDataState empties the map.
            if (_multipleTrendDateToCloseValueDic.Count == 0)
            {
                //只有多日数据使用K线，如果只能分时就不用这个接口
                var candleReply = await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 9, "0", new List<QuoteField> { QuoteFields.date_time, QuoteFields.open },
                    this.RightOpt);
                // Each returned daily candle adds its date to the list in reply order. Only the
                // last candle's date records the current pre_close; the others record 0. These
                // values are what ReduceMultipleTrendAsync later applies as pre_close and
                // baseline.
                CandleReplyDataV2 candleData = new CandleReplyDataV2(candleReply, Periods.day);
                for (int i = 0; i < candleData.data.Count; i++)
                {
                    string dayDate = candleData.data[i][QuoteFields.date_time].ValueAsString();
                    this._multipleDateList.Add(dayDate);
                    //第10天的前一日收盘价（基准线值，也就是参考线）用上一次的收盘价
                    if (i == candleData.data.Count - 1)
                    {
                        _multipleTrendDateToCloseValueDic.TryAdd(dayDate, this.pre_close);
                    }
                    else
                    {
                        _multipleTrendDateToCloseValueDic.TryAdd(dayDate, 0);
                    }
                }
                // The chart's first axis date, when not already known, is appended to the list
                // with the current pre_close, so GetMultipleTrendDate(1) resolves to it. The map
                // is then rebuilt in key order, while the list keeps its order.
                var date = GetFirstDate();
                if (!string.IsNullOrEmpty(date))
                {
                    if (!_multipleTrendDateToCloseValueDic.ContainsKey(date))
                    {
                        _multipleTrendDateToCloseValueDic.Add(date, this.pre_close);
                        this._multipleDateList.Add(date);
                        _multipleTrendDateToCloseValueDic = _multipleTrendDateToCloseValueDic.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);
                    }
                }
            }
            return this._multipleDateList;
        }

        /// <summary>
        /// Stores the history-view settings. A history flag makes CalcTrendData skip the baseline
        /// reset.
        /// </summary>
        internal void SetHistoryTrendState(bool isHistoryTrend, DateTime date, string yesterdayStr, double yesterdayPreClose, bool isLatestDay)
        {
            _historyTrendDate = date;
            this._isHistoryTrend = isHistoryTrend;
            this._yesterdayStr = yesterdayStr;
            this._yesterdayPreClose = yesterdayPreClose;
            _isLatestDay = isLatestDay;
        }
        /// <summary>
        /// 清除一些辅图的数据状态，便于重新分析
        /// </summary>
        public virtual void ClearTrendCalculateDataState()
        {
            // FloatWindowDic is cleared only when a security is set.
            if (security != null)
            {
                FloatWindowDic?.Clear();
            }
            // Also empties the multi-day date, close and reply caches, the overlay data and the
            // auction series and replies. It resets the extremes to their sentinels and pre_close
            // to NaN, so the next date list and extremes are built from scratch.
            trendXAxisHandler.FuturesMultipleTrendTimeIndex.Clear();
            this._multipleDateList?.Clear();
            this._multipleTrendDateToCloseValueDic?.Clear();
            _multipleTrendDataCacheDic?.Clear();
            this.ClearMultipleTrendAndMaData();
            this._trendMaxValue = double.MinValue;
            this._trendMinValue = double.MaxValue;

            this.OverlapTrendPolylineDataDic.Clear();
            this.OverlapMultipleTrendReplyDataDic.Clear();
            this.OverlapMultipleTrendPolylineDataDic.Clear();
            this.OverlapTrendReplyDataDic.Clear();
            this.OverlapRealtimeDataDic.Clear();

            this.trendReplyData = null;
            this.trendReplyDataCache = null;
            AuctionSeriesData.Points.Clear();
            AuctionLeadIndexData.Points.Clear();
            AuctionCloseSeriesData.Points.Clear();
            AuctionCloseLeadIndexData.Points.Clear();
            this.bidReplyData = null;
            this.auctionCloseReplyData = null;
            this.PreRealtimeCache?.Clear();
            this.pre_close = double.NaN;
        }
        /// <summary>
        /// 清除多日数据
        /// </summary>
        internal void ClearMultipleTrendAndMaData()
        {
            // The null-conditional clears let this run before the collections exist.
            MultipleMaSeriesData?.Clear();
            MultipleTrendSeriesData?.Clear();
            MultipleHlzSeriesLineParameterList?.Clear();
        }
        /// <summary>
        /// 请求其中的一天数据
        /// </summary>
        /// <param name="trendDate">相应的日期</param>
        public async Task RequestPerTrendDayDataAsync(Security requestSecurity, string trendDate)
        {
            // A reply already cached under trendDate is reused; otherwise the day is requested.
            if (!this._multipleTrendDataCacheDic.TryGetValue(trendDate, out var trendReply))
            {
                //非当日数据
                trendReply = await GetPerDayRequestAsync(requestSecurity, trendDate);
            }

            // An empty or failed reply is not cached, so a later call requests it again.
            if (trendReply == null || trendReply.data == null || trendReply.data.Count == 0)
            {
                return;
            }

            // The live current-day reply is added under "0" the first time any day is cached, and
            // that key is not updated afterwards.
            if (!this._multipleTrendDataCacheDic.ContainsKey("0"))
            {
                //添加当日实时推送
                this._multipleTrendDataCacheDic.Add("0", this.trendReplyDataCache);
            }

            // The cache key comes from the reply's own first point, not from trendDate, so a later
            // lookup by trendDate hits only when both strings match. TryAdd keeps the first reply
            // stored for a key.
            var key = GetFormattedDateTimeStr(trendReply.data[0].date_time);

            //这些市场的时间戳需要转化为交易日
            if (requestSecurity.Market.IsOneOfUsa() || requestSecurity.Market.IsOneOfForeign() || requestSecurity.Market.IsOption() || requestSecurity.Market.IsCalRisePercentByPreSettle())
            {
                // For these markets the key comes from GetTradeDay over the reply's points instead
                // of from the first timestamp.
                key = GetFormattedDateTimeStr(GetTradeDay(trendReply.data));
                this._multipleTrendDataCacheDic.TryAdd(key, trendReply);
            }
            else
            {
                this._multipleTrendDataCacheDic.TryAdd(key, trendReply);
            }
        }

        /// <summary>
        /// Replays each cached older day through OnMultipleTrendReplied, from index 2 (the day
        /// before the newest) out to the current count. Days not yet cached are skipped.
        /// </summary>
        public void CalculateMultipleTrendRepliedOnce(Security security )
        {
            //沪指深指同步处理
            if (this._needHlz && security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                // For Shanghai and Shenzhen index charts with hlz enabled, the previous close of
                // the outermost shown day becomes _hlzBaseValue.
                if (this._multipleTrendDataCacheDic.TryGetValue(GetMultipleTrendDate(this._multipleTrendCount), out var dataDataset))
                {
                    if (dataDataset.data_ex.TryGetValue(QuoteFields.prev_close, out var dataValue))
                    {
                        this._hlzBaseValue = dataValue.ValueAsDouble();
                        if (security.Market.IsOption() && candle_cap.show_rise_type == "pre_settle") {
                            dataDataset.data_ex.TryGetValue(QuoteFields.pre_settlement, out var preSettle);
                            _hlzBaseValue = preSettle.ValueAsDouble();
                        }
                    }
                }
            }

            for (int i = 2; i <= this._multipleTrendCount; i++)
            {
                var dayData = GetMultipleTrendDate(i);
                if (this._multipleTrendDataCacheDic.ContainsKey(dayData))
                {
                    OnMultipleTrendReplied(security, this._multipleTrendDataCacheDic[dayData]);
                }
            }
        }
        /// <summary>
        /// 请求十日的数据
        /// </summary>
        public async Task RequestTenDayDataAsync(Security se)
        {
            // Keeps the axis handler's futures time-index collection, makes sure the date list
            // exists, then requests days 2 to the current count one at a time. Index 1, the newest
            // date, is not requested here.
            _futuresMultipleTrendTimeIndex = (BaseXAxisHandler as TrendXAxisHandler).FuturesMultipleTrendTimeIndex;
            await SetMultipleDate();
            for (int i = 2; i <= _multipleTrendCount; i++)
            {
                string trendDate = GetMultipleTrendDate(i);
                await RequestPerTrendDayDataAsync(se, trendDate);
            }
        }
    }
}
