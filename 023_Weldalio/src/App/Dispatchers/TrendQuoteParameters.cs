/*
 * Base class for K-line requests. It has the same shape as the tick parameters plus a time period,
 * which stays at one minute until a caller sets another. Begin time, end time and trade date are
 * not stored: each read takes them from TimeRange.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;
namespace App.Dispatchers
{
    abstract class TrendQuoteParameters : ITrendQuotePamameters
    {
        /// <summary>
        ///  证券品种
        /// </summary>
        [ProtocolCodeListV4("code_list")]
        public IReadOnlyCollection<Security> Securities
        {
            get;set;
        }
        /// <summary>
        ///  查询的字段
        /// </summary>
        public IReadOnlyCollection<QuoteField> Fields
        {
            get; set;
        }
        /// <summary>
        /// 数据时间周期
        /// </summary>
        [ProtocolPeriodV4("time_period", "req")]
        public Period TimePeriod { get; set; } = Periods.one_min;
        /// <summary>
        ///  请求最初时间-UTC时间(秒)
        /// </summary>
        [ProtocolNormalNumberV4("begin_time", "req")]
        public long BeginTime => TimeRange?.BeginTime ?? 0L;
        /// <summary>
        ///  请求的结束时间-UTC时间(秒)
        /// </summary>
        [ProtocolNormalNumberV4("end_time", "req")]
        public long EndTime => TimeRange?.EndTime ?? 0L;
        /// <summary>
        /// 交易日日期
        /// </summary>
        [ProtocolNormalNumberV4("trade_date", "req")]
        public int TradeDate => TimeRange?.TradeDate ?? 0;
        /// <summary>
        /// When this is null, the three derived values fall back to zero, so a request built
        /// without a range still produces numbers instead of failing.
        /// </summary>
        public IBaseTimeRange TimeRange { get; set; }
    }
}
