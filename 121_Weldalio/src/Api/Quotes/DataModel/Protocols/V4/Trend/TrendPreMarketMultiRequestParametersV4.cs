/*
 * Trend request parameters for the V4 "multi_kline" call with trade_class "pre_market"; the base
 * class supplies every parameter.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend
{

    [Protocol("V4"), ProtocolJsonGMSReq("multi_kline"), ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    internal class TrendPreMarketMultiRequestParametersV4 : BaseTrendQuoteParametersV4
    {
        public TrendPreMarketMultiRequestParametersV4()
        {
        }


    }
}
