/*
 * Holds quote field values per security and answers typed reads from that store. Every read
 * follows the same lookup chain: the field must be a QuoteField, the security must be in Data, and
 * the field must be in that security's map. Any miss returns a fallback instead of throwing: NaN
 * for doubles, an empty string for text, or false with default(T) for TryGetValue.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using System.Collections.Generic;
namespace Api.Quotes.OrdersLevel
{
    internal class QuoteDataStore : IRealtimeSubScribeData
    {
        public IDictionary<Security, IDictionary<QuoteField, object>> Data { get; set; } = new Dictionary<Security, IDictionary<QuoteField, object>>();

        public double GetDoubleValue(Weldalio.Core.Security security, Field field)
        {
            if (field is QuoteField qf && Data.TryGetValue(security, out var item) && item.TryGetValue(qf, out var val))
                return val.ValueAsDouble();

            return double.NaN;
        }
        /// <summary>
        /// Fields that are not QuoteField are skipped, so the result can hold fewer entries than
        /// fields. A QuoteField with no stored value still gets an entry, set to NaN.
        /// </summary>
        public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field
        {
            Dictionary<T, double> values = new();
            foreach (var field in fields)
            {
                if (field is QuoteField qf)
                    values[field] = ((IRealtimeSubScribeData)this).GetDoubleValue(security, qf);
            }
            return values;
        }

        public string GetStringValue(Weldalio.Core.Security security, Field field)
        {
            if (field is QuoteField qf && Data.TryGetValue(security, out var item) && item.TryGetValue(qf, out var val))
                return val.ValueAsString();

            return string.Empty;
        }

        public bool IsExists(Security security)
        {
            return Data.ContainsKey(security);
        }

        public bool TryGetValue<T>(Security security, Field field, out T value) where T : struct
        {
            if (field is QuoteField qf && Data.TryGetValue(security, out var item) && item.TryGetValue(qf, out var val))
            {
                // The stored object must already be a boxed T. A stored int does not match T =
                // double, so that call returns false rather than converting.
                if (val is T tVal)
                {
                    value = tVal;
                    return true;
                }
            }
            // On any failure, value is the zero value of T.
            value = new T();
            return false;
        }
    }
}
