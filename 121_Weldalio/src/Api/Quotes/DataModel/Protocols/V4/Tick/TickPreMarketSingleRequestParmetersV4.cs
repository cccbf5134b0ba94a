/*
 * Tick request parameters for the V4 "single_tick" call with trade_class "pre_market"; every
 * parameter comes from the base class.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{

    [Protocol("V4"), ProtocolJsonGMSReq("single_tick"), ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    internal class TickPreMarketSingleRequestParmetersV4 : BaseTickQuoteParmetersV4
    {
        public TickPreMarketSingleRequestParmetersV4()
        {
        }
    }
}
