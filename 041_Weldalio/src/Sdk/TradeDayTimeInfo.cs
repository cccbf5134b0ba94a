/*
 * Holds trade-day request state: the fetched TradeDayTime, a flag for whether every request has
 * loaded, and a request year position.
 */
using Weldalio.Interface;

namespace Weldalio.Sdk
{
    public class TradeDayTimeInfo
    {
        /// <summary>
        /// 当发送交易日时每年的24个节气交易请求加载完毕时为true;
        /// 当发送交易日得知交易日时间
        /// </summary>
        public bool IsHaveRequestedAll { get; set; }
        public TradeDayTime TradeDayTime { get; set; } = new TradeDayTime();
        public int RequestYearPosition { get; set; }
    }
}
