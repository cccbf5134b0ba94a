/*
 * Single K-line request tagged with trade class "pre_market"; it inherits every field from
 * TrendQuoteParameters.
 */
using App.Dispatchers;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
namespace KlineRequests
{
    [Weldalio.Serialization.Protocol("V4")]
    [ProtocolJsonGMSReq("single_kline")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    class SingleKlinePreMarketRequest : TrendQuoteParameters
    {
    }
}
