/*
 * Trend request parameters for the V4 "single_kline" call with trade_class "pre_market"; every
 * parameter comes from BaseTrendQuoteParametersV4.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend
{

    [Protocol("V4"), ProtocolJsonGMSReq("single_kline"), ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    internal class TrendPreMarketSingleRequestParametersV4 : BaseTrendQuoteParametersV4
    {
        public TrendPreMarketSingleRequestParametersV4()
        {
        }


    }
}
