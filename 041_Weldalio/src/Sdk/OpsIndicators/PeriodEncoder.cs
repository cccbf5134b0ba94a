using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk.OpsIndicators
{
    /// <summary>
    /// 将本地 Period 数据结构转换为 ops-indicator.md 协议规定的 periodId 格式。
    ///
    /// 协议格式（结合四.B 和 4.3）：
    ///   分钟K线  → periodType="minute", periodValue=分钟数
    ///   日K      → periodType="day",   periodValue=1
    ///   周K      → periodType="week",  periodValue=1
    ///   月K      → periodType="month", periodValue=1
    ///   季K      → periodType="quarter", periodValue=1
    ///   年K      → periodType="year",    periodValue=1
    ///
    /// 支持的分钟周期：1(1分钟), 5(5分钟), 15(15分钟), 30(30分钟), 60(60分钟), 120(120分钟)
    /// </summary>
    public static class PeriodEncoder
    {
        /// <summary>
        /// Only these minute counts are accepted; any other count, e.g. 3 minutes, is unsupported.
        /// </summary>
        private static readonly HashSet<int> SupportedMinuteValues = [1, 5, 15, 30, 60, 120];

        /// <summary>
        /// Period types absent from this map are rejected by IsSupported.
        /// </summary>
        private static readonly Dictionary<Weldalio.Core.PeriodTypes, PeriodType> PeriodTypeMapping = new()
        {
            { Weldalio.Core.PeriodTypes.Minute, PeriodType.Minute },
            { Weldalio.Core.PeriodTypes.Day, PeriodType.Day },
            { Weldalio.Core.PeriodTypes.Week, PeriodType.Week },
            { Weldalio.Core.PeriodTypes.Month, PeriodType.Month },
            { Weldalio.Core.PeriodTypes.Season, PeriodType.Quarter },
            { Weldalio.Core.PeriodTypes.Year, PeriodType.Year }
        };

        /// <summary>
        /// 检查 Period 周期类型是否在 ops-indicator 支持范围内
        /// </summary>
        public static bool IsSupported(Period period)
        {
            if (!PeriodTypeMapping.ContainsKey(period.PeriodType))
            {
                return false;
            }

            int minuteValue = period.GetCount();
            if (period.PeriodType == Weldalio.Core.PeriodTypes.Minute)
            {
                return SupportedMinuteValues.Contains(minuteValue);
            }

            // Non-minute periods are supported only with a count of 1, so a 2-day period is
            // rejected.
            return minuteValue == 1;
        }

        /// <summary>
        /// 尝试将 Period 转换为 ops-indicator 协议格式的 (periodType, periodValue)
        /// </summary>
        public static bool TryParsePeriodId(Period period, out (PeriodType periodType, int periodValue) result)
        {
            // IsSupported guarantees the mapping lookup below cannot throw KeyNotFoundException.
            if (!IsSupported(period))
            {
                result = default;
                return false;
            }

            // For minute periods the value is the minute count, e.g. 15 minutes gives (Minute,
            // 15); other types always give 1.
            int periodValue = period.GetCount();
            PeriodType periodType = PeriodTypeMapping[period.PeriodType];
            result = (periodType, periodValue);
            return true;
        }
    }
}
