/*
 * Single-tick request tagged with trade class "intraday"; it inherits every field from
 * TickQuoteParameters.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using App.Dispatchers;

namespace KlineRequests
{

    [Weldalio.Serialization.Protocol("V4")]
    [ProtocolJsonGMSReq("single_tick")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    class SingleTickIntradayRequest : TickQuoteParameters { }
}
