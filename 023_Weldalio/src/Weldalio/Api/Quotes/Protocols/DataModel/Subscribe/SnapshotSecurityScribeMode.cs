/*
 * Describes one security in a snapshot subscription: market, code, data class and trade class, an
 * open type whose attribute takes an extra true argument, an order-book flag whose attribute is
 * given false, and a push level given 0, each tagged with its wire key.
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
    public class SnapshotSecurityScribeMode : ISerializer
    {
        [ProtocolNormalV4("market")]
        public string Market { get; set; }

        [ProtocolNormalV4("code")]
        public string Code { get; set; }

        [ProtocolNormalV4("data_class")]
        public string DataClass { get; set; }

        [ProtocolNormalV4("trade_class")]
        public string TradeClass { get; set; }

        [ProtocolNormalV4("open_type", true)]
        public string OpenType { get; set; }

        /// <summary>
        /// A bool property uses the bool attribute, not the plain string one, so its value is
        /// written as a flag.
        /// </summary>
        [ProtocolNormalBoolV4("need_order_book", false)]
        public bool NeedOrderBook { get; set; }

        [ProtocolNormalNumberV4("push_level", 0)]
        public int PushLevel { get; set; }
    }
}
