/*
 * Turns a quote snapshot held in a TranscodeContext into an intraday time-series record, or leaves
 * TransResult null when the record must not be sent. ExecuteTranscodeSync first requires a data
 * accessor. It then asks ShouldFilterByTimeSection whether the tick falls in a call auction with
 * an unchanged price or in an after-hours session. Only after that does it call
 * ExtractTimeSeriesData, which builds the field dictionary and stores it on TransResult itself.
 * The date_time field comes from GenerateNewMinute, which rounds the Unix timestamp to a minute
 * using the market's NewMinute setting and clamps it between the first trading period's start and
 * the last one's end. Market time and category come from the shared MarketDataService singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.DataModel.Business;
using Weldalio.MarketData.Registry;
using Microsoft.Extensions.Logging;
using Weldalio.MarketData.Models;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// 分时数据转码器
    /// </summary>
    public class TimeSeriesTranscoder : BaseTranscoder
    {
        /// <summary>
        /// 支持的数据类型
        /// </summary>
        public override DataType SupportedType => DataType.TimeSeries;

        private readonly List<string> _usaMarkets = new List<string>() { "184", "168", "200" };

        /// <summary>
        /// 构造函数
        /// </summary>
        public TimeSeriesTranscoder(IDataAccessor dataAccessor = null, ILogger<SnapFluxManager> logger = null)
            : base(dataAccessor, logger)
        {
        }


        /// <summary>
        /// 执行分时数据转码
        /// </summary>
        protected override void ExecuteTranscodeSync(TranscodeContext context)
        {
            _logger?.LogDebug("处理分时数据转码: {SecurityCode}", context.Security.Code);
            // Without the accessor no record is produced, and TransResult is cleared so the caller
            // sees no output.
            if (_dataAccessor == null)
            {
                _logger?.LogError("处理分时数据转码失败: 缺少IDataAccessor对象");
                context.TransResult = null;
                return;
            }

            // 时段过滤：盘前集合竞价 和 盘后交易时段，均不适用标准交易逻辑，直接拦截
            if (ShouldFilterByTimeSection(context))
            {
                _logger?.LogDebug("分时数据被时段过滤: {SecurityCode}（盘前集合竞价或盘后交易时段）", context.Security.Code);
                context.TransResult = null;
                return;
            }



            // 提取数据（成交量差值已在 SnapFluxManager.Process 中计算好直接使用）
            var timeseriesData = ExtractTimeSeriesData(context);
            // ExtractTimeSeriesData sets TransResult itself on success, so only the failure branch
            // touches it here. Null means there was no snapshot or latest price, or that an
            // exception was caught.
            if (timeseriesData == null)
            {
                _logger?.LogWarning("无法提取有效的分时数据: {SecurityCode}", context.Security.Code);
                context.TransResult = null;
                return;
            }
        }

        /// <summary>
        /// 判断是否应该按时段过滤，不对外发送数据
        /// </summary>
        /// <param name="context">转码上下文</param>
        /// <returns>true表示应该过滤（在竞价时段或盘后交易时段），false表示正常处理</returns>
        private bool ShouldFilterByTimeSection(TranscodeContext context)
        {
            // Any exception, including one from the market-time lookup, goes to the catch, which
            // lets the data through rather than dropping it.
            try
            {
                // 获取市场时间配置
                var marketTime = MarketDataService.Instance.GetMarketTime(context.Security);
                if (marketTime == null)
                {
                    _logger?.LogWarning(string.Format("无法获取市场时间信息: {0}，跳过时段过滤", context.Security.Code));
                    return false; // 无法获取市场时间，不过滤
                }

                // 将Unix时间戳转换为UTC时间（市场时间配置使用UTC时间）
                var timeUtc = DateTimeOffset.FromUnixTimeSeconds(context.Time).UtcDateTime;

                // 前面9:15-9:25属于集合竞价时段，这组数据依然会有最新价和成交量，所以会产生分时数据
                // 检查前面集合竞价时段,查看价格是否发生了变化，如果价格为发生变化，数据不发送
                // 例如: 9:15这一时刻依然有数据，但是最新价和昨收价不一致。那说明这里的数据是过时的，不应
                // 该发送给盘口前端。因为我们模拟的就是 OP13。从9:15开始才会发送数据，但是会被过滤掉。收到9:20时，会发送同价格数据。
                if (!context.Snapshot.IsPriceChanged && IsInCallAuctionPeriod(timeUtc, marketTime))
                {
                    if (_logger?.IsEnabled(LogLevel.Debug) == true)
                    {
                        _logger?.LogDebug(string.Format("数据在盘前集合竞价时段: {0}, UTC时间={1:yyyy-MM-dd HH:mm:ss}, 价格状态: {2} 价格：{3}",
                        context.Security.Code, timeUtc, context.Snapshot.IsPriceChanged, context.Snapshot.LatestPrice));
                    }
                    // This is reached only when the price is unchanged and the time is inside an
                    // auction window. A changed price in the same window falls through to the
                    // after-hours check and is normally sent.
                    return true; // 在竞价时段，应该过滤
                }

                // 检查是否在盘后交易时段
                if (IsInAfterHoursPeriod(timeUtc, marketTime))
                {
                    if (_logger?.IsEnabled(LogLevel.Debug) == true)
                    {
                        _logger?.LogDebug(string.Format("数据在盘后交易时段: {0}, UTC时间={1:yyyy-MM-dd HH:mm:ss}", context.Security.Code, timeUtc));
                    }
                    // After-hours ticks are dropped whatever their price state.
                    return true; // 在盘后交易时段，应该过滤
                }

                // Ticks outside both kinds of window, and auction ticks whose price changed, are
                // passed on for extraction.
                return false; // 不在集合竞价时段，正常处理
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(string.Format("时段过滤判断失败: {0}, 错误: {1}", context.Security.Code, ex.Message));
                return false; // 异常情况下不过滤
            }
        }

        /// <summary>
        /// 检查时间是否在集合竞价时段内
        /// </summary>
        /// <param name="utcTime">UTC时间</param>
        /// <param name="marketTime">市场时间配置</param>
        /// <returns>true表示在竞价时段</returns>
        private bool IsInCallAuctionPeriod(DateTime utcTime, MarketTime marketTime)
        {
            // 如果没有配置集合竞价时段，直接返回false
            if (marketTime.CallAuctionPeriods == null || marketTime.CallAuctionPeriods.Length == 0)
            {
                // With no auction periods configured, nothing is ever filtered as auction data.
                return false;
            }

            // 遍历所有集合竞价时段
            foreach (var period in marketTime.CallAuctionPeriods)
            {
                // 检查时间是否在当前竞价时段内（包含边界）
                if (utcTime >= period.Start && utcTime <= period.End)
                {
                    // Both ends are inclusive, so a tick exactly at period.Start or period.End
                    // counts as inside. The first matching period ends the scan.
                    return true; // 在竞价时段
                }
            }

            return false; // 不在任何竞价时段
        }

        /// <summary>
        /// 检查时间是否在盘后交易时段内
        /// </summary>
        /// <param name="utcTime">UTC时间</param>
        /// <param name="marketTime">市场时间配置</param>
        /// <returns>true表示在盘后交易时段</returns>
        private bool IsInAfterHoursPeriod(DateTime utcTime, MarketTime marketTime)
        {
            // 如果没有配置盘后交易时段，直接返回false
            if (marketTime.AfterHoursPeriods == null || marketTime.AfterHoursPeriods.Length == 0)
            {
                return false;
            }

            // 遍历所有盘后交易时段
            foreach (var period in marketTime.AfterHoursPeriods)
            {
                // 检查时间是否在当前盘后交易时段内（包含边界）
                if (utcTime >= period.Start && utcTime <= period.End)
                {
                    // This uses the same inclusive comparison as the auction check, applied to the
                    // after-hours list.
                    return true; // 在盘后交易时段
                }
            }

            return false; // 不在任何盘后交易时段
        }


        /// <summary>
        /// 提取分时数据
        /// </summary>
        /// <returns>TimeSeries数据</returns>
        private Dictionary<QuoteField, object> ExtractTimeSeriesData(TranscodeContext context)
        {
            try
            {
                var values = context.Values;

                // 检查是否有必要的字段
                if (context == null || context.Snapshot == null || !values.ContainsKey(QuoteFields.latest))
                {
                    // Without a latest price there is no point to plot, so no record is produced.
                    return null;
                }

                // 直接从 TranscodeContext.Snapshot 中获取已计算的字段值
                // 这些值已经在 SnapFluxManager.Process 中计算好了
                var latestVolume = context.Snapshot.LatestVolume;
                // double.MinValue marks a volume that was not computed upstream. In that case the
                // raw latest_transaction_volume from Values is used, or NaN when it is absent or
                // is not a double.
                if (latestVolume.Equals(double.MinValue))
                {
                    latestVolume = values.TryGetValue(QuoteFields.latest_transaction_volume, out var lv) && lv is double lvDouble ? Convert.ToDouble(lvDouble) : double.NaN;
                }

                // The four core fields are always present. Missing numbers become NaN rather than
                // being left out, so consumers see a fixed set of keys.
                var result = new Dictionary<QuoteField, object>
                {
                    [QuoteFields.latest] = context.Snapshot.LatestPrice ?? double.NaN,
                    [QuoteFields.latest_transaction_volume] = latestVolume ?? double.NaN,
                    [QuoteFields.transaction_volume] = values.TryGetValue(QuoteFields.transaction_volume, out var tv) && tv is double t ? Convert.ToDouble(t) : double.NaN,
                    [QuoteFields.date_time] = GenerateNewMinute(context.Time, context.Security)
                };

                // 添加其他字段
                if (context.Fields?.Any() == true)
                {
                    // The extra fields are copied only when context.Fields is non-empty, and only
                    // the requested fields are taken from Values.
                    foreach (var field in context.Fields.OfType<QuoteField>())
                    {
                        // Core fields already set are never overwritten by raw Values entries, and
                        // requested fields absent from Values are skipped.
                        if (!result.ContainsKey(field) && values.TryGetValue(field, out var value))
                        {
                            result[field] = value;
                        }
                    }
                }

                // 将转码结果赋值给 TransResult
                context.TransResult = result;
                // The same dictionary is both stored on the context and returned to the caller.
                return result;
            }
            catch (Exception ex)
            {
                _logger?.LogError("提取分时数据失败: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 生成NewMinute字段
        /// 使用实际的Unix时间戳，确保与NewMinute数据一致
        /// </summary>
        private DateTimeOffset GenerateNewMinute(long timestamp, Security security)
        {
            try
            {
                // 获取市场类型
                var marketCode = security.Market.ParentMarket.OldIdOrNewMarket;

                // 获取市场信息
                var marketCat = MarketDataService.Instance.GetMarketCategory(marketCode);
                var marketTime = MarketDataService.Instance.GetMarketTime(security);

                // If either lookup returns null, the raw timestamp is returned unrounded and
                // unclamped, with a zero offset.
                if (marketCat == null || marketTime == null)
                {
                    _logger?.LogWarning(string.Format("无法获取市场信息: {0}，使用默认处理", security.Code));
                    return DateTimeOffset.FromUnixTimeSeconds(timestamp);
                }

                // 将Unix时间戳转换为DateTime
                var timeUtc = DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;

                // 应用NewMinute规则
                var adjustedTime = ApplyMinuteRounding(timeUtc, marketCat.NewMinute);
                // Rounding runs before clamping. With NewMinute "1", 09:30:15 becomes 09:31:00;
                // with any other value it becomes 09:30:00; an exact 09:30:00 stays as it is. With
                // a 15:00 close and NewMinute "1", 15:00:30 rounds up to 15:01 and is then pulled
                // back to 15:00.
                adjustedTime = ApplyTimeBoundaries(adjustedTime, marketTime, security);

                // The adjusted time was built from a UTC value, so it is given a zero offset.
                return new DateTimeOffset(adjustedTime, TimeSpan.Zero);
            }
            catch (Exception ex)
            {
                _logger?.LogWarning("生成NewMinute失败: " + ex.Message + "，使用默认时间");
                return DateTimeOffset.FromUnixTimeSeconds(timestamp);
            }
        }

        /// <summary>
        /// 应用时间边界处理
        /// </summary>
        /// <param name="adjustedTime">调整后的时间</param>
        /// <param name="marketTime">市场时间配置</param>
        /// <param name="security">证券对象</param>
        /// <returns>应用边界处理后的时间</returns>
        private DateTime ApplyTimeBoundaries(DateTime adjustedTime, MarketTime marketTime, Security security)
        {
            // With no trading periods configured, the rounded time is kept as is.
            if (marketTime.TradingPeriods == null || marketTime.TradingPeriods.Length == 0)
            {
                return adjustedTime;
            }

            // Only the first period's start and the last period's end are used, so a time falling
            // in a gap between two periods passes through unchanged.
            var openingTime = marketTime.TradingPeriods[0].Start;
            var closingTime = marketTime.TradingPeriods[marketTime.TradingPeriods.Length - 1].End;

            // 如果时间小于开盘时间，则修正为开盘时间
            if (adjustedTime < openingTime)
            {
                _logger?.LogDebug(string.Format("时间小于开盘时间，使用开盘时间: {0}, 原时间={1:HH:mm:ss}, 开盘时间={2:HH:mm:ss}",
                    security.Code, adjustedTime, openingTime));
                return openingTime;
            }

            // 如果时间大于收盘时间，则修正为收盘时间
            if (adjustedTime > closingTime)
            {
                _logger?.LogDebug(string.Format("时间大于收盘时间，使用收盘时间: {0}, 原时间={1:HH:mm:ss}, 收盘时间={2:HH:mm:ss}",
                    security.Code, adjustedTime, closingTime));
                return closingTime;
            }

            return adjustedTime;
        }

        /// <summary>
        /// 应用分钟对齐规则（NewMinute）
        /// </summary>
        /// <param name="localTime">本地时间</param>
        /// <param name="newMinuteFormat">NewMinute格式（"0"或"1"）</param>
        /// <returns>调整后的时间</returns>
        private DateTime ApplyMinuteRounding(DateTime localTime, string newMinuteFormat)
        {
            // NewMinute="1": 秒数大于0时进位到下一分钟
            if (newMinuteFormat == "1")
            {
                // 检查秒数和毫秒数是否大于0
                if (localTime.Second > 0 || localTime.Millisecond > 0)
                {
                    // 进位：向上取整到下一分钟
                    return new DateTime(localTime.Year, localTime.Month, localTime.Day,
                                      localTime.Hour, localTime.Minute, 0)
                                  .AddMinutes(1);
                }
            }

            // NewMinute="0" 或 秒数等于0: 直接截断到分钟
            return new DateTime(localTime.Year, localTime.Month, localTime.Day,
                              localTime.Hour, localTime.Minute, 0);
        }
    }
}
