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

        /// <summary>
        /// The securities held whose code begins with the key or whose value of the name field holds
        /// it (case ignored), each with that name (empty when none is held): the local search of a
        /// name or code.
        /// </summary>
        public List<KeyValuePair<Security, string>> FindByCodeOrName(string key, QuoteField nameField)
        {
            var found = new List<KeyValuePair<Security, string>>();
            if (string.IsNullOrEmpty(key))
            {
                return found;
            }

            lock (lockObj)
            {
                foreach (var market in _dataPool)
                {
                    foreach (var section in market.Value.Sections)
                    {
                        string name = section.Value.TryGetValue(nameField.FieldID, out var value) ? value?.ToString() ?? string.Empty : string.Empty;
                        if (section.Key.StartsWith(key, System.StringComparison.OrdinalIgnoreCase)
                            || name.IndexOf(key, System.StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            found.Add(new KeyValuePair<Security, string>(new Security(market.Key, section.Key), name));
                        }
                    }
                }
            }
            return found;
        }
    }
}
