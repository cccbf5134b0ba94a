/*
 * Marks the shared trend parameters as a V4 multi_kline request whose trade class is fixed to
 * intraday.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;

[Protocol("V4")]
[ProtocolJsonGMSReqAttribute("multi_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
class TrendIntradayMultiRequestParametersV4 : BaseTrendQuoteParametersV4
{

}
