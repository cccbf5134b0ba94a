/*
 * Describes one security in a candle subscription: market, code, data class, trade class and
 * adjust type as text, the candle period as a Period, and a push level whose attribute is given 0,
 * each tagged with its wire key.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    [ProtocolJsonGMSSub()]
    public class CandleSecurityScribeMode : ISerializer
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

        /// <summary>
        /// This is the only member typed Period, and it uses the period attribute instead of the
        /// plain string one.
        /// </summary>
        [ProtocolPeriodV4("time_period")]
        public Period TimePeriod { get; set; }

        [ProtocolNormalNumberV4("push_level", 0)]
        public int PushLevel { get; set; }
    }
}
