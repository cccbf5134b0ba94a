/*
 * Two data-only classes describe pre-market trend requests, shaped like the intraday and
 * post-market trend ones but with pre_market in the trade_class pair. The single_trend class and
 * the multi_trend class share every key and differ only in that request name.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.PreMarket
{
    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("single_trend")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", ProtocolItemType.ValueReq)]
    public class TrendPreMarketSingleRequestModelV4 : ITrendMarketModel
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        /// <summary>
        /// No attribute is on Fields, so no key is declared for it, unlike the other properties.
        /// </summary>
        public IEnumerable<QuoteField> Fields { get; set; }

        /// <summary>
        /// The times are long and the trade date is int, and this class does not validate their
        /// order or range.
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
    [ProtocolAdditionAttirbute("trade_class", "pre_market", ProtocolItemType.ValueReq)]
    public class TrendPreMarketMultiRequestModelV4 : ITrendMarketModel
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        /// <summary>
        /// Fields again has no declared key.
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
