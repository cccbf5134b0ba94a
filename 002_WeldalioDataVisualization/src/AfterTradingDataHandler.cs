/*
 * Builds a flat, single-price line over the security's fixed-price trading session and supplies it
 * to the trend chart through ITrendInnerDataProvider. InitKcbTimeLine reads the session's begin
 * and end from the security's auction-time string and rebuilds the minute x axis each time it
 * runs, including inside every IsInTradeLine check. RequestTrendDataAsync clears
 * trend_series_data, fetches trade history for that window into KcbReplyData and calls
 * ParseConverterData. ParseConverterData takes the last record's latest price as GridBaseLineValue
 * and adds one point per minute. CachedData appends pushed records to KcbReplyData, so a request
 * must have completed first. AutoFlushTrendLine extends the line one minute per call, and
 * GetYAxisRange centres the y range on GridBaseLineValue.
 */
using TradeHistoryReplyData = Weldalio.Context.Misc.TradeHistoryReplyData;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;
using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces;
using System.Linq;
using System;
using Weldalio.DataModel.Business;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Sdk;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Context.Interface;
using Weldalio.Context.Misc;
using Weldalio.UI;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 分时价格表示
    ///GridBaseLineValue表示纵坐标轴中心线的基线，往上走比该值大，往下走比该值小
    ///_trendMaxValue,_trendMinValue表示上下两个极限值，
    /// </summary>
    public class AfterTradingDatahandler : BaseDataHandler, ITrendInnerDataProvider
    {
        /// <summary>
        /// ParseConverterData sets this to the last record's latest price, or to prev_close when
        /// that price is NaN. It is NaN when the reply has no records or the last record lacks a
        /// latest field. GetYAxisRange uses it as the centre, AutoFlushTrendLine uses it as the
        /// fill price, and GetPreClose and GetGridBaseLineValue return it.
        /// </summary>
        public double GridBaseLineValue { get; set; }

        public override XAxisHandler BaseXAxisHandler { get; } = new TrendXAxisHandler();
        public override YAxisHandler BaseYAxisHandler { get; } = new TrendYAxisHandler();
        public Security security { set; get; } = Security.BadSecurity;

        /// <summary>
        /// Holds at most one point per minute, and every point carries the same price.
        /// RequestTrendDataAsync clears it, and only ParseConverterData and AutoFlushTrendLine add
        /// to it.
        /// </summary>
        public PolyLineDataSet trend_series_data = new PolyLineDataSet();
        public AfterTradingDatahandler() : base()
        {
            // GridBaseLineValue still holds its default 0 here, so both limits start at 0 (0 ± 0 ×
            // 0.05). No other code in this class assigns them.
            _trendMaxValue = GridBaseLineValue + GridBaseLineValue * 0.05;
            _trendMinValue = GridBaseLineValue - GridBaseLineValue * 0.05;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return null;
        }

        /// <summary>
        /// Returns two entries: the security name coloured by its stock brush key, and a gray price
        /// title showing the last point's value. The title shows "--" when there are no points. The
        /// date argument is not used.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            List<MainTitleArgs> topNameInfo = new List<MainTitleArgs>();
            string keyStockTitle = Helpers.GetSelfStockBrushColorKey(security);

            MainTitleArgs nameArgs = new MainTitleArgs((DataPool.GetValue(security, QuoteFields.security_name)).ToString() ?? "", keyStockTitle);
            topNameInfo.Add(nameArgs);

            string nullValue = "--";
            var gridValue = string.Empty;
            if(trend_series_data.Points.Count > 0)
            {
                // The format comes from the market's decimal digits. For example, 2 digits gives
                // "F2", so 10.5 prints as "10.50".
                gridValue = trend_series_data.Points.LastOrDefault()?.Value.ToString(string.Format("F{0}", security.Market.Info.DecimalDigits));
            }
            var showGridValue = string.IsNullOrEmpty(gridValue) ? nullValue : gridValue;
            var gridBaselineTitleInfo = new MainTitleArgs($"固价交易价格 {showGridValue}", BrushKeys.Gray9);
            topNameInfo.Add(gridBaselineTitleInfo);
            return topNameInfo;
        }

        /// <summary>
        /// Subscribes to pushes with the same three fields that RequestTrendDataAsync asks for. The
        /// returned job goes to the caller, which is expected to feed pushed replies to CachedData.
        /// </summary>
        internal DataPushJob GetTrendRequestPushJob(Security security)
        {
            List<QuoteField> trendFields = new List<QuoteField>
            {
                QuoteFields.date_time,QuoteFields.latest,QuoteFields.latest_transaction_volume
            };
            return NewProtocol.DataCenter.SubscribeTradeHistoryV2(security, trendFields);
        }

        /// <summary>
        /// Always returns true once the awaited request completes. An exception from the request
        /// propagates, and the points stay cleared.
        /// </summary>
        internal async Task<bool> RequestTrendDataAsync(Security reqSecurity)
        {
            trend_series_data.Points.Clear();
            List<QuoteField> TrendFieldList = new List<QuoteField>
            {
                QuoteFields.date_time,QuoteFields.latest,QuoteFields.latest_transaction_volume
            };

            // When the session string has fewer than six fields, or InitKcbTimeLine fails, both
            // bounds are default(DateTime).
            var (beginTime, endTime) = InitKcbTimeLine();
            long beginTimeStamp = beginTime.DateTimeToUnixTimeStamp();
            long endTimeStamp = endTime.DateTimeToUnixTimeStamp();

            DataResponseV2 repliedData = await NewProtocol.DataCenter.RequestTradeHistoryV2(reqSecurity, (int)endTimeStamp, (int)-beginTimeStamp, TrendFieldList);
            // Replaces the stored reply, so records that CachedData appended to the previous reply
            // are dropped.
            KcbReplyData = TrendDetailsDataCache.FromDataResponseV2(repliedData);

            ParseConverterData(KcbReplyData);
            return true;
        }

        /// <summary>
        /// Null until the first RequestTrendDataAsync completes. CachedData appends to it, and
        /// GetAfterTradingCache converts it.
        /// </summary>
        private TradeHistoryReplyData KcbReplyData;

        /// <summary>
        /// Both bounds are inclusive. Each call goes through InitKcbTimeLine, so it also rebuilds
        /// the x axis. When the window is default on both ends, only default(DateTime) itself
        /// counts as inside.
        /// </summary>
        private bool IsInTradeLine(DateTime timeStamp)
        {
            var (startTime, endTime) = InitKcbTimeLine();
            return startTime.Ticks <= timeStamp.Ticks && endTime.Ticks >= timeStamp.Ticks;
        }

        /// <summary>
        /// 趋势图价格部分，纵坐标轴最大取值
        /// </summary>
        public double _trendMaxValue { get; set; }
        /// <summary>
        /// 趋势图价格部分，纵坐标轴最小取值
        /// </summary>
        public double _trendMinValue { get; set; }

        public bool IsShrink { get; set; }
        /// <summary>
        /// XAxisDataHandler and IsUseCacheMode are getter-only and never assigned, so they keep
        /// their defaults (null and false).
        /// </summary>
        public IXAxisHandler XAxisDataHandler { get; }
        public bool IsUseCacheMode { get; }
        public double AuctionWidth => 0;

        /// <summary>
        /// Unless isOverride is set, uses the stored baseline and limits. The range is symmetric
        /// about the baseline. Its half-width is the larger deviation of either limit, but never
        /// less than VALUE_COUNT_MIN price ticks. ya_min and ya_max give the same bounds as
        /// fractions of the baseline. An unchanged YSingleRange comes back when the plot area is
        /// invalid, a limit is still at its sentinel extreme, or the inputs are NaN.
        /// </summary>
        public YSingleRange GetYAxisRange(Security security, bool isOverride = false, double gridBaseLineValue = 0, double trendMax = 0, double trendMin = 0)
        {
            if (!isOverride)
            {
                gridBaseLineValue = GridBaseLineValue;
                trendMax = _trendMaxValue;
                trendMin = _trendMinValue;
            }
            YSingleRange yRange = new YSingleRange();
            //1、检查绘图区及上下限是否有效
            if (!ChartHelpers.IsPlotAreaValid(plotAreaData) || trendMax == double.MinValue || trendMin == double.MaxValue)
            {
                return yRange;
            }
            //2.2、重置纵坐标点数限制，a.坐标区间大于最小值设置最小间距，b.坐标区间小于最小值设置最小间距
            uint VALUE_COUNT_MIN = (uint)(Math.Floor(plotAreaData.PlotAreaHeight / 2 / 30)) * 2;
            if (VALUE_COUNT_MIN < 1)
            {
                VALUE_COUNT_MIN = 1;
            }
            if (VALUE_COUNT_MIN == 0)
            {
                return yRange;
            }

            double maxStepOffset = Math.Abs(gridBaseLineValue - trendMax);
            double minStepOffset = Math.Abs(gridBaseLineValue - trendMin);

            //取偏离值最大者
            double finalOffset = Math.Max(maxStepOffset, minStepOffset);
            uint decimalDigit = collection_profile.GetCodeDecimal(security);
            // Converts the deviation into price ticks of 10^-digits. For example, with 2 digits a
            // tick is 0.01, so a deviation of 0.05 is 5 ticks.
            var finalStepCount = finalOffset / (1 / Math.Pow(10, decimalDigit));

            //通过差值推算上下限值

            if (double.IsNaN(finalOffset) || double.IsNaN(gridBaseLineValue))
            {
                return yRange;
            }
            //表示不足于最低显示左边频数，则限定为默认频数，根据默认频数计算出上下限值
            if (finalStepCount < VALUE_COUNT_MIN)
            {
                // Example: baseline 10, 2 digits and VALUE_COUNT_MIN 12 give a range of 9.88 to
                // 10.12, with ya at ±0.012.
                var yMin = gridBaseLineValue - VALUE_COUNT_MIN * (1 / Math.Pow(10, decimalDigit));
                var yMax = gridBaseLineValue + VALUE_COUNT_MIN * (1 / Math.Pow(10, decimalDigit));

                yRange.y_min = yMin;
                yRange.y_max = yMax;

                if (finalOffset == 0 && !double.IsNaN(gridBaseLineValue))
                {
                    //最大偏离值为0，则设置为上限距离基线最小偏离值
                    finalOffset = yMax - gridBaseLineValue;
                }

                // With a baseline of 0 these ratios are infinite rather than NaN. When they are
                // NaN, the ya fields keep their defaults.
                var yaMin = (yMin - gridBaseLineValue) / gridBaseLineValue;
                var yaMax = (yMax - gridBaseLineValue) / gridBaseLineValue;

                if (!double.IsNaN(yaMin) && !double.IsNaN(yaMax))
                {
                    yRange.ya_min = yaMin;
                    yRange.ya_max = yaMax;
                }
            }
            else
            {
                //根据最大偏离值计算上下限
                var yMin = gridBaseLineValue - finalOffset;
                // Example: baseline 10 with a deviation of 0.3 gives a range of 9.7 to 10.3, with
                // ya at ±0.03.
                var yMax = gridBaseLineValue + finalOffset;

                if (yMin == double.MinValue || yMax == double.MaxValue || double.IsNaN(yMin) || double.IsNaN(yMax))
                {
                    return yRange;
                }
                yRange.y_min = yMin;
                yRange.y_max = yMax;

                var yaMin = -finalOffset / gridBaseLineValue;
                var yaMax = finalOffset / gridBaseLineValue;

                if (!double.IsNaN(yaMin) && !double.IsNaN(yaMax))
                {
                    yRange.ya_min = yaMin;
                    yRange.ya_max = yaMax;
                }
            }
            return yRange;
        }

        /// <summary>
        /// Reads only the last record of the reply, and its price becomes the value of every point.
        /// The baseline is reset to NaN first, so an empty reply leaves a NaN baseline and no
        /// points. A missing latest field leaves the points at NaN.
        /// </summary>
        void ParseConverterData(TradeHistoryReplyData reply)
        {
            GridBaseLineValue = double.NaN;
            if (reply.data.Count <= 0) return;
            var latestVal = double.NaN;
            TradeHistroyDataItem currentItem = reply.data.Last();
            if (currentItem.values.ContainsKey(QuoteFields.latest))
            {
                latestVal = currentItem.values[QuoteFields.latest].ValueAsDouble();
                if (double.IsNaN(latestVal))
                {
                    // Falls back to the previous close held in DataPool when the last record's
                    // price is NaN.
                    latestVal = DataPool.GetDoubleValue(security, QuoteFields.prev_close);
                }
                GridBaseLineValue = latestVal;
            }

            if (currentItem.values.ContainsKey(QuoteFields.latest_transaction_volume)
                && currentItem.values.ContainsKey(QuoteFields.date_time))
            {
                // The record time is truncated to the minute so that it matches the one-minute
                // grid built by InitKcbTimeLine.
                DateTime currentItemTime = converter.to_datetime(currentItem.values[QuoteFields.date_time].ValueAsInt64(), -28800, false);
                DateTime dateTime = new DateTime(currentItemTime.Year, currentItemTime.Month, currentItemTime.Day, currentItemTime.Hour, currentItemTime.Minute, 0);
                var startEndTimeSpan = InitKcbTimeLine();
                if (IsInTradeLine(dateTime))
                {
                    // Fills every minute before the record's minute. For example, a session
                    // starting at 15:05 and a record at 15:08 give len 3, so points at 15:05,
                    // 15:06 and 15:07, then 15:08 below.
                    int len = (int)(dateTime - startEndTimeSpan.Item1).TotalMinutes;
                    for (int i = 0; i < len; ++i)
                    {
                        trend_series_data.Points.Add(new PolyLinePoint(latestVal, startEndTimeSpan.Item1.AddMinutes(i)));
                    }
                    // This checks the minute-truncated time, the same time the point added uses.
                    if (!trend_series_data.Points.Any(p => p.DateTime == dateTime))
                    {
                        trend_series_data.Points.Add(new PolyLinePoint(latestVal, dateTime));
                    }
                }
                else
                {
                    // A record outside the session returns before the server-time step below, so
                    // the series stays empty.
                    return;
                }
            }

            // Adds the server's current minute so the line reaches the present. Minutes between
            // the record's minute and the server minute are not filled here; AutoFlushTrendLine
            // adds them one at a time.
            if (IsInTradeLine(DataCenter.Current.ServerTimeV2))
            {
                var serverMinute = new DateTime(DataCenter.Current.ServerTimeV2.Year, DataCenter.Current.ServerTimeV2.Month,
                   DataCenter.Current.ServerTimeV2.Day, DataCenter.Current.ServerTimeV2.Hour, DataCenter.Current.ServerTimeV2.Minute, 0);
                if (!trend_series_data.Points.Any(p => p.DateTime == serverMinute))
                {
                    trend_series_data.Points.Add(new PolyLinePoint(latestVal, serverMinute));
                }
            }
        }

        /// <summary>
        /// Looks only at the first item of the pushed reply. It appends the item to KcbReplyData
        /// when the item carries both volume and date_time and its minute lies in the session. The
        /// reply needs at least one item, and a request must have set KcbReplyData. Neither
        /// trend_series_data nor GridBaseLineValue changes here.
        /// </summary>
        internal void CachedData(TradeHistoryReplyData reply)
        {
            if (reply.data[0].values.ContainsKey(QuoteFields.latest))
            {
                var latestVal = reply.data[0].values[QuoteFields.latest].ValueAsDouble();
            }

            if (reply.data[0].values.ContainsKey(QuoteFields.latest_transaction_volume)
                && reply.data[0].values.ContainsKey(QuoteFields.date_time))
            {
                DateTime currentItemTime = converter.to_datetime(reply.data[0].values[QuoteFields.date_time].ValueAsInt64(), -28800, false);
                DateTime dateTime = new DateTime(currentItemTime.Year, currentItemTime.Month, currentItemTime.Day, currentItemTime.Hour, currentItemTime.Minute, 0);
                if (IsInTradeLine(dateTime))
                {
                    KcbReplyData.data.Add(reply.data[0]);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Fields 4 and 5 of the comma-separated session string hold the begin and end in
        /// yyyyMMddHHmm format. On success it rebuilds the x axis: the minute list, the market
        /// trade timeline, a single-session discrete axis, and the pixel x positions across the
        /// plot width. It then returns (begin, end). With fewer than six fields it returns defaults
        /// and leaves the axis untouched.
        /// </summary>
        private (DateTime, DateTime) InitKcbTimeLine()
        {
            var sce = time_zone_market_info_service.instance.GetAuctiontimeSession(security).Split(',');
            (DateTime, DateTime) result;
            if (sce.Length >= 6)
            {
                var secBegin = sce[4];//时间序列中,固价交易开始时间
                var secEnd = sce[5];//时间序列中,固价交易结束时间

                try
                {
                    // The TryParseExact results are ignored. A field that fails to parse leaves
                    // its value at default(DateTime) without throwing, so it does not by itself
                    // reach the catch.
                    DateTime.TryParseExact(secBegin, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture,
                        System.Globalization.DateTimeStyles.None, out DateTime sessionBegin);
                    DateTime.TryParseExact(secEnd, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture,
                        System.Globalization.DateTimeStyles.None, out DateTime sessionEnd);

                    var span = sessionEnd - sessionBegin;
                    var totalMinutes = span.TotalMinutes;

                    var list = new List<DateTime>();
                    // Includes both ends. For example, 15:05 to 15:30 yields 26 minute entries.
                    for (int index = 0; index <= totalMinutes; index++)
                    {
                        list.Add(sessionBegin.AddMinutes(index));
                    }
                    BaseXAxisHandler.GetXAxis().SetTradeSessionCollectionByDateList(list);
                    BaseXAxisHandler.GetXAxis().TradeTimeline = security.Market.Info.TradeTime;

                    var xAxisData = new TrendDiscreteXAxisData();
                    (BaseXAxisHandler.GetXAxis() as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData = xAxisData;
                    var tradeSessions = new TradeTimeSpanCollection();
                    ((List<TradeTimeSpan>)tradeSessions).Add(TradeTimeSpan.from_field_string(secBegin, secEnd));

                    (BaseXAxisHandler as TrendXAxisHandler).InitTrendDiscreteXAxisData(tradeSessions, xAxisData);

                    xAxisData.CalPointsX(
                        BaseXAxisHandler.PlotAreaData.PlotAreaWidth,
                        0,
                        0,
                        BaseXAxisHandler.PlotAreaData.GetPlotArea().TopLeft.X);

                    result = (sessionBegin, sessionEnd);
                }
                catch (Exception e)
                {
                    // Reports the failure to APM and falls back to the default window, so
                    // IsInTradeLine then rejects real times.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                       new WidgetStatisticInfo()
                       {
                           WidgetName = nameof(AfterTradingDatahandler),
                           Business = nameof(InitKcbTimeLine),
                           Message = $"获取固价交易的交易时间轴异常",
                       }, e);//apm上报
                    result = (default(DateTime), default(DateTime));
                }
            }
            else
            {
                return (default(DateTime), default(DateTime));
            }

            return result;
        }

        /// <summary>
        /// Does nothing. Most of the interface members below return fixed values (null, -1, NaN, 0
        /// or false) instead of computing from the data.
        /// </summary>
        public void CalcTrendData(Security security, bool isPushed)
        {

        }

        public TrendReplyData GetTrendDataCacheDic()
        {
            return null;
        }

        public TrendReplyData GetFilterTrendCacheDic(bool GetMultipleData = true)
        {
            return null;
        }

        public ICallAuctionReplyData GetAuctionCacheData()
        {
            return null;
        }

        public DateTimeDiscreteAxis GetXAxis()
        {
            return BaseXAxisHandler.GetXAxis();
        }

        public PolyLineDataSet GetAuctionPolylineSeriesData()
        {
            return null;
        }

        public NumericAxis GetYAxis()
        {
            return BaseYAxisHandler.GetYAxis();
        }

        public Dictionary<DateTime, FloatWindowDataSet> GetFloatWindowDic()
        {
            return null;
        }

        /// <summary>
        /// Returns the baseline, which equals prev_close only when the last record's price was NaN.
        /// </summary>
        public double GetPreClose()
        {
            return GridBaseLineValue;
        }

        public double GetGridBaseLineValue()
        {
            return GridBaseLineValue;
        }

        public string GetDigit()
        {
            return BaseYAxisHandler.GetDigit();
        }

        public bool GetAuctionState()
        {
            return false;
        }

        public bool IsMultiStatus()
        {
            return false;
        }

        public DateTime GetDatetimeByMouseX(double mouseX)
        {
            return new DateTime();
        }

        public double GetMouseXByDatetime(DateTime dateTime)
        {
            return double.NaN;
        }

        public DateTime GetDatetimeByIndex(int index, bool containsAuctonTime = true)
        {
            return new DateTime();
        }

        public int GetIndexByDatetime(DateTime dateTime, bool containsAuctonTime = true)
        {
            return -1;
        }

        public double GetMouseXByIndex(int index, bool containsAuctonTime = true)
        {
            return double.NaN;
        }

        public int GetIndexByMouseX(double mouseX, bool containsAuctonTime = true)
        {
            return -1;
        }

        public int GetXAxisCount()
        {
            return BaseXAxisHandler.GetScalesCount();
        }

        public double GetLatestMouseX()
        {
            return 0;
        }

        public double GetYValueByMouseY(double MouseY)
        {
            return 0;
        }

        public double GetPriceByIndex(DateTime dateTime)
        {
            return double.NaN;
        }

        public TrendReplyData GetCachedTrendRepliedData()
        {
            return null;
        }

        public Weldalio.Core.TradeHistoryReplyData GetAfterTradingCache()
        {
            // The reply is kept as the context's type (TrendDetailsDataCache.FromDataResponseV2, the
            // pack's pushes); the trend provider hands it on in the core's form.
            return KcbReplyData == null ? null : new Weldalio.Core.TradeHistoryReplyData(KcbReplyData.data
                .Select(item => new Weldalio.Core.TradeHistroyDataItem { date_time = item.date_time, values = item.values }).ToList())
            { Code = KcbReplyData.Code };
        }

        /// <summary>
        /// Adds at most one point per call, one minute past the last point, priced at
        /// GridBaseLineValue. It adds nothing when the series is empty or the next minute falls
        /// outside the session. For example, a last point at 15:12 adds 15:13.
        /// </summary>
        public void AutoFlushTrendLine()
        {
            if (trend_series_data.Points.Count > 0)
            {
                var next = trend_series_data.Points.Last().DateTime.AddMinutes(1);//Datetimenow最新数据不一定存在，前端自动补足
                if (IsInTradeLine(next))
                {
                    trend_series_data.Points.Add(new PolyLinePoint(GridBaseLineValue,
                        new DateTime(next.Year, next.Month, next.Day, next.Hour, next.Minute, 0)));
                }

            }
        }

        public ICallAuctionReplyData GetCloseAuctionCacheData()
        {
            return null;
        }

        public bool IsInAuctionDuration(int startOffset = 0)
        {
            return false;
        }


        public int GetGlobalMultipleTrendCount()
        {
            return 0;
        }

        public double AddCrossLineToCenter(double MouseX)
        {
            return double.NaN;
        }

        public string ConvertXSliderFormmat(DateTime date)
        {
            return null;
        }

        public Dictionary<QuoteField, object> GetComponentExtFieldData()
        {
            return null;
        }

        public int GetIndexOfContainedDatetime(DateTime dateTime)
        {
            return -1;
        }

        public Tuple<string, string> ConvertYSliderFormmat(Point point)
        {
            return null;
        }

        /// <summary>
        /// Returns the x-axis scale dates, which InitKcbTimeLine fills with every minute of the
        /// session.
        /// </summary>
        public List<DateTime> GetAllTrendCacheData()
        {
            return BaseXAxisHandler.GetScales();
        }
    }
}
