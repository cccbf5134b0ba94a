/*
 * Turns a K-line transcode request into a bar timestamp and an add-or-update decision.
 * ExecuteTranscodeSync first lets VolumeClassFilter veto the context by clearing TransResult, and
 * otherwise dispatches on the period. Minute bars go through price validation, timestamp
 * normalization and a comparison against the last bar time, while daily and longer periods take
 * their own branches. Minute timestamps are normalized in a fixed order on UTC time: seconds are
 * dropped or rounded up according to the market category's NewMinute setting, the result is
 * floored to the period boundary counted from UTC midnight, and it is then clamped into the window
 * from the first session's open to the last session's close.
 */
using System;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.DataModel.Business;
using Weldalio.MarketData.Registry;
using Microsoft.Extensions.Logging;
using Weldalio.MarketData.Models;
using Weldalio.SnapFlux.Filters;
using Weldalio.SnapFlux.Services.Time;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// K线数据转码器
    /// 负责处理K线数据的转码处理
    /// </summary>
    public class KLineTranscoder : BaseTranscoder
    {
        private readonly VolumeClassFilter _volumeClassFilter;
        private readonly IGetCanAddTimeManager _getCanAddTimeManager;
        private readonly ITimeValidator _timeValidator;

        public override DataType SupportedType => DataType.KLine;

        public KLineTranscoder(
            IDataAccessor dataAccessor = null,
            ILogger<SnapFluxManager> logger = null,
            IGetCanAddTimeManager getCanAddTimeManager = null,
            ITimeValidator timeValidator = null)
            : base(dataAccessor, logger)
        {
            // Built here rather than injected, sharing this transcoder's logger.
            _volumeClassFilter = new VolumeClassFilter(logger);
            _getCanAddTimeManager = getCanAddTimeManager;
            _timeValidator = timeValidator;
        }

        /// <summary>
        /// 同步执行转码
        /// </summary>
        protected override void ExecuteTranscodeSync(TranscodeContext context)
        {
            _logger?.LogDebug("处理K线数据转码: {SecurityCode}, Period: {Period}",
                context.Security.Code, context.Period);

            // 1. 检查数据是否应该被过滤
            if (ShouldApplyVolumeFilter(context) &&
                _volumeClassFilter.ShouldFilter(context.Security, context.Values))
            {
                // Reached only when both the period predicate and VolumeClassFilter agree; the
                // null TransResult set below is how a filtered context signals that nothing was
                // produced.
                _logger?.LogWarning("K线数据被VolumeClassFilter过滤: {SecurityCode}, Period: {Period}",
                    context.Security.Code, context.Period);

                // 设置为空结果
                context.TransResult = null;
                return;
            }

            // 2. 处理K线数据
            ProcessKLineByPeriod(context);
        }

        //==================================================================================================
        //==================================================================================================
        // 过滤
        //==================================================================================================

        /// <summary>
        /// 判断是否应该应用成交量过滤
        /// </summary>
        private bool ShouldApplyVolumeFilter(TranscodeContext context)
        {
            // Delegates to the context's own period test, so the scope of the volume filter is
            // decided by TranscodeContext rather than here.
            return context.IsMinuteLevelOrAboveExceptDaily();
        }


        //==================================================================================================
        //==================================================================================================
        // k线转码
        //==================================================================================================

        /// <summary>
        /// 根据周期处理K线数据
        /// </summary>
        private void ProcessKLineByPeriod(TranscodeContext context)
        {
            if (context.Period is null)
            {
                // A missing period ends processing with only a warning, and TransResult is not
                // touched here.
                _logger?.LogWarning("K线数据缺少周期信息: {SecurityCode}", context.Security.Code);
                return;
            }

            // 分钟级K线
            if (context.Period.IsMinute)
            {
                ProcessMinuteKLine(context);
            }
            // 日K线（包括区间日K等）
            else if (context.Period.Equals(Periods.day))
            {
                // Periods.day is matched by Equals before IsOverDay is checked, so the daily
                // period never reaches the long-period branch even if IsOverDay were true for it.
                ProcessDailyKLine(context);
            }
            // 超过一天的周期（如周线、月线等）
            else if (context.Period.IsOverDay)
            {
                ProcessLongPeriodKLine(context);
            }
            else
            {
                Console.WriteLine("ProcessKLineByPeriod miss period!");
            }
        }

        /// <summary>
        /// 处理分钟级K线
        /// </summary>
        private void ProcessMinuteKLine(TranscodeContext context)
        {
            _logger?.LogDebug("处理分钟K线: {SecurityCode}, Period: {Period}",
                context.Security.Code, context.Period);

            // 获取价格和成交量
            var price = context.Snapshot.LatestPrice;
            // Price and volume come from the snapshot rather than from context.Values, so the
            // snapshot must already carry them when this runs.
            var volume = context.Snapshot.LatestVolume;

            // 验证数据有效性
            if (!ValidateMinuteData(price, volume))
            {
                _logger?.LogWarning("分钟K线数据无效: {SecurityCode}, Price: {Price}, Vol: {Vol}",
                    context.Security.Code, price, volume);
                // Null, NaN and non-positive prices end here, before any timestamp work or bar
                // decision is made.
                return;
            }

            // 获取并修正时间
            var periodTime = ConvertToPeriodTime(context.Time, context.Period, context.Security);

            // 获取最后一个K线时间（当前总是返回0，即总是新增）
            var lastTime = GetLastKLineTime(context.Security.Code.ToString(), context.Period);

            // 检查时间点新旧（传入价格用于时间修正）
            var addResult = CheckAddTimeResult(periodTime.ToUnixTimeSeconds(), lastTime, price, context);

            // A lastTime of 0 means no prior bar and is logged as "null"; positive values are
            // rendered as round-trip ISO 8601 strings.
            _logger?.LogDebug("K线时间判断: Code={Code}, PeriodTime={PeriodTime}, LastTime={LastTime}, Result={Result}",
                context.Security.Code, periodTime,
                lastTime > 0 ? DateTimeOffset.FromUnixTimeSeconds(lastTime).ToString("o") : "null",
                addResult);

            // 根据结果处理
            switch (addResult)
            {
                case AddTimeResult.Add:
                    AddNewKLine(context, periodTime, price, volume);
                    break;

                case AddTimeResult.Overlay:
                    UpdateCurrentKLine(context, periodTime, price, volume);
                    break;

                // Error covers a non-positive time, a missing or non-positive price and a time
                // earlier than the last bar; default catches any other enum value.
                case AddTimeResult.Error:
                default:
                    _logger?.LogWarning("K线时间点无效(乱序或历史数据): {SecurityCode}, Time={Time}",
                        context.Security.Code, periodTime);
                    break;
            }
        }

        /// <summary>
        /// Only a present, non-NaN, strictly positive price passes; for example 0, -1, NaN and null
        /// all fail.
        /// </summary>
        private bool ValidateMinuteData(double? price, double? volume)
        {
            // A NaN price is rejected explicitly, because NaN <= 0 is false.
            if (price == null || double.IsNaN(price.Value) || price <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// 将时间转换为K线周期时间点
        /// </summary>
        private DateTimeOffset ConvertToPeriodTime(long secondTime, Period period, Security security)
        {
            // 步骤1: 先转换为UTC时间
            var unixTime = GetUnixTime(secondTime, security);

            // 步骤2: 根据周期类型选择不同的处理路径
            var mode = GetTimeMode(period);

            long correctTime;

            // When called from ProcessMinuteKLine only this branch runs, because that caller is
            // reached only for IsMinute periods and GetTimeMode maps those to Minute.
            if (mode == TimeMode.Minute)
            {
                // 分钟K线处理
                int periodCount = period.GetCount();

                // 获取市场时间配置
                var marketTime = MarketDataService.Instance.GetMarketTime(security);
                // The market category, which carries NewMinute, is looked up only when a market
                // time exists, keyed by the parent market's OldIdOrNewMarket; without it NewMinute
                // is null and seconds are simply dropped.
                var marketCategory = marketTime != null
                    ? MarketDataService.Instance.GetMarketCategory(
                        security.Market.ParentMarket.OldIdOrNewMarket)
                    : null;

                // 在UTC时间基础上计算
                var utcTime = unixTime.UtcDateTime;

                // 应用New_Minute逻辑
                utcTime = ApplyMinuteRounding(utcTime, marketCategory?.NewMinute);

                // 按周期向下取整
                utcTime = RoundDownToPeriodBoundary(utcTime, periodCount);

                // 应用开盘时间限制
                utcTime = ApplyTimeBoundariesForKLine(utcTime, marketTime, security);

                // The rounding helpers build DateTime values of unspecified kind, and the zero
                // offset reads them as UTC wall time. Example before clamping: 09:31:15 UTC with
                // NewMinute "1" and a 5-minute period becomes 09:32, then floors to 09:30, giving
                // the Unix seconds for 09:30:00 UTC.
                correctTime = new DateTimeOffset(utcTime, TimeSpan.Zero).ToUnixTimeSeconds();
            }
            else if (mode == TimeMode.Day)
            {
                // Daily and longer periods collapse to a date at UTC midnight via GetDayTime.
                correctTime = GetDayTime(unixTime, security);
            }
            else
            {
                // Second mode passes the incoming seconds through unchanged.
                correctTime = secondTime;
            }

            return DateTimeOffset.FromUnixTimeSeconds(correctTime);
        }

        /// <summary>
        /// 应用分钟舍入逻辑
        /// 适用于所有市场（SH、SZ、HK、US等）
        /// </summary>
        private DateTime ApplyMinuteRounding(DateTime utcTime, string newMinuteFormat)
        {
            // 如果New_Minute="1"，且秒数或毫秒数大于0，则向上舍入到下一分钟（适用于所有市场）
            if (newMinuteFormat == "1" && (utcTime.Second > 0 || utcTime.Millisecond > 0))
            {
                // Rounding up goes through AddMinutes, so 23:59:30 becomes 00:00 of the next day
                // instead of producing an invalid minute. Input from ConvertToPeriodTime comes
                // from whole Unix seconds, so only the seconds part can trigger this.
                return new DateTime(
                    utcTime.Year, utcTime.Month, utcTime.Day,
                    utcTime.Hour, utcTime.Minute, 0).AddMinutes(1);
            }

            // 否则，去掉秒数和毫秒数（向下舍入）（适用于所有市场）
            return new DateTime(
                utcTime.Year, utcTime.Month, utcTime.Day,
                utcTime.Hour, utcTime.Minute, 0);
        }

        /// <summary>
        /// 向下取整到周期边界
        /// 公式: (Hour * 60 + Minute) / minTime * minTime
        /// </summary>
        private DateTime RoundDownToPeriodBoundary(DateTime utcTime, int periodMinutes)
        {
            // ⭐ 关键：这个公式就是向下取整的实现
            // 例如：09:30 / 5 * 5 = 09:30
            //      09:31 / 5 * 5 = 09:30
            //      09:59 / 5 * 5 = 09:55
            int currentMinutes = ((utcTime.Hour * 60 + utcTime.Minute) / periodMinutes) * periodMinutes;
            // Minutes are counted from UTC midnight, so boundaries align to UTC clock time. For
            // example, a 15-minute period turns 10:44 into 644 / 15 * 15 = 630 minutes, which is
            // 10:30, and a 60-minute period floors to the whole UTC hour. A period count of zero
            // makes the division throw.
            return new DateTime(
                utcTime.Year, utcTime.Month, utcTime.Day,
                currentMinutes / 60, currentMinutes % 60, 0);
        }

        /// <summary>
        /// 应用时间边界检查（针对K线生成的简化版本）
        /// </summary>
        private DateTime ApplyTimeBoundariesForKLine(DateTime adjustedTime, MarketTime marketTime, Security security)
        {
            if (marketTime?.TradingPeriods == null || marketTime.TradingPeriods.Length == 0)
            {
                // Without trading periods the rounded time is returned unclamped.
                return adjustedTime;
            }

            // 获取开盘和收盘时间
            var openTime = marketTime.TradingPeriods[0].Start;
            // Only the first session's start and the last session's end are used, so a time that
            // falls in a break between sessions is left as it is.
            var closeTime = marketTime.TradingPeriods[^1].End;

            // K线优先保证在交易时间内：
            // 1. 如果时间小于开盘时间，强制设置为开盘时间
            // 2. 如果时间大于收盘时间，强制设置为收盘时间
            // 3. 这样可以确保生成的K线点在交易时间内

            if (adjustedTime < openTime)
            {
                _logger?.LogDebug("K线时间小于开盘时间，使用开盘时间: {SecurityCode}, 原时间={OriginalTime}, 开盘时间={OpenTime}",
                    security.Code, adjustedTime.ToString("HH:mm:ss"), openTime.ToString("HH:mm:ss"));
                return openTime;
            }

            if (adjustedTime > closeTime)
            {
                _logger?.LogDebug("K线时间大于收盘时间，使用收盘时间: {SecurityCode}, 原时间={OriginalTime}, 收盘时间={CloseTime}",
                    security.Code, adjustedTime.ToString("HH:mm:ss"), closeTime.ToString("HH:mm:ss"));
                return closeTime;
            }

            // A time exactly at open or close passes through unchanged; only strictly earlier or
            // later times are replaced.
            return adjustedTime;
        }

        /// <summary>
        /// 日K时间处理 - 优先使用原始时间，确保日K不早于开盘时间
        /// </summary>
        private long GetDayTime(DateTimeOffset marketTime, Security security)
        {
            // 获取市场开盘时间
            var marketOpenTime = GetMarketOpenTime(security);

            // 如果接收时间早于开盘时间，按日K处理 - 使用前一个交易日
            if (marketTime.TimeOfDay < marketOpenTime)
            {
                // marketTime is UTC here, so its time of day is compared against 09:30 in UTC.
                // Example: Monday 08:00 UTC steps back to Sunday, skips Sunday and Saturday, and
                // returns Friday, giving Friday 00:00 UTC in seconds.
                var previousTradingDay = GetPreviousTradingDay(marketTime, security);
                return new DateTimeOffset(previousTradingDay.Date, TimeSpan.Zero).ToUnixTimeSeconds();
            }

            // 否则直接使用日期部分（去掉时间）
            return new DateTimeOffset(marketTime.Date, TimeSpan.Zero).ToUnixTimeSeconds();
        }

        /// <summary>
        /// 美股盘前盘后数据处理
        /// </summary>
        private void HandleUSPreAfterMarket(DateTimeOffset marketTime, long[] defaultTime)
        {
            var pre1 = new TimeSpan(4, 0, 0);
            var pre2 = new TimeSpan(9, 30, 0);
            var after1 = new TimeSpan(16, 0, 0);
            var currentTime = marketTime.TimeOfDay;

            // 04:00 - 09:30-300s，取标准化的5min秒级时间
            if (currentTime >= pre1 && currentTime < pre2)
            {
                var timeValue = defaultTime[1];
                defaultTime[1] = (timeValue / 60 / 5 * 60 * 5) - 300;
            }
            // 16:00 - 24:00秒级时间取标准化的5min作为kline时间
            else if (currentTime >= after1)
            {
                var timeValue = defaultTime[1];
                defaultTime[1] = timeValue / 60 / 5 * 60 * 5;
            }
        }

        /// <summary>
        /// 获取周期类型
        /// </summary>
        private TimeMode GetTimeMode(Period period)
        {
            // Minute is checked before the day checks; a period that is neither minute, daily nor
            // over-day is treated as seconds and left unchanged.
            if (period.IsMinute)
                return TimeMode.Minute;

            if (period.IsOverDay || period.Equals(Periods.day))
                return TimeMode.Day;

            return TimeMode.Second;
        }

        /// <summary>
        /// 获取Unix时间
        /// </summary>
        private DateTimeOffset GetUnixTime(long unixSecond, Security security)
        {
            // 直接将 Unix 时间戳转换为 UTC 时间，不添加偏移量
            return DateTimeOffset.FromUnixTimeSeconds(unixSecond);
        }

        /// <summary>
        /// 获取市场开盘时间
        /// </summary>
        private TimeSpan GetMarketOpenTime(Security security)
        {
            // 返回默认开盘时间
            return new TimeSpan(9, 30, 0);
        }

        /// <summary>
        /// 获取前一个交易日
        /// </summary>
        private DateTimeOffset GetPreviousTradingDay(DateTimeOffset marketTime, Security security)
        {
            // 返回前一天
            var previousDay = marketTime.AddDays(-1);

            // 跳过周末
            while (previousDay.DayOfWeek == DayOfWeek.Saturday || previousDay.DayOfWeek == DayOfWeek.Sunday)
            {
                // Steps back one day at a time, taking at most two extra steps because only
                // Saturday and Sunday are skipped; the time of day is kept and the caller uses
                // only the date.
                previousDay = previousDay.AddDays(-1);
            }

            return previousDay;
        }

        //==================================================================================================
        //==================================================================================================
        // k线数据对比/过滤
        //==================================================================================================

        /// <summary>
        /// 枚举市场类型
        /// </summary>
        private enum MarketType
        {
            SH,      // 沪市
            SZ,      // 深市
            US,      // 美股
            HK,      // 港股
        }

        /// <summary>
        /// 时间模式枚举
        /// </summary>
        private enum TimeMode
        {
            /// <summary>
            /// Second leaves the timestamp untouched in ConvertToPeriodTime, while Minute and Day
            /// rebase it to bar or date boundaries.
            /// </summary>
            Second,    // 秒级
            Minute,    // 分钟
            Day,       // 日/周
        }

        /// <summary>
        /// 获取最后一个K线时间
        /// </summary>
        private long GetLastKLineTime(string securityCode, Period period)
        {
            // 返回0表示没有历史数据
            return 0;
        }

        /// <summary>
        /// 检查时间点是否可添加
        /// </summary>
        private AddTimeResult CheckAddTimeResult(long newTime, long lastTime, double? price, TranscodeContext context)
        {
            // 基本验证
            if (newTime <= 0 || price == null || price <= 0)
                return AddTimeResult.Error;

            // 无历史数据，直接新增
            if (lastTime == 0)
                return AddTimeResult.Add;

            // 关键逻辑（使用秒比较）：
            // 1. newTime > lastTime：新增K线（新的分钟）
            //    → 返回Add
            // 2. newTime == lastTime：更新当前K线（同一分钟内的后续数据）
            //    → 返回Overlay
            // 3. newTime < lastTime：拒绝（乱序或历史数据）
            //    → 返回Error
            if (newTime > lastTime)
                return AddTimeResult.Add;

            // Equal seconds mean the tick falls into the bar that is already open. For example,
            // 09:31 and 09:34 both floor to 09:30 on a 5-minute period, which yields Overlay.
            if (newTime == lastTime)
                return AddTimeResult.Overlay;

            // newTime < lastTime：真正的乱序或历史数据
            return AddTimeResult.Error;
        }

        /// <summary>
        /// 新增K线
        /// </summary>
        private void AddNewKLine(TranscodeContext context, DateTimeOffset periodTime, double? price, double? volume)
        {
            var periodTimeSeconds = periodTime.ToUnixTimeSeconds();

            _logger?.LogDebug("新增K线: {SecurityCode}, Time: {Time}, Price: {Price}",
                context.Security.Code, periodTimeSeconds, price);
        }

        /// <summary>
        /// 更新当前K线
        /// </summary>
        private void UpdateCurrentKLine(TranscodeContext context, DateTimeOffset periodTime, double? price, double? volume)
        {
            var periodTimeSeconds = periodTime.ToUnixTimeSeconds();

            _logger?.LogDebug("更新K线: {SecurityCode}, Time: {Time}, Price: {Price}",
                context.Security.Code, periodTimeSeconds, price);
        }

        /// <summary>
        /// 处理日K线数据
        /// </summary>
        private void ProcessDailyKLine(TranscodeContext context)
        {
            Console.WriteLine("处理日K线: {0}", context.Security.Code);
        }

        /// <summary>
        /// 处理长周期K线（周线、月线等）
        /// </summary>
        private void ProcessLongPeriodKLine(TranscodeContext context)
        {
            Console.WriteLine("处理长周期K线: {0}, Period: {1}", context.Security.Code, context.Period);
        }
    }
}
