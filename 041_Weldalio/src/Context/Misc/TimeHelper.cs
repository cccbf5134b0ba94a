/*
 * Forwards conversions between DateTime and the long Garvitia time values of the Util TimeHelper,
 * along with trade time positioning and a timer interval constant, adding no logic of its own.
 */
using Weldalio.Core;
using Weldalio.Util;
using SdkTimeHelper = Weldalio.Util.TimeHelper;

namespace Weldalio.Context.Misc
{
    internal class TimeHelper : Singleton<TimeHelper>, ITimeHelper
    {
        public double TIMER_INTERVAL_THREE => SdkTimeHelper.TIMER_INTERVAL_THREE;

        public System.DateTime FromGarvitiaTime(long lTime)
        {
            return SdkTimeHelper.FromGarvitiaTime(lTime);
        }

        /// <summary>
        /// This returns a long rather than a DateTime, and the form of that long is defined by the
        /// Util helper.
        /// </summary>
        public long FromGarvitiaTimeWithLong(long lTime)
        {
            return SdkTimeHelper.FromGarvitiaTimeWithLong(lTime);
        }

        /// <summary>
        /// Both arguments pass through unchanged, and the Util helper decides where dateTime falls
        /// within timeSpans.
        /// </summary>
        public System.DateTime GetTradeTimePosition(System.DateTime dateTime, TradeTimeSpanCollection timeSpans)
        {
            return SdkTimeHelper.GetTradeTimePosition(dateTime, timeSpans);
        }

        public long ToGarvitiaTime(System.DateTime date_time)
        {
            return SdkTimeHelper.ToGarvitiaTime(date_time);
        }
    }
}
