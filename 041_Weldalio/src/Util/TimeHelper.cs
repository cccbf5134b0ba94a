using Weldalio.Core;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Util
{
    /// <summary>
    /// 时间相关操作类
    /// </summary>
    public partial class TimeHelper
    {
        /// <summary>
        /// The work one tick of the seconds ticker may take: 3 (the value its name gives).
        /// </summary>
        public const double TIMER_INTERVAL_THREE = 3;

        /// <summary>The quotes' packed minute time of a date (FromGarvitiaTime's inverse; seconds are dropped).</summary>
        public static long ToGarvitiaTime(DateTime date_time)
        {
            return Weldalio.Core.Protocols.GarvitiaMinuteTime.EncodeGarvitiaTime(date_time);
        }

        /// <summary>A packed minute time as the number yyyyMMddHHmmssfff (20180723113400000).</summary>
        public static long FromGarvitiaTimeWithLong(long lTime)
        {
            return long.Parse(FromGarvitiaTime(lTime).ToString("yyyyMMddHHmmssfff"));
        }

        /// <summary>
        /// Whether a time falls in one of the security's trade spans of the day (bounds included).
        /// False for a MinValue or MaxValue time, a bad security, or a session that cannot be
        /// fetched; a fetched session is kept by time_zone_market_info_service for later calls.
        /// </summary>
        public static async Task<bool> GetIsInTradeTime(DateTime date, Security security)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue || Security.IsNullOrBad(security))
            {
                return false;
            }
            var service = Weldalio.Sdk.time_zone_market_info_service.instance;
            string session = service.GetSession(security);
            if (string.IsNullOrEmpty(session))
            {
                var result = await Weldalio.Sdk.NewProtocol.DataCenter.RequestTodayTimeInfoV2(security);
                if (result.IsBad)
                {
                    return false;
                }
                service.SaveData(security, result.AsString());
                session = service.GetSession(security);
                if (string.IsNullOrEmpty(session))
                {
                    return false;
                }
            }
            var convertArg = Weldalio.Sdk.Helpers.GetTimeConvertArg(security, false, security);
            return TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, session, convertArg).Any(span => span.start <= date && span.stop >= date);
        }

        /// <summary>
        /// 在universal timezone下，获取最近的交易时间点.
        /// </summary>
        public static DateTime GetTradeTimePosition(DateTime dateTime, TradeTimeSpanCollection timeSpans)
        {
            // MaxValue is returned when timeSpans is empty.
            DateTime nearestTimePoint = DateTime.MaxValue;
            // Spans are assumed ordered by start; the loop stops at the first span starting after
            // dateTime.
            foreach (TradeTimeSpan timeSpan in timeSpans)
            {
                if (IsTradeTime(dateTime, timeSpan))
                {
                    // Start is inclusive and stop exclusive, so a time equal to stop is not
                    // trading time.
                    return dateTime;
                }
                else if (DateTime.Compare(dateTime, timeSpan.start) < 0)
                {
                    // Before any span has ended, nearestTimePoint is still MaxValue, so the first
                    // future start is returned.
                    if (DateTime.Compare(dateTime, nearestTimePoint) < 0)
                    {
                        nearestTimePoint = timeSpan.start;
                    }
                    // If a span already ended, its stop is returned rather than the next start.
                    return nearestTimePoint;
                }
                else if (DateTime.Compare(dateTime, timeSpan.stop) > 0)
                {
                    // Past spans leave the latest stop seen, returned when no later span follows.
                    nearestTimePoint = timeSpan.stop;
                }
            }
            // 如果还没找到
            return nearestTimePoint;
        }

        public static bool IsTradeTime(DateTime dateTime, TradeTimeSpan timeSpan)
        {
            return DateTime.Compare(dateTime, timeSpan.start) >= 0 && DateTime.Compare(dateTime, timeSpan.stop) < 0;
        }

        /// <summary>
        /// 重试间隔
        /// </summary>
        public static readonly TimeSpan RETRY_DELAY_TIME = TimeSpan.FromSeconds(3);

    }
}
