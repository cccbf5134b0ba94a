/*
 * Request parameters for the V4 multi candle request with an intraday trade class; every member
 * comes from the candle base class.
 */
using Weldalio.Core.Interfaces.DataAccess;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;

[Protocol("V4")]
[ProtocolJsonGMSReq("multi_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
internal class CandleIntradayMultiRequestParametersV4 : BaseCandleRequestQuoteParametersV4
{
}
