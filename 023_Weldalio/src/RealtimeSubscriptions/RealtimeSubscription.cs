/*
 * Subscription parameters for real-time quotes across all trade classes, with the operation
 * supplied once at construction. SharedKey depends only on fixed values, so every instance
 * produces the same key.
 */
using System.Collections.Generic;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

#nullable enable

namespace RealtimeSubscriptions;

internal class RealtimeSubscription : IRealtimeSubscribeParametersV4, ITradeClassHolder {
	public IReadOnlyCollection<Security>? Securities { get; set; }
	public IReadOnlyCollection<QuoteField>? Fields { get; set; }
	/// <summary>
	/// KeyOne, separator, then the "all" trade class.
	/// </summary>
	public string SharedKey => ResponseLookupKeys.KeyOne + StringTable.Text44() + TradeClass;
	public string TradeClass => Weldalio.Api.Quotes.Protocols.Api.Define.TradeClassDefinition.All;
	public string ServerTag { get; set; } = StringTable.Text162();
	public int ServiceType => 10;
	public ISubscribeOperation SubscribeOperation { get; }

	public RealtimeSubscription(ISubscribeRealtimeV4Operation operation) {
		SubscribeOperation = operation;
	}
}
