using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// One push of a GenericSubscriptionArgs subscription: a map of the pushed fields for each
    /// security pushed, holding the security under QuoteFields.full_code (a field with no value is
    /// a bad value).
    /// </summary>
    public class GenericSubscribePushData : PushData
    {
        public GenericSubscribePushData(Weldalio.Api.Quotes.GenericSubscribePushData push)
        {
            foreach (var row in push.data)
            {
                data.Add(row.ToDictionary(it => it.Key, it => it.Value == null ? FieldValue.bad_value : new FieldValue(it.Value)));
            }
        }

        public List<Dictionary<Field, FieldValue>> data { get; } = new List<Dictionary<Field, FieldValue>>();

        /// <summary>
        /// The map of this security, or null when the push does not hold it.
        /// </summary>
        public Dictionary<Field, FieldValue> find_data_by_security(Security security)
        {
            return data.FirstOrDefault(row => row.TryGetValue(QuoteFields.full_code, out var code) && !code.IsBad && code.ValueAs<object>().Equals(security));
        }
    }
}
