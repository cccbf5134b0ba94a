/*
 * Read-only view of one security's field values. Conditions query it by Field and get back raw
 * objects that they convert themselves. Empty is a shared instance with a bad security and no
 * values.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Model;

/// <summary>行情快照:一只股票的字段值集合。条件只问它要字段值。</summary>
public sealed class QuoteSnapshot
{
    public static readonly QuoteSnapshot Empty = new(Security.BadSecurity, new Dictionary<Field, object>());

    private readonly IReadOnlyDictionary<Field, object> _values;

    public QuoteSnapshot(Security security, IReadOnlyDictionary<Field, object> values)
    {
        Security = security;
        // A null dictionary becomes an empty one, so every lookup just reports the field as
        // missing.
        _values = values ?? new Dictionary<Field, object>();
    }

    public Security Security { get; }

    public bool TryGet(Field field, out object? value) => _values.TryGetValue(field, out value);

    public bool Has(Field field) => _values.ContainsKey(field);

    public bool IsEmpty => _values.Count == 0;

    /// <summary>
    /// Raw exposes the same dictionary the snapshot was built with, not a copy.
    /// </summary>
    public IReadOnlyDictionary<Field, object> Raw => _values;
}
