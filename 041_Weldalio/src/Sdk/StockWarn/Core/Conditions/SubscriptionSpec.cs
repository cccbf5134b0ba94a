/*
 * Describes what feed data one rule needs: which security, which feed kind, which fields, and
 * optionally a look-back window over one field. None is the shared empty request, with a bad
 * security and no fields. Emptiness is judged only by the field list.
 */
using System.Collections.Generic;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Conditions;

/// <summary>一条规则对下游的订阅意愿：由条件自己声明需要哪只股票、哪类行情与哪些字段。</summary>
public sealed class SubscriptionSpec
{
    public static readonly SubscriptionSpec None = new(Security.BadSecurity, FeedKind.Quote, System.Array.Empty<Field>());

    public SubscriptionSpec(
        Security security,
        FeedKind feed,
        IReadOnlyList<Field> fields,
        WindowSpec? window = null)
    {
        Security = security;
        Feed = feed;
        // A null field list becomes an empty array, so Fields is never null and IsEmpty cannot
        // throw.
        Fields = fields ?? System.Array.Empty<Field>();
        Window = window;
    }

    public Security Security { get; }
    public FeedKind Feed { get; }
    public IReadOnlyList<Field> Fields { get; }

    /// <summary>需要在一段时间窗口上回看的取数意愿。</summary>
    public WindowSpec? Window { get; }

    /// <summary>
    /// A spec with a Window but no Fields still counts as empty.
    /// </summary>
    public bool IsEmpty => Fields.Count == 0;
}

/// <summary>
/// A look-back request: how many seconds of history are needed for one field.
/// </summary>
public sealed class WindowSpec
{
    public WindowSpec(Field field, int seconds)
    {
        Field = field;
        Seconds = seconds;
    }

    public Field Field { get; }
    public int Seconds { get; }
}
