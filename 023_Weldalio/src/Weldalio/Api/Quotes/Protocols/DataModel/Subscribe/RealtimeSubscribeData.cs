/*
 * Stores pushed realtime values by security and field and answers typed lookups on them. A lookup
 * succeeds only when the field is a QuoteField and both the security key and the field key are
 * present. Otherwise it falls back to NaN, an empty string, or false with a default value.
 * GetDoubleValues builds on GetDoubleValue, so a missing field gets NaN in its slot rather than
 * being dropped.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    class RealtimeSubscribeData : IRealtimeSubScribeData
    {
        /// <summary>
        /// 由外部来赋值
        /// </summary>
        public IDictionary<Security, IDictionary<QuoteField, object>> Data { get; set; } = new Dictionary<Security, IDictionary<QuoteField, object>>();

        /// <summary>
        /// Returns the stored object converted by ValueAsDouble. An unknown security, an absent
        /// field or a field that is not a QuoteField all give NaN.
        /// </summary>
        public double GetDoubleValue(Security security, Core.Field field)
        {
            if (field is QuoteField qfw
                && Data.TryGetValue(security, out var fdic)
                && fdic.TryGetValue(qfw, out var objValue))
            {
                return objValue.ValueAsDouble();
            }
            return double.NaN;
        }

        /// <summary>
        /// Fields that are not QuoteField are left out of the result instead of being mapped to
        /// NaN. A field listed twice simply writes the same key again.
        /// </summary>
        public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Core.Field
        {
            var dValues = new Dictionary<T, double>();
            foreach (var field in fields)
            {
                if (field is QuoteField qfw)
                {
                    dValues[field] = GetDoubleValue(security, qfw);
                }
            }
            return dValues;
        }

        public string GetStringValue(Security security, Core.Field field)
        {
            if (field is QuoteField qfw
                && Data.TryGetValue(security, out var fdic)
                && fdic.TryGetValue(qfw, out var objValue))
            {
                return objValue.ValueAsString();
            }
            return string.Empty;
        }

        public bool IsExists(Security security)
        {
            return Data.ContainsKey(security);
        }

        /// <summary>
        /// The stored object must be boxed as exactly T. For example, a boxed int read with T =
        /// long fails the type test, so the method returns false and sets value to 0.
        /// </summary>
        public bool TryGetValue<T>(Security security, Core.Field field, out T value) where T : struct
        {
            if (field is QuoteField qfw
                && Data.TryGetValue(security, out var fdic)
                && fdic.TryGetValue(qfw, out var objValue) && objValue is T)
            {
                {
                    value = (T)objValue;
                    return true;
                }
            }
            value = default;
            return false;
        }
    }
}
