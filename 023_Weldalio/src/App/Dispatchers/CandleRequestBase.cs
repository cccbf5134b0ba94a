/*
 * Base shape of the candle (K-line) requests, whose tagged properties map to the protocol's
 * request keys. Subclasses add their own request name. The time bounds and trade date are not
 * stored here: they are read through from TimeRange each time they are used, so TimeRange must be
 * set before serialization for real values to go out.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

#nullable enable

#pragma warning disable

namespace App.Dispatchers;

/// <summary>
/// Implements ICandleQuoteParameters, so the same object serves both as the caller's parameters and
/// as the serialized request body.
/// </summary>
internal abstract class CandleRequestBase : ICandleQuoteParameters {
	[ProtocolCodeListV4("code_list")]
	public IReadOnlyCollection<Security>? Securities { get; set; }

	/// <summary>
	/// Unlike Securities, carries no protocol attribute in this class.
	/// </summary>
	public IReadOnlyCollection<QuoteField>? Fields { get; set; }

	/// <summary>
	/// Falls back to 0 when TimeRange is null, so a request without a range sends begin_time 0
	/// instead of failing.
	/// </summary>
	[ProtocolNormalNumberV4("begin_time", "req")]
	public long BeginTime => this.TimeRange?.BeginTime ?? 0;

	[ProtocolNormalNumberV4("end_time", "req")]
	public long EndTime => this.TimeRange?.EndTime ?? 0;

	/// <summary>
	/// Uses -1 rather than 0 as the fallback when TimeRange is null.
	/// </summary>
	[ProtocolNormalNumberV4("trade_date", "req")]
	public int TradeDate => this.TimeRange?.TradeDate ?? -1;

	/// <summary>
	/// Not tagged itself; its values reach the request only through BeginTime, EndTime and
	/// TradeDate.
	/// </summary>
	public IBaseTimeRange? TimeRange { get; set; }

	[ProtocolPeriodV4("time_period", "req")]
	public Period TimePeriod { get; set; }

	[ProtocoAdjustTtypeV4("adjust_type", "req", true)]
	public RightStatus AdjustTtype { get; set; }

	public bool IsExcludeAdjustVolume { get; set; }

	protected CandleRequestBase() {
	}
}
