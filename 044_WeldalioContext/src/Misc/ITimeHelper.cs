using Weldalio.Core;
using System;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 时区辅助
    /// </summary>
    public interface ITimeHelper : IWeldalioInterface
    {
        /// <summary>
        /// 秒级tiker单次工作开销值
        /// </summary>
        double TIMER_INTERVAL_THREE { get; }

        /// <summary>
        /// Maps dateTime onto the session timeline described by timeSpans.
        /// </summary>
        DateTime GetTradeTimePosition(DateTime dateTime, TradeTimeSpanCollection timeSpans);

        // 将日期转为和行情对应的时间
        // 时间格式：YYYYMMdd.hhmmssmmm
        // 举例：20180723113423223
        // 代表：2018年7月23号11：34：23秒223毫秒
        long ToGarvitiaTime(DateTime date_time);

        // 将和行情对应的时间转为日期
        // 时间格式：YYYYMMdd.hhmmssmmm
        // 举例：20180723113423223
        // 代表：2018年7月23号11：34：23秒223毫秒
        DateTime FromGarvitiaTime(long lTime);

        // 转换和行情对应的时间
        // 时间格式：YYYYMMdd.hhmmssmmm
        // 举例：20180723113423223
        // 代表：2018年7月23号11：34：23秒223毫秒
        long FromGarvitiaTimeWithLong(long lTime);
    }
}
