/*
 * One quote update for a security, holding its field values; both are set only in the constructor
 * and exposed read-only.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    public sealed class QuoteTick
    {
        public QuoteTick(Security security, IReadOnlyDictionary<Field, object> values)
        {
            Security = security;
            Values = values;
        }

        public Security Security { get; }
        public IReadOnlyDictionary<Field, object> Values { get; }
    }
}
