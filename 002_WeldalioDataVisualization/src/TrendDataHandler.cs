/*
 * Builds trend chart data for a main security and for overlay securities. It picks the quote
 * fields to request, subscribe to or preload for each market type, sends snapshot (ID 200) and
 * trend (ID 207) requests, and turns cached overlay replies into polyline data and a Y-axis range.
 * RequestOverlapTrendDataAsync fills OverlapTrendReplyDataDic and OverlapRealtimeDataDic, and
 * GetOverlapTrendDataYSingeRange reads them later, so it returns a default range until the request
 * has stored both replies. The computed polyline caches can be dropped on their own while the
 * reply caches stay. History mode with a date other than the server's today sends a dated request
 * and merges that day's candle fields into the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Weldalio.Core.Common;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.Apm;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces;

namespace Weldalio.DataVisualization
{
    public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, IBaseOuterDataProvider, ITrendLimitDataProvider
    {
        /// <summary>
        /// Max starts at the most negative double and min at the largest, so any real price
        /// compared against them is greater than the max and smaller than the min.
        /// </summary>
        public TrendDataHandler()
             : base()
        {
            _trendMaxValue = Double.MinValue;
            _trendMinValue = Double.MaxValue;
        }

        public Security security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Has no initializer, so it is null until it is filled; GetOverlapTrendDataYSingeRange
        /// reads it right after calling CachePreRealtimeData.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, FieldValue>> PreRealtimeCache;
        private TrendReplyData trendReplyDataCache;

        private bool _isShowExchangeTime;
        private bool _isAuctionShow;
        private bool _isAuctionCloseShow;
        private bool _isHistoryLatestDay;
        private double _singleBlockWidth;
        private TradeTimeSpan OpenAuctionTimeSpan;
        private TradeTimeSpan CloseAuctionTimeSpan;

        public Dictionary<Security, Dictionary<DateTime, FloatWindowDataSet>> FloatWindowDic = new Dictionary<Security, Dictionary<DateTime, FloatWindowDataSet>>();

        public PolyLineDataSet trend_series_data = new PolyLineDataSet();
        public PolyLineDataSet ma_series_data = new PolyLineDataSet();
        public Dictionary<DateTime, Tuple<double, double>> HlzSeriesLineParameterList = new Dictionary<DateTime, Tuple<double, double>>();
        public List<Dictionary<DateTime, Tuple<double, double>>> MultipleHlzSeriesLineParameterList = new List<Dictionary<DateTime, Tuple<double, double>>>();

        protected bool _needHlz = true;
        public List<PolyLineDataSet> MultipleTrendSeriesData = new List<PolyLineDataSet>();
        public List<PolyLineDataSet> MultipleMaSeriesData = new List<PolyLineDataSet>();
        /// <summary>
        /// Sixty seconds, written as one minute times sixty.
        /// </summary>
        private const int AuctionTimeSecondOffset = 1 * 60;//竞价时间数据点偏移量
        private readonly Dictionary<Security, double> SecurityToPreCloseDic = new Dictionary<Security, double>();

        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// Fields asked for in the ID 200 snapshot request for each overlay security; prev_close
        /// and pre_settlement feed the threshold and previous-close logic of the overlay Y range.
        /// </summary>
        private readonly List<QuoteField> OverlapRealTimeRequestField = new List<QuoteField>
        {
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.prev_close,
            QuoteFields.pre_settlement,
            QuoteFields.security_name,
        };
        /// <summary>
        /// Reply caches keyed by overlay security. When both the trend and realtime entries are
        /// non-null, RequestOverlapTrendDataAsync returns at once without a request. Entries can
        /// hold null after a failed request.
        /// </summary>
        private readonly Dictionary<Security, TrendReplyData> OverlapTrendReplyDataDic = new Dictionary<Security, TrendReplyData>();
        private readonly Dictionary<Security, RealtimeReplyData> OverlapRealtimeDataDic = new Dictionary<Security, RealtimeReplyData>();
        private readonly Dictionary<Security, Dictionary<string, TrendReplyData>> OverlapMultipleTrendReplyDataDic = new Dictionary<Security, Dictionary<string, TrendReplyData>>();

        /// <summary>
        /// Polyline output for each overlay security, rebuilt from the reply caches. Removing
        /// entries here leaves the replies cached, so lines are recomputed, not requested again.
        /// </summary>
        public readonly Dictionary<Security, List<PolyLineDataSet>> OverlapMultipleTrendPolylineDataDic = new Dictionary<Security, List<PolyLineDataSet>>();
        public readonly Dictionary<Security, PolyLineDataSet> OverlapTrendPolylineDataDic = new Dictionary<Security, PolyLineDataSet>();
        internal readonly PolyLineDataSet AuctionSeriesData = new PolyLineDataSet();
        internal readonly PolyLineDataSet AuctionLeadIndexData = new PolyLineDataSet();

        internal readonly PolyLineDataSet AuctionCloseSeriesData = new PolyLineDataSet();
        internal readonly PolyLineDataSet AuctionCloseLeadIndexData = new PolyLineDataSet();

        protected TrendXAxisHandler trendXAxisHandler = new TrendXAxisHandler();
        /// <summary>
        /// Exposes the trend-specific X-axis handler through the base type, so base class code
        /// works on the same instance held in trendXAxisHandler.
        /// </summary>
        public override XAxisHandler BaseXAxisHandler
        {
            get
            {
                return this.trendXAxisHandler;
            }
        }
        protected TrendYAxisHandler trendYAxisHandler = new TrendYAxisHandler();
        /// <summary>
        /// Same pattern for the Y axis: base class code gets the trendYAxisHandler instance.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler
        {
            get
            {
                return this.trendYAxisHandler;
            }
        }
        public bool IsShrink { get; set; } = true;
        private readonly Dictionary<string, TrendReplyData> _multipleTrendDataCacheDic = new Dictionary<string, TrendReplyData>();
        private Dictionary<string, double> _multipleTrendDateToCloseValueDic = new Dictionary<string, double>();
        private int _multipleTrendCount = 1;
        protected bool _isHistoryTrend { get; set; }
        /// <summary>
        /// Defaults to the local current time. RequestOverlapTrendDataAsync compares its date with
        /// the server's date, and while they match it still requests today's data with "0".
        /// </summary>
        protected DateTime _historyTrendDate = DateTime.Now;
        protected string _yesterdayStr;
        protected double _yesterdayPreClose;
        public double _auctionMin;
        public double _auctionMax;
        protected bool _isLatestDay;
        private IList<string> _multipleDateList = new List<string>();
        /// <summary>
        /// Candle requests made with this apply no rights adjustment and do not exclude volume.
        /// </summary>
        private readonly RightArgs RightOpt = new RightArgs() { Status = RightStatus.NoRight, IsVolumeExclude = false };

        public bool _isShowAveragePriceLine = true;//股票是否展示黄线

        /// <summary>
        /// The limit-up value starts at the lowest double and the limit-down value at the highest,
        /// the same sentinel scheme the constructor uses for the trend max and min.
        /// </summary>
        public double _trendLimitUpValue { get; set; } = Double.MinValue;
        public double _trendLimitDownValue { get; set; } = Double.MaxValue;
        private SortedDictionary<DateTime, DateTime> _futuresMultipleTrendTimeIndex = new SortedDictionary<DateTime, DateTime>();
        protected object _lock = new object();
        private double _hlzBaseValue = double.NaN;

        private double max_hlz_value { get; set; }
        public double GridBaseLineValue { get; set; }
        public Dictionary<Security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>> OverlapHistoryCandleReplyDataDic { get; set; }
        public double _trendMaxValue { get; set; }
        public double _trendMinValue { get; set; }

        protected double pre_close { get; set; } // 昨收
        protected double pre_settlement { get; set; }   //昨结，用于涨跌颜色和涨跌幅计算，对于期货和港股期权，如果昨结为null，用昨收替代
        protected RealtimeReplyDataWithCache preReplyData { get; set; }
        protected ICallAuctionReplyData bidReplyData { get; set; }
        protected ICallAuctionReplyData auctionCloseReplyData { get; set; }
        protected TrendReplyData trendReplyData { get; set; }
        //返回需要请求的品种字段
        //用于计算涨跌停价格，昨收，昨结价
        protected HashSet<QuoteField> GetPreRequestField(Security sec)
        {
            //1、添加基础数据
            var quoteFields = new HashSet<QuoteField>
            {
                QuoteFields.security_name,
                QuoteFields.high,//用于统计最大最小值
                QuoteFields.low,//用于统计最大最小值
                QuoteFields.latest,//用于取最后一行最新价，用于涨跌颜色和涨跌幅计算
                QuoteFields.transaction_volume,
                QuoteFields.open,
            };

            // Option markets and markets that compute rise percent from the previous settlement
            // also need pre_settlement. prev_close is requested in both branches because it is the
            // fallback when pre_settlement is missing.
            if (sec.Market.IsOption() || sec.Market.IsCalRisePercentByPreSettle())// 香港期权  股指期权 郑州期权
            {
                quoteFields.Add(QuoteFields.pre_settlement);
                quoteFields.Add(QuoteFields.prev_close);
            }
            else
            {
                quoteFields.Add(QuoteFields.prev_close);
            }
            if (sec.Market.IsOneOfForeign())
            {
                quoteFields.Add(QuoteFields.transaction_count);
            }

            // Limit-up and limit-down prices are requested for every market except the Shanghai
            // and Shenzhen index markets.
            if (!sec.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))//涨跌停画线条件
            {
                quoteFields.Add(QuoteFields.upperlim);
                quoteFields.Add(QuoteFields.lowerlim);
            }
            if (sec.Market.IsOneOf(Markets.GuangZhouFutures, Markets.GZOption))// 广州期货贴水 广州期权历史分时也需要添加这个指标
            {
                quoteFields.Add(QuoteFields.index_futures_average);
            }

            // The three addition lists are merged last, so they can only add fields. A field in
            // both the base set and a list appears once because this is a HashSet.
            quoteFields.UnionWith(this.AdditionFieldList);
            quoteFields.UnionWith(this.AdditionRealtimeFieldList);
            quoteFields.UnionWith(this.AdditionRealtimeFieldListNo207);
            return quoteFields;
        }
        //返回需要请求的品种字段
        //用于画三窗口的数据
        private HashSet<QuoteField> GetTrendRequestField(Security sec)
        {
            //1、添加基础数据
            var quoteFields = new HashSet<QuoteField>
            {
                QuoteFields.transaction_volume,//用于计算最大最小值
                QuoteFields.transaction_amount,//用于计算黄线
            };
            #region 2、根据子类预加载不同的数据回包
            if (Weldalio.DataModel.Business.MarketTypeExtension.CanSupportLeadIndex(sec.Market))//判断市场有意义加载领先指标，部分类型的市场没有领先指标，
            {
                quoteFields.Add(QuoteFields.lead_index);//领先指标，用于画白线，如果存在则有白线
            }
            // rise_trend is requested only while _needHlz is true and the security is a Shanghai
            // or Shenzhen index.
            if (this._needHlz && sec.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                quoteFields.Add(QuoteFields.rise_trend);//红绿柱数据
            }
            if (sec.Market.IsOneofBonds() || sec.Market.IsOneOf(Markets.GuangZhouFutures, Markets.GZOption))
            {
                quoteFields.Add(QuoteFields.index_futures_average);// 广州期货沪深 贴水的价格 207对应的分时成交均价  广州期权贴水率 207对应的分时成交均价
            }
            // A market that matches both this branch and the bond or Guangzhou branch adds
            // index_futures_average twice; the HashSet keeps one copy.
            if (sec.Market.IsOption()|| sec.Market.IsCalRisePercentByPreSettle())//香港期权
            {
                quoteFields.Add(QuoteFields.position); // 持仓量
                quoteFields.Add(QuoteFields.position_increase); // 持仓量增幅
                quoteFields.Add(QuoteFields.index_futures_average);//股指期权贴水率 添加分时中每个k线对应的成交均价指标
            }
            if (sec.Market.IsSpot())//现货
            {
                quoteFields.Add(QuoteFields.bid_count);
                quoteFields.Add(QuoteFields.ask_count);
            }
            if (sec.Market.IsOneOfForeign())
            {
                quoteFields.Add(QuoteFields.transaction_count);
            }
            #endregion
            // Unlike GetPreRequestField, this merges AdditionRealtimeFieldListWith207 rather than
            // AdditionFieldList or AdditionRealtimeFieldListNo207.
            quoteFields.UnionWith(this.AdditionRealtimeFieldList);
            quoteFields.UnionWith(this.AdditionRealtimeFieldListWith207);
            return quoteFields;
        }

        //返回需要订阅的实时数据
        //用于建立最新成交点
        private HashSet<QuoteField> GetSubscribeFields(Security sec)
        {
            //1、添加基础数据
            if (Security.IsNullOrBad(sec)) { return null; }
            // A null or bad security has already returned null here, while
            // GetRealtimeSubscribeFields returns an empty set in that case, so callers must handle
            // both. A List is built first and converted to a HashSet at the end, which drops the
            // duplicates the branches below can add.
            var quoteFields = new List<QuoteField>
            {
                QuoteFields.date_time,//用于定位
                QuoteFields.latest,//用于定位，若有则建立最新成交点
                QuoteFields.transaction_volume,
                QuoteFields.transaction_amount,
                QuoteFields.high,//分时数据中的最高价要跟随实时数据中的最高价；不补偿成交量
                QuoteFields.low,//分时数据中的最低价要跟随实时数据中的最低价；不补偿成交量
            };
            #region 2、根据子类预加载不同的数据回包
            if (Weldalio.DataModel.Business.MarketTypeExtension.CanSupportLeadIndex(sec.Market))//判断市场有意义加载领先指标，部分类型的市场没有领先指标，
            {
                quoteFields.Add(QuoteFields.lead_index);//领先指标，用于画白线，如果存在则有白线
            }
            if (this._needHlz && sec.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                quoteFields.Add(QuoteFields.rise_trend);
            }
            if (sec.Market.IsOneofBonds() || sec.Market.IsOneOf(Markets.GuangZhouFutures, Markets.GZOption))
            {
                quoteFields.Add(QuoteFields.index_futures_average);//贴水数据，现在实时行情贴水率 取207回包里面的委买率作为数据--需要335订阅更新
            }
            // Futures, spot, bond, option, futures-index and pre-settlement-rise markets subscribe
            // to position and index_futures_average. A bond market adds index_futures_average a
            // second time, and the final HashSet absorbs the duplicate.
            if (sec.Market.IsFutureOrSpot() || sec.Market.IsOneofBonds() || sec.Market.IsOption() || sec.Market.IsFuturesIndex()||sec.Market.IsCalRisePercentByPreSettle())//持仓相关的市场加载（期货市场、债券市场、期权市场）
            {
                quoteFields.Add(QuoteFields.position);
                quoteFields.Add(QuoteFields.index_futures_average);//股指期权贴水率 添加分时中每个k线对应的成交均价指标
                quoteFields.Remove(QuoteFields.average_price);
            }
            if (sec.Market.IsOneOfUsa())
            {
                quoteFields.Add(QuoteFields.deal_average);
            }
            if (sec.Market.IsSpot())// 现货
            {
                quoteFields.Add(QuoteFields.bid_count);
                quoteFields.Add(QuoteFields.ask_count);
            }
            // Only index-future codes whose string form starts with the letter T get QZXCJL.
            if(sec.Market.IsOneOf(Markets.IndexFuture) && sec.Code.ToString().Substring(0, 1) == "T")
            {
                quoteFields.Add(QuoteFields.QZXCJL);
            }
            #endregion
            // The two removals run before the addition lists are merged, so prev_close or
            // pre_settlement supplied by AdditionFieldList or AdditionRealtimeFieldListWith207 is
            // still subscribed.
            var subscribeData = new HashSet<QuoteField>(quoteFields);
            subscribeData.Remove(QuoteFields.prev_close);
            subscribeData.Remove(QuoteFields.pre_settlement);
            subscribeData.UnionWith(this.AdditionFieldList);
            subscribeData.UnionWith(this.AdditionRealtimeFieldListWith207);
            return subscribeData;
        }
        /// <summary>
        /// Returns an empty set, not null, for a null or bad security. Otherwise it returns only
        /// the two addition lists, without the base fields that GetSubscribeFields adds.
        /// </summary>
        internal HashSet<QuoteField> GetRealtimeSubscribeFields(Security sec)
        {
            HashSet<QuoteField> subscribeData = new HashSet<QuoteField>();
            if (Security.IsNullOrBad(sec)) { return subscribeData; }
            subscribeData.UnionWith(this.AdditionRealtimeFieldList);
            subscribeData.UnionWith(this.AdditionRealtimeFieldListNo207);
            return subscribeData;
        }
        /// <summary>
        /// Requests the market's time information only when the global
        /// time_zone_market_info_service cache has no session for this security. A failed request
        /// is logged and leaves the cache empty, so the next call tries again. After a successful
        /// save, later calls skip the request.
        /// </summary>
        internal async Task RequestTimeAxisAsync(Security sec)
        {
            //2021/7/6 如果本地缓存中未包含该市场的时区、分时情况，则综合行情中立刻请求该市场的时区、分时情况
            if (string.IsNullOrEmpty(Sdk.time_zone_market_info_service.instance.GetSession(sec)))
            {
                //如果存在时间轴并且是最近一天，则设置时间轴
                var timeString = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec);
                if (timeString.IsBad)
                {
                    Logger.Error(nameof(TrendDataHandler) + " -> " + nameof(RequestTimeAxisAsync) + $" -> {sec.Code}时间轴请求失败！");
                    return;
                }
                Sdk.time_zone_market_info_service.instance.SaveData(sec, timeString.AsString());//缓存起来，全局缓存
            }
        }
        /// <summary>
        /// Drops only the computed polylines for sec. Its reply caches stay, so the next
        /// GetOverlapTrendDataYSingeRange rebuilds the line from cached replies.
        /// </summary>
        internal void RemoveSpecificOverlapCachedData(Security sec)
        {
            OverlapMultipleTrendPolylineDataDic.Remove(sec);
            OverlapTrendPolylineDataDic.Remove(sec);
        }
        /// <summary>
        /// Clears the computed polylines for every overlay security at once; the reply caches are
        /// kept.
        /// </summary>
        internal void ClearAllOverlapCachedData()
        {
            OverlapMultipleTrendPolylineDataDic.Clear();
            OverlapTrendPolylineDataDic.Clear();
        }
        /// <summary>请求数据</summary>
        /// <param name="requestSecurity">请求的品种</param>
        /// <returns>成功与否</returns>
        public async Task<bool> RequestOverlapTrendDataAsync(Security requestSecurity)
        {
            // These stay null when the matching request fails. They are still written to the
            // caches at the end, and the early-return check treats a null entry as not cached, so
            // a later call requests again.
            TrendReplyData overlapTrendReplyData = null;
            RealtimeReplyData overlapPreTrendReplyData = null;
            Dictionary<Field, FieldValue> overlapCandleDataDic = null;

            // Returns true without any request only when both caches hold non-null entries for
            // this security.
            if (OverlapRealtimeDataDic.TryGetValue(requestSecurity, out var cachedPreTrendData) && OverlapTrendReplyDataDic.TryGetValue(requestSecurity, out var cachedTrendData))
            {
                if (cachedPreTrendData != null && cachedTrendData != null)
                {
                    return true;
                }
            }

            List<Task<DataResponseV2>> taskList = new List<Task<DataResponseV2>>();

            // The ID 200 snapshot request starts here but is awaited later together with the 207
            // request, so it can run while a candle request below is awaited.
            var preTrendReplyRequest = DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, 200, requestSecurity.Market, new List<Code> { requestSecurity.Code }, this.OverlapRealTimeRequestField);
            taskList.Add(preTrendReplyRequest);

            // 获取reply_req 207
            List<QuoteField> fileds = new List<QuoteField> { QuoteFields.latest };
            var timeConvertArgs = Sdk.Helpers.GetTimeConvertArg(requestSecurity, this._isShowExchangeTime, requestSecurity);
            // "0" asks for today's trend. It is replaced only in history mode when the chosen date
            // differs from the server's current date.
            string date = "0";
            if (_isHistoryTrend)
            {
                if (_historyTrendDate.Date != DataCenter.Current.ServerTimeV2.Date)
                {
                    date = GetFormattedDateTimeStr(_historyTrendDate);
                    // A preloaded candle for that date from OverlapHistoryCandleReplyDataDic is
                    // used when present. Otherwise a one-candle daily request for that date
                    // fetches prev_close and pre_settlement and is matched by its date_time
                    // string. If nothing matches, overlapCandleDataDic stays null and no fields
                    // are merged later.
                    if (this.OverlapHistoryCandleReplyDataDic != null
                        && this.OverlapHistoryCandleReplyDataDic.ContainsKey(requestSecurity)
                        && this.OverlapHistoryCandleReplyDataDic[requestSecurity] != null
                        && this.OverlapHistoryCandleReplyDataDic[requestSecurity].ContainsKey(_historyTrendDate))
                    {
                        overlapCandleDataDic = this.OverlapHistoryCandleReplyDataDic[requestSecurity][_historyTrendDate];
                    }
                    else
                    {
                        var candleData = new CandleReplyDataV2(await DataCenterExtension.RequestCandleV2(NewProtocol.DataCenter, requestSecurity, Periods.day, 1, date, new List<QuoteField>() { QuoteFields.prev_close, QuoteFields.pre_settlement }, RightOpt), Periods.day, timeConvertArgs);
                        for (int i = 0; i < candleData.data.Count; i++)
                        {
                            var item = candleData.data[i];
                            if (item[QuoteFields.date_time].ValueAsString() == date)
                            {
                                overlapCandleDataDic = item;
                                break;
                            }
                        }
                    }
                }
            }
            var pre207DataResponse = DataCenterExtension.RequestTrendV2(NewProtocol.DataCenter, 207, requestSecurity, date, fileds);
            taskList.Add(pre207DataResponse);
            var rspsV2 = await Task.WhenAll(taskList);
            // Replies are matched to their requests by request ID, not by position in rspsV2, and
            // the parsing runs on a pool thread through Task.Run.
            await Task.Run(() =>
            {
                foreach (var rsp in rspsV2)
                {
                    if (!rsp.IsBad)
                    {
                        if (rsp.Request is DataRequestV2 a
                            && a.RequestType.RequestID.Equals(200u))
                        {
                            overlapPreTrendReplyData = new RealtimeReplyData(rsp, requestSecurity, this.GetPreRequestField(requestSecurity));
                        }
                        else if (rsp.Request is DataRequestV2 aa
                            && aa.RequestType.RequestID.Equals(207u))
                        {
                            overlapTrendReplyData = new TrendReplyData(rsp, timeConvertArgs);
                        }
                    }
                    else
                    {
                        // A non-timeout failure of the 207 request becomes an empty trend reply
                        // that carries only full_code, so the security is cached as having no
                        // points. A timeout, or any failed 200 request, leaves the reply null.
                        if (rsp.Request != null && !rsp.IsTimeOutResponse)
                        {
                            if (rsp.Request is DataRequestV2 aa2
                                && aa2.RequestType.RequestID.Equals(207u))
                            {
                                overlapTrendReplyData = new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue> { { QuoteFields.full_code, new FieldValue(requestSecurity.ToString()) } });
                            }
                        }
                    }
                }
                return;
            });
            // A snapshot that lacks this security returns false and leaves both caches untouched.
            if (overlapPreTrendReplyData != null && !overlapPreTrendReplyData.data.ContainsKey(requestSecurity))
            {
                return false;
            }
            if (overlapPreTrendReplyData != null && overlapPreTrendReplyData.data.ContainsKey(requestSecurity))
            {
                // In history mode the day's candle values overwrite the snapshot fields, except
                // full_code and security_name, so prev_close and pre_settlement reflect that day
                // rather than today.
                if (_isHistoryTrend && overlapCandleDataDic != null)
                {
                    foreach (var kvPair in overlapCandleDataDic)
                    {
                        if (kvPair.Key.FieldID != QuoteFields.full_code.FieldID
                            && kvPair.Key.FieldID != QuoteFields.security_name.FieldID)
                        {
                            overlapPreTrendReplyData.data[requestSecurity][kvPair.Key] = kvPair.Value.value;
                        }
                    }
                }
                if (overlapTrendReplyData != null)
                {
                    // Hands the merged snapshot fields to the trend reply as data_ex;
                    // GetOverlapTrendDataYSingeRange reads prev_close from there.
                    overlapTrendReplyData.data_ex = overlapPreTrendReplyData.data[requestSecurity].ConvertToFieldValueDic();
                }
            }
            // Written even when one or both replies are null, and true is returned in that case
            // too; only a snapshot that is missing the security returns false.
            OverlapTrendReplyDataDic[requestSecurity] = overlapTrendReplyData;
            OverlapRealtimeDataDic[requestSecurity] = overlapPreTrendReplyData;
            return true;
        }
        /// <summary>
        /// Builds the Y range for one overlay security from replies cached by
        /// RequestOverlapTrendDataAsync and returns it with the threshold price used for rise and
        /// fall. Missing or null cache entries, or a trend reply without data_ex, give a default
        /// range and a threshold of 0.
        /// </summary>
        internal Tuple<YSingleRange, double> GetOverlapTrendDataYSingeRange(Security sec)
        {
            YSingleRange yRange = default;
            double thresholdValueFromPreclose = 0;
            try
            {
                if (!this.OverlapTrendReplyDataDic.ContainsKey(sec) || !this.OverlapRealtimeDataDic.ContainsKey(sec))
                {
                    return new Tuple<YSingleRange, double>(yRange, thresholdValueFromPreclose);
                }
                this.OverlapTrendReplyDataDic.TryGetValue(sec, out var trendData);
                this.OverlapRealtimeDataDic.TryGetValue(sec, out var preData);
                if (trendData == null || trendData.data_ex == null || preData == null)
                {
                    return new Tuple<YSingleRange, double>(yRange, thresholdValueFromPreclose);
                }
                // Must run before PreRealtimeCache is read for sec below.
                this.CachePreRealtimeData(preData.data, sec, true);
                trendData.data_ex.TryGetValue(QuoteFields.prev_close, out var fieldValue);
                double prevClose = fieldValue.ValueAsDouble();
                this.PreRealtimeCache.TryGetValue(sec, out Dictionary<Field, FieldValue> preReplyFieldValues);
                // The threshold is pre_settlement only for option markets whose
                // candle_cap.show_rise_type is "pre_settle". Every other case, including
                // non-option markets that compute rise from the settlement, uses prev_close. For
                // option-style markets a NaN result falls back to prev_close.
                thresholdValueFromPreclose = preReplyFieldValues[sec.Market.IsOption() && candle_cap.show_rise_type == "pre_settle" ? QuoteFields.pre_settlement : QuoteFields.prev_close].ValueAsDouble();
                if (sec.Market.IsOption() || sec.Market.IsCalRisePercentByPreSettle())
                {
                    if (double.IsNaN(thresholdValueFromPreclose))
                    {
                        thresholdValueFromPreclose = preReplyFieldValues[QuoteFields.prev_close].ValueAsDouble();
                    }
                }
                double tmpThresholdValueFromPreclose = thresholdValueFromPreclose;
                // For option-style markets a usable threshold replaces the previous close used for
                // the axis. For example, prev_close 2.40 and pre_settlement 2.50 with
                // show_rise_type "pre_settle" give threshold 2.50 and prevClose 2.50. A NaN
                // threshold, or one at or below 1e-10, keeps the prev_close from data_ex.
                if (sec.Market.IsOption() || sec.Market.IsCalRisePercentByPreSettle())
                {
                    if (!double.IsNaN(tmpThresholdValueFromPreclose) && tmpThresholdValueFromPreclose > 1.0E-10)
                    {
                        prevClose = tmpThresholdValueFromPreclose;
                    }
                }

                // Any existing polyline set for sec is emptied before it is passed in, and the
                // returned set then replaces the cache entry.
                this.OverlapTrendPolylineDataDic.TryGetValue(sec, out var secPolyLinedataSet);
                secPolyLinedataSet?.Points.Clear();
                var calculateData = this.CalculateOverlapRepliedData(sec, trendData.data, secPolyLinedataSet);
                this.OverlapTrendPolylineDataDic[sec] = calculateData.TrendPolyLinedataSet;
                // Stores the settlement-adjusted previous close from above, which is not always
                // the prev_close from data_ex.
                this.SecurityToPreCloseDic[sec] = prevClose;
                yRange = GetYAxisRange(sec, true, prevClose, calculateData.TrendMax, calculateData.TrendMin);
            }
            catch (Exception ex)
            {
                // On any exception the range resets to default and the error goes to the log and
                // the APM center. The threshold keeps whatever value it had reached before the
                // failure.
                Logger.Error(nameof(TrendDataHandler) + " -> " + nameof(GetOverlapTrendDataYSingeRange) + " -> " + ex.ToString());
                yRange = default;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(TrendDataHandler).ToString(), Business = nameof(GetOverlapTrendDataYSingeRange), Message = "获取第一日叠加品种分时的计算过后的数据" }, ex);
            }
            return new Tuple<YSingleRange, double>(yRange, thresholdValueFromPreclose);
        }
    }
}
