/*
 * Candle request for indicators, adding calculated fields to the inherited candle parameters.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

#nullable enable

#pragma warning disable

namespace KlineRequests;

[Protocol("V4")]
[ProtocolJsonGMSReq("indicator_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
internal class IndicatorKlineRequest : global::App.Dispatchers.CandleRequestBase, ICandleIndicatorQuoteParameters {
	[ProtocolCalcFieldsAttribute("calc_fields", "req")]
	public List<CalcFieldsClass>? CalcFields { get; set; }

	/// <summary>
	/// This bool is declared with the same name as the inherited long BeginTime and so hides it; it
	/// is sent under "only_calculate".
	/// </summary>
	[ProtocolNormalNumberV4("only_calculate", "req")]
	public bool BeginTime { get; set; }
}
