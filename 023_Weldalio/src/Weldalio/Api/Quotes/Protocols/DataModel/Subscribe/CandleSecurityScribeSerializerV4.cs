/*
 * Describes one candle subscription entry for the V4 protocol. Each property is tagged with the
 * key it is written under, such as market, code, adjust_type and time_period.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    [ProtocolJsonGMSSubAttribute]
    class CandleSecurityScribeSerializerV4 : ISerializer
    {
        [ProtocolNormalV4("market")]
        public string Market { get; set; }
        [ProtocolNormalV4("code")]
        public string Code { get; set; }
        [ProtocolNormalV4("data_class")]
        public string DataClass { get; set; }
        [ProtocolNormalV4("trade_class")]
        public string TradeClass { get; set; }
        [ProtocolNormalV4("adjust_type")]
        public string AdjustType { get; set; }
        [ProtocolPeriodV4Attribute("time_period")]
        public Period TimePeriod { get; set; }
        /// <summary>
        /// The attribute takes 0 as its second argument. PushLevel itself starts at the int default
        /// of 0 unless assigned.
        /// </summary>
        [ProtocolNormalNumberV4Attribute("push_level", 0)]
        public int PushLevel { get; set; }
    }
}
