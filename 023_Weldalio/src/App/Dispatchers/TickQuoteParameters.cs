/*
 * Base class for single-tick requests. It carries the securities, the fields and a time range, and
 * exposes the range's begin time, end time and trade date as flat numbers for the protocol
 * attributes.
 */
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace App.Dispatchers
{
    abstract class TickQuoteParameters:ITickQuoteParameter
    {
        /// <summary>
        ///  证券品种
        /// </summary>
        [ProtocolCodeListV4("code_list")]
        public IReadOnlyCollection<Weldalio.Core.Security> Securities
        {
            get; set;
        }
        /// <summary>
        ///  查询的字段
        /// </summary>
        public IReadOnlyCollection<Weldalio.Core.QuoteField> Fields
        {
            get; set;
        }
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
        /// These three values are read through this property on each access. While it is null,
        /// BeginTime and EndTime read 0L and TradeDate reads 0, so a request with no range yields
        /// zero for begin_time, end_time and trade_date.
        /// </summary>
        public IBaseTimeRange TimeRange { get; set; }
    }
}
