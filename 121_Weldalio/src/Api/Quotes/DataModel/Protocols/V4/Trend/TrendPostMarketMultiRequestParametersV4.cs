/*
 * Trend request parameters for the V4 "multi_kline" call with trade_class "post_market"; all
 * parameters come from BaseTrendQuoteParametersV4.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend
{

    [Protocol("V4"), ProtocolJsonGMSReq("multi_kline"), ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    internal class TrendPostMarketMultiRequestParametersV4 : BaseTrendQuoteParametersV4
    {
        public TrendPostMarketMultiRequestParametersV4()
        {
        }


    }
}
