/*
 * Tick request parameters for the V4 "single_tick" call with trade_class "post_market"; the base
 * class supplies every parameter.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{

    [Protocol("V4"), ProtocolJsonGMSReq("single_tick"), ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    internal class TickPostMarketSingleRequestParmetersV4V4 : BaseTickQuoteParmetersV4
    {
        public TickPostMarketSingleRequestParmetersV4V4()
        {
        }


    }
}
