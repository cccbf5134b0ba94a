/*
 * Trend request parameters for the V4 "single_kline" call with trade_class "post_market"; all
 * parameters come from BaseTrendQuoteParametersV4.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend
{

    [Protocol("V4"), ProtocolJsonGMSReq("single_kline"), ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    internal class TrendPostMarketSingleRequestParametersV4 : BaseTrendQuoteParametersV4
    {
        public TrendPostMarketSingleRequestParametersV4()
        {
        }


    }
}
