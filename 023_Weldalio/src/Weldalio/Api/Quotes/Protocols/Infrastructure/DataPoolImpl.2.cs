using System.Collections.Generic;
using Weldalio.Core;
using DataProtocolHandlers;

namespace Weldalio.Api.Quotes.Protocols.Infrastructure
{
    public partial class DataPoolImpl
    {
        /// <summary>
        /// Writes the cached raw values of the requested fields for one security into dic (a new
        /// dictionary when null), keyed by the field as T. Like GetFieldValues, fields with no
        /// cached value are left out.
        /// </summary>
        public Dictionary<T, object> GetFieldObjects<T>(Security security, List<QuoteField> fields,
            IDictionary<T, object> dic = null) where T : Field
        {
            var target = dic ?? new Dictionary<T, object>();
            lock (lockObj)
            {
                if (!Security.IsNullOrBad(security) && _dataPool.TryGetValue(security.Market, out ResultStore fvs))
                {
                    var map = fvs.GetSection($"{security.Code}");
                    foreach (var field in map == null ? new List<QuoteField>() : fields)
                    {
                        if (map.TryGetValue(field.FieldID, out var value))
                        {
                            target[(T)(Field)field] = value;
                        }
                    }
                }
            }
            return target as Dictionary<T, object> ?? new Dictionary<T, object>(target);
        }
    }
}
