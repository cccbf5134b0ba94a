/*
 * Single-tick request tagged with trade class "pre_market"; it inherits every field from
 * TickQuoteParameters.
 */
using App.Dispatchers;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace KlineRequests
{
    [Weldalio.Serialization.Protocol("V4")]
    [ProtocolJsonGMSReq("single_tick")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    class SingleTickPreMarketRequest : TickQuoteParameters { }
}
