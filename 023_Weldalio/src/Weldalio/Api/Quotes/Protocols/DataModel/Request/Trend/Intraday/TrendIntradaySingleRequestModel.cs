/*
 * Two data-only classes describe intraday trend requests and differ only in the single_trend and
 * multi_trend names in their attributes. Both attach an intraday trade_class pair and the keys
 * code_list, begin_time, end_time and trade_date.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.Intraday
{
    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("single_trend")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", ProtocolItemType.ValueReq)]
    public class TrendIntradaySingleRequestModelV4 : ITrendMarketModel
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        /// <summary>
        /// Fields has no attribute, unlike every other property here, so no key is declared for it.
        /// </summary>
        public IEnumerable<QuoteField> Fields { get; set; }

        /// <summary>
        /// BeginTime and EndTime are long while TradeDate is int. Nothing in this class checks that
        /// the begin time comes before the end time or that any value is in range.
        /// </summary>
        [ProtocolNormalNumberV4("begin_time", ProtocolItemType.ValueReq)]
        public long BeginTime { get; set; }

        [ProtocolNormalNumberV4("end_time", ProtocolItemType.ValueReq)]
        public long EndTime { get; set; }

        [ProtocolNormalNumberV4("trade_date", ProtocolItemType.ValueReq)]
        public int TradeDate { get; set; }
    }

    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("multi_trend")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", ProtocolItemType.ValueReq)]
    public class TrendIntradayMultiRequestModelV4 : ITrendMarketModel
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        /// <summary>
        /// As in the single class, no key is declared for Fields.
        /// </summary>
        public IEnumerable<QuoteField> Fields { get; set; }

        [ProtocolNormalNumberV4("begin_time", ProtocolItemType.ValueReq)]
        public long BeginTime { get; set; }

        [ProtocolNormalNumberV4("end_time", ProtocolItemType.ValueReq)]
        public long EndTime { get; set; }

        [ProtocolNormalNumberV4("trade_date", ProtocolItemType.ValueReq)]
        public int TradeDate { get; set; }
    }
}
