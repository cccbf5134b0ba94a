/*
 * Converts a Json.NET token into plain CLR collections, turning objects into string-keyed
 * dictionaries and arrays into object arrays at every depth. ToDictionary converts one level, then
 * the two Process passes replace JObject and JArray values, and ToArray with ProcessArrayEntry
 * does the same for elements, so these methods recurse into each other until only primitive values
 * remain.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Weldalio.UGD.DataProtocol
{
    public static class JObjectExtensions
    {
        public static IDictionary<string, object> ToDictionary(this JToken json)
        {
            var propertyValuePairs = json.ToObject<Dictionary<string, object>>();
            ProcessJObjectProperties(propertyValuePairs);
            ProcessJArrayProperties(propertyValuePairs);
            return propertyValuePairs;
        }

        private static void ProcessJObjectProperties(IDictionary<string, object> propertyValuePairs)
        {
            // Keys are copied into a list before any value is replaced, because writing to a
            // dictionary while enumerating it throws.
            propertyValuePairs
                .Select(property => new { property, property.Key })
                .Select(t => new { t, t.property.Value })
                .Where(t => t.Value is JObject)
                .Select(t => t.t.Key)
                .ToList()
                .ForEach(propertyName => propertyValuePairs[propertyName] = ToDictionary((JObject)propertyValuePairs[propertyName]));
        }

        private static void ProcessJArrayProperties(IDictionary<string, object> propertyValuePairs)
        {
            propertyValuePairs
                .Select(property => new { property, property.Key })
                .Select(t => new { t, t.property.Value })
                .Where(t => t.Value is JArray)
                .Select(t => t.t.Key)
                .ToList()
                .ForEach(propertyName => propertyValuePairs[propertyName] = ToArray((JArray)propertyValuePairs[propertyName]));
        }

        public static object[] ToArray(this JArray array)
        {
            return array.ToObject<object[]>().Select(ProcessArrayEntry).ToArray();
        }

        private static object ProcessArrayEntry(object value)
        {
            // Example: for [1, {"c":2}], 1 passes through unchanged and the object becomes a
            // dictionary holding c; JSON nulls also pass through, since null matches neither type
            // test.
            if (value is JObject jObjectValue) return ToDictionary(jObjectValue);
            if (value is JArray jArrayValue) return ToArray(jArrayValue);
            return value;
        }
    }
}
