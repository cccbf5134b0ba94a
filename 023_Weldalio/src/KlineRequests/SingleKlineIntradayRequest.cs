/*
 * Single K-line request tagged with trade class "intraday"; it inherits every field from
 * TrendQuoteParameters.
 */
using App.Dispatchers;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
namespace KlineRequests
{
    [Weldalio.Serialization.Protocol("V4")]
    [ProtocolJsonGMSReq("single_kline")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    class SingleKlineIntradayRequest : TrendQuoteParameters
    {
    }
}
