/*
 * Tick request parameters for the V4 "single_tick" call with trade_class "intraday"; all
 * parameters come from the base class.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{

    [Protocol("V4"), ProtocolJsonGMSReq("single_tick"), ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    internal class TickIntradaySingleRequestParmetersV4 : BaseTickQuoteParmetersV4
    {
        public TickIntradaySingleRequestParmetersV4()
        {
        } 
    }
}
