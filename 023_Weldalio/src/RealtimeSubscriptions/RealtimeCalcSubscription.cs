/*
 * Subscription parameters for real-time calculated fields. The operation is supplied once through
 * the constructor and stays fixed.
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

internal class RealtimeCalcSubscription : IRealtimeCalcSubscribeParametersV4 {
	public IReadOnlyCollection<Security>? Securities { get; set; }
	public IReadOnlyCollection<QuoteField>? Fields { get; set; }
	/// <summary>
	/// Uses the fallback text only when KeyTwo is null.
	/// </summary>
	public string SharedKey => ResponseLookupKeys.KeyTwo ?? StringTable.Text64();
	/// <summary>
	/// Default server tag differs from the one used by the other subscriptions shown.
	/// </summary>
	public string ServerTag { get; set; } = StringTable.Text161();
	public int ServiceType => 10;
	public ISubscribeOperation SubscribeOperation { get; }

	public RealtimeCalcSubscription(IRealtimeCalcFieldsSubscribeV4Operation operation) {
		this.SubscribeOperation = operation;
	}
}
