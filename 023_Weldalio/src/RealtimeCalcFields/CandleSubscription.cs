/*
 * Describes a candle subscription for intraday trading. SharedKey combines period, trade class and
 * adjustment type, so subscriptions that agree on those produce the same key whatever their
 * securities.
 */
using System.Collections.Generic;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Core.Interfaces;
using Weldalio.Serialization.Helper;

#nullable enable

namespace RealtimeCalcFields;

internal class CandleSubscription : ICandleQuoteParameters, ISubscribeV4, ITradeClassHolder {
	public IReadOnlyCollection<Security>? Securities { get; set; }
	public IReadOnlyCollection<QuoteField>? Fields { get; set; }
	/// <summary>
	/// Example layout: KeySix, separator, period global name, separator, intraday class, separator,
	/// adjustment text.
	/// </summary>
	public string SharedKey => ResponseLookupKeys.KeySix + StringTable.Text44() + PeriodHelper.GetGlobalName(this.TimePeriod) + StringTable.Text44() + this.TradeClass + StringTable.Text44() + global::Snapshots.SubscribeHelpers.RightStatusText(this.AdjustTtype);
	public string TradeClass => TradeClassDefinition.Intraday;
	public string ServerTag { get; set; } = StringTable.Text162();
	public int ServiceType => 10;
	/// <summary>
	/// Returns a new operation object on every read.
	/// </summary>
	public ISubscribeOperation SubscribeOperation => new global::Dispatching.PrefixFilteredSubscribeOperation();
	public Period TimePeriod { get; set; }
	public RightStatus AdjustTtype { get; set; }
	public IBaseTimeRange? TimeRange { get; set; }
	public bool IsExcludeAdjustVolume { get; set; }
}
