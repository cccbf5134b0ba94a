/*
 * Base for real-time quote requests: securities, requested fields and a language, each tagged with
 * its protocol key. Language is taken from the global serialization setting when the object is
 * created, and callers may override it per request.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

#nullable enable

#pragma warning disable

namespace App.Dispatchers;

internal abstract class QuoteRequestBase : IRealtimeQuoteParameters {
	[ProtocolCodeListV4("code_list")]
	public IReadOnlyCollection<Security>? Securities { get; set; }

	[ProtocolFieldsV4("data_fields")]
	public IReadOnlyCollection<QuoteField>? Fields { get; set; }

	[ProtocolNormalV4("lang", "req")]
	public string? Language { get; set; } = WeldalioSerialization.Language;

	protected QuoteRequestBase() {
	}
}
