/*
 * Two candle requests, single and multi K-line, that differ from the base only by request name;
 * both add trade_class "intraday".
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace KlineRequests;

[Protocol("V4")]
[ProtocolJsonGMSReq("single_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
internal class SingleKlineRequest : global::App.Dispatchers.CandleRequestBase { }

[Protocol("V4")]
[ProtocolJsonGMSReq("multi_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
internal class MultiKlineRequest : global::App.Dispatchers.CandleRequestBase { }
